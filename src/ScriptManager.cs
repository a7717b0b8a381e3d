using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The scripts of the map being edited: the .crpl files in its scripts folder.
public class ScriptManager {
	// The script's text; empty when there is no such script.
	public string GetScript(string name) {
		string dir = GameSpace.GetWorldEditorDir();
		if (dir == null) {
			return string.Empty;
		}
		string path = Path.Combine(FileManager.GetScriptsDir(dir), name);
		if (!File.Exists(path)) {
			Debug.Log("Script not found: " + name);
			return string.Empty;
		}
		return File.ReadAllText(path);
	}

	public List<string> GetScriptNames() {
		string dir = GameSpace.GetWorldEditorDir();
		if (dir == null) {
			return new List<string>();
		}
		return new List<string>(FileManager.GetScripts(dir, true));
	}

	public void DeleteScript(string path) {
		File.Delete(path);
	}

	// A line per script: its name and OK, or its error.
	public string CompileAllScripts() {
		string results = string.Empty;
		foreach (string name in GetScriptNames()) {
			string err;
			List<Command> commands;
			Dictionary<string, int> funcTable;
			Dictionary<string, CrplCore.Data> inputVars;
			if (new CrplCompiler().Compile(name, GetScript(name), out err, out commands, out funcTable, out inputVars, true)) {
				results += name + ": OK\n";
			} else {
				results += err + "\n";
			}
		}
		return results;
	}
}
