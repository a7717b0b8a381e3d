using UnityEngine;

// This component makes this GameObject orbit around the parent (in local space).
[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Orbit")]
public class SGT_Orbit : SGT_Monobehaviour
{
	[SerializeField]
	private bool dirty;
	
	/// <summary>
	/// The position last written or read. It is serialized so that a moved transform is still
	/// detected after reload.
	/// </summary>
	[SerializeField]
	private Vector3 currentPosition;

	[SerializeField]
	private float orbitDistance;
	
	[SerializeField]
	private float orbitAngle;

	[SerializeField]
	private float orbitPeriod;

	public float OrbitDistance
	{
		set
		{
			// An equal value does not set dirty, so the transform is not rewritten.
			if (value != orbitDistance)
			{
				orbitDistance = value;
				dirty         = true;
			}
		}
		
		get
		{
			return orbitDistance;
		}
	}
	
	public float OrbitAngle
	{
		set
		{
			if (value != orbitAngle)
			{
				orbitAngle = value;
				dirty      = true;
			}
		}
		
		get
		{
			return orbitAngle;
		}
	}

	public float OrbitPeriod
	{
		set
		{
			// No dirty flag is needed. The period only matters while playing, and then Update
			// marks dirty every frame anyway.
			orbitPeriod = value;
		}
		
		get
		{
			return orbitPeriod;
		}
	}

	public override Object[] UndoTargets
	{
		get
		{
			return new Object[] { this, transform };
		}
	}

	public void Update()
	{
		// If the transform changes, overwrite the orbit component variables
		if (SGT_Helper.Approximately(transform.localPosition, currentPosition) == false)
		{
			RecalculateOrbit();
		}
		
		// The angle advances only while playing. In edit mode it changes only through the property
		// or by moving the object.
		if (Application.isPlaying == true && orbitPeriod != 0.0f)
		{
			orbitAngle += SGT_Helper.RadiansPerSecond(orbitPeriod) * Time.smoothDeltaTime;
			dirty       = true;
		}
		
		if (dirty == true)
		{
			UpdateOrbit();
		}
	}

	// Calculates correct orbitDistance and orbitAngle to get the current position.
	// You typically call this function after manually moving the object in the Unity Editor. (This is done automatically in the editor)
	public void RecalculateOrbit()
	{
		var position  = transform.localPosition;
		
		// The angle is in radians, measured from +z toward +x. (3, y, 4) gives distance 5 and an
		// angle of about 0.64.
		orbitDistance = new Vector2(position.x, position.z).magnitude;
		orbitAngle    = Mathf.Atan2(position.x, position.z);
		
		currentPosition = position;
	}

	// Call this method to update the orbit with new orbit values
	public void UpdateOrbit()
	{
		// y is kept from currentPosition, so the orbit stays in the local xz plane at the same
		// height.
		currentPosition.x = Mathf.Sin(orbitAngle) * orbitDistance;
		currentPosition.z = Mathf.Cos(orbitAngle) * orbitDistance;
		
		transform.localPosition = currentPosition;
		
		dirty = false;
	}
}
