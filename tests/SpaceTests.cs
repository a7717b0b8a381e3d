/*
 * Loads the Space scene in a fresh HOME and drives it with simulated mouse drags, scroll and
 * frames. It then checks the camera rigs, moon orbits and gravity, the broadcasters that pass
 * layer, light source and observer to children, the skysphere and the move-speed slider. The last
 * test checks Quaternion and SmoothDamp maths on its own.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Records what a broadcaster passes to ListenLightSource and ListenObserver, so the test can
/// compare it.
/// </summary>
public class Listener : MonoBehaviour
{
	public GameObject light;
	public Camera observer;
	public void ListenLightSource(GameObject l) { light = l; }
	public void ListenObserver(Camera c) { observer = c; }
}

public class SpaceTests
{
	static GameObject Space()
	{
		World.NewHome();
		World.Load("Space");
		return World.Find("Main Camera");
	}

	/// <summary>
	/// Moves the mouse by dx, dy from its current place, with the button held for one frame only.
	/// </summary>
	static void Drag(float dx, float dy, int button)
	{
		Input.SetButton(button, true);
		Input.MoveMouse(Input.mousePosition.x + dx, Input.mousePosition.y + dy);
		Engine.Frame();
		Input.SetButton(button, false);
	}

	[Fact]
	public void OrbitCamerasTurnZoomAndFaceTheCentre()
	{
		GameObject cam = Space();
		GameObject free = World.Find("FreeOrbitCamera");
		Drag(0, -40, 0);
		World.Frames(60);
		Vector3 e = cam.transform.eulerAngles;
		// A drag of 40 pixels down, left to settle for 60 frames, leaves the camera looking
		// straight down from 100 units.
		Assert.Equal(90f, e.x, 2);
		Assert.Equal(100f, cam.transform.position.magnitude, 1);
		Drag(100, 0, 0);
		Input.mouseScrollDelta = new Vector2(0, 0.5f);
		World.Frames(90);
		// A scroll of 0.5 halves the distance from 100 to 50 for both orbit cameras, and both keep
		// facing the centre.
		Assert.Equal(50f, cam.transform.position.magnitude, 1);
		Assert.Equal(50f, free.transform.position.magnitude, 1);
		Vector3 toCentre = (Vector3.zero - cam.transform.position).normalized;
		Assert.True(Vector3.Dot(cam.transform.forward, toCentre) > 0.999f);
		Vector3 freeToCentre = (Vector3.zero - free.transform.position).normalized;
		Assert.True(Vector3.Dot(free.transform.forward, freeToCentre) > 0.999f);
		Input.mouseScrollDelta = new Vector2(0, -1000f);
		World.Frames(90);
		// A scroll of -1000 leaves the camera at 1000 units.
		Assert.Equal(1000f, cam.transform.position.magnitude, 1);
	}

	[Fact]
	public void LookCameraTurnsOnlyWithItsButton()
	{
		Space();
		Transform look = World.Find("LookCamera").transform;
		Drag(50, 0, 0);
		World.Frames(30);
		// A left-button drag leaves the look camera unturned.
		Assert.True(Quaternion.Angle(look.rotation, Quaternion.identity) < 0.01f);
		Drag(50, 0, 1);
		World.Frames(60);
		// With button 1, a 50-pixel drag turns it 50 / 1024 × 2500 ≈ 122 degrees.
		Assert.Equal(50f / 1024f * 2500f, look.eulerAngles.y, 0);
	}

	[Fact]
	public void MoonsOrbitTheirPlanetOncePerPeriod()
	{
		Space();
		Transform moon = World.Find("Moon").transform;
		Transform moon2 = World.Find("Moon2").transform;
		World.Frames(75);
		// After 75 frames the moon is at x 10, and after 150 at z -10, 10 units from its planet at
		// height 2. Moon2 circles at 20 units in its x-y plane, at z 3.
		Assert.Equal(10f, moon.localPosition.x, 1);
		Assert.Equal(2f, moon.localPosition.y, 3);
		World.Frames(75);
		Assert.Equal(-10f, moon.localPosition.z, 1);
		Assert.Equal(0f, moon.localPosition.x, 0);
		Assert.Equal(3f, moon2.localPosition.z, 3);
		Assert.Equal(20f, new Vector2(moon2.localPosition.x, moon2.localPosition.y).magnitude, 2);
		SGT_Orbit orbit = moon.GetComponent<SGT_Orbit>();
		orbit.OrbitPeriod = 0;
		moon.localPosition = new Vector3(3, 2, 4);
		World.Frames(1);
		// With OrbitPeriod 0 a set position is read back: (3, 2, 4) gives distance √(9+16) = 5 and
		// angle atan2(3, 4), with y kept apart.
		Assert.Equal(5f, orbit.OrbitDistance, 3);
		Assert.Equal(Mathf.Atan2(3, 4), orbit.OrbitAngle, 3);
		orbit.OrbitAngle = 0;
		orbit.OrbitDistance = 8;
		World.Frames(1);
		// Angle 0 and distance 8 put the moon at z 8, with y still 2.
		Assert.Equal(new Vector3(0, 2, 8), moon.localPosition);
	}

	[Fact]
	public void BodyFallsTowardTheGravitySource()
	{
		Space();
		Rigidbody body = World.Find("Body").GetComponent<Rigidbody>();
		World.Frames(30);
		// The star pulls with 100 / 10 squared = 1 unit/s^2, for about a second.
		Assert.InRange(body.velocity.x, -1.3f, -0.9f);
		Assert.Equal(0f, body.velocity.y, 5);
		Assert.True(body.transform.position.x < 10f);
	}

	[Fact]
	public void BroadcastersReachTheirChildren()
	{
		Space();
		GameObject root = World.Find("SolarSystem");
		GameObject moon = World.Find("Moon");
		Listener listener = moon.AddComponent<Listener>();
		root.GetComponent<SGT_LayerBroadcaster>().Layer = 8;
		Assert.Equal(8, moon.layer);
		GameObject loose = new GameObject("Loose");
		loose.layer = 3;
		// With no broadcaster above it, an object's own layer is returned.
		Assert.Equal(3, SGT_LayerBroadcaster.Find(loose));
		GameObject sun = new GameObject("Sun");
		root.GetComponent<SGT_LightSourceBroadcaster>().LightSource = sun;
		Assert.Same(sun, listener.light);
		Assert.Same(sun, SGT_LightSourceBroadcaster.Find(moon, null));
		// With no broadcaster above, the fallback argument is returned.
		Assert.Same(loose, SGT_LightSourceBroadcaster.Find(loose, loose));
		World.Frames(1);
		Assert.Same(Camera.main, root.GetComponent<SGT_ObserverBroadcaster>().Observer);
		Camera other = World.Find("LookCamera").GetComponent<Camera>();
		World.Find("Main Camera").tag = "Untagged";
		other.tag = "MainCamera";
		// The moved MainCamera tag is picked up on the next frame and passed to listeners. For an
		// object with no broadcaster, Find also gives the new main camera.
		World.Frames(1);
		Assert.Same(other, listener.observer);
		Assert.Same(other, SGT_ObserverBroadcaster.Find(moon, null));
		Assert.Same(other, SGT_ObserverBroadcaster.Find(loose, null));
	}

	[Fact]
	public void SkysphereBuildsFollowsCopiesAndCleansUp()
	{
		Space();
		GameObject sky = World.Find("Skysphere");
		SGT_Skysphere s = sky.GetComponent<SGT_Skysphere>();
		Transform child = sky.transform.Find("Skysphere");
		MeshRenderer r = child.GetComponent<MeshRenderer>();
		Assert.NotNull(child.GetComponent<MeshFilter>());
		Assert.Equal("Hidden/SGT/Skysphere/Variant", r.sharedMaterial.shader.name);
		// On load the skysphere builds a child with a mesh and the Variant shader at render queue
		// 1000.
		Assert.Equal(1000, r.sharedMaterial.renderQueue);
		Texture2D stars = new Texture2D(4, 4);
		s.SkysphereTexture = stars;
		s.SkysphereRenderQueue = 1500;
		World.Find("SolarSystem").GetComponent<SGT_LayerBroadcaster>().Layer = 5;
		World.Find("Main Camera").transform.position = new Vector3(1, 2, 3);
		World.Frames(2);
		Assert.Same(stars, r.sharedMaterial.GetTexture("skysphereTexture"));
		Assert.Equal(1500, r.sharedMaterial.renderQueue);
		Assert.Equal(5, child.gameObject.layer);
		Assert.Equal(new Vector3(1, 2, 3), child.position);
		// Changes apply within two frames, and the child sits on the main camera at scale 900.
		Assert.Equal(new Vector3(900, 900, 900), child.localScale);
		GameObject copy = (GameObject)Object.Instantiate(sky);
		MeshRenderer copyRenderer = copy.transform.Find("Skysphere").GetComponent<MeshRenderer>();
		// An instantiated copy gets its own material with the same render queue.
		Assert.NotSame(r.sharedMaterial, copyRenderer.sharedMaterial);
		Assert.Equal(1500, copyRenderer.sharedMaterial.renderQueue);
		Object.Destroy(s);
		World.Frames(1);
		// Destroying the component removes its child.
		Assert.Null(sky.transform.Find("Skysphere"));
	}

	[Fact]
	public void SliderShowsAndSetsMoveSpeed()
	{
		Space();
		SGT_CameraMove move = World.Find("Main Camera").GetComponent<SGT_CameraMove>();
		move.MoveSpeed = 500;
		World.Frames(1);
		Assert.True(World.Shows("slider#0 100 (1..100)"));
		// The value 500 is outside the slider's 1 to 100 range and is brought down to 100.
		Assert.Equal(100f, move.MoveSpeed);
		GUI.Slide(0, 42);
		World.Frames(1);
		Assert.Equal(42f, move.MoveSpeed);
	}

	[Fact]
	public void QuaternionAndSmoothingMaths()
	{
		Quaternion q = Quaternion.Euler(30, 45, 60);
		Assert.Equal(30f, q.eulerAngles.x, 2);
		Assert.Equal(45f, q.eulerAngles.y, 2);
		Assert.Equal(60f, q.eulerAngles.z, 2);
		Vector3 v = Quaternion.Euler(0, 90, 0) * Vector3.forward;
		Assert.Equal(1f, v.x, 4);
		Vector3 down = Quaternion.Euler(90, 0, 0) * Vector3.forward;
		Assert.Equal(-1f, down.y, 4);
		Assert.Equal(45f, Quaternion.Angle(Quaternion.identity, Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0, 90, 0), 0.5f)), 2);
		float velocity = 0, x = 0;
		for (int i = 0; i < 60; i++) x = Mathf.SmoothDamp(x, 10, ref velocity, 0.1f, Mathf.Infinity, 1f / 30f);
		// Sixty steps of 1/30 s, two seconds against a smooth time of 0.1, bring x to 10.
		Assert.Equal(10f, x, 2);
	}
}
