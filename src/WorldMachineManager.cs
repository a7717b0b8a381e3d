using UnityEngine;

// The world machine's panel on the main menu.
public class WorldMachineManager : MonoBehaviour {
}
