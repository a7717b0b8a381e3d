using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The map's custom images: 326 slots in six size groups.
public class CustomImages {
	public const string NO_IMAGE = "NONE";
	public const string DEFAULT_IMAGE = "CRPLCore";
	public const int IMAGE_COUNT = 326;

	// NONE, the default image, then the custom slots.
	public string[] customImageNames;
	private List<Texture2D> unitImages = new List<Texture2D>();

	public CustomImages() {
		List<string> names = new List<string>();
		names.Add(NO_IMAGE);
		names.Add(DEFAULT_IMAGE);
		for (int i = 0; i < IMAGE_COUNT; i++) {
			names.Add(GetSlotName(i));
			unitImages.Add(null);
		}
		customImageNames = names.ToArray();
	}

	public static string GetSlotName(int i) {
		if (i < 90) {
			return "Custom" + i;
		} else if (i < 135) {
			return "Custom" + (i - 90) + "_128";
		} else if (i < 163) {
			return "Custom" + (i - 135) + "_256";
		} else if (i < 253) {
			return "Custom" + (i - 163) + "pp";
		} else if (i < 298) {
			return "Custom" + (i - 253) + "_128pp";
		}
		return "Custom" + (i - 298) + "_256pp";
	}

	public int GetIndexFromName(string name) {
		return System.Array.IndexOf(customImageNames, name);
	}

	public List<Texture2D> GetUnitImages() {
		return unitImages;
	}

	// The texture of a custom slot by its name; null for other names or an empty slot.
	public Texture2D GetImage(string name) {
		int i = GetIndexFromName(name) - 2;
		return i >= 0 ? unitImages[i] : null;
	}

	// Loads a PNG into a slot; a file that is no PNG leaves the slot as it was.
	public void LoadUnitImage(int i, string fileName) {
		unitImages[i] = LoadPNG(fileName, unitImages[i]);
	}

	// The image of a PNG file, or the old one when the file is no PNG.
	public static Texture2D LoadPNG(string fileName, Texture2D old) {
		Texture2D t = new Texture2D(2, 2);
		if (!t.LoadImage(File.ReadAllBytes(fileName))) {
			Debug.Log("Not a PNG image: " + fileName);
			return old;
		}
		t.name = Path.GetFileName(fileName);
		return t;
	}

	public void RemoveUnitImage(int i) {
		unitImages[i] = null;
	}
}
