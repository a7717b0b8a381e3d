using UnityEngine;

// One image shown on a unit, with its colour.
public class CustomImageManager : MonoBehaviour {
	public Texture2D texture;
	public Color color = Color.white;

	public void SetColor(Color c) {
		color = c;
	}
}
