using UnityEngine;

// One image shown on a unit, with its colour.
public class CustomImageManager : MonoBehaviour {
	public string imageName;
	public Texture2D texture;
	public Color color = Color.white;

	public void SetColor(Color c) {
		color = c;
		if (renderer != null && renderer.sharedMaterial != null) {
			renderer.sharedMaterial.color = c;
		}
	}
}
