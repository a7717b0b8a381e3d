// Stand-in of the Unity engine (UnityEngine): the scene, the frame loop the host calls, time,
// input, the screen, the application, logging and the web. Nothing draws pixels: what a user would
// see is printed by the host from Engine.TakeOutput and GUI.drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> toDestroy = new List<Object>();
		static bool building;
		static string pendingLevel;
		static GameObject lastPointed;

		// Lines for the host to print: logs, sounds, opened addresses, level loads.
		static List<string> output = new List<string>();
		// The host's builders of the scenes it knows, by level name.
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static bool quit;

		public static void Print(string line) { lock (output) output.Add(line); }

		public static List<string> TakeOutput()
		{
			lock (output) { List<string> lines = new List<string>(output); output.Clear(); return lines; }
		}

		public static List<GameObject> AllObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) all.AddRange(Hierarchy(root));
			return all;
		}

		internal static List<GameObject> Hierarchy(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) list.AddRange(Hierarchy(child.gameObject));
			return list;
		}

		public static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		// Runs a builder with Awake held back until the scene is whole, as a scene asset loads.
		public static void LoadScene(string level)
		{
			foreach (GameObject root in roots.ToArray()) Remove(root);
			coroutines.Clear();
			Application.loadedLevelName = level;
			Print("level: " + level);
			Action builder;
			building = true;
			try { if (scenes.TryGetValue(level, out builder)) builder(); }
			finally { building = false; }
			foreach (GameObject root in roots.ToArray()) Wake(root);
		}

		internal static void Added(Component c)
		{
			if (!building && c.gameObject.activeInHierarchy) Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Call(c, "Awake", null);
			if (!(c is Behaviour) || ((Behaviour)c).enabled) Call(c, "OnEnable", null);
		}

		internal static void Wake(GameObject go)
		{
			if (building) return;
			foreach (GameObject o in Hierarchy(go))
			{
				if (!o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToArray())
				{
					if (!c.awoken) Awake(c);
					else if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnEnable", null);
				}
			}
		}

		internal static void Sleep(GameObject go)
		{
			foreach (GameObject o in Hierarchy(go))
				foreach (Component c in o.components.ToArray())
					if (c.awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable", null);
		}

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		// Calls a message method by name, with or without its one argument, where the component has it.
		public static void Call(Component c, string method, object arg)
		{
			Type t = c.GetType();
			string key = t.FullName + ":" + method;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type s = t; s != null && m == null; s = s.BaseType)
				{
					foreach (MethodInfo mi in s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == method && mi.GetParameters().Length <= 1) { m = mi; break; }
					}
				}
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}

		// As Unity does with an exception a component throws: logged, and the frame goes on.
		static void LogException(Exception e) { Print("exception: " + e.GetType().Name + ": " + e.Message); }

		internal static void Step(Coroutine co)
		{
			if (co.done) return;
			bool more = false;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); }
			if (!more) { co.done = true; return; }
			co.waitFor = co.routine.Current;
			co.resumeAt = co.waitFor is WaitForSeconds ? Time.time + ((WaitForSeconds)co.waitFor).seconds : Time.time;
		}

		// null or a number: the next frame; WaitForSeconds: once its time has passed; WWW: once done.
		static bool Ready(Coroutine co)
		{
			return Time.time >= co.resumeAt - 1e-4f && (!(co.waitFor is WWW) || ((WWW)co.waitFor).isDone);
		}

		public static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			if (go == null) return original.ShallowCopy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(go, null, map);
			copy.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (!(kv.Value is Component)) continue;
				for (Type t = kv.Value.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object v = f.GetValue(kv.Value) as Object;
						Object to;
						if (v != null && f.Name != "gameObject" && map.TryGetValue(v, out to)) f.SetValue(kv.Value, to);
					}
				}
			}
			Wake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(go.name);
			copy.layer = go.layer;
			copy.tag = go.tag;
			copy.activeSelf = go.activeSelf;
			copy.components.Clear();
			map[go] = copy;
			foreach (Component c in go.components)
			{
				Component cc = (Component)c.ShallowCopy();
				cc.gameObject = copy;
				cc.awoken = cc.started = false;
				if (cc is Transform) { Transform t = (Transform)cc; t.children = new List<Transform>(); t.parentTransform = null; copy.transform = t; }
				copy.components.Add(cc);
				map[c] = cc;
			}
			// With no parent given, the top copy goes under the original's parent; Unity's
			// Instantiate without a parent puts the copy at the scene root.
			if (parent != null) copy.transform.parent = parent;
			else copy.transform.parent = go.transform.parent;
			foreach (Transform child in go.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static void Destroy(Object o)
		{
			if (o == null || o.destroyed) return;
			toDestroy.Add(o);
		}

		static void Remove(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				// Only OnDestroy is called: unlike Unity, an active, enabled behaviour gets no
				// OnDisable before it is destroyed, whether here or when a scene load clears the
				// old objects.
				foreach (GameObject g in Hierarchy(go))
					foreach (Component c in g.components.ToArray()) if (c.awoken) Call(c, "OnDestroy", null);
				foreach (GameObject g in Hierarchy(go)) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				else roots.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp.awoken) Call(comp, "OnDestroy", null);
				comp.gameObject.components.Remove(comp);
			}
			o.destroyed = true;
		}

		static void Each(string method)
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!c.awoken || c.destroyed || (c is Behaviour && !((Behaviour)c).enabled)) continue;
					if (method == "Start") { if (c.started) continue; c.started = true; }
					Call(c, method, null);
				}
			}
		}

		// One frame, in Unity's order.
		public static void Frame()
		{
			GameObject pointed = Physics.pointed != null && Physics.pointed.activeInHierarchy ? Physics.pointed : null;
			if (pointed != lastPointed)
			{
				if (lastPointed) lastPointed.SendMessage("OnMouseExit");
				if (pointed) pointed.SendMessage("OnMouseEnter");
				lastPointed = pointed;
			}
			Each("Start");
			Each("FixedUpdate");
			// Rigidbodies only fall and move by their velocity, one fixed step per frame; there
			// are no collisions or drag as in Unity's physics.
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.useGravity) rb.velocity += Physics.gravity * Time.fixedDeltaTime;
				rb.transform.position = rb.transform.position + rb.velocity * Time.fixedDeltaTime;
			}
			Each("Update");
			foreach (Coroutine co in coroutines.ToArray())
			{
				// A coroutine whose object is inactive just waits and resumes once the object is
				// active again; in Unity, deactivating the object stops its coroutines for good.
				if (!co.done && co.owner && co.owner.gameObject.activeInHierarchy && Ready(co)) Step(co);
			}
			coroutines.RemoveAll(delegate(Coroutine co) { return co.done || !co.owner; });
			Each("LateUpdate");
			GUI.BeginFrame();
			Each("OnGUI");
			GUI.EndFrame();
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Remove(o);
			}
			Input.EndFrame();
			Time.frameCount++;
			Time.time += Time.deltaTime;
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void RequestLevel(string level) { pendingLevel = level; }
	}

	public static class Resources
	{
		// Every object of the type, inactive ones included.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			// Only objects in the scene's trees are found; Unity's version also returns loaded
			// assets such as prefabs.
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go is T) found.Add(go as T);
				foreach (Component c in go.components) if (c is T) found.Add(c as T);
			}
			return found.ToArray();
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame advances time by exactly 1/30 second; Unity measures each frame's real
		/// length.
		/// </summary>
		public static float deltaTime = 1f / 30f;
		public static float fixedDeltaTime = 1f / 30f;
		public static float smoothDeltaTime = 1f / 30f;
		public static float time;
		public static int frameCount;
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName = string.Empty;
		public static bool isPlaying = true;
		public static bool isEditor = false;

		public static void LoadLevel(string level) { Engine.RequestLevel(level); }
		public static void Quit() { Engine.quit = true; Engine.Print("quit"); }
		public static void OpenURL(string url) { Engine.Print("url: " + url); }

		public static string persistentDataPath
		{
			// Unity builds this path from the company and product names; here it is a fixed folder
			// under HOME, or under the working folder when HOME is unset.
			get { return System.IO.Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".local/share/game"); }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("log: " + message); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen;

		public static Resolution currentResolution
		{
			get { Resolution r = new Resolution(); r.width = 1920; r.height = 1080; r.refreshRate = 60; return r; }
		}

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static int graphicsShaderLevel = 30;
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
		public static int GetQualityLevel() { return 0; }
	}

	public enum KeyCode
	{
		/// <summary>
		/// Values follow this order only, while Unity's KeyCode gives each key its own number
		/// (Backspace is 8), so a key cast from a number differs.
		/// </summary>
		None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2
	}

	// Input is what the host set for this frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static Vector2 mouseScrollDelta;
		public static Vector2 mouseDelta;
		internal static bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		public static bool GetMouseButton(int b) { return buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return buttonsDown[b]; }
		public static bool GetMouseButtonUp(int b) { return buttonsUp[b]; }

		public static bool GetKey(KeyCode k) { return k >= KeyCode.Mouse0 ? buttons[k - KeyCode.Mouse0] : keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return k >= KeyCode.Mouse0 ? buttonsDown[k - KeyCode.Mouse0] : keysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return k >= KeyCode.Mouse0 ? buttonsUp[k - KeyCode.Mouse0] : keysUp.Contains(k); }
		public static bool GetKey(string k) { return GetKey(Parse(k)); }
		public static bool GetKeyDown(string k) { return GetKeyDown(Parse(k)); }
		public static bool GetKeyUp(string k) { return GetKeyUp(Parse(k)); }

		public static float GetAxis(string axis)
		{
			if (axis == "Mouse X") return mouseDelta.x;
			if (axis == "Mouse Y") return mouseDelta.y;
			if (axis == "Mouse ScrollWheel") return mouseScrollDelta.y;
			// Unknown axes read 0 here and mouse axes are plain position changes; Unity reads the
			// axes set in its input manager, scales them by sensitivity and throws on an unknown
			// name.
			return 0f;
		}

		public static void ResetInputAxes() { mouseDelta = new Vector2(0, 0); mouseScrollDelta = new Vector2(0, 0); }

		public static KeyCode Parse(string name)
		{
			// Enum names in any case parse and anything else becomes None, which never reads as
			// held; Unity's string overloads take names such as "left shift" and throw on an
			// unknown one.
			try { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
			catch (ArgumentException) { return KeyCode.None; }
		}

		// For the host: a key held from now on, or let go.
		public static void SetKey(KeyCode k, bool held)
		{
			if (k >= KeyCode.Mouse0) { SetButton(k - KeyCode.Mouse0, held); return; }
			if (held && keys.Add(k)) keysDown.Add(k);
			if (!held && keys.Remove(k)) keysUp.Add(k);
		}

		public static void SetButton(int b, bool held)
		{
			if (held && !buttons[b]) buttonsDown[b] = true;
			if (!held && buttons[b]) buttonsUp[b] = true;
			buttons[b] = held;
		}

		public static void MoveMouse(float x, float y)
		{
			mouseDelta = new Vector2(mouseDelta.x + x - mousePosition.x, mouseDelta.y + y - mousePosition.y);
			mousePosition = new Vector3(x, y, 0);
		}

		internal static void EndFrame()
		{
			keysDown.Clear(); keysUp.Clear();
			for (int i = 0; i < 3; i++) { buttonsDown[i] = false; buttonsUp[i] = false; }
			mouseDelta = new Vector2(0, 0);
			mouseScrollDelta = new Vector2(0, 0);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Transform transform;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		// The object the host points the mouse at.
		public static GameObject pointed;

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			// The ray is ignored: the only possible hit is the object the host points at, if it is
			// active and has a collider; Unity tests the ray against every collider.
			if (pointed == null || !pointed.activeInHierarchy || pointed.GetComponent<Collider>() == null) return new RaycastHit[0];
			RaycastHit h = new RaycastHit();
			h.collider = pointed.GetComponent<Collider>();
			h.transform = pointed.transform;
			return new RaycastHit[] { h };
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WWWForm
	{
		internal System.Collections.Specialized.NameValueCollection fields = new System.Collections.Specialized.NameValueCollection();
		public void AddField(string name, string value) { fields.Add(name, value); }
	}

	// Posts the form over HTTP on a thread; a coroutine that yields it waits until it is done.
	public class WWW
	{
		public static int pending;
		volatile bool finished;
		public string text = string.Empty;
		public string error;

		public WWW(string url, WWWForm form)
		{
			System.Threading.Interlocked.Increment(ref pending);
			System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
			{
				try
				{
					using (System.Net.WebClient client = new System.Net.WebClient())
					{
						text = System.Text.Encoding.UTF8.GetString(client.UploadValues(url, "POST", form.fields));
					}
				}
				catch (Exception e) { error = e.Message; }
				finished = true;
				System.Threading.Interlocked.Decrement(ref pending);
			});
		}

		public bool isDone { get { return finished; } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
}
