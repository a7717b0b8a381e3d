using System;
using System.IO;
using UnityEngine;

public class FileManager {
	// The settings folder, ending with a separator.
	public static string GetAppDataDir() {
		string dir = Path.Combine(Application.persistentDataPath, "settings") + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(dir);
		return dir;
	}

	// The game data folder, ending with a separator.
	public static string GetBaseDataDir() {
		string dir = Path.Combine(Application.persistentDataPath, "data") + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(dir);
		return dir;
	}

	// The user's key, from the key file in the settings folder; empty when there is none.
	public static string GetKey() {
		string path = GetAppDataDir() + "key.txt";
		if (!File.Exists(path)) {
			return string.Empty;
		}
		return File.ReadAllText(path).Trim();
	}

	public static string GetScriptsDir(string worldDir) {
		return Path.Combine(worldDir, "scripts");
	}

	// Writes a new script into the map's scripts folder; an existing script is left as it is.
	public static void CreateScript(string worldDir, string fileName, string text) {
		string dir = GetScriptsDir(worldDir);
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, fileName);
		if (!File.Exists(path)) {
			File.WriteAllText(path, text);
		}
	}

	// The map's scripts, sorted: full paths, or only the file names.
	public static string[] GetScripts(string worldDir, bool namesOnly) {
		string dir = GetScriptsDir(worldDir);
		if (!Directory.Exists(dir)) {
			return new string[0];
		}
		string[] scripts = Directory.GetFiles(dir, "*.crpl");
		Array.Sort(scripts, StringComparer.Ordinal);
		if (namesOnly) {
			for (int i = 0; i < scripts.Length; i++) {
				scripts[i] = Path.GetFileName(scripts[i]);
			}
		}
		return scripts;
	}
}
