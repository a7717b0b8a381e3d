/*
 * Maps action names to keys, starting from built-in defaults that keybindings.xml can override,
 * and reports whether an action's key was pressed this frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// The player's key bindings, read from a file in the settings folder.
public class InputManager {
	public static Dictionary<string, KeyCode> bindings = new Dictionary<string, KeyCode>();

	static void SetDefaults() {
		// Clearing first means a re-read drops bindings that are no longer in the file, apart from
		// the defaults set again here.
		bindings.Clear();
		bindings["ExitGame"] = KeyCode.F10;
	}

	public static void Read() {
		SetDefaults();
		string path = FileManager.GetAppDataDir() + "keybindings.xml";
		if (!File.Exists(path)) {
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(path);
		foreach (XmlNode node in doc.SelectSingleNode("/KeyBindings").ChildNodes) {
			try {
				// The element name is the action and its text the key name, matched ignoring case,
				// e.g. <ExitGame>escape</ExitGame> binds Escape; an unknown key name is logged and
				// the earlier binding kept.
				bindings[node.Name] = (KeyCode)Enum.Parse(typeof(KeyCode), node.InnerText, true);
			} catch (ArgumentException) {
				Debug.Log("Unknown key for " + node.Name + ": " + node.InnerText);
			}
		}
	}

	public static bool GetKeyDown(string action) {
		KeyCode k;
		// An action with no binding is never reported as pressed.
		return bindings.TryGetValue(action, out k) && Input.GetKeyDown(k);
	}

	// Shows the bindings on the settings panel.
	public static void SetGUI() {
		GameObject label = UberFind.Find("UI Root (2D)", "KeyBindings");
		if (label == null) {
			return;
		}
		string text = string.Empty;
		foreach (KeyValuePair<string, KeyCode> kv in bindings) {
			text += kv.Key + ": " + kv.Value + "\n";
		}
		label.GetComponent<UILabel>().text = text.TrimEnd('\n');
	}
}
