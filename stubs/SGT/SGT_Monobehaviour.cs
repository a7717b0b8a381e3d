// Stand-in of the Space Graphics Toolkit's base class: runs the components' awake and destroy steps.
using System.Collections.Generic;
using UnityEngine;

public abstract class SGT_Monobehaviour : MonoBehaviour
{
	static Dictionary<int, SGT_Monobehaviour> alive = new Dictionary<int, SGT_Monobehaviour>();

	// Copied with the component, so a copy knows what it was copied from.
	[SerializeField]
	private int sgtInstanceID;

	public abstract Object[] UndoTargets { get; }

	public void Awake()
	{
		SGT_Monobehaviour source;
		if (sgtInstanceID == 0)
		{
			Engine.Call(this, "AwakeOriginal", null);
		}
		else if (alive.TryGetValue(sgtInstanceID, out source) && source)
		{
			Engine.Call(this, "AwakeDuplicate", null);
		}
		else
		{
			Engine.Call(this, "AwakeInstance", null);
		}
		sgtInstanceID = GetInstanceID();
		alive[sgtInstanceID] = this;
		Engine.Call(this, "AwakeAgain", null);
	}

	public void OnDestroy()
	{
		alive.Remove(GetInstanceID());
		Engine.Call(this, "DestroyInstance", null);
	}
}
