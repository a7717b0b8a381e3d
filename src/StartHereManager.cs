using UnityEngine;

// The indicator that points a new player at the first mission.
public class StartHereManager : MonoBehaviour {
}
