using System;
using System.Collections.Generic;
using UnityEngine;

// The game being played or edited: the map, the units on it and the scripts they run.
public class GameSpace : MonoBehaviour {
	public enum LOAD_TYPE { NEWGAME, LOADGAME, LOADFILEGAME, EDITGAME }

	// The last GameSpace, kept even once destroyed: CrplCore's finalizer reads it.
	public static GameSpace instance;
	public static long appStartTime = 0;

	// What the Game level is to load, kept by Prep.
	public static LOAD_TYPE loadType;
	public static string loadFile;
	public static string loadMissionGUID;
	public static string loadMissionTitle;
	public static string loadDmdCode;
	public static string loadWorldEditorDir;

	// The width and height of a cell in world units.
	public const int CELL_SIZE = 8;

	public GUISkin skin;
	public CommandCenter commandCenter;
	// The map folder being edited; null while playing.
	public string worldEditorDir;
	public int mapWidth = 64;
	public int mapHeight = 64;
	public bool paused = false;

	public CustomImages customImages = new CustomImages();
	public CustomCharacters customCharacters = new CustomCharacters();
	public ScriptManager scriptManager = new ScriptManager();
	public EditMapGUI editMapGUI = new EditMapGUI();
	public Stack<CrplCore> corePool = new Stack<CrplCore>();
	public int DEBUGCOUNT = 0;

	// The units on the map, in the order they were placed.
	public List<UnitManager> units = new List<UnitManager>();
	// Per cell: how many unit footprints and fields cover it.
	public int[] footprints;
	public int[] fields;

	public static void Prep(LOAD_TYPE type, string file, string missionGUID, string missionTitle, string dmdCode, string worldEditorDir) {
		loadType = type;
		loadFile = file;
		loadMissionGUID = missionGUID;
		loadMissionTitle = missionTitle;
		loadDmdCode = dmdCode;
		loadWorldEditorDir = worldEditorDir;
	}

	void Awake() {
		instance = this;
		if (worldEditorDir == null && loadType == LOAD_TYPE.EDITGAME) {
			worldEditorDir = loadWorldEditorDir;
		}
		footprints = new int[mapWidth * mapHeight];
		fields = new int[mapWidth * mapHeight];
	}

	void Start() {
		BuildHandlers.UpdateBuildLabels();
	}

	public static string GetWorldEditorDir() {
		if (instance == null || !instance) {
			return null;
		}
		return instance.worldEditorDir;
	}

	// Seconds as m:ss, or h:mm:ss when there are hours; with tenths when asked.
	public static string GetTimeString(float seconds, bool showTenths) {
		int total = (int)seconds;
		int h = total / 3600;
		int m = (total / 60) % 60;
		int s = total % 60;
		string result = h > 0 ? h + ":" + m.ToString("00") + ":" + s.ToString("00") : m + ":" + s.ToString("00");
		if (showTenths) {
			result += "." + ((int)((seconds - total) * 10));
		}
		return result;
	}

	public bool InMap(int x, int y) {
		return x >= 0 && y >= 0 && x < mapWidth && y < mapHeight;
	}

	// Adds to the count of each cell of a rectangle that lies on the map.
	public void MarkCells(int[] cells, int x0, int y0, int width, int height, int amount) {
		for (int x = x0; x < x0 + width; x++) {
			for (int y = y0; y < y0 + height; y++) {
				if (InMap(x, y)) {
					cells[x + y * mapWidth] += amount;
				}
			}
		}
	}

	// Every unit's scripts run each frame: awake before the first, gameloaded once after it.
	void Update() {
		foreach (UnitManager unit in units.ToArray()) {
			foreach (CrplCore core in unit.GetCrplCores().ToArray()) {
				core.PreGameUpdate();
			}
		}
		foreach (UnitManager unit in units.ToArray()) {
			foreach (CrplCore core in unit.GetCrplCores().ToArray()) {
				core.GameLoadedGameUpdate();
			}
		}
		foreach (UnitManager unit in units.ToArray()) {
			foreach (CrplCore core in unit.GetCrplCores().ToArray()) {
				core.GameUpdate(false, paused);
			}
		}
	}

	void OnGUI() {
		if (worldEditorDir != null && commandCenter != null) {
			editMapGUI.OnGUI(commandCenter.terraformCommandCenter.selectedUnits);
		}
		foreach (UnitManager unit in units) {
			foreach (CrplCore core in unit.GetCrplCores()) {
				if (core.showTraceLog) {
					traceCore = core;
					GUIUtils.MyWindow(new Rect(0, 0, 400, 300), DoTraceWindow, "Trace: " + core.scriptName, skin.GetStyle("MyWindow"));
				}
			}
		}
	}

	CrplCore traceCore;

	void DoTraceWindow(int windowID) {
		GUILayout.TextArea(traceCore.GetTraceLog());
	}
}
