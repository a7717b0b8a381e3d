// Stand-in of the Space Graphics Toolkit's camera mover: only its speed, which the slider sets.
using UnityEngine;

public class SGT_CameraMove : MonoBehaviour
{
	[SerializeField]
	private float moveSpeed = 10.0f;

	public float MoveSpeed
	{
		set { moveSpeed = value; }
		get { return moveSpeed; }
	}
}
