// Stand-in of the Space Graphics Toolkit's gravity source: pulls toward its position with a
// strength that falls with the square of the distance.
using UnityEngine;

public class SGT_GravitySource : MonoBehaviour
{
	public float gravitySourceForce = 100.0f;

	public Vector3 ForceAtPoint(Vector3 point)
	{
		Vector3 offset = transform.position - point;
		float distanceSq = Mathf.Max(offset.sqrMagnitude, 1.0f);
		return offset.normalized * (gravitySourceForce / distanceSq);
	}
}
