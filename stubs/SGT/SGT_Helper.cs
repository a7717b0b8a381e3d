// Stand-in of the Space Graphics Toolkit's helpers: the members the SGT_ components call.
using UnityEngine;

public static class SGT_Helper
{
	public static float DeltaTime { get { return Time.deltaTime; } }

	public static bool Approximately(Vector3 a, Vector3 b)
	{
		return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
	}

	public static bool Approximately(Quaternion a, Quaternion b)
	{
		return Mathf.Approximately(Mathf.Abs(Quaternion.Dot(a, b)), 1.0f);
	}

	// One turn (2 pi radians) per period.
	public static float RadiansPerSecond(float period)
	{
		return period != 0.0f ? (Mathf.PI * 2.0f) / period : 0.0f;
	}

	public static Vector3 NewVector3(float xyz)
	{
		return new Vector3(xyz, xyz, xyz);
	}

	public static void SetLayer(GameObject gameObject, int layer)
	{
		if (gameObject != null && gameObject.layer != layer) gameObject.layer = layer;
	}

	public static void SetLayerRecursively(GameObject gameObject, int layer)
	{
		if (gameObject == null) return;
		SetLayer(gameObject, layer);
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			SetLayerRecursively(gameObject.transform.GetChild(i).gameObject, layer);
		}
	}

	// The nearest component of that type on the object or up its parents.
	public static T GetComponentUpwards<T>(GameObject gameObject) where T : Component
	{
		for (Transform t = gameObject != null ? gameObject.transform : null; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}

	public static GameObject CreateGameObject(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		if (parent != null)
		{
			child.transform.parent = parent.transform;
			child.layer = parent.layer;
		}
		return child;
	}

	public static Material CreateMaterial(string shaderName, int renderQueue)
	{
		Material material = new Material(Shader.Find(shaderName));
		material.renderQueue = renderQueue;
		return material;
	}

	public static Material CreateMaterial(Material source)
	{
		return source != null ? new Material(source) : null;
	}

	public static void SetRenderQueue(Material material, int renderQueue)
	{
		if (material != null) material.renderQueue = renderQueue;
	}

	public static void DestroyObject(Object o)
	{
		if (o != null) Object.Destroy(o);
	}

	public static void DestroyGameObject(GameObject gameObject)
	{
		if (gameObject != null) Object.Destroy(gameObject);
	}

	public static void Enable(Renderer renderer)
	{
		if (renderer != null) renderer.enabled = true;
	}

	public static void Disable(Renderer renderer)
	{
		if (renderer != null) renderer.enabled = false;
	}

	// Only the editor draws wireframes and hides objects from its lists; the stand-in has neither.
	public static void HideWireframe(Renderer renderer)
	{
	}

	public static void HideGameObject(GameObject gameObject)
	{
	}
}
