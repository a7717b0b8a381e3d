using System.Collections.Generic;
using UnityEngine;

// The editor's tools: the edit mode and the selected units.
public class TerraformCommandCenter : MonoBehaviour {
	public enum EDIT_MODE { TERRAIN, UNIT, UNIT_SETTINGS, TECH_SETTINGS, SCRIPTS, CUSTOM_IMAGES, CUSTOM_CHARACTERS, CUSTOM_SOUNDS, CONVERSATION_EDITOR }

	public EDIT_MODE editMode = EDIT_MODE.TERRAIN;
	public List<UnitManager> selectedUnits = new List<UnitManager>();
	// A unit that replaces the selection: the windows first see the old selection cleared.
	private UnitManager pendingSelection;

	public void ClearSelectedUnits() {
		selectedUnits.Clear();
	}

	// In UNIT mode a click on a unit selects it; with shift held it joins the selection.
	void Update() {
		if (pendingSelection != null) {
			selectedUnits.Add(pendingSelection);
			pendingSelection = null;
		}
		if (editMode != EDIT_MODE.UNIT || !Input.GetMouseButtonDown(0) || UICamera.hoveredObject != null) {
			return;
		}
		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition));
		foreach (RaycastHit h in hits) {
			UnitManager unit = h.collider.GetComponent<UnitManager>();
			if (unit != null) {
				if (Input.GetKey(KeyCode.LeftShift) || selectedUnits.Count == 0) {
					if (!selectedUnits.Contains(unit)) {
						selectedUnits.Add(unit);
					}
				} else if (selectedUnits.Count > 1 || selectedUnits[0] != unit) {
					ClearSelectedUnits();
					pendingSelection = unit;
				}
				return;
			}
		}
	}
}
