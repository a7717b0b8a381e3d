/*
 * Turns this transform in place while the chosen mouse button is dragged, easing localRotation
 * toward a quaternion target without ever moving the position.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Camera Look")]
public class SGT_CameraLook : SGT_Monobehaviour
{
	[SerializeField]
	private float rotationSpeed = 2500.0f;

	[SerializeField]
	private float rotationSmooth = 0.2f;
	
	[SerializeField]
	private bool rightClick = true;
	
	private Quaternion rotationTarget = Quaternion.identity;
	
	private float updateElapsed;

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
	
	public bool RightClick
	{
		set
		{
			rightClick = value;
		}
		
		get
		{
			return rightClick;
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
		rotationTarget = transform.localRotation;
	}

	public void Update()
	{
		var mouseKey = rightClick == true ? KeyCode.Mouse1 : KeyCode.Mouse0;
		
		// hotControl 0 means no IMGUI control has captured the mouse, so dragging a GUI slider
		// does not also turn the camera.
		if (Input.GetKey(mouseKey) && GUIUtility.hotControl == 0)
		{
			var rotationPitch = SGT_InputHelper.DragY * -rotationSpeed;
			var rotationYaw   = SGT_InputHelper.DragX *  rotationSpeed;
			
			rotationTarget *= Quaternion.Euler(rotationPitch, rotationYaw, 0.0f);
		}
		
		// Throttles the easing: after a step, the timer is set to 0.01 minus this frame's delta.
		// At 2 ms frames it goes 0.008, 0.006, down to 0, so it steps every fifth frame. At 16 ms
		// frames it stays negative and steps every frame.
		updateElapsed -= SGT_Helper.DeltaTime;
		
		if (updateElapsed <= 0.0f)
		{
			updateElapsed = 0.01f - SGT_Helper.DeltaTime;
			
			var rotationCurrent = transform.localRotation;
			
			if (SGT_Helper.Approximately(rotationCurrent, rotationTarget) == false)
			{
				transform.localRotation = Quaternion.Slerp(rotationCurrent, rotationTarget, rotationSmooth);
			}
		}
	}
}
