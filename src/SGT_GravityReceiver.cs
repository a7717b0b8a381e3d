/*
 * Each physics step, gathers gravity sources through SGT_CachedFind and adds each one's
 * ForceAtPoint at this object's world position to the rigidbody. ForceMode.Acceleration makes the
 * pull independent of the body's mass.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Gravity Receiver")]
public class SGT_GravityReceiver : SGT_Monobehaviour
{
	public enum GravityType
	{
		Single,
		Multiple
	}
	
	[SerializeField]
	private SGT_GravitySource[] gravitySources;

	[SerializeField]
	private GravityType type = SGT_GravityReceiver.GravityType.Multiple;

	public GravityType Type
	{
		set
		{
			type = value;
		}
		
		get
		{
			return type;
		}
	}

	public override Object[] UndoTargets
	{
		get
		{
			return new Object[] { this };
		}
	}

	public void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

	public void FixedUpdate()
	{
		// Without a rigidbody, no sources are looked up.
		if (rigidbody != null)
		{
			gravitySources = SGT_CachedFind<SGT_GravitySource>.All(1.0f);
			
			foreach (var gravitySource in gravitySources)
			{
				rigidbody.AddForce(gravitySource.ForceAtPoint(transform.position), ForceMode.Acceleration);
			}
		}
	}
}
