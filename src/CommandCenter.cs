using UnityEngine;

public class CommandCenter : MonoBehaviour {
	public TerraformCommandCenter terraformCommandCenter;

	void Awake() {
		if (terraformCommandCenter == null) {
			terraformCommandCenter = GetComponent<TerraformCommandCenter>();
		}
	}
}
