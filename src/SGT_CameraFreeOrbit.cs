/*
 * Orbits this transform around centre, holding the rotation as a quaternion so mouse drags turn it
 * about its own axes. Each Update folds drag and zoom input into rotationTarget and
 * distanceTarget. It raises recalculateOrbit when the rotation, the targets or centre disagree
 * with the current state. When the flag is up, it rebuilds the pose around centre.
 */
using UnityEngine;

// This component allows you to orbit the camera around a point
[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Camera Free Orbit")]
public class SGT_CameraFreeOrbit : SGT_Monobehaviour
{
	[SerializeField]
	private Vector3 centre;
	
	/// <summary>
	/// Holds the last localRotation seen by Update, and a mismatch means the rotation changed since
	/// then. The Slerp below also causes a mismatch, because it never writes this field.
	/// </summary>
	[SerializeField]
	private Quaternion rotationExpected;
	
	[SerializeField]
	private float rotationSpeed = 2500.0f;
	
	[SerializeField]
	private float rotationSmooth = 0.1f;
	
	[SerializeField]
	private float distanceTarget = 100.0f;
	
	[SerializeField]
	private float distanceMin = 1.0f;
	
	[SerializeField]
	private float distanceMax = 1000.0f;
	
	[SerializeField]
	private float distanceSpeed = 1.0f;
	
	[SerializeField]
	private float distanceSmooth = 0.1f;
	
	private Quaternion rotationTarget = Quaternion.identity;
	
	private float distanceCurrent;
	
	private float distanceVelocity;
	
	/// <summary>
	/// The Centre setter and Update's checks set this flag, and Update clears it at the end of
	/// every frame.
	/// </summary>
	private bool recalculateOrbit;
	
	public Vector3 Centre
	{
		set
		{
			if (value != centre)
			{
				centre = value;
				recalculateOrbit = true;
			}
		}
		
		get
		{
			return centre;
		}
	}
	
	public float RotationSpeed
	{
		set
		{
			rotationSpeed = value;
		}
		
		get
		{
			return rotationSpeed;
		}
	}
	
	public float RotationSmooth
	{
		set
		{
			rotationSmooth = value;
		}
		
		get
		{
			return rotationSmooth;
		}
	}
	
	public float DistanceTarget
	{
		set
		{
			distanceTarget = value;
		}
		
		get
		{
			return distanceTarget;
		}
	}
	
	public float DistanceMin
	{
		set
		{
			distanceMin = value;
		}
		
		get
		{
			return distanceMin;
		}
	}
	
	public float DistanceMax
	{
		set
		{
			distanceMax = value;
		}
		
		get
		{
			return distanceMax;
		}
	}
	
	public float DistanceSpeed
	{
		set
		{
			distanceSpeed = value;
		}
		
		get
		{
			return distanceSpeed;
		}
	}
	
	public float DistanceSmooth
	{
		set
		{
			distanceSmooth = value;
		}
		
		get
		{
			return distanceSmooth;
		}
	}

	public override Object[] UndoTargets
	{
		get
		{
			return new Object[] { this };
		}
	}

	/// <summary>
	/// Seeds the smoothed distance and the rotation target from the current state, so the next
	/// Update does not ease toward older values.
	/// </summary>
	public void AwakeAgain()
	{
		distanceCurrent = distanceTarget;
		rotationTarget = transform.localRotation;
	}

	public void Update()
	{
		if (Input.GetKey(KeyCode.Mouse0) && GUIUtility.hotControl == 0)
		{
			var rotationPitch = SGT_InputHelper.DragY * -rotationSpeed;
			var rotationYaw   = SGT_InputHelper.DragX *  rotationSpeed;
			
			// Post-multiplying applies pitch and yaw about the target's own axes, so repeated
			// drags can also build up roll.
			rotationTarget *= Quaternion.Euler(rotationPitch, rotationYaw, 0.0f);
		}

		// The zoom step scales with the distance above distanceMin. With Zoom 0.1, min 1 and speed
		// 1, a distance of 100 loses 0.1 × 100 = 10 and becomes 90, while a distance of 1 loses
		// only 0.1.
		distanceTarget -= SGT_InputHelper.Zoom * (1.0f + distanceTarget - distanceMin) * distanceSpeed;
		rotationTarget.x = Mathf.Clamp(rotationTarget.x, -90.0f, 90.0f);
		distanceTarget = Mathf.Clamp(distanceTarget, distanceMin, distanceMax);
			
		var rotationCurrent = transform.localRotation;
		
		if (SGT_Helper.Approximately(rotationExpected, rotationCurrent) == false)
		{
			rotationExpected = rotationCurrent;
			recalculateOrbit = true;
			
			// In edit mode a rotation set from outside becomes the target, so the component does
			// not pull it back.
			if (Application.isPlaying == false)
			{
				rotationTarget = rotationCurrent;
			}
		}
		
		if (SGT_Helper.Approximately(rotationCurrent, rotationTarget) == false)
		{
			recalculateOrbit = true;
		}
		
		if (Mathf.Approximately(distanceCurrent, distanceTarget) == false)
		{
			recalculateOrbit = true;
			
			if (Application.isPlaying == false)
			{
				distanceCurrent = distanceTarget;
			}
		}
			
		if (recalculateOrbit == true)
		{
			// Eases the distance, then rebuilds the pose. The position goes to centre, the
			// rotation moves rotationSmooth of the way to the target as a fixed per-frame
			// fraction, and Translate moves along local -Z by distanceCurrent so the camera faces
			// centre.
			distanceCurrent = Mathf.SmoothDamp(distanceCurrent, distanceTarget, ref distanceVelocity, distanceSmooth, Mathf.Infinity, SGT_Helper.DeltaTime);
			transform.localPosition = centre;
			transform.localRotation = Quaternion.Slerp(rotationCurrent, rotationTarget, rotationSmooth);
			transform.Translate(0.0f, 0.0f, -distanceCurrent);
		}
		
		recalculateOrbit = false;
	}
}
