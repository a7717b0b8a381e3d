/*
 * Carries a reference to a TerraformCommandCenter, which is filled in when scenes are built.
 */
using UnityEngine;

public class CommandCenter : MonoBehaviour {
	public TerraformCommandCenter terraformCommandCenter;
}
