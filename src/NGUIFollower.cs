using UnityEngine;

// Keeps its object at its target's position.
public class NGUIFollower : MonoBehaviour {
	public Transform target;

	void LateUpdate() {
		if (target != null) {
			transform.position = target.position;
		}
	}
}
