// Stand-in of the NGUI plug-in: the label, the camera's hit and hover state, and SetActive.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UICamera : MonoBehaviour
{
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;

	// For the host: clicks an object as NGUI does, sending it OnClick.
	public static void Click(GameObject go)
	{
		lastHit = new RaycastHit();
		lastHit.transform = go.transform;
		lastHit.collider = go.GetComponent<Collider>();
		go.SendMessage("OnClick");
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}
}
