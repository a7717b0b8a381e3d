using System.Collections.Generic;
using UnityEngine;

// The map's eight custom characters of the conversation: an image and a name each.
public class CustomCharacters {
	public const int CHARACTER_COUNT = 8;

	private List<Texture2D> images = new List<Texture2D>();
	// null where a character has no name.
	private List<string> names = new List<string>();

	public CustomCharacters() {
		for (int i = 0; i < CHARACTER_COUNT; i++) {
			images.Add(null);
			names.Add(null);
		}
	}

	public List<Texture2D> GetCharacterImages() {
		return images;
	}

	public List<string> GetCharacterNames() {
		return names;
	}

	public void LoadCharacterImage(int i, string fileName) {
		images[i] = CustomImages.LoadPNG(fileName, images[i]);
	}

	public void RemoveCharacterImage(int i) {
		images[i] = null;
	}
}
