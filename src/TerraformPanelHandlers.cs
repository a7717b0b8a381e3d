/*
 * Turns a click on one of the terraform panel's buttons into an edit mode: OnClick reads the name
 * of the object NGUI's camera last hit and sets the command center's mode to match.
 */
using UnityEngine;

// The terraform panel's buttons: each opens its window of the editor.
public class TerraformPanelHandlers : MonoBehaviour {
	public void OnClick() {
		TerraformCommandCenter tcc = GameSpace.instance.commandCenter.terraformCommandCenter;
		// Buttons are told apart only by object name, so renaming one in the scene silently stops
		// it from working.
		string name = UICamera.lastHit.transform.name;
		// A name not listed here leaves the mode as it was.
		if (name == "TerrainButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.TERRAIN;
		} else if (name == "UnitButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;
		} else if (name == "UnitSettingsButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.UNIT_SETTINGS;
		} else if (name == "TechSettingsButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.TECH_SETTINGS;
		} else if (name == "ScriptsButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.SCRIPTS;
		} else if (name == "CustomCharactersButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.CUSTOM_CHARACTERS;
		} else if (name == "CustomSoundsButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.CUSTOM_SOUNDS;
		} else if (name == "ConversationButton") {
			tcc.editMode = TerraformCommandCenter.EDIT_MODE.CONVERSATION_EDITOR;
		}
	}
}
