using UnityEngine;

// A sprite of the main menu that can be locked and highlighted.
public class MainMenuSpriteManager : MonoBehaviour {
	public bool locked = false;
	public bool highlight = false;
}
