/*
 * Orbits this transform around centre using Euler angles. Mouse drags change the pitch and yaw
 * targets and zoom changes the target distance. Both are eased with SmoothDamp, whose velocities
 * persist between frames. When anything differs from its target, the transform is moved to centre,
 * given the current angles and pushed back along its local -Z so it faces centre. In edit mode the
 * current values jump straight to the targets.
 */
using UnityEngine;

// This component allows you to orbit the camera around a point
[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Camera Orbit")]
public class SGT_CameraOrbit : SGT_Monobehaviour
{
	[SerializeField]
	private Vector3 centre;
	
	[SerializeField]
	private Vector3 rotationTarget;
	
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
	
	/// <summary>
	/// This field is not serialized; AwakeAgain copies rotationTarget into it so the orbit starts
	/// at the stored angles.
	/// </summary>
	private Vector3 rotationCurrent;
	
	private Vector3 rotationVelocity;
	
	private float distanceCurrent;
	
	private float distanceVelocity;

	public Vector3 Centre
	{
		set
		{
			centre = value;
		}
		
		get
		{
			return centre;
		}
	}
	
	public Vector3 RotationTarget
	{
		set
		{
			rotationTarget = value;
		}
		
		get
		{
			return rotationTarget;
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

	public void AwakeAgain()
	{
		distanceCurrent = distanceTarget;
		rotationCurrent = rotationTarget;
	}

	public void Update()
	{
		// The transform is rewritten only while rotation or distance is still approaching its
		// target.
		var recalculateRotation = false;
		
		if (Input.GetKey(KeyCode.Mouse0) && GUIUtility.hotControl == 0)
		{
			// Vertical drag changes pitch (x) and horizontal drag changes yaw (y), while z keeps
			// whatever value was set.
			rotationTarget.x -= SGT_InputHelper.DragY * rotationSpeed;
			rotationTarget.y += SGT_InputHelper.DragX * rotationSpeed;
		}

		// The step shrinks near distanceMin: at distance 11 with min 1, Zoom 0.1 and speed 1, it
		// subtracts 0.1 × 11 = 1.1.
		distanceTarget -= SGT_InputHelper.Zoom * (1.0f + distanceTarget - distanceMin) * distanceSpeed;
		// Clamping pitch to ±90 degrees stops the camera passing over the poles and flipping.
		rotationTarget.x = Mathf.Clamp(rotationTarget.x, -90.0f, 90.0f);
		distanceTarget = Mathf.Clamp(distanceTarget, distanceMin, distanceMax);
			
		if (SGT_Helper.Approximately(rotationCurrent, rotationTarget) == false)
		{
			recalculateRotation = true;
			
			if (Application.isPlaying == false)
			{
				rotationCurrent = rotationTarget;
			}
		}
		
		if (Mathf.Approximately(distanceCurrent, distanceTarget) == false)
		{
			recalculateRotation = true;
			
			if (Application.isPlaying == false)
			{
				distanceCurrent = distanceTarget;
			}
		}
			
		if (recalculateRotation == true)
		{
			// Yaw is never wrapped, so after several turns the target may reach 720, and the
			// smoothing follows the numeric gap rather than the short way round.
			rotationCurrent.x = Mathf.SmoothDamp(rotationCurrent.x, rotationTarget.x, ref rotationVelocity.x, rotationSmooth, Mathf.Infinity, SGT_Helper.DeltaTime);
			rotationCurrent.y = Mathf.SmoothDamp(rotationCurrent.y, rotationTarget.y, ref rotationVelocity.y, rotationSmooth, Mathf.Infinity, SGT_Helper.DeltaTime);
			
			distanceCurrent = Mathf.SmoothDamp(distanceCurrent, distanceTarget, ref distanceVelocity, distanceSmooth, Mathf.Infinity, SGT_Helper.DeltaTime);
			
			transform.localPosition = centre;
			transform.localEulerAngles = rotationCurrent;
			transform.Translate(0.0f, 0.0f, -distanceCurrent);
		}
	}
}
