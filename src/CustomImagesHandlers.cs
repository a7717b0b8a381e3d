using UnityEngine;

// The terraform panel's Custom Images button, and the file browser's answers for a slot.
public class CustomImagesHandlers : MonoBehaviour {
	public void OnClick() {
		if (UICamera.lastHit.transform.name == "CustomImagesButton") {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.CUSTOM_IMAGES;
		}
	}

	public static void OpenFile(string fileName) {
		GameSpace.instance.editMapGUI.OpenCustomImageFile(fileName);
	}

	public static void FileWindowClosed() {
		GameSpace.instance.editMapGUI.FileWindowCustomImageClosed();
	}
}
