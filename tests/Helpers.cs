// Test helpers: a fresh data folder per test, and the host's scenes driven frame by frame.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class World
{
	// Points HOME at a new folder and forgets what the game loaded from the last one.
	public static string NewHome()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("HOME", dir);
		SetStatic(typeof(ArtifactStats), "initialized", false);
		SetStatic(typeof(MissionStats), "initialized", false);
		SetStatic(typeof(ArtifactStats), "data", new System.Collections.Generic.Dictionary<string, ArtifactStats.ArtifactData>());
		SetStatic(typeof(MissionStats), "data", new System.Collections.Generic.Dictionary<string, MissionStats.MissionData>());
		GameSettings.licenseAccepted = false;
		GameSettings.seenPrelude = false;
		GameSettings.lastLoadFileDir = string.Empty;
		Engine.quit = false;
		Physics.pointed = null;
		Engine.TakeOutput();
		return dir;
	}

	public static void SetStatic(Type t, string field, object value)
	{
		t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	public static void Load(string scene)
	{
		Scenes.Register();
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	// Clicks an IMGUI button and runs the frame that handles it and the one that draws the result.
	public static void Click(string text)
	{
		GUI.Click(text, 1);
		Frames(2);
	}

	public static void Type(int field, string text)
	{
		GUI.Type(field, text);
		Frames(2);
	}

	public static bool Shows(string line)
	{
		return GUI.drawn.Exists(delegate(string s) { return s.Contains(line); });
	}

	public static GameObject Find(string name)
	{
		foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>()) if (go.name == name) return go;
		return null;
	}

	// A port nothing listens on, for a score server of the test's own.
	public static int FreePort()
	{
		System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Runs frames until the condition holds, for answers from another thread.
	public static bool Until(Func<bool> condition)
	{
		for (int i = 0; i < 1000 && !condition(); i++)
		{
			System.Threading.Thread.Sleep(10);
			Engine.Frame();
		}
		return condition();
	}
}
