using UnityEngine;

// The build panel's buttons.
public class BuildHandlers : MonoBehaviour {
	// Puts each unit's cost and limit on its build label ("cost / limit", "-" when unlimited).
	public static void UpdateBuildLabels() {
		foreach (string unitName in UnitSettings.UNIT_NAMES) {
			GameObject go = UberFind.Find("UI Root (2D)", unitName + "BuildLabel");
			if (go != null) {
				int limit = UnitSettings.GetUnitLimit(unitName);
				go.GetComponent<UILabel>().text = UnitSettings.GetUnitCost(unitName, 0) + " / " + (limit < 0 ? "-" : limit.ToString());
			}
		}
	}
}
