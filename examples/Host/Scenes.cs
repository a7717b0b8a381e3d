// The scenes the host knows, built as their scene assets would hold them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each public builder method creates one scene's objects from nothing when Engine.LoadScene is
/// given that scene's name. Register has to run before the first load, as Program does, so that the
/// names resolve.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Set by Program from the second command-line argument, and null when that argument is absent.
	/// Only the Game scene reads it, as GameSpace.worldEditorDir.
	/// </summary>
	public static string mapFolder;

	public static void Register()
	{
		// The keys are the names accepted on the host's command line; a name not registered here
		// cannot be loaded.
		Engine.scenes["MainMenu"] = MainMenu;
		Engine.scenes["Results"] = Results;
		Engine.scenes["Game"] = Game;
		Engine.scenes["Space"] = Space;
	}

	/// <summary>
	/// With a null parent the object stays at the root. The active flag is applied after parenting,
	/// so an object made inactive here hides its children too.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		// The new object is always created active, and the caller gets back the component rather
		// than the object.
		return Make(name, parent, true).AddComponent<T>();
	}

	static UILabel Label(string name, Transform parent)
	{
		return Add<UILabel>(name, parent);
	}

	static Camera MainCamera()
	{
		Camera cam = Add<Camera>("Main Camera", null);
		// Tagged so that lookups by the MainCamera tag find this camera.
		cam.tag = "MainCamera";
		return cam;
	}

	static T Sprite<T>(string name) where T : Component
	{
		T c = Add<T>(name, null);
		// The BoxCollider sits on the same root object as the component, next to it.
		c.gameObject.AddComponent<BoxCollider>();
		return c;
	}

	public static void MainMenu()
	{
		MainCamera();
		Transform ui = Make("UI Root (2D)", null, true).transform;
		Label("GameVersion", ui);
		// Built inactive but still holding its label. Program's Find returns an inactive object
		// when no active one has the name.
		GameObject settings = Make("SettingsPanel", ui, false);
		Label("KeyBindings", settings.transform);
		Make("CoverPanel", ui, false);

		MainMenu m = Add<MainMenu>("MainMenu", null);
		m.skin = new GUISkin();
		m.audioControllerRef = Add<AudioController>("AudioControllerPrefab", null).gameObject;
		m.planet0 = Make("Planet0", null, true);
		m.arcEternalEntry = Sprite<EntryManager>("ArcEternalEntrySprite");
		m.prospectorZoneEntry = Sprite<EntryManager>("ProspectorZoneEntrySprite");
		m.tormentedSpaceEntry = Sprite<EntryManager>("TormentedSpaceEntrySprite");
		m.projectsEntry = Sprite<EntryManager>("MySectorEntrySprite");
		m.alphaSectorEntry = Sprite<EntryManager>("AlphaEntrySprite");
		m.colonialSpaceEntry = Sprite<EntryManager>("ColonialSpaceEntrySprite");
		// A child of the colonial space entry sprite, so it moves and hides with it.
		Make("EntryTitle2", m.colonialSpaceEntry.transform, true);
		m.settingsSprite = Sprite<MainMenuSpriteManager>("SettingsSprite");
		m.creditsSprite = Sprite<MainMenuSpriteManager>("CreditsSprite");
		m.KCSprite = Sprite<MainMenuSpriteManager>("KCSprite");
		m.worldMachineSprite = Sprite<MainMenuSpriteManager>("WorldMachineSprite");
		m.exitGameSprite = Sprite<MainMenuSpriteManager>("ExitGameSprite");
		m.loadFileSprite = Sprite<MainMenuSpriteManager>("LoadFileSprite");
		m.demoTitle = Make("DemoTitle", null, false);
		m.demoBuyPanel = Make("DemoBuyPanel", null, false);
		m.startHereIndicator = Add<StartHereManager>("StartHereIndicator", null);
		m.worldMachineManager = Add<WorldMachineManager>("WorldMachinePanel", null);
		// Added active and then switched off, so the panel starts hidden until
		// ColonialSpaceManager.Show or similar code turns it on.
		m.worldMachineManager.gameObject.SetActive(false);
		m.colonialSpaceManager = Add<ColonialSpaceManager>("ColonialSpacePanel", null);
		m.colonialSpaceManager.gameObject.SetActive(false);
		m.popupHelp = Add<NGUIFollower>("PopupHelp", null).gameObject;
		Label("PopupHelpLabel", m.popupHelp.transform);
		m.popupHelp.SetActive(false);
		m.updatePanel = Make("UpdatePanel", null, false);
		// The update panel starts inactive with this text already set, so showing it needs no
		// extra step.
		Label("UpdateLabel", m.updatePanel.transform).text = "A new version is available.";
	}

	public static void Results()
	{
		MainCamera();
		ResultsManager rm = Add<ResultsManager>("ResultsManager", null);
		rm.skin = new GUISkin();
		// The score viewer lives on the same object as ResultsManager and draws with the same skin
		// instance.
		rm.scoreViewerManager = rm.gameObject.AddComponent<ScoreViewerManager>();
		rm.scoreViewerManager.skin = rm.skin;
		Sprite<ResultsMenuHandler>("ResultsCloseButton");
	}

	public static void Game()
	{
		Camera cam = MainCamera();
		GameSpace gs = Add<GameSpace>("GameSpace", null);
		// One world unit a pixel, centred on the map.
		cam.orthographicSize = Screen.height / 2f;
		// Puts the camera at the middle of the map in world units, mapWidth*CELL_SIZE/2 across and
		// mapHeight*CELL_SIZE/2 up, which together with the size above makes the whole screen show
		// the map's centre.
		cam.transform.position = new Vector3(gs.mapWidth * GameSpace.CELL_SIZE / 2f, gs.mapHeight * GameSpace.CELL_SIZE / 2f, 0);
		gs.skin = new GUISkin();
		// Passes on the optional map folder given on the host's command line.
		gs.worldEditorDir = mapFolder;
		gs.commandCenter = Add<CommandCenter>("CommandCenter", null);
		gs.commandCenter.terraformCommandCenter = gs.commandCenter.gameObject.AddComponent<TerraformCommandCenter>();

		Transform ui = Make("UI Root (2D)", null, true).transform;
		MessageDialogManager dialog = Add<MessageDialogManager>("MessageDialog", ui);
		dialog.label = Label("MessageLabel", dialog.transform);
		Add<MessageDialogGUIHandlers>("NextButton", dialog.transform);
		Add<MessageDialogGUIHandlers>("PrevButton", dialog.transform);
		Add<MessageDialogGUIHandlers>("SkipButton", dialog.transform);
		dialog.gameObject.SetActive(false);
		Transform panel = Make("TerraFormPanelAnchor", ui, true).transform;
		Add<CustomImagesHandlers>("CustomImagesButton", panel);
		foreach (string button in new string[] { "TerrainButton", "UnitButton", "UnitSettingsButton", "TechSettingsButton", "ScriptsButton", "CustomCharactersButton", "CustomSoundsButton", "ConversationButton" })
		{
			Add<TerraformPanelHandlers>(button, panel);
		}
		// One label per unit name under the UI root. BuildHandlers.UpdateBuildLabels finds them by
		// the name unitName + "BuildLabel" and writes the cost and limit into them.
		foreach (string unitName in UnitSettings.UNIT_NAMES) Label(unitName + "BuildLabel", ui);

		string[] kinds = { "CRPLTower", "Emitter", "AntiEmitter", "RunnerNest", "SporeTower", "AETower", "ShieldKey", "Inhibitor", "TechArtifact", "MessageArtifact", "ResourcePack", "ProspectorArtifact", "Totem", "Collector" };
		// Lays the 14 unit kinds out in rows of 7, 8 cells apart, starting at cell 4. For example,
		// i=0 goes to (4,4), i=6 to (52,4), i=7 to (4,12) and i=13 to (52,12).
		for (int i = 0; i < kinds.Length; i++) gs.CreateUnit(kinds[i], 4 + (i % 7) * 8, 4 + (i / 7) * 8);
	}

	public static void Space()
	{
		Camera main = MainCamera();
		main.gameObject.AddComponent<SGT_CameraOrbit>();
		Add<Camera>("FreeOrbitCamera", null).gameObject.AddComponent<SGT_CameraFreeOrbit>();
		Add<Camera>("LookCamera", null).gameObject.AddComponent<SGT_CameraLook>();

		GameObject root = Make("SolarSystem", null, true);
		root.AddComponent<SGT_LayerBroadcaster>();
		root.AddComponent<SGT_LightSourceBroadcaster>();
		// The observer broadcaster on the root is told to follow the main camera, not the other
		// two cameras.
		root.AddComponent<SGT_ObserverBroadcaster>().AlwaysUseMainCamera = true;
		GameObject planet = Make("Planet", root.transform, true);
		GameObject moon = Make("Moon", planet.transform, true);
		// Moon and Moon2 are children of Planet, so these are offsets from the planet and they
		// orbit with their own periods of 10 and 20.
		moon.transform.localPosition = new Vector3(0, 2, 10);
		moon.AddComponent<SGT_Orbit>().OrbitPeriod = 10;
		GameObject moon2 = Make("Moon2", planet.transform, true);
		moon2.transform.localPosition = new Vector3(0, 20, 3);
		moon2.AddComponent<SGT_Orbit2>().OrbitPeriod = 20;
		Make("Skysphere", root.transform, true).AddComponent<SGT_Skysphere>();

		Add<SGT_GravitySource>("Star", null);
		GameObject body = Make("Body", null, true);
		body.transform.position = new Vector3(10, 0, 0);
		// The body is 10 units from the origin, where Star is created. Rigidbody's built-in
		// gravity is off, so its pull comes only from the gravity components.
		body.AddComponent<Rigidbody>().useGravity = false;
		body.AddComponent<SGT_GravityReceiver>();

		SGT_MoveSpeedSlider slider = Add<SGT_MoveSpeedSlider>("MoveSpeedSlider", null);
		// The slider drives a move component added to the main camera, the same camera that
		// carries the orbit component.
		slider.cameraMove = main.gameObject.AddComponent<SGT_CameraMove>();
	}
}
