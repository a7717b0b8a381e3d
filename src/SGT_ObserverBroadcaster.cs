/*
 * Holds the observer camera and sends it to this object and its children as ListenObserver. With
 * AlwaysUseMainCamera on, LateUpdate tracks Camera.main each frame through the Observer setter, so
 * a main camera switch triggers a broadcast. Find prefers a broadcaster's observer, then the given
 * camera, then Camera.main.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/Observer Broadcaster")]
public class SGT_ObserverBroadcaster : SGT_Monobehaviour
{
	[SerializeField]
	private bool alwaysUseMainCamera;

	[SerializeField]
	private Camera observer;
	
	

	public bool AlwaysUseMainCamera
	{
		set
		{
			alwaysUseMainCamera = value;
		}

		get
		{
			return alwaysUseMainCamera;
		}
	}
	
	public Camera Observer
	{
		set
		{
			if (value != observer)
			{
				observer = value;
				
				Broadcast();
			}
		}

		get
		{
			return observer;
		}
	}

	public override Object[] UndoTargets
	{
		get
		{
			return new Object[] { this };
		}
	}
	
	public void LateUpdate()
	{
		if (alwaysUseMainCamera == true)
		{
			var mainCamera = Camera.main;
			
			if (observer != mainCamera)
			{
				Observer = mainCamera;
			}
		}
	}

	public void Broadcast()
	{
		if (observer != null)
		{
			BroadcastMessage("ListenObserver", observer, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public static Camera Find(GameObject root, Camera current)
	{
		var result = SGT_Helper.GetComponentUpwards<SGT_ObserverBroadcaster>(root);
		
		// A found broadcaster wins even when its observer is null.
		if (result != null) return result.Observer;
		
		return current != null ? current : Camera.main;
	}
}
