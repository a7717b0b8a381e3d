using UnityEngine;

public class SystemManager : MonoBehaviour {
	public static SystemManager instance;

	// The star system being played, null when none.
	public string GUID;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
}
