using System.Collections.Generic;
using UnityEngine;

// A unit made by the map maker: its images, its flags and the scripts it runs.
public class CRPLTowerManager : UnitManager {
	public class ImageData {
		// The custom image's name; null for the default image.
		public string image;
		public GameObject go;
	}

	public bool createPowerZone = false;
	public bool supportsDigitalis = false;
	public bool countsForVictory = false;
	public bool nullifierDamages = false;
	public bool sniperTarget = false;
	public bool beamTarget = false;
	// -1 default, 0 none, 1 flash, 2 explosion with sound, 3 explosion.
	public int destroyMode = -1;

	// The text shown when the mouse is over the unit, and the text shown on it.
	public string popupText = string.Empty;
	public float popupTextX = 0f;
	public float popupTextY = 0f;
	public bool popupTextAlwaysVisible = false;
	public Color textColor = Color.white;
	public int textSize = 12;
	public float textX = 0f;
	public float textY = 0f;
	public string textAnchor = "MiddleCenter";
	private UILabel textLabel;

	// Images by slot name; the main image is the slot "main".
	private Dictionary<string, ImageData> images = new Dictionary<string, ImageData>();
	private GameObject editHandle;

	protected override void Awake() {
		base.Awake();
		editHandle = new GameObject("EditHandle");
		editHandle.transform.parent = transform;
		SetEditHandleScale();
		SetImage(CustomImages.DEFAULT_IMAGE, null);
	}

	public ImageData GetImageData(string slot) {
		ImageData data;
		images.TryGetValue(slot.ToLowerInvariant(), out data);
		return data;
	}

	// Sets the image of a slot (the main image when the slot is null); NONE removes it.
	public void SetImage(string imageName, string slot) {
		string key = slot == null ? "main" : slot.ToLowerInvariant();
		ImageData data = GetImageData(key);
		if (imageName == null || imageName == string.Empty || imageName == CustomImages.NO_IMAGE) {
			if (data != null) {
				Destroy(data.go);
				images.Remove(key);
			}
			return;
		}
		if (data == null) {
			data = new ImageData();
			data.go = new GameObject("Image_" + key);
			data.go.transform.parent = transform;
			data.go.AddComponent<CustomImageManager>();
			images[key] = data;
		}
		data.image = imageName == CustomImages.DEFAULT_IMAGE ? null : imageName;
		data.go.GetComponent<CustomImageManager>().texture = GameSpace.instance.customImages.GetImage(imageName);
	}

	// Removes every image but the main one.
	public void RemoveImages() {
		foreach (string key in new List<string>(images.Keys)) {
			if (key != "main") {
				Destroy(images[key].go);
				images.Remove(key);
			}
		}
	}

	public void SetText(string text) {
		if (textLabel == null) {
			GameObject go = new GameObject("Text");
			go.transform.parent = transform;
			textLabel = go.AddComponent<UILabel>();
		}
		textLabel.text = text;
	}

	// The edit handle covers the unit's cells.
	public void SetEditHandleScale() {
		editHandle.transform.localScale = new Vector3(unitGameSpaceWidth, unitGameSpaceHeight, 1);
	}
}
