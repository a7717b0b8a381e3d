// The start: plays Unity's part. Builds the named scene, runs frames, reads commands from standard
// input and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		SplashManager.SetDefaultCulture();
		string scene = args.Length > 0 ? args[0] : "MainMenu";
		Scenes.mapFolder = args.Length > 1 ? args[1] : null;
		// Results takes the DMD code and the GUID of the mission that was played.
		if (scene == "Results" && args.Length > 1) ResultsManager.dmdCode = args[1];
		if (scene == "Results" && args.Length > 2) ResultsManager.missionGUID = args[2];
		string server = Environment.GetEnvironmentVariable("SCORE_SERVER");
		if (server != null && server != string.Empty)
		{
			GameSettings.Read();
			GameSettings.scoreServer = server;
			GameSettings.Write();
		}
		Scenes.Register();
		Engine.LoadScene(scene);
		Step();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == string.Empty || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			// A missing or bad argument is answered like an unknown command.
			bool done = false;
			try { done = Command(line); }
			catch (FormatException) { }
			catch (OverflowException) { }
			catch (IndexOutOfRangeException) { }
			if (!done)
			{
				Console.WriteLine("commands: click TEXT [N] | type N TEXT | toggle N | pick N K | slide N VALUE | press NAME | point [NAME] | mouse B | hold KEY | release KEY | key KEY | move X Y | drag DX DY [B] | scroll V | resize W H | frames N | wait S | quit");
				continue;
			}
			Step();
		}
		return 0;
	}

	static bool Command(string line)
	{
		string[] w = line.Split(new char[] { ' ' }, 2);
		string rest = w.Length > 1 ? w[1] : string.Empty;
		string[] a = rest.Split(' ');
		CultureInfo inv = CultureInfo.InvariantCulture;
		switch (w[0])
		{
		case "click":
			int n;
			int space = rest.LastIndexOf(' ');
			if (space > 0 && int.TryParse(rest.Substring(space + 1), out n)) GUI.Click(rest.Substring(0, space), n);
			else GUI.Click(rest, 1);
			break;
		case "type": GUI.Type(int.Parse(a[0]), rest.Length > a[0].Length ? rest.Substring(a[0].Length + 1) : string.Empty); break;
		case "toggle": GUI.Toggle(int.Parse(a[0])); break;
		case "pick": GUI.Pick(int.Parse(a[0]), int.Parse(a[1])); break;
		case "slide": GUI.Slide(int.Parse(a[0]), float.Parse(a[1], inv)); break;
		case "press":
			GameObject go = Find(rest);
			if (go == null) { Console.WriteLine("no such object: " + rest); return true; }
			UICamera.Click(go);
			break;
		case "point": Physics.pointed = rest == string.Empty ? null : Find(rest); break;
		case "mouse": Input.SetButton(int.Parse(a[0]), true); Frame(); Input.SetButton(int.Parse(a[0]), false); break;
		case "hold": Input.SetKey(Input.Parse(a[0]), true); break;
		case "release": Input.SetKey(Input.Parse(a[0]), false); break;
		case "key": Input.SetKey(Input.Parse(a[0]), true); Frame(); Input.SetKey(Input.Parse(a[0]), false); break;
		case "move": Input.MoveMouse(float.Parse(a[0], inv), float.Parse(a[1], inv)); break;
		case "drag":
			int b = a.Length > 2 ? int.Parse(a[2]) : 0;
			Input.SetButton(b, true);
			Input.MoveMouse(Input.mousePosition.x + float.Parse(a[0], inv), Input.mousePosition.y + float.Parse(a[1], inv));
			Frame();
			Input.SetButton(b, false);
			break;
		case "scroll": Input.mouseScrollDelta = new Vector2(0, float.Parse(a[0], inv)); break;
		case "resize": Screen.SetResolution(int.Parse(a[0]), int.Parse(a[1]), false); break;
		case "frames": for (int i = 2; i < int.Parse(a[0]); i++) Frame(); break;
		case "wait": System.Threading.Thread.Sleep((int)(float.Parse(a[0], inv) * 1000)); break;
		case "quit": Engine.quit = true; return true;
		default: return false;
		}
		return true;
	}

	// An object by name, the active one first.
	static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
		{
			if (go.name == name && (found == null || go.activeInHierarchy)) found = go;
		}
		return found;
	}

	// A frame takes its real time at the game's target frame rate, as in Unity, so answers from
	// the network come in while frames run.
	static void Frame()
	{
		Engine.Frame();
		if (Application.targetFrameRate > 0) System.Threading.Thread.Sleep(1000 / Application.targetFrameRate);
	}

	// Runs a frame, waits for the web, runs another to draw the result, and prints the screen.
	static void Step()
	{
		Frame();
		for (int i = 0; i < 500 && WWW.pending > 0; i++) System.Threading.Thread.Sleep(10);
		Frame();
		Console.WriteLine("=== " + Application.loadedLevelName + " frame " + Time.frameCount + " ===");
		foreach (string s in GUI.drawn) Console.WriteLine("  " + s);
		foreach (GameObject go in Engine.AllObjects())
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && go.activeInHierarchy) Console.WriteLine("  label " + go.name + ": " + label.text.Replace("\n", " / "));
			if (Application.loadedLevelName == "Space")
			{
				Transform t = go.transform;
				Console.WriteLine("  " + Engine.PathOf(go) + " pos " + t.position + " rot " + t.eulerAngles + " scale " + t.localScale + " layer " + go.layer);
			}
		}
		foreach (string s in Engine.TakeOutput()) Console.WriteLine("  " + s);
	}
}
