using UnityEngine;

// The colonial space panel on the main menu.
public class ColonialSpaceManager : MonoBehaviour {
	public void Show(bool show) {
		gameObject.SetActive(show);
	}
}
