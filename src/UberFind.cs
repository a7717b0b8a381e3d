/*
 * The public Find picks a parentless root, and the private overload searches below it depth-first,
 * so a match deep under an earlier child wins over a later sibling.
 */
using UnityEngine;

public class UberFind {
	// Finds a named object under a named root, inactive ones included.
	public static GameObject Find(string rootName, string name) {
		foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>()) {
			if (go.transform.parent == null && go.name == rootName) {
				// Returns after the first root with that name, even when it holds no match; other
				// roots sharing that name are not tried.
				return Find(go.transform, name);
			}
		}
		return null;
	}

	static GameObject Find(Transform t, string name) {
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (child.gameObject.name == name) {
				return child.gameObject;
			}
			GameObject found = Find(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
