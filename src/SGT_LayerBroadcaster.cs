/*
 * Keeps a layer number and applies it to this game object and its children whenever the value
 * changes or Broadcast runs. Find gets a broadcaster through SGT_Helper.GetComponentUpwards, and
 * FindAndSet gives one object that layer.
 */
using UnityEngine;

[AddComponentMenu("Space Graphics Toolkit/Layer Broadcaster")]
[ExecuteInEditMode]
public class SGT_LayerBroadcaster : SGT_Monobehaviour
{
	[SerializeField]
	private int layer;

	

	public int Layer
	{
		set
		{
			if (value != layer)
			{
				layer = value;
				
				Broadcast();
			}
		}

		get
		{
			return layer;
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
		SGT_Helper.SetLayerRecursively(gameObject, layer);
	}
	
	public static int Find(GameObject current)
	{
		var result = SGT_Helper.GetComponentUpwards<SGT_LayerBroadcaster>(current);
		
		// With no broadcaster found, the object's own layer is returned, so FindAndSet leaves it
		// unchanged.
		return result != null ? result.Layer : current.layer;
	}
	
	public static void FindAndSet(GameObject current)
	{
		SGT_Helper.SetLayer(current, Find(current));
	}
}
