using System;
using System.Collections.Generic;
using UnityEngine;

// The game being played or edited: the map, the units on it and the scripts they run.
public class GameSpace : MonoBehaviour {
	public enum LOAD_TYPE { LOADFILEGAME }

	// The last GameSpace, kept even once destroyed: CrplCore's finalizer reads it.
	public static GameSpace instance;
	public static long appStartTime = 0;

	// What the Game level is to load, kept by Prep.
	public static LOAD_TYPE loadType;
	public static string loadFile;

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

	// The units on the map, in the order they were placed, and the id the next one gets.
	public List<UnitManager> units = new List<UnitManager>();
	public int nextUID = 1;
	// Per cell: how many unit footprints and fields cover it.
	public int[] footprints;
	public int[] fields;

	// The map, per cell (x across, y down). Creeper is in units of creeper (negative: anti-creeper);
	// digitalis in millionths.
	public int[] terrain;
	public int[] terrainOverride;
	public int[] voids;
	public int[] walls;
	public int[] digitalis;
	public int[] digitalisGrowth;
	public int[] pinField;
	public float[] creeper;
	public float[] fieldX;
	public float[] fieldY;

	// What the game's simulation and effects are fed: creeper settings by the statement that set
	// them, creeper colours, and the effects asked for, in order.
	public Dictionary<string, float> creeperSettings = new Dictionary<string, float>();
	public int[] creeperColors = { 0, 0, 255, 0, 255, 255 };
	public List<string> effects = new List<string>();

	public int gameTimeFrames = 0;
	// The game's own scoring is not in this code: the score is what scripts add to it.
	public int additionalScore = 0;
	public int currentBuildTab = 0;
	public bool missionFailed = false;
	public bool systemInhibited = false;
	public int screenMode = 0;
	public bool normalKeyInput = true;
	public bool normalMouse = true;
	public bool alternateControlMode = false;
	// A message a script shows on the screen, and whether the player dismissed it.
	public string message;
	public bool messageDismissible = false;
	public bool messageDismissed = false;

	// The mission's GUID, title, DMD code and editor folder name a mission of a sector; a loaded
	// file holds its own.
	public static void Prep(LOAD_TYPE type, string file, string missionGUID, string missionTitle, string dmdCode, string worldEditorDir) {
		loadType = type;
		loadFile = file;
	}

	void Awake() {
		instance = this;
		if (appStartTime == 0) {
			appStartTime = DateTime.Now.Ticks;
		}
		int cells = mapWidth * mapHeight;
		footprints = new int[cells];
		fields = new int[cells];
		terrain = new int[cells];
		terrainOverride = new int[cells];
		voids = new int[cells];
		walls = new int[cells];
		digitalis = new int[cells];
		digitalisGrowth = new int[cells];
		pinField = new int[cells];
		creeper = new float[cells];
		fieldX = new float[cells];
		fieldY = new float[cells];
		for (int i = 0; i < cells; i++) {
			terrainOverride[i] = -1;
		}
	}

	// The index of a cell, or -1 off the map.
	public int Cell(int x, int y) {
		return InMap(x, y) ? x + y * mapWidth : -1;
	}

	// A cell's world position: the cell's centre, y up.
	public Vector3 CellToPixel(float x, float y) {
		return new Vector3(x * CELL_SIZE + CELL_SIZE / 2f, (mapHeight - 1 - y) * CELL_SIZE + CELL_SIZE / 2f, 0);
	}

	public int PixelToCellX(float px) {
		return Mathf.FloorToInt(px / CELL_SIZE);
	}

	public int PixelToCellY(float py) {
		return mapHeight - 1 - Mathf.FloorToInt(py / CELL_SIZE);
	}

	// Places a unit of a kind (a CrplCore.UNITS name) on a cell, with the manager of its kind.
	public UnitManager CreateUnit(string kind, int x, int y) {
		GameObject go = new GameObject(kind);
		go.AddComponent<BoxCollider>();
		Type manager = typeof(UnitManager);
		if (kind == "CRPLTower") {
			manager = typeof(CRPLTowerManager);
		} else if (kind == "Emitter" || kind == "AntiEmitter" || kind == "Inhibitor") {
			go.AddComponent<ProducerManager>();
			if (kind == "AntiEmitter") {
				go.GetComponent<ProducerManager>().productionBaseAmt = -go.GetComponent<ProducerManager>().productionBaseAmt;
			}
			manager = kind == "Inhibitor" ? typeof(InhibitorManager) : typeof(EmitterManager);
		} else if (kind == "RunnerNest" || kind == "SporeTower" || kind == "AETower" || kind == "ShieldKey" || kind == "TechArtifact" || kind == "MessageArtifact" || kind == "ResourcePack" || kind == "ProspectorArtifact" || kind == "Totem") {
			manager = Type.GetType(kind + "Manager");
		}
		UnitManager unit = (UnitManager)go.AddComponent(manager);
		unit.gameSpaceX = x;
		unit.gameSpaceY = y;
		go.transform.position = CellToPixel(x, y);
		return unit;
	}

	public UnitManager GetUnit(int uid) {
		foreach (UnitManager u in units) {
			if (u.uid == uid) {
				return u;
			}
		}
		return null;
	}

	void Start() {
		BuildHandlers.UpdateBuildLabels();
	}

	public static string GetWorldEditorDir() {
		if (!instance) {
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

	// The scripts of every unit on the map.
	List<CrplCore> Cores() {
		List<CrplCore> cores = new List<CrplCore>();
		foreach (UnitManager unit in units) {
			cores.AddRange(unit.GetCrplCores());
		}
		return cores;
	}

	// Every unit's scripts run each frame: awake before the first, gameloaded once after it.
	void Update() {
		if (!paused) {
			gameTimeFrames++;
		}
		foreach (CrplCore core in Cores()) {
			core.PreGameUpdate();
		}
		foreach (CrplCore core in Cores()) {
			core.GameLoadedGameUpdate();
		}
		foreach (CrplCore core in Cores()) {
			core.GameUpdate(false, paused);
		}
	}

	void OnGUI() {
		if (worldEditorDir != null && commandCenter != null) {
			editMapGUI.OnGUI(commandCenter.terraformCommandCenter.selectedUnits);
		}
		if (message != null && !messageDismissed) {
			GUIUtils.MyWindow(new Rect(Screen.width / 2 - 200, 40, 400, 100), DoMessageWindow, string.Empty, skin.GetStyle("MyWindow"));
		}
		foreach (CrplCore core in Cores()) {
			if (core.showTraceLog) {
				traceCore = core;
				GUIUtils.MyWindow(new Rect(0, 0, 400, 300), DoTraceWindow, "Trace: " + core.scriptName, skin.GetStyle("MyWindow"));
			}
		}
	}

	CrplCore traceCore;

	void DoMessageWindow(int windowID) {
		GUILayout.Label(message);
		if (messageDismissible && GUILayout.Button("Dismiss")) {
			messageDismissed = true;
		}
	}

	void DoTraceWindow(int windowID) {
		GUILayout.TextArea(traceCore.GetTraceLog());
	}
}
