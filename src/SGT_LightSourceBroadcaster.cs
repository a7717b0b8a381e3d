/*
 * Holds a light source and passes it through Unity's BroadcastMessage to this object and its
 * children as ListenLightSource. Receivers without that method are skipped. Find returns a found
 * broadcaster's source, or the caller's default.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Light Source Broadcaster")]
public class SGT_LightSourceBroadcaster : SGT_Monobehaviour
{
	[SerializeField]
	private GameObject lightSource;
	
	

	public GameObject LightSource
	{
		set
		{
			// Assigning the current source again sends no message.
			if (value != lightSource)
			{
				lightSource = value;
				
				Broadcast();
			}
		}

		get
		{
			return lightSource;
		}
	}

	public override Object[] UndoTargets
	{
		get
		{
			return new Object[] { this };
		}
	}
	
	public void Broadcast()
	{
		// A null source is never sent, so clearing the field sends nothing.
		if (lightSource != null)
		{
			BroadcastMessage("ListenLightSource", lightSource, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static GameObject Find(GameObject current, GameObject defaultLightSource)
	{
		var result = SGT_Helper.GetComponentUpwards<SGT_LightSourceBroadcaster>(current);
		
		return result != null ? result.LightSource : defaultLightSource;
	}
}
