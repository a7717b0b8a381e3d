using UnityEngine;

// An entry point of the main menu: tells the menu when the mouse enters or leaves it.
public class EntryManager : MonoBehaviour {
	public bool locked = false;

	void OnMouseEnter() {
		if (MainMenu.instance != null) {
			MainMenu.instance.OnMouseEnterEntryManager(this);
		}
	}

	void OnMouseExit() {
		if (MainMenu.instance != null) {
			MainMenu.instance.OnMouseExitEntryManager(this);
		}
	}
}
