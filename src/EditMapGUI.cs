/*
 * Draws the map editor's side panel with Unity's immediate-mode GUI and writes the edits back into
 * the selected units and into global settings. OnGUI is called once per GUI pass with the current
 * selection and picks one window from the terrain command center's edit mode: per-unit properties,
 * unit limits and costs, tech limits, scripts, custom images, characters, sounds or conversations.
 * Every window shares windowRect, so docking left or right moves the same panel. Most editors keep
 * text copies of values, loaded from the first selected unit or from UnitSettings when a reload
 * flag is set, edited across frames, then range-checked by ValidateInt or ValidateFloat and parsed
 * before being written. After a write, the per-type editors null the stored selection, so the next
 * OnGUI pass treats it as new and reloads the text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// A plain class with no base type, so Unity never calls its Start or OnGUI by itself. The owner
/// must call OnGUI from its own GUI pass, and Start is run lazily from there on the first call.
/// </summary>
public class EditMapGUI {

	/// <summary>
	/// One rectangle is shared by whichever window is showing. It starts docked at the right edge
	/// using Screen.width at construction time, and OnGUI pulls it back in when the screen narrows.
	/// Example: on a 1280-wide screen it starts at x = 880, 400 wide and 570 high.
	/// </summary>
	private Rect windowRect = new Rect(Screen.width - PROPERTIES_WINDOW_WIDTH, 0, PROPERTIES_WINDOW_WIDTH, PROPERTIES_WINDOW_HEIGHT);
	private const int PROPERTIES_WINDOW_WIDTH = 400;
	private const int PROPERTIES_WINDOW_HEIGHT = 570;
	private const int SCRIPTS_WINDOW_WIDTH = 300;
	private const int SCRIPTS_WINDOW_HEIGHT = 300;
	/// <summary>
	/// The selection most recently handed to OnGUI in UNIT mode. units[0] supplies the values
	/// shown, and an apply writes to every entry of the matching type. The editors set it to null
	/// after writing, which makes the next pass treat the selection as new.
	/// </summary>
	private List<UnitManager> units;
	/// <summary>
	/// When true, the unit-settings and tech-settings windows reload their text from UnitSettings
	/// on their next draw. Each window clears its flag after loading, and OnGUI sets both again
	/// whenever UNIT mode or an unhandled mode is shown, so reopening a window discards edits that
	/// were never applied.
	/// </summary>
	private bool unitSettingsFirst = true;
	private bool techSettingsFirst = true;
	/// <summary>
	/// True only on a pass where the UNIT-mode selection looks new: there is no stored list, or the
	/// count changed. The per-type editors load their text fields only on such a pass and keep the
	/// user's text on every other pass.
	/// </summary>
	private bool first = false;
	
	
	public int unitCount = 0;
	private MessageDialogManager mdm = null;
	private GUIStyle listStyle = new GUIStyle();

	private GameObject customImagesButton;
	public bool showingGUI = false;
	
	/// <summary>
	/// Character slot waiting for a file from the browser, or -1 when none is pending.
	/// OpenCustomCharacterFile uses it and then resets it to -1.
	/// </summary>
	int customCharacterIndex = -1;

	/// <summary>
	/// Image slot waiting for a file from the browser, or -1 when none is pending; the X button
	/// also resets it.
	/// </summary>
	int customImageIndex = -1;
	private bool started = false;
	/// <summary>
	/// Selects which block of custom image slots the images window lists, from 0 to 5. The slot
	/// ranges for each block are set in DoCustomImagesWindow.
	/// </summary>
	int imageGroup = 0;
	Vector2 customImagesScrollPos = new Vector2(0, 0);
	Vector2 customSoundsScrollPos = new Vector2(0, 0);
	Vector2 techSettingsScrollPos = new Vector2(0, 0);
	/// <summary>
	/// Backs the "Don't show again" box in the file-association alert. It is read only when OK is
	/// pressed.
	/// </summary>
	bool dontShowAgainToggle = false;

	/// <summary>
	/// Editable text for unit limits and costs, addressed by position in the fixed unit order used
	/// in DoUnitSettings. Both arrays are allocated on first use with 50 slots, and that order
	/// fills the first 20.
	/// </summary>
	String [] limitStrings;
	String [] costStrings;
	/// <summary>
	/// Copy of UnitSettings.freeBuildNullifier while the unit-settings window is open. It is
	/// written back only on APPLY.
	/// </summary>
	bool freeBuildNullifier = false;
	
	
	/// <summary>
	/// Keys into UnitSettings.techLimits. techLabels, techMinimums, techMaximums and both number
	/// arrays are parallel to it by index, so all of them must keep nine entries in the same order.
	/// Example: index 6 is Move Speed, which accepts 0 to 5, and the first three accept -1 as
	/// unlimited.
	/// </summary>
	String [] techNames = { "TechEnergyStorage", "TechACStorage", "TechPacketSpeed", "TechEnergyEfficiency", "TechOreEfficiency", "TechBuildSpeed", "TechMoveSpeed", "TechFireRate", "TechFireRange" };
	String [] techLabels = { "Energy Storage", "AC Storage", "Packet Speed", "Energy Efficiency", "Ore Efficiency", "Build Speed", "Move Speed", "Fire Rate", "Fire Range" };
	int [] techMinimums = { -1, -1, -1, 0, 0, 0, 0, 0, 0 };
	int [] techMaximums = { 100000000, 100000000, 100000000, 10, 10, 10, 5, 5, 5 };
	/// <summary>
	/// Tech values as they were loaded. ValidateInt falls back to them when the edited text in
	/// techNumbers does not parse.
	/// </summary>
	String []currentTechNumbers = new String[9];
	String []techNumbers = new String[9];
	bool numenSingularityWeapon = true;

	// Scripts menu fields
	String compileResults = String.Empty;
	/// <summary>
	/// Scroll position of the script file list in DoScripts.
	/// </summary>
	Vector2 scriptsScroll = new Vector2(0, 0);
	/// <summary>
	/// Full path of a script awaiting delete confirmation. When it is non-empty, DoScripts shows
	/// the confirmation box in place of the list.
	/// </summary>
	String scriptToDelete = String.Empty;
	String scriptToCreate = String.Empty;
	/// <summary>
	/// Path of the script whose editor launch triggers the file-association alert. When it is
	/// non-empty, the alert is all that DoScripts shows, ahead of any pending delete.
	/// </summary>
	String needToSetAssociation = String.Empty;

	// unit settings window state
	private Vector2 unitSettingsScrollPos = new Vector2(0, 0);

	// Crpl tower fields
	private int scriptsSelectedIndex = 0;
	/// <summary>
	/// Script names offered for attaching to a CRPL tower, rebuilt only on a new selection. It is
	/// null when the script manager reports none, and that hides the tower's whole scripts section.
	/// </summary>
	private GUIContent[] scriptsComboBoxList;
	private ComboBox scriptsComboBoxControl = new ComboBox();
	private Vector2 scriptsScrollPos = new Vector2(0, 0);
	private GUIContent[] coresList;
	private Vector2 coresScrollPos = new Vector2(0, 0);
	private Vector2 varScrollPos = new Vector2(0, 0);
	/// <summary>
	/// Selected attached core in the tower's list, with -1 meaning none. It is clamped each pass to
	/// the current number of cores.
	/// </summary>
	private int coresSelectedIndex = -1;
	/// <summary>
	/// Core selection seen on the previous pass. Any difference from the current selection clears
	/// inputVarEditValues, so the values -99999 and -999999 are used as sentinels that force that
	/// clear on the next pass.
	/// </summary>
	private int lastCoresSelectedIndex = -99999;
	private int selectedCore = -1;
	/// <summary>
	/// Index of the attached core awaiting removal confirmation, or -1 when none is pending.
	/// </summary>
	private int coreToDelete = -1;
	private bool showScriptSelection = false;
	private Vector2 crplTowerSettingsScroll = new Vector2(0, 0);
	// custom image
	private bool showCustomImageSelection = false;
	/// <summary>
	/// Names of the available custom images, shown on the image button and in the picker popup. A
	/// picker index is stored in customImageSelectedIndex.
	/// </summary>
	private GUIContent [] customImageComboBoxList;
	private int customImageSelectedIndex = 0;
	/// <summary>
	/// Text for the main image's scale, offset, rotation and color, kept across frames so that
	/// partial input such as '1.' survives while typing. The fields are parsed on every pass and
	/// applied straight to the image object.
	/// </summary>
	private string tmpImageScaleX, tmpImageScaleY, tmpImageOffsetX, tmpImageOffsetY, tmpImageOffsetZ, tmpImageRotation;
	private string tmpCellWidth, tmpImageColorRed, tmpImageColorGreen, tmpImageColorBlue, tmpImageColorAlpha;
	private string tmpCellHeight;
	/// <summary>
	/// Text for the tower's ammo limits and packet request delays, seeded on a new selection and
	/// parsed again on every pass.
	/// </summary>
	private string tmpMaxAmmo, tmpMaxACAmmo;
	private string tmpPacketRequestRate, tmpACPacketRequestRate;
	private Vector2 customImageSelectionScrollPos = new Vector2(0, 0);
	// core settings
	private Dictionary<string, string> inputVarEditValues = new Dictionary<string, string>();

	//emitter fields
	String emitterStartDelayTEXT = String.Empty;
	String emitterProductionIntervalTEXT = String.Empty;
	String emitterProductionBaseAmtTEXT = String.Empty;
	/// <summary>
	/// The Current* strings hold the values as loaded for a new selection. ValidateInt and
	/// ValidateFloat revert the edited text to them when it does not parse, and the same pattern is
	/// repeated for each unit type below.
	/// </summary>
	String emitterCurrentStartDelayTEXT = String.Empty;
	String emitterCurrentProductionIntervalTEXT = String.Empty;
	String emitterCurrentProductionBaseAmtTEXT = String.Empty;

	//anti emitter fields
	String antiEmitterStartDelayTEXT = String.Empty;
	String antiEmitterProductionIntervalTEXT = String.Empty;
	String antiEmitterProductionBaseAmtTEXT = String.Empty;
	String antiEmitterCurrentStartDelayTEXT = String.Empty;
	String antiEmitterCurrentProductionIntervalTEXT = String.Empty;
	String antiEmitterCurrentProductionBaseAmtTEXT = String.Empty;

	//runner nest fields
	String runnerNestIntervalTEXT = String.Empty;
	String runnerNestPopulationTEXT = String.Empty;
	String runnerNestRunnerMoveSpeedTEXT = String.Empty;
	String runnerNestRunnerMaxHealthTEXT = String.Empty;
	String runnerNestRunnerCreeperPayloadTEXT = String.Empty;
	String runnerNestCurrentIntervalTEXT = String.Empty;
	String runnerNestCurrentPopulationTEXT = String.Empty;
	String runnerNestCurrentRunnerMoveSpeedTEXT = String.Empty;
	String runnerNestCurrentRunnerMaxHealthTEXT = String.Empty;
	String runnerNestCurrentRunnerCreeperPayloadTEXT = String.Empty;

	//spore tower fields
	String sporeTowerInitialDelayTEXT = String.Empty;
	String sporeTowerWaveIntervalTEXT = String.Empty;
	String sporeTowerWaveCountTEXT = String.Empty;
	String sporeTowerSporePayloadTEXT = String.Empty;
	String sporeTowerCurrentInitialDelayTEXT = String.Empty;
	String sporeTowerCurrentWaveIntervalTEXT = String.Empty;
	String sporeTowerCurrentWaveCountTEXT = String.Empty;
	String sporeTowerCurrentSporePayloadTEXT = String.Empty;

	//AE tower fields
	String aeTowerRangeTEXT = String.Empty;
	String aeTowerCurrentRangeTEXT = String.Empty;

	//shield key gate fields
	String shieldKeyNameTEXT = String.Empty;
	String shieldKeyGUIDTEXT = String.Empty;

	//inhibitor gate fields
	String inhibitorStartDelayTEXT = String.Empty;
	String inhibitorProductionIntervalTEXT = String.Empty;
	String inhibitorProductionBaseAmtTEXT = String.Empty;
	String inhibitorCurrentStartDelayTEXT = String.Empty;
	String inhibitorCurrentProductionIntervalTEXT = String.Empty;
	String inhibitorCurrentProductionBaseAmtTEXT = String.Empty;
	String inhibitorRangeTEXT = String.Empty;
	String inhibitorCurrentRangeTEXT = String.Empty;


	//tech artifact fields
	int techArtifactType = 0;
	/// <summary>
	/// Text for the tech artifact count. The type is kept as an int index into
	/// TechArtifactManager.techNames.
	/// </summary>
	String techArtifactCountTEXT = String.Empty;
	int techArtifactCurrentType = 0;
	String techArtifactCurrentCountTEXT = String.Empty;

	//resource pack fields
	int resourcePackType = 0;
	String resourcePackAmtTEXT = String.Empty;
	int resourcePackCurrentType = 0;
	String resourcePackCurrentAmtTEXT = String.Empty;

	//prospector artifact fields
	int prospectorArtifactType = 0;
	int prospectorArtifactCurrentType = 0;

	//totem fields
	String totemStartingExperienceTEXT = String.Empty;
	String totemCurrentStartingExperienceTEXT = String.Empty;
	String totemExperienceTimeTEXT = String.Empty;
	String totemCurrentExperienceTimeTEXT = String.Empty;


	public EditMapGUI() {

	}

	/// <summary>
	/// Lazy setup run once, on the first OnGUI call, because this class gets no Unity lifecycle
	/// calls. It looks up the custom images button and gives listStyle white text, a hover
	/// background texture, and 4 pixels of padding on every side.
	/// </summary>
	private void Start() {
		customImagesButton = UberFind.Find("TerraFormPanelAnchor", "CustomImagesButton");
		
		listStyle.normal.textColor = Color.white;
		listStyle.onHover.background = 
			listStyle.hover.background = new Texture2D(2, 2);
		listStyle.padding.left =
			listStyle.padding.right =
				listStyle.padding.top =
				listStyle.padding.bottom = 4;

		this.started = true;
	}

	public void OnGUI(List<UnitManager> units) {
	
		if (!started) {
			Start();
		}
		
		// Keeps the window from hanging off the right edge after the screen gets narrower; a
		// window docked at the left is left alone. Example: the width drops from 1280 to 1024
		// while x is 880, so x becomes 624.
		if (windowRect.x > Screen.width - PROPERTIES_WINDOW_WIDTH) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
		}
		
		// Reset on each pass and set again only where a window is drawn. Callers can read
		// showingGUI to learn whether the panel is on screen this frame.
		showingGUI = false;

		if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.UNIT_SETTINGS) {
			GUIUtils.MyWindow(windowRect, DoUnitSettingsWindow, "Unit Settings", GameSpace.instance.skin.GetStyle("MyWindow"));

			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.SCRIPTS) {
			GUIUtils.MyWindow(windowRect, DoScriptsWindow, "Scripts", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.CUSTOM_IMAGES) {
			GUIUtils.MyWindow(windowRect, DoCustomImagesWindow, "Custom Images", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.CUSTOM_CHARACTERS) {
			GUIUtils.MyWindow(windowRect, DoCustomCharactersWindow, "Custom Characters", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.CUSTOM_SOUNDS) {
			GUIUtils.MyWindow(windowRect, DoCustomSoundsWindow, "Sounds", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.TECH_SETTINGS) {
			GUIUtils.MyWindow(windowRect, DoTechSettingsWindow, "Tech Levels", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		}
		else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.UNIT) {
			// In UNIT mode an empty selection draws nothing. unitCount drops to 0, but the stored
			// list is kept.
			if (units == null || units.Count == 0) {
				unitCount = 0;
			} else {
				// A new selection is detected only by a missing stored list or a changed count.
				// Example: going from 3 selected emitters to 5 sets first, and the next pass with
				// the same 5 clears it again.
				if (this.units == null || unitCount != units.Count) {
					first = true;
				} else {
					first = false;
				}
				this.units = units;

				unitCount = this.units.Count;
				GUIUtils.MyWindow(windowRect, DoPropertiesWindow, "Properties", GameSpace.instance.skin.GetStyle("MyWindow"));

				showingGUI = true;				
			}
			// Being in UNIT mode marks both settings windows for a reload, so the next time they
			// open they show the stored values rather than old, unapplied text.
			unitSettingsFirst = true;
			techSettingsFirst = true;
		} else if (GameSpace.instance.commandCenter.terraformCommandCenter.editMode == TerraformCommandCenter.EDIT_MODE.CONVERSATION_EDITOR) {
			// The message dialog manager is looked up once, before its window is drawn, because
			// DoConversationWindow calls into it without checking for null.
			if (mdm == null) {
				mdm = UberFind.Find("UI Root (2D)", "MessageDialog").GetComponent<MessageDialogManager>();
			}
			GUIUtils.MyWindow(windowRect, DoConversationWindow, "Conversation", GameSpace.instance.skin.GetStyle("MyWindow"));
			showingGUI = true;				
		} else {
			unitSettingsFirst = true;
			techSettingsFirst = true;
		}
		
	}

	/// <summary>
	/// Dock buttons, then the message dialog's own edit GUI sized to the panel. When ShowEditGUI
	/// returns true, the edit mode switches to TERRAIN, so this window is no longer drawn from the
	/// next pass on.
	/// </summary>
	private void DoConversationWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		if (mdm.ShowEditGUI(PROPERTIES_WINDOW_WIDTH, PROPERTIES_WINDOW_HEIGHT, true)) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.TERRAIN;
		}
	}


	// user selected a character image, file browser says it has selected a file now.
	public void OpenCustomImageFile(string fileName) {
		// Ignores the callback when no slot is pending. Otherwise it loads the chosen file into
		// that slot and clears the pending index, so a later callback cannot write into the same
		// slot again.
		if (customImageIndex >= 0) {
			GameSpace.instance.customImages.LoadUnitImage(customImageIndex, fileName);
			customImageIndex = -1;
		}
	}

	// file browser reports it is closing.
	public void FileWindowCustomImageClosed() {
	}


	// user selected a character image, file browser says it has selected a file now.
	public void OpenCustomCharacterFile(string fileName) {
		// Same guard as the image callback: the file goes to the pending character slot, which is
		// then cleared.
		if (customCharacterIndex >= 0) {
			GameSpace.instance.customCharacters.LoadCharacterImage(customCharacterIndex, fileName);
			customCharacterIndex = -1;
		}
	}

	// file browser reports it is closing.
	public void FileWindowCustomCharacterClosed() {
	}


	/// <summary>
	/// Draws one character slot as a column: a 'Custom' plus index caption, an 80x80 preview or
	/// 'None', then Select and a red X. Select records the slot in customCharacterIndex before
	/// opening the file browser, so OpenCustomCharacterFile knows where the chosen file belongs. X
	/// removes the slot's image and cancels any pending selection.
	/// </summary>
	private void DrawCustomCharacterPicker(int i, Texture2D t) {
		GUILayout.BeginVertical();
		
		GUIStyle nameLabelStyle = new GUIStyle(GUI.skin.label);
		nameLabelStyle.margin = new RectOffset(0, 0, 0, 0);
		nameLabelStyle.padding = new RectOffset(3, 0, 0, 0);
		nameLabelStyle.alignment = TextAnchor.LowerLeft;
		nameLabelStyle.fontSize = 10;
		String name = "Custom" + i;
		GUILayout.Label(name, nameLabelStyle);
		
		GUIStyle imageStyle = new GUIStyle(GUI.skin.box);
		imageStyle.margin = new RectOffset(0, 0, 0, 0);
		imageStyle.padding = new RectOffset(0, 0, 0, 0);
		if (t != null) {
			GUILayout.Box(t, imageStyle, GUILayout.Width(80), GUILayout.Height(80));
		} else {
			GUILayout.Box("None", imageStyle, GUILayout.Width(80), GUILayout.Height(80));
		}
	
		GUILayout.BeginHorizontal();
		
		GUIStyle selButtonStyle = new GUIStyle(GUI.skin.button);
		selButtonStyle.margin = new RectOffset(0, 0, 2, 0);
		selButtonStyle.padding = new RectOffset(0, 0, 0, 0);
		selButtonStyle.contentOffset = new Vector2(-1, 0);
		if (GUILayout.Button("Select", selButtonStyle, GUILayout.Width(48))) {
			customCharacterIndex = i;
			UniFileBrowser.use.SetPath(GameSpace.GetWorldEditorDir());
			UniFileBrowser.use.OpenFileWindow(OpenCustomCharacterFile);
			UniFileBrowser.use.SendWindowCloseMessage(FileWindowCustomCharacterClosed);
		}	
	
		GUIStyle clearButtonStyle = new GUIStyle(GUI.skin.button);
		clearButtonStyle.margin = new RectOffset(0, 0, 2, 0);
		clearButtonStyle.padding = new RectOffset(0, 0, 0, 0);
		clearButtonStyle.border = new RectOffset(5, 5, 5, 5);
		clearButtonStyle.contentOffset = new Vector2(-2, 0);
		clearButtonStyle.alignment = TextAnchor.MiddleCenter;
		// contentColor is global GUI state, so it is set back to white right after the X button;
		// otherwise the rest of the window would be drawn red.
		GUI.contentColor = Color.red;
		if (GUILayout.Button("X", clearButtonStyle, GUILayout.Width(16))) {
			GameSpace.instance.customCharacters.RemoveCharacterImage(i);
			customCharacterIndex = -1;
		}
		GUI.contentColor = Color.white;
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// One name row for slot i. A null entry means there is no name and shows only SET, which seeds
	/// the text 'Set Name'. Otherwise the text field edits the entry in place, cut to 19
	/// characters, and Clear puts null back. Example: typing a 25-character name keeps only its
	/// first 19.
	/// </summary>
	private void DrawCustomCharacterNamePicker(int i, List<string> names) {
		GUILayout.BeginHorizontal();
		GUILayout.Label("Character " + i + ":");
		if (names[i] == null) {
			if (GUILayout.Button("SET", GUILayout.Width(50))) {
				names[i] = "Set Name";
			}
		} else {
			names[i] = GUILayout.TextField(names[i], GUILayout.Width(130));
			if (names[i].Length > 19) {
				names[i] = names[i].Substring(0, 19);
			}
			GUI.contentColor = Color.red;
			if (GUILayout.Button("Clear", GUILayout.Width(65))) {
				names[i] = null;
			}
			GUI.contentColor = Color.white;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();			
	}
	
	/// <summary>
	/// Lays out eight character slots as two rows of four, then eight name rows. It indexes
	/// chars[0] to chars[7] and charNames up to 7, so both lists must hold at least eight entries.
	/// CLOSE returns to TERRAIN mode.
	/// </summary>
	private void DoCustomCharactersWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		List<Texture2D> chars = GameSpace.instance.customCharacters.GetCharacterImages();
		List<string> charNames = GameSpace.instance.customCharacters.GetCharacterNames();
		
		GUILayout.BeginHorizontal();
		DrawCustomCharacterPicker(0, chars[0]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(1, chars[1]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(2, chars[2]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(3, chars[3]);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);

		GUILayout.BeginHorizontal();
		DrawCustomCharacterPicker(4, chars[4]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(5, chars[5]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(6, chars[6]);
		GUILayout.Space(10);
		DrawCustomCharacterPicker(7, chars[7]);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();	
		
		GUILayout.Space(20);
		
		GUILayout.Label("Character Names");

		for (int i = 0; i < 8; i++) {
			DrawCustomCharacterNamePicker(i, charNames);
		}
		
		bool close = false;
		
		// The button bar is pinned in an absolute area at y 550, 20 high, inside the 570-high
		// window, so it stays at the bottom however much space the layout above it takes.
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("CLOSE")) {
			close = true;					
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.TERRAIN;				
		}
	}





	/// <summary>
	/// Same column as the character picker but at 64x64, for one of 326 image slots. The caption
	/// maps the flat index to a name within its block: 0-89 plain, 90-134 '_128', 135-162 '_256',
	/// then the same three sizes with 'pp' starting at 163, 253 and 298. Example: slot 100 is
	/// 'Custom10_128' and slot 300 is 'Custom2_256pp'. An index of 326 or more leaves the caption
	/// null.
	/// </summary>
	private void DrawCustomTexturePicker(int i, Texture2D t) {
		GUILayout.BeginVertical();
		
		GUIStyle nameLabelStyle = new GUIStyle(GUI.skin.label);
		nameLabelStyle.margin = new RectOffset(0, 0, 0, 0);
		nameLabelStyle.padding = new RectOffset(3, 0, 0, 0);
		nameLabelStyle.alignment = TextAnchor.LowerLeft;
		nameLabelStyle.fontSize = 10;
		String name = null;
		if (i < 90) {
			name = "Custom" + i;
		} else if (i < 135) {
			name = "Custom" + (i - 90) + "_128";
		} else if (i < 163) {
			name = "Custom" + (i - 135) + "_256";
		} else if (i < 253) {
			name = "Custom" + (i - 163) + "pp";
		} else if (i < 298) {
			name = "Custom" + (i - 253) + "_128pp";
		} else if (i < 326) {
			name = "Custom" + (i - 298) + "_256pp";
		}
		GUILayout.Label(name, nameLabelStyle);

		GUIStyle imageStyle = new GUIStyle(GUI.skin.box);
		imageStyle.margin = new RectOffset(0, 0, 0, 0);
		imageStyle.padding = new RectOffset(0, 0, 0, 0);
		if (t != null) {
			GUILayout.Box(t, imageStyle, GUILayout.Width(64), GUILayout.Height(64));
		} else {
			GUILayout.Box("None", imageStyle, GUILayout.Width(64), GUILayout.Height(64));
		}

		GUILayout.BeginHorizontal();
		
		GUIStyle selButtonStyle = new GUIStyle(GUI.skin.button);
		selButtonStyle.margin = new RectOffset(0, 0, 2, 0);
		selButtonStyle.padding = new RectOffset(0, 0, 0, 0);
		selButtonStyle.contentOffset = new Vector2(-1, 0);
		// Select records the slot index in customImageIndex before opening the browser. The
		// browser reports its result to CustomImagesHandlers.OpenFile and
		// CustomImagesHandlers.FileWindowClosed.
		if (GUILayout.Button("Select", selButtonStyle, GUILayout.Width(48))) {
			customImageIndex = i;
			UniFileBrowser.use.SetPath(GameSpace.GetWorldEditorDir());
			UniFileBrowser.use.OpenFileWindow(CustomImagesHandlers.OpenFile);
			UniFileBrowser.use.SendWindowCloseMessage(CustomImagesHandlers.FileWindowClosed);
		}	

		GUIStyle clearButtonStyle = new GUIStyle(GUI.skin.button);
		clearButtonStyle.margin = new RectOffset(0, 0, 2, 0);
		clearButtonStyle.padding = new RectOffset(0, 0, 0, 0);
		clearButtonStyle.border = new RectOffset(5, 5, 5, 5);
		clearButtonStyle.contentOffset = new Vector2(-2, 0);
		clearButtonStyle.alignment = TextAnchor.MiddleCenter;
		GUI.contentColor = Color.red;
		if (GUILayout.Button("X", clearButtonStyle, GUILayout.Width(16))) {
			GameSpace.instance.customImages.RemoveUnitImage(i);
			customImageIndex = -1;
		}
		GUI.contentColor = Color.white;
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Six tab buttons set imageGroup, with the current tab tinted green. The scroll view then
	/// lists that group's slots, four to a row, and CLOSE returns to UNIT mode.
	/// </summary>
	private void DoCustomImagesWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUI.contentColor = imageGroup == 0 ? Color.green : Color.white;
		if (GUILayout.Button("64x64")) {
			imageGroup = 0;
		}
		GUI.contentColor = imageGroup == 1 ? Color.green : Color.white;
		if (GUILayout.Button("128x128")) {
			imageGroup = 1;
		}
		GUI.contentColor = imageGroup == 2 ? Color.green : Color.white;
		if (GUILayout.Button("256x256")) {
			imageGroup = 2;
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUI.contentColor = imageGroup == 3 ? Color.green : Color.white;
		if (GUILayout.Button("64x64 PP")) {
			imageGroup = 3;
		}
		GUI.contentColor = imageGroup == 4 ? Color.green : Color.white;
		if (GUILayout.Button("128x128 PP")) {
			imageGroup = 4;
		}
		GUI.contentColor = imageGroup == 5 ? Color.green : Color.white;
		if (GUILayout.Button("256x256 PP")) {
			imageGroup = 5;
		}
		GUI.contentColor = Color.white;
		GUILayout.EndHorizontal();

		customImagesScrollPos = GUILayout.BeginScrollView(customImagesScrollPos, GUILayout.Height(445));
		// Each group maps to a block of the flat image list: 90 slots from 0, 45 from 90, 28 from
		// 135, and the same three sizes again from 163, 253 and 298. The texture list must
		// therefore hold at least 326 entries.
		List<Texture2D> textures = GameSpace.instance.customImages.GetUnitImages();
		int cnt = 0;
		int start = 0;
		if (imageGroup == 0) {
			cnt = 90;
			start = 0;			
		}
		if (imageGroup == 1) {
			cnt = 45;
			start = 90;			
		}
		if (imageGroup == 2) {
			cnt = 28;
			start = 135;			
		}
		if (imageGroup == 3) {
			cnt = 90;
			start = 163;			
		}
		if (imageGroup == 4) {
			cnt = 45;
			start = 253;			
		}
		if (imageGroup == 5) {
			cnt = 28;
			start = 298;			
		}
		// Each row starts at slot i and draws up to three more slots while they stay inside the
		// group. Example: the 45-slot group's last row starts at i = 44, so only slot start + 44
		// is drawn there; the 28-slot group ends with a full row at i = 24.
		for (int i = 0; i < cnt; i += 4) {
			int x = i + start;
			GUILayout.BeginHorizontal();
			DrawCustomTexturePicker(x, textures[x]);
			GUILayout.Space(10);
			if (x + 1 < start + cnt) {
				DrawCustomTexturePicker(x + 1, textures[x + 1]);
			}
			GUILayout.Space(10);
			if (x + 2 < start + cnt) {
				DrawCustomTexturePicker(x + 2, textures[x + 2]);
			}
			GUILayout.Space(10);
			if (x + 3 < start + cnt) {
				DrawCustomTexturePicker(x + 3, textures[x + 3]);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(10);
		}

		GUILayout.EndScrollView();
		
		bool close = false;
		
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("CLOSE")) {
			close = true;					
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;				
		}
	}

	/// <summary>
	/// Lists every name from CustomSounds.GetSoundList, each with a Play button, under a note that
	/// the string name is what scripts use. CLOSE returns to UNIT mode.
	/// </summary>
	private void DoCustomSoundsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();

		GUILayout.Label("Sample the sound with 'Play'.  Use the string name in scripts.");
		customSoundsScrollPos = GUILayout.BeginScrollView(customSoundsScrollPos, GUILayout.Height(470));
		List<string> sounds = CustomSounds.GetSoundList();
		foreach(string s in sounds) {
			DrawCustomSoundPlayer(s);
		}
		GUILayout.EndScrollView();
		
		bool close = false;
		
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("CLOSE")) {
			close = true;					
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;				
		}
	}
	
	/// <summary>
	/// One boxed row: the sound name in quotes and a Play button that plays it at once.
	/// </summary>
	private void DrawCustomSoundPlayer(string sound) {
		GUILayout.BeginHorizontal("box");
		GUILayout.Label("\"" + sound + "\"", GUILayout.Width(285));
		if (GUILayout.Button("Play", GUILayout.Width(50))) {
			CustomSounds.Play(sound);
		}
		GUILayout.EndHorizontal();
	}


	/// <summary>
	/// The pinned button bar is drawn before the scroll view so that apply is already known when
	/// DoTechSettings runs in the same pass. APPLY writes and then closes, CANCEL only closes, and
	/// both return to UNIT mode.
	/// </summary>
	private void DoTechSettingsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		bool apply = false;
		bool close = false;
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("APPLY & CLOSE")) {
			apply = true;
			close = true;
		}
		if (GUILayout.Button("CANCEL & CLOSE")) {
			apply = false;
			close = true;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		techSettingsScrollPos = GUILayout.BeginScrollView(techSettingsScrollPos, GUILayout.Height(470));
		DoTechSettings(techSettingsFirst, apply);
		GUILayout.EndScrollView();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;				
		}		
	}
	
	/// <summary>
	/// With read set, copies each techLimits entry into both the fallback array and the editable
	/// array, loads the singularity flag, then clears techSettingsFirst so later passes keep the
	/// user's text. With write set, every field is range-checked before any is parsed, so int.Parse
	/// only ever sees validated text.
	/// </summary>
	private void DoTechSettings(bool read, bool write) {
		if (read) {
			for (int i = 0; i < techNames.Length; i++) {
				currentTechNumbers[i] = UnitSettings.techLimits[techNames[i]].ToString();
				techNumbers[i] = currentTechNumbers[i];
			}
			numenSingularityWeapon = UnitSettings.allowSingularity;
			techSettingsFirst = false;
		}
		
		GUILayout.Label("Max Tech Levels.  -1 = unlimited.");
		for (int i = 0; i < techNames.Length; i++) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(techLabels[i], GUILayout.Width(150));			
			techNumbers[i] = GUILayout.TextField(techNumbers[i]);
			GUILayout.EndHorizontal();
		}
		GUILayout.BeginHorizontal();
		GUILayout.Label("Singularity Weapon", GUILayout.Width(150));
		numenSingularityWeapon = GUILayout.Toggle(numenSingularityWeapon, string.Empty);
		GUILayout.EndHorizontal();
			
		if (write) {
			for (int i = 0; i < techNames.Length; i++) {
				// Worked cases: 'abc' for Move Speed reverts to the loaded value, '7' becomes '5',
				// and '-3' for Energy Storage becomes '-1', the unlimited marker. The fallback
				// came from int.ToString, so it always parses.
				ValidateInt(ref techNumbers[i], currentTechNumbers[i], techMinimums[i], techMaximums[i]);
			}
			for (int i = 0; i < techNames.Length; i++) {
				UnitSettings.techLimits[techNames[i]] = int.Parse(techNumbers[i]);
			}
			UnitSettings.allowSingularity = numenSingularityWeapon;
		}
	}

	/// <summary>
	/// Pinned CLOSE bar plus the scripts panel. CLOSE returns to UNIT mode after the panel has been
	/// drawn.
	/// </summary>
	private void DoScriptsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		bool close = false;
		
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("CLOSE")) {
			close = true;					
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		DoScripts();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;				
		}		
	}
	
	
	/// <summary>
	/// Manages .crpl files in the world editor directory and shows one of three states, checked in
	/// order: the file-association alert, the delete confirmation, or the normal list with create,
	/// edit, delete and compile. A null editor directory shows only a notice.
	/// </summary>
	private void DoScripts() {
		if (GameSpace.GetWorldEditorDir() == null) {
			GUILayout.Label("Not In Edit Mode!");
			return;
		}
		
		if (needToSetAssociation != null && needToSetAssociation != String.Empty) {
			GUILayout.BeginVertical(GameSpace.instance.skin.GetStyle("box"));
			GUILayout.Label("ALERT:", GameSpace.instance.skin.GetStyle("ConfirmLabel"));
			String needAssocText = "To Edit, you must set a default application to open '.crpl' files.\nOn Windows, select an editor (like Notepad.exe, or the freely available Notepad++). Alternately, you can browse to the script on disk, right click, select properties, and click the 'Change' button next to 'Opens With'.\nYou only have to do this once.\nOn OSX, right click the file and select 'Open With'.\n\nHere is the file you are trying to edit: \n\n" + needToSetAssociation;
			GUILayout.Label(needAssocText);
			dontShowAgainToggle = GUILayout.Toggle(dontShowAgainToggle, "Don't show again");
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("OK")) {
				needToSetAssociation = String.Empty;
				// Dialog id 3 is this alert. Settings are read before the id is added and written
				// after, so the stored list gains the id and later Edit clicks no longer raise the
				// alert.
				if (dontShowAgainToggle) {
					GameSettings.Read();
					GameSettings.dontShowAgainDialogIDs.Add(3);
					GameSettings.Write();
				}
			}
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		} else if (scriptToDelete != null && scriptToDelete != String.Empty) {
			
			GUILayout.BeginVertical(GameSpace.instance.skin.GetStyle("box"));
			GUILayout.Label("Confirm Deletion:", GameSpace.instance.skin.GetStyle("ConfirmLabel"));
			GUILayout.Label(scriptToDelete);
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("OK")) {
				GameSpace.instance.scriptManager.DeleteScript(scriptToDelete);
				scriptToDelete = String.Empty;
			}
			if (GUILayout.Button("Cancel")) {
				scriptToDelete = String.Empty;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
		} else {
			
			GUILayout.BeginHorizontal();
			scriptToCreate = GUILayout.TextField(scriptToCreate, GUILayout.ExpandWidth(true));
			if (GUILayout.Button("Create", GUILayout.Width(50))) {
				// Creates '<name>.crpl' in the editor directory with a header comment that holds
				// the file name and the local creation time, then empties the name field.
				FileManager.CreateScript(GameSpace.GetWorldEditorDir(), scriptToCreate + ".crpl", "# " + scriptToCreate + ".crpl\n# Created on: " + DateTime.SpecifyKind(System.DateTime.Now, System.DateTimeKind.Local).ToString() + "\n# ------------------------------------------\n");
				scriptToCreate = String.Empty;
			}
			GUILayout.EndHorizontal();
			
			scriptsScroll = GUILayout.BeginScrollView(scriptsScroll, GUILayout.Height(310));
			
			String[] scripts = FileManager.GetScripts(GameSpace.GetWorldEditorDir(), false);
			foreach (String ss in scripts) {
				GUILayout.BeginHorizontal();
				GUILayout.Label(Path.GetFileName(ss), GUILayout.ExpandWidth(true));
				if (GUILayout.Button("Edit", GUILayout.Width(50))) {
					try {
						// Process.Start on a file path opens the file with the program the OS
						// associates with its extension. After a launch the alert is raised unless
						// id 3 is suppressed, and it is always raised after an exception, since
						// then no editor opened.
						Process.Start(ss);
						if (!GameSettings.dontShowAgainDialogIDs.Contains(3)) {
							needToSetAssociation = ss;
						}
					} catch (Exception e) {
						UnityEngine.Debug.Log("Exception: " + e);
						needToSetAssociation = ss;
					}
				}
				if (GUILayout.Button("Delete", GUILayout.Width(50))) {
					scriptToDelete = ss;
				}
				GUILayout.EndHorizontal();
			}
			
			GUILayout.EndScrollView();
			
				if (GUILayout.Button("COMPILE ALL")) {
					// The compile result text is kept in compileResults and shown below until the
					// next compile replaces it.
					compileResults = GameSpace.instance.scriptManager.CompileAllScripts();
				}
			// The return value of TextArea is dropped, so the compile output can be read and
			// selected but typed changes do not last past the frame.
			GUILayout.TextArea(compileResults, GUILayout.ExpandWidth(true), GUILayout.Height(130));
		}		
	}	
	
	
	/// <summary>
	/// Same layout as the tech window: the bar is drawn first so apply reaches DoUnitSettings in
	/// this pass, then a fixed header row labelled Unit, Limit and Cost, then the scrollable unit
	/// rows.
	/// </summary>
	private void DoUnitSettingsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		bool apply = false;
		bool close = false;
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("APPLY & CLOSE")) {
			apply = true;
			close = true;
		}
		if (GUILayout.Button("CANCEL & CLOSE")) {
			apply = false;
			close = true;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Unit", GUILayout.Width(150));
		GUILayout.Label("Limit");
		GUILayout.Label("Cost");
		GUILayout.EndHorizontal();
		
		unitSettingsScrollPos = GUILayout.BeginScrollView(unitSettingsScrollPos, GUILayout.Height(470));
		DoUnitSettings(unitSettingsFirst, apply);
		GUILayout.EndScrollView();
		
		if (close) {
			GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;				
		}
	}
	

	
	
	/// <summary>
	/// Reads, draws and writes twenty unit types through three sequences that must list the units
	/// in the same order, because limitStrings and costStrings are addressed only by position.
	/// Adding a unit means adding it at the same place in all three sequences.
	/// </summary>
	private void DoUnitSettings(bool read, bool write) {
		// The arrays are allocated on the first call, with every limit defaulting to "-1" and
		// every cost to "1".
		if (limitStrings == null) {
			limitStrings = new String[50];
			for (int i = 0; i < limitStrings.Length; i++) {
				limitStrings[i] = "-1";
			}
			costStrings = new String[50];
			for (int i = 0; i < costStrings.Length; i++) {
				costStrings[i] = "1";
			}
		}

		int limitCostIndex = 0;
		
		if (read) {
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_COLLECTOR).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_COLLECTOR, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_RELAY).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_RELAY, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_REACTOR).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_REACTOR, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_SHIELD).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_SHIELD, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_OREMINE).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_OREMINE, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_SIPHON).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_SIPHON, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_TERP).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_TERP, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_GUPPYPAD).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_GUPPYPAD, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_PULSECANNON).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_PULSECANNON, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_MORTAR).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_MORTAR, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_STRAFERPAD).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_STRAFERPAD, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_BOMBERPAD).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_BOMBERPAD, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_SPRAYER).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_SPRAYER, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_NULLIFIER).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_NULLIFIER, 0).ToString();
			limitCostIndex++;

			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_BEAM).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_BEAM, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_SNIPER).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_SNIPER, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_NUMEN).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_NUMEN, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_BERTHA).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_BERTHA, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_THOR).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_THOR, 0).ToString();
			limitCostIndex++;
			
			limitStrings[limitCostIndex] = UnitSettings.GetUnitLimit(UnitSettings.UNIT_COMMANDNODE).ToString();
			costStrings[limitCostIndex] = UnitSettings.GetUnitCost(UnitSettings.UNIT_COMMANDNODE, 0).ToString();
			limitCostIndex++;

			// Cleared here so later passes do not overwrite the user's edits with the stored
			// values again.
			unitSettingsFirst = false;
			freeBuildNullifier = UnitSettings.freeBuildNullifier;
		}
		
		// The index restarts at 0 so the drawing sequence walks the same positions the read
		// sequence filled.
		limitCostIndex = 0;
		
		DoUnit(UnitSettings.UNIT_COLLECTOR, "Collector", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_RELAY, "Relay", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_REACTOR, "Reactor", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_SHIELD, "Shield", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_OREMINE, "Ore Mine", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_SIPHON, "Siphon", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_TERP, "Terp", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_GUPPYPAD, "Guppy", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_PULSECANNON, "Cannon", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_MORTAR, "Mortar", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_STRAFERPAD, "Strafer", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_BOMBERPAD, "Bomber", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_SPRAYER, "Sprayer", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_NULLIFIER, "Nullifier", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_BEAM, "Beam", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_SNIPER, "Sniper", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_NUMEN, "Forge", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_BERTHA, "Bertha", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;
		
		DoUnit(UnitSettings.UNIT_THOR, "Thor", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;

		DoUnit(UnitSettings.UNIT_COMMANDNODE, "CN", ref limitStrings[limitCostIndex], ref costStrings[limitCostIndex]);
		limitCostIndex++;

		freeBuildNullifier = GUILayout.Toggle(freeBuildNullifier, "Free Build Nullifier");
		
		limitCostIndex = 0;
		
		if (write) {
			for (int i = 0; i < limitStrings.Length; i++) {
				// Position 16 is the Forge (UNIT_NUMEN) row in the order above, and its limit is
				// held to 0 or 1. Every other limit accepts -1 to 100000, and every cost accepts 0
				// to 100000. Example: typing 3 for the Forge limit saves 1.
				if (i == 16) {
					ValidateInt(ref limitStrings[i], "1", 0, 1);
				} else {
					ValidateInt(ref limitStrings[i], "-1", -1, 100000);
				}
				ValidateInt(ref costStrings[i], "1", 0, 100000);
			}
			
			UnitSettings.SetUnitData(UnitSettings.UNIT_COLLECTOR, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_RELAY, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_REACTOR, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_SHIELD, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_OREMINE, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_SIPHON, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_TERP, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_GUPPYPAD, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_PULSECANNON, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_MORTAR, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_STRAFERPAD, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_BOMBERPAD, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_SPRAYER, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_NULLIFIER, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_BEAM, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_SNIPER, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_NUMEN, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_BERTHA, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_THOR, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;
			UnitSettings.SetUnitData(UnitSettings.UNIT_COMMANDNODE, int.Parse(limitStrings[limitCostIndex]), int.Parse(costStrings[limitCostIndex]));
			limitCostIndex++;				

			UnitSettings.freeBuildNullifier = freeBuildNullifier;	
			// Build labels are refreshed after the new limits and costs are stored.
			BuildHandlers.UpdateBuildLabels();
		}
	}
	
	/// <summary>
	/// One row: a fixed-width label and two text fields. The edited text goes back through the ref
	/// parameters into the caller's arrays.
	/// </summary>
	private void DoUnit(string unitName, string label, ref string limitText, ref string costText) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.Width(150));
		limitText = GUILayout.TextField(limitText);
		costText = GUILayout.TextField(costText);
		GUILayout.EndHorizontal();
	}

	
	/// <summary>
	/// The first selected unit's GameObject name picks the editor. A mixed selection is edited as
	/// if every unit were that type, but each editor writes only to units of its own class.
	/// </summary>
	private void DoPropertiesWindow(int windowID) {
		String unitType = units[0].gameObject.name;

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<-- Dock Left")) {
			windowRect.x = 0;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		if (GUILayout.Button("Dock Right -->")) {
			windowRect.x = Screen.width - PROPERTIES_WINDOW_WIDTH;
			windowRect.y = 0;
			windowRect.width = PROPERTIES_WINDOW_WIDTH;
			windowRect.height = PROPERTIES_WINDOW_HEIGHT;
		}
		GUILayout.EndHorizontal();
		
		bool apply = false;
		GUILayout.BeginArea(new Rect(0, 550, 400, 20));
		GUILayout.BeginHorizontal();
		// CRPL towers apply their edits live, so they get only CLOSE. Each early return must first
		// close the open horizontal group and area, or GUILayout's begin and end calls would no
		// longer pair up.
		if (unitType == "CRPLTower") {
			if (GUILayout.Button("CLOSE")) {
				GameSpace.instance.commandCenter.terraformCommandCenter.ClearSelectedUnits();
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				return;
			}
		} else {
			// APPLY only raises the flag. The chosen editor writes during this same pass, and the
			// selection is cleared afterwards.
			if (GUILayout.Button("APPLY & CLOSE")) {
				apply = true;

			}
			if (GUILayout.Button("CANCEL & CLOSE")) {
				GameSpace.instance.commandCenter.terraformCommandCenter.ClearSelectedUnits();
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				return;
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		if (unitType == "Emitter") {
			DoEmitter(apply);
		} else if (unitType == "AntiEmitter") {
			DoAntiEmitter(apply);
		} else if (unitType == "RunnerNest") {
			DoRunnerNest(apply);
		} else if (unitType == "SporeTower") {
			DoSporeTower(apply);
		} else if (unitType == "AETower") {
			DoAETower(apply);
		} else if (unitType == "ShieldKey") {
			DoShieldKey(apply);
		} else if (unitType == "Inhibitor") {
			DoInhibitor(apply);
		} else if (unitType == "CRPLTower") {
			DoCRPLTower(apply);
		} else if (unitType == "TechArtifact") {
			DoTechArtifact(apply);
		} else if (unitType == "MessageArtifact") {
			DoMessageArtifact(apply);
		} else if (unitType == "ResourcePack") {
			DoResourcePack(apply);
		} else if (unitType == "ProspectorArtifact") {
			DoProspectorArtifact(apply);
		} else if (unitType == "Totem") {
			DoTotem(apply);
		} else {
			DoCommonUnit(apply);
		}
	
		// Clearing the selection after the write ends UNIT-mode editing; the editors have already
		// nulled the stored list.
		if (apply) {
			GameSpace.instance.commandCenter.terraformCommandCenter.ClearSelectedUnits();
		}
	}
	
	/// <summary>
	/// Edits one CRPL tower through three parts: a scrollable panel of image, footprint, packet,
	/// ammo and flag settings applied to the unit on every pass; an image picker popup; and the
	/// list of attached scripts with their input variables. The script parts use absolute areas
	/// offset from y0, so moving one block means adjusting those offsets.
	/// </summary>
	private void DoCRPLTower(bool apply) {
		UnitManager unit = units[0];
		
		// On a new selection, rebuild the script and image name lists and seed the text fields
		// from the tower. lastCoresSelectedIndex is reset so the input variable cache is cleared
		// on this pass.
		if (first) {
			lastCoresSelectedIndex = -99999;
			List<string> scriptNames = GameSpace.instance.scriptManager.GetScriptNames();
			if (scriptNames == null || scriptNames.Count == 0) {
				scriptsComboBoxList = null;
			} else {
				scriptsComboBoxList = new GUIContent[scriptNames.Count];
				int i = 0;
				foreach (string s in scriptNames) {
					scriptsComboBoxList[i] = new GUIContent(s);
					i++;
				}
			}

			customImageComboBoxList = new GUIContent[GameSpace.instance.customImages.customImageNames.Length];
			int c = 0;
			foreach (string s in GameSpace.instance.customImages.customImageNames) {
				customImageComboBoxList[c++] = new GUIContent(s);
			}

			CRPLTowerManager.ImageData imageData = (unit as CRPLTowerManager).GetImageData("MAIN");
			// Picker index is 0 when there is no image data, 1 when the data exists but names no
			// image, and otherwise the index of the stored name. A failed lookup (-1) falls back
			// to 0.
			if (imageData == null) {
				customImageSelectedIndex = 0;
			} else {
				string name = imageData.image;
				if (name == null) { // not main but auto so use default image
					customImageSelectedIndex = 1;
				} else {
					customImageSelectedIndex = GameSpace.instance.customImages.GetIndexFromName(name);
				}
			}
			if (customImageSelectedIndex == -1) {
				customImageSelectedIndex = 0;
			}


			// Seeds the text from the main image object, with color channels shown on a 0-255
			// scale. Example: a red channel of 0.5 shows as '127.5'. With no image object, the
			// defaults are scale 1, offsets and rotation 0, and fully opaque white.
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null && imageData.go != null) {
				tmpImageScaleX = imageData.go.transform.localScale.x.ToString();
				tmpImageScaleY = imageData.go.transform.localScale.y.ToString();
				tmpImageOffsetX = imageData.go.transform.localPosition.x.ToString();
				tmpImageOffsetY = imageData.go.transform.localPosition.y.ToString();
				tmpImageOffsetZ = imageData.go.transform.localPosition.z.ToString();
				tmpImageRotation = imageData.go.transform.eulerAngles.z.ToString();
				Color ic = imageData.go.GetComponent<CustomImageManager>().color;
				tmpImageColorRed = (ic.r * 255).ToString();
				tmpImageColorGreen = (ic.g * 255).ToString();
				tmpImageColorBlue = (ic.b * 255).ToString();
				tmpImageColorAlpha = (ic.a * 255).ToString();
			} else {
				tmpImageScaleX = "1";
				tmpImageScaleY = "1";
				tmpImageOffsetX = "0";
				tmpImageOffsetY = "0";
				tmpImageOffsetZ = "0";
				tmpImageRotation = "0";
				tmpImageColorRed = "255";
				tmpImageColorGreen = "255";
				tmpImageColorBlue = "255";
				tmpImageColorAlpha = "255";
			}
			
			tmpCellWidth = unit.unitGameSpaceWidth.ToString();
			tmpCellHeight = unit.unitGameSpaceHeight.ToString();
			tmpMaxAmmo = unit.MAX_AMMO.ToString();
			tmpMaxACAmmo = unit.MAX_AMMOAC.ToString();
			tmpPacketRequestRate = unit.PACKET_REQUEST_RATE.ToString();
			tmpACPacketRequestRate = unit.PACKETAC_REQUEST_RATE.ToString();

		}
		
		int y0 = 160;
		
		crplTowerSettingsScroll = GUILayout.BeginScrollView(crplTowerSettingsScroll, GameSpace.instance.skin.GetStyle("box"), GUILayout.Height(150));

		GUILayout.BeginHorizontal();
		GUILayout.Label("Image", GUILayout.Width(200));
		if (GUILayout.Button(customImageComboBoxList[customImageSelectedIndex], GUILayout.Width(100))) {
			showCustomImageSelection = !showCustomImageSelection;
		}
		GUILayout.EndHorizontal();

		// These fields are hidden while the image picker is open, so the popup does not sit over
		// them.
		if (!showCustomImageSelection) {
		
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Scale X", GUILayout.Width(200));
			// Every field below is parsed and written to the image on each pass, not only when a
			// button is pressed. Scale falls back to 1 when the text does not parse and is clamped
			// to 0..256, and the z scale is set to 1. Example: '300' scales by 256 while the field
			// still shows '300'.
			CRPLTowerManager.ImageData imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageScaleX = GUILayout.TextField(tmpImageScaleX, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageScaleX, out tmp)) {
					tmp = 1;
				}
				if (tmp < 0) {
					tmp = 0;
				} else if (tmp > 256) {
					tmp = 256;
				}
				if (imageData.go != null) {
					imageData.go.transform.localScale = new Vector3(tmp, imageData.go.transform.localScale.y, 1);
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Scale Y", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageScaleY = GUILayout.TextField(tmpImageScaleY, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageScaleY, out tmp)) {
					tmp = 1;
				}
				if (tmp < 0) {
					tmp = 0;
				} else if (tmp > 256) {
					tmp = 256;
				}
				if (imageData.go != null) {
					imageData.go.transform.localScale = new Vector3(imageData.go.transform.localScale.x, tmp, 1);
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Offset X", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageOffsetX = GUILayout.TextField(tmpImageOffsetX, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageOffsetX, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					imageData.go.transform.localPosition = new Vector3(tmp, imageData.go.transform.localPosition.y, imageData.go.transform.localPosition.z);
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Offset Y", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageOffsetY = GUILayout.TextField(tmpImageOffsetY, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageOffsetY, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					imageData.go.transform.localPosition = new Vector3(imageData.go.transform.localPosition.x, tmp, imageData.go.transform.localPosition.z);
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Offset Z", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageOffsetZ = GUILayout.TextField(tmpImageOffsetZ, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageOffsetZ, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					imageData.go.transform.localPosition = new Vector3(imageData.go.transform.localPosition.x, imageData.go.transform.localPosition.y, tmp);
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Rotation (Deg)", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageRotation = GUILayout.TextField(tmpImageRotation, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageRotation, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					imageData.go.transform.eulerAngles = new Vector3(0, 0, tmp);
				}
			}
			GUILayout.EndHorizontal();

			// The color manager is fetched once here. The color fields below use it only when the
			// image object exists, because cim stays null otherwise.
			CustomImageManager cim = null;
			if (imageData != null && imageData.go != null) {
				cim = imageData.go.GetComponent<CustomImageManager>();
			}
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Color Red", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageColorRed = GUILayout.TextField(tmpImageColorRed, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageColorRed, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					// Entered channels are on a 0-255 scale and are divided by 255 for Color.
					// Example: '128' sets red to about 0.502 and leaves the other three channels
					// as they were.
					cim.SetColor(new Color(tmp / 255, cim.color.g, cim.color.b, cim.color.a));
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Color Green", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageColorGreen = GUILayout.TextField(tmpImageColorGreen, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageColorGreen, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					cim.SetColor(new Color(cim.color.r, tmp / 255, cim.color.b, cim.color.a));
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Color Blue", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageColorBlue = GUILayout.TextField(tmpImageColorBlue, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageColorBlue, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					cim.SetColor(new Color(cim.color.r, cim.color.g, tmp / 255, cim.color.a));
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Image Color Alpha", GUILayout.Width(200));
			imageData = (unit as CRPLTowerManager).GetImageData("main");
			if (imageData != null) {
				tmpImageColorAlpha = GUILayout.TextField(tmpImageColorAlpha, GUILayout.Width(30));
				float tmp;
				if (!float.TryParse(tmpImageColorAlpha, out tmp)) {
					tmp = 1;
				}
				if (imageData.go != null) {
					cim.SetColor(new Color(cim.color.r, cim.color.g, cim.color.b, tmp / 255));
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Take Map Space", GUILayout.Width(200));
			// The footprint toggle is written straight to the unit, and Redeploy is called on
			// every pass after it.
			unit.createFootprint = GUILayout.Toggle(unit.createFootprint, string.Empty);
			unit.Redeploy();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Cell Width", GUILayout.Width(200));
			tmpCellWidth = GUILayout.TextField(tmpCellWidth, GUILayout.Width(30));
			int tmpCellWidthInt;
			// Cell width: text that does not parse becomes 0, and the result is clamped to 0..256.
			// The old footprint is removed before the size changes, the edit handle is rescaled,
			// and the footprint is deployed again only if the tower takes map space. Example:
			// 'abc' gives a width of 0.
			if (!int.TryParse(tmpCellWidth, out tmpCellWidthInt)) {
				tmpCellWidthInt = 0;
			}
			if (tmpCellWidthInt < 0) {
				tmpCellWidthInt = 0;
			} else if (tmpCellWidthInt > 256) {
				tmpCellWidthInt = 256;
			}
			unit.UndeployFootprint();
			unit.unitGameSpaceWidth = tmpCellWidthInt;
			(unit as CRPLTowerManager).SetEditHandleScale();
			if (unit.createFootprint) {
				unit.DeployFootprint();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Cell Height", GUILayout.Width(200));
			tmpCellHeight = GUILayout.TextField(tmpCellHeight, GUILayout.Width(30));
			int tmpCellHeightInt;
			// Cell height follows the same pattern as width: parse or 0, clamp to 0..256,
			// undeploy, resize, rescale the handle, then redeploy when the tower takes map space.
			if (!int.TryParse(tmpCellHeight, out tmpCellHeightInt)) {
				tmpCellHeightInt = 0;
			}
			if (tmpCellHeightInt < 0) {
				tmpCellHeightInt = 0;
			} else if (tmpCellHeightInt > 256) {
				tmpCellHeightInt = 256;
			}
			unit.UndeployFootprint();
			unit.unitGameSpaceHeight = tmpCellHeightInt;
			(unit as CRPLTowerManager).SetEditHandleScale();

			if (unit.createFootprint) {
				unit.DeployFootprint();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Network Connectable", GUILayout.Width(200));
			unit.CONNECTABLE = GUILayout.Toggle(unit.CONNECTABLE, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Requests Packets", GUILayout.Width(200));
			unit.REQUEST_PACKETS = GUILayout.Toggle(unit.REQUEST_PACKETS, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Requests AC Packets", GUILayout.Width(200));
			unit.REQUEST_PACKETACS = GUILayout.Toggle(unit.REQUEST_PACKETACS, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Requests Ammo", GUILayout.Width(200));
			unit.CAN_REQUEST_AMMO = GUILayout.Toggle(unit.CAN_REQUEST_AMMO, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Packet Request Delay", GUILayout.Width(200));
			tmpPacketRequestRate = GUILayout.TextField(tmpPacketRequestRate, GUILayout.Width(30));
			int tmpPacketRequestRateInt;
			// Packet delays and ammo maxima share one pattern: text that does not parse gives 0,
			// the result is clamped to 0..100000000, and it is written on every pass.
			if (!int.TryParse(tmpPacketRequestRate, out tmpPacketRequestRateInt)) {
				tmpPacketRequestRateInt = 0;
			}
			if (tmpPacketRequestRateInt < 0) {
				tmpPacketRequestRateInt = 0;
			} else if (tmpPacketRequestRateInt > 100000000) {
				tmpPacketRequestRateInt = 100000000;
			}
			unit.PACKET_REQUEST_RATE = tmpPacketRequestRateInt;
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("AC Packet Request Delay", GUILayout.Width(200));
			tmpACPacketRequestRate = GUILayout.TextField(tmpACPacketRequestRate, GUILayout.Width(30));
			int tmpACPacketRequestRateInt;
			if (!int.TryParse(tmpACPacketRequestRate, out tmpACPacketRequestRateInt)) {
				tmpACPacketRequestRateInt = 0;
			}
			if (tmpACPacketRequestRateInt < 0) {
				tmpACPacketRequestRateInt = 0;
			} else if (tmpACPacketRequestRateInt > 100000000) {
				tmpACPacketRequestRateInt = 100000000;
			}
			unit.PACKETAC_REQUEST_RATE = tmpACPacketRequestRateInt;
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Max Ammo", GUILayout.Width(200));
			tmpMaxAmmo = GUILayout.TextField(tmpMaxAmmo, GUILayout.Width(30));
			int tmpMaxAmmoInt;
			if (!int.TryParse(tmpMaxAmmo, out tmpMaxAmmoInt)) {
				tmpMaxAmmoInt = 0;
			}
			if (tmpMaxAmmoInt < 0) {
				tmpMaxAmmoInt = 0;
			} else if (tmpMaxAmmoInt > 100000000) {
				tmpMaxAmmoInt = 100000000;
			}
			unit.MAX_AMMO = tmpMaxAmmoInt;
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Max AC Ammo", GUILayout.Width(200));
			tmpMaxACAmmo = GUILayout.TextField(tmpMaxACAmmo, GUILayout.Width(30));
			int tmpMaxACAmmoInt;
			if (!int.TryParse(tmpMaxACAmmo, out tmpMaxACAmmoInt)) {
				tmpMaxACAmmoInt = 0;
			}
			if (tmpMaxACAmmoInt < 0) {
				tmpMaxACAmmoInt = 0;
			} else if (tmpMaxACAmmoInt > 100000000) {
				tmpMaxACAmmoInt = 100000000;
			}
			unit.MAX_AMMOAC = tmpMaxACAmmoInt;
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Create Power Zone", GUILayout.Width(200));
			(unit as CRPLTowerManager).createPowerZone = GUILayout.Toggle((unit as CRPLTowerManager).createPowerZone, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Supports Digitalis", GUILayout.Width(200));
			(unit as CRPLTowerManager).supportsDigitalis = GUILayout.Toggle((unit as CRPLTowerManager).supportsDigitalis, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Counts for Victory", GUILayout.Width(200));
			(unit as CRPLTowerManager).countsForVictory = GUILayout.Toggle((unit as CRPLTowerManager).countsForVictory, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Nullifier Damages", GUILayout.Width(200));
			(unit as CRPLTowerManager).nullifierDamages = GUILayout.Toggle((unit as CRPLTowerManager).nullifierDamages, string.Empty);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Sniper Target", GUILayout.Width(200));
			(unit as CRPLTowerManager).sniperTarget = GUILayout.Toggle((unit as CRPLTowerManager).sniperTarget, string.Empty);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Beam Target", GUILayout.Width(200));
			(unit as CRPLTowerManager).beamTarget = GUILayout.Toggle((unit as CRPLTowerManager).beamTarget, string.Empty);
			GUILayout.EndHorizontal();


			GUILayout.BeginHorizontal();
			GUILayout.Label("Destroy Effects", GUILayout.Width(150));
			// Destroy mode steps between -1 and 3. The label maps -1 to DEFAULT, 0 to NONE, 1 to
			// FLASH, 2 to EXPLOSION w/SOUND and 3 to EXPLOSION, and any other value shows UNKNOWN.
			// The label field's return value is ignored, so it cannot be edited.
			if (GUILayout.Button("<", GUILayout.Width(20))) {
				if ((unit as CRPLTowerManager).destroyMode > -1) {
					(unit as CRPLTowerManager).destroyMode--;
				}
			}

			string destroyModeString = "UNKNOWN";
			if ((unit as CRPLTowerManager).destroyMode == -1) {
				destroyModeString = "DEFAULT";
			} else if ((unit as CRPLTowerManager).destroyMode == 0) {
				destroyModeString = "NONE";
			} else if ((unit as CRPLTowerManager).destroyMode == 1) {
				destroyModeString = "FLASH";
			} else if ((unit as CRPLTowerManager).destroyMode == 2) {
				destroyModeString = "EXPLOSION w/SOUND";
			} else if ((unit as CRPLTowerManager).destroyMode == 3) {
				destroyModeString = "EXPLOSION";
			}
			GUILayout.TextField(destroyModeString);

			if (GUILayout.Button(">", GUILayout.Width(20))) {
				if ((unit as CRPLTowerManager).destroyMode < 3) {
					(unit as CRPLTowerManager).destroyMode++;
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Remove Sub-Images")) {
				(unit as CRPLTowerManager).RemoveImages();
			}
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndScrollView();
		
		// The image picker is drawn after the scroll view, in a fixed area, so it lies over the
		// panel. SelectionGrid with -1 selects nothing until clicked; a click closes the picker
		// and sets the tower's image by the chosen name.
		if (showCustomImageSelection) {
			GUILayout.BeginArea(new Rect(216, 81, 165, 400), string.Empty, GameSpace.instance.skin.GetStyle("box"));
			customImageSelectionScrollPos = GUILayout.BeginScrollView(customImageSelectionScrollPos);
			int index = GUILayout.SelectionGrid(-1, customImageComboBoxList, 1, GameSpace.instance.skin.GetStyle("listScrollview"), GUILayout.ExpandWidth(true));
			if (index != -1) {
				showCustomImageSelection = false;
				customImageSelectedIndex = index;
				// set image to be image number index, which could be 'custom'
				(unit as CRPLTowerManager).SetImage(customImageComboBoxList[customImageSelectedIndex].text, null);
			}
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
		// The script section is skipped when no scripts exist or the image picker is open. A
		// selected index that is out of range, for example after scripts were deleted, is reset to
		// 0.
		if (scriptsComboBoxList != null && !showCustomImageSelection) {
			if (scriptsSelectedIndex < 0 || scriptsSelectedIndex >= scriptsComboBoxList.Length) {
				scriptsSelectedIndex = 0;
			}
			
			List<CrplCore> cores = unit.GetCrplCores();
			
			// A pending removal replaces the list with a confirmation box. The pending index stays
			// set if RemoveCrplCore reports failure.
			if (coreToDelete >= 0 && coreToDelete < cores.Count) {
				GUILayout.BeginVertical(GameSpace.instance.skin.GetStyle("box"));
				GUILayout.Label("Confirm Removal:", GameSpace.instance.skin.GetStyle("ConfirmLabel"));
				GUILayout.Label(cores[coreToDelete].scriptName);
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("OK")) {
					if (unit.RemoveCrplCore(coreToDelete)) {
						coreToDelete = -1;
					}
				}
				if (GUILayout.Button("Cancel")) {
					coreToDelete = -1;
				}
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
			} else {
			
				GUILayout.Label("Attached Scripts");
				
				// The script chooser and ADD sit at y0 + 69. ADD attaches a new core for the
				// chosen script name and closes the chooser.
				GUILayout.BeginArea(new Rect(10, y0 + 69, 380, 25), string.Empty);
				GUILayout.BeginHorizontal();
					if (GUILayout.Button(scriptsComboBoxList[scriptsSelectedIndex], GameSpace.instance.skin.GetStyle("popupButton"), GUILayout.Width(150))) {
						showScriptSelection = !showScriptSelection;
					}					
					if (GUILayout.Button("ADD", GUILayout.Width(40))) {
						unit.AddCrplCore(scriptsComboBoxList[scriptsSelectedIndex].text);
						showScriptSelection = false;
					}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				
				if (cores != null && cores.Count > 0 && !showScriptSelection) {
					// The list is rebuilt on every pass from the tower's cores. The selection is
					// clamped to -1..count-1, where -1 means none. Example: with 3 cores and an
					// index of 5, it becomes 2.
					coresList = new GUIContent[cores.Count];
					int c = 0;
					foreach (CrplCore core in cores) {
						coresList[c++] = new GUIContent(core.scriptName);
					}
					if (coresSelectedIndex < -1) {
						coresSelectedIndex = -1;
					} else if (coresSelectedIndex >= coresList.Length) {
						coresSelectedIndex = coresList.Length - 1;
					}
					Rect coresRect = new Rect(10, y0 + 95, 380, 100);
					GUILayout.BeginArea(coresRect, string.Empty, GameSpace.instance.skin.GetStyle("box"));
					coresScrollPos = GUILayout.BeginScrollView(coresScrollPos);
					coresSelectedIndex = GUILayout.SelectionGrid(coresSelectedIndex, coresList, 1, GameSpace.instance.skin.GetStyle("listScrollview"), GUILayout.ExpandWidth(true));
					// Changing the selected core drops the cached edit text, so the fields reload
					// from the newly selected core.
					if (coresSelectedIndex != lastCoresSelectedIndex) {
						inputVarEditValues.Clear();
						lastCoresSelectedIndex = coresSelectedIndex;
					}
					GUILayout.EndScrollView();
					GUILayout.EndArea();
					
					
					if (coresSelectedIndex >= 0) {
						
						GUILayout.BeginArea(new Rect(10, y0 + 73, 380, 25), string.Empty);
						GUILayout.BeginHorizontal();
						GUILayout.Label(string.Empty, GUILayout.Width(210));
							if (GUILayout.Button("Remove", GUILayout.Width(65))) {
								coreToDelete = coresSelectedIndex;
							}
							// Up and Down move the core, and move the selection with it only when
							// the move succeeded, so the same core stays selected.
							if (GUILayout.Button("Up", GUILayout.Width(50))) {
								if (unit.MoveCrplCoreUp(coresSelectedIndex)) {
									coresSelectedIndex--;
								}
							}
							if (GUILayout.Button("Down", GUILayout.Width(50))) {
								if (unit.MoveCrplCoreDown(coresSelectedIndex)) {
									coresSelectedIndex++;
								}
							}
						GUILayout.EndHorizontal();
						GUILayout.EndArea();
						
						// input vars
						if (coresSelectedIndex >= 0) {
						
							GUILayout.BeginArea(new Rect(10, y0 + 210, 380, 25), string.Empty);
							GUILayout.Label("Input Variables");
							GUILayout.EndArea();
							
							Rect varScrollRect = new Rect(10, y0 + 230, 380, 140);
							GUILayout.BeginArea(varScrollRect, string.Empty, GameSpace.instance.skin.GetStyle("box"));
							varScrollPos = GUILayout.BeginScrollView(varScrollPos);

							CrplCore core = cores[coresSelectedIndex];
							// For each declared input variable: seed setInputVars with the
							// declared default if it is missing, cache its text once per
							// selection, then parse the edited text by the declared type. INT and
							// FLOAT store a new value only when the text parses, so bad text stays
							// on screen while the last valid value is kept; STRING always stores.
							// Example: '12x' for an INT keeps the previous number.
							foreach (KeyValuePair<string, CrplCore.Data> kvp in core.inputVars) {
								GUILayout.BeginHorizontal();
								GUILayout.Label(kvp.Key, GUILayout.Width(160));
								if (!core.setInputVars.ContainsKey(kvp.Key)) {
									core.setInputVars[kvp.Key] = kvp.Value;
								}
								CrplCore.Data vd = core.setInputVars[kvp.Key];
								GUILayout.Label("[" + kvp.Value.GetType().ToString() + "]", GUILayout.Width(65));
								if (!inputVarEditValues.ContainsKey(kvp.Key)) {
									inputVarEditValues[kvp.Key] = vd.GetString();
								}
								inputVarEditValues[kvp.Key] = GUILayout.TextField(inputVarEditValues[kvp.Key]);
								if (kvp.Value.GetType() == CrplCore.Data.TYPE.INT) {
									int i;
									bool valid = System.Int32.TryParse(inputVarEditValues[kvp.Key], out i);
									if (valid) {
										vd = new CrplCore.Data(i);
										core.setInputVars[kvp.Key] = vd;
									}
								} else if (kvp.Value.GetType() == CrplCore.Data.TYPE.FLOAT) {
									float f;
									bool valid = System.Single.TryParse(inputVarEditValues[kvp.Key], out f);															
									if (valid) {
										vd = new CrplCore.Data(f);
										core.setInputVars[kvp.Key] = vd;
									}
								} else if (kvp.Value.GetType() == CrplCore.Data.TYPE.STRING) {
									vd = new CrplCore.Data(inputVarEditValues[kvp.Key]);
									core.setInputVars[kvp.Key] = vd;
								} else {
									UnityEngine.Debug.Log("Null input var value");
									vd = new CrplCore.Data();
								}
								GUILayout.EndHorizontal();
							}
							
							GUILayout.EndScrollView();
							GUILayout.EndArea();
							
							GUILayout.BeginArea(new Rect(50, y0 + 370, 300, 50), string.Empty);
							GUILayout.BeginHorizontal();
							// Compile and Reset both set the sentinel, so the next pass clears the
							// cached edits and shows the core's values afresh.
							if (GUILayout.Button("APPLY VALUES & RECOMPILE")) {
								core.Compile();
								lastCoresSelectedIndex = -999999;
							}
							Color old = GUI.contentColor;
							GUI.contentColor = Color.red;
							if (GUILayout.Button("Reset Values", GUILayout.Width(90))) {
								core.ClearInputVars();
								lastCoresSelectedIndex = -999999;
							}
							GUI.contentColor = old;
							GUILayout.EndHorizontal();
							GUILayout.EndArea();
						}
					}
				} else {
					GUILayout.BeginArea(new Rect(10, y0 + 95, 380, 25), string.Empty);
					GUILayout.Label("NO SCRIPTS");
					GUILayout.EndArea();				
				}
			}
			
			if (showScriptSelection) {
				Rect popupRect = new Rect(10, y0 + 93, 270, 223);
				GUILayout.BeginArea(popupRect, string.Empty, GameSpace.instance.skin.GetStyle("popupBox"));
				scriptsScrollPos = GUILayout.BeginScrollView(scriptsScrollPos);
				// Script popup: choosing an entry updates the chooser and closes the popup. ADD
				// must still be pressed to attach the script.
				int index = GUILayout.SelectionGrid(-1, scriptsComboBoxList, 1, GameSpace.instance.skin.GetStyle("listScrollview"), GUILayout.ExpandWidth(true));
				if (index != -1) {
					showScriptSelection = false;
					scriptsSelectedIndex = index;
				}
				GUILayout.EndScrollView();
				GUILayout.EndArea();
			}
		}
	}
	
	/// <summary>
	/// Editor for units without a dedicated one: a Full Ammo toggle, checked when ammo is at least
	/// MAX_AMMO. Its result is written on every pass, so ammo becomes either MAX_AMMO or 0.
	/// Example: 5 of 10 shows as unchecked and is set to 0.
	/// </summary>
	private void DoCommonUnit(bool apply) {
		UnitManager unit = units[0];
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Full Ammo", GUILayout.Width(200));
		unit.ammo = GUILayout.Toggle(unit.ammo >= unit.MAX_AMMO, string.Empty) ? unit.MAX_AMMO : 0;
		GUILayout.EndHorizontal();
	}
	
	
	/// <summary>
	/// Emitter amounts are stored as integers scaled by 1,000,000 and shown divided by that scale.
	/// Example: 2500000 shows as '2.5'. On APPLY &amp; CLOSE or the local Apply button, each field
	/// is validated against its loaded value and then written to the ProducerManager of every
	/// selected EmitterManager.
	/// </summary>
	private void DoEmitter(bool apply) {
		if (first) {
			UnitManager unit = units[0];
			
			emitterStartDelayTEXT = unit.GetComponent<ProducerManager>().startTime.ToString();
			emitterProductionIntervalTEXT = unit.GetComponent<ProducerManager>().productionInterval.ToString();
			emitterProductionBaseAmtTEXT = (unit.GetComponent<ProducerManager>().productionBaseAmt / 1000000f).ToString();			
			
			emitterCurrentStartDelayTEXT = emitterStartDelayTEXT;
			emitterCurrentProductionIntervalTEXT = emitterProductionIntervalTEXT;
			emitterCurrentProductionBaseAmtTEXT = emitterProductionBaseAmtTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Start Delay", GUILayout.Width(150));			
		emitterStartDelayTEXT = GUILayout.TextField(emitterStartDelayTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Interval", GUILayout.Width(150));			
		emitterProductionIntervalTEXT = GUILayout.TextField(emitterProductionIntervalTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Amt", GUILayout.Width(150));			
		emitterProductionBaseAmtTEXT = GUILayout.TextField(emitterProductionBaseAmtTEXT);
		GUILayout.EndHorizontal();
		
		// apply is tested first, so the local Apply button is not drawn on the pass where APPLY &
		// CLOSE was pressed.
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref emitterStartDelayTEXT, emitterCurrentStartDelayTEXT, 0, 100000000);
			ValidateInt(ref emitterProductionIntervalTEXT, emitterCurrentProductionIntervalTEXT, 1, 100000000);
			// The amount range of 0..2000 keeps the scaled value under int's maximum: 2000 x
			// 1,000,000 = 2,000,000,000.
			ValidateFloat(ref emitterProductionBaseAmtTEXT, emitterCurrentProductionBaseAmtTEXT, 0, 2000);
			foreach (UnitManager u in units) {
				if (u is EmitterManager) {
					u.GetComponent<ProducerManager>().startTime = int.Parse(emitterStartDelayTEXT);
					u.GetComponent<ProducerManager>().productionInterval = int.Parse(emitterProductionIntervalTEXT);
					u.GetComponent<ProducerManager>().productionBaseAmt = (int)(float.Parse(emitterProductionBaseAmtTEXT) * 1000000f);
				}
			}
			// Nulling the selection makes OnGUI flag the next pass as first, which reloads the
			// fields from the units.
			units = null;
		}
	}
	
	/// <summary>
	/// Same flow as DoEmitter, except the amount is held to -2000..0. Writes go to the selected
	/// units that are EmitterManager instances.
	/// </summary>
	private void DoAntiEmitter(bool apply) {
		if (first) {
			UnitManager unit = units[0];
			
			antiEmitterStartDelayTEXT = unit.GetComponent<ProducerManager>().startTime.ToString();
			antiEmitterProductionIntervalTEXT = unit.GetComponent<ProducerManager>().productionInterval.ToString();
			antiEmitterProductionBaseAmtTEXT = (unit.GetComponent<ProducerManager>().productionBaseAmt / 1000000f).ToString();			
			
			antiEmitterCurrentStartDelayTEXT = antiEmitterStartDelayTEXT;
			antiEmitterCurrentProductionIntervalTEXT = antiEmitterProductionIntervalTEXT;
			antiEmitterCurrentProductionBaseAmtTEXT = antiEmitterProductionBaseAmtTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Start Delay", GUILayout.Width(150));			
		antiEmitterStartDelayTEXT = GUILayout.TextField(antiEmitterStartDelayTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Interval", GUILayout.Width(150));			
		antiEmitterProductionIntervalTEXT = GUILayout.TextField(antiEmitterProductionIntervalTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Amt", GUILayout.Width(150));			
		antiEmitterProductionBaseAmtTEXT = GUILayout.TextField(antiEmitterProductionBaseAmtTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref antiEmitterStartDelayTEXT, antiEmitterCurrentStartDelayTEXT, 0, 100000000);
			ValidateInt(ref antiEmitterProductionIntervalTEXT, antiEmitterCurrentProductionIntervalTEXT, 1, 100000000);
			ValidateFloat(ref antiEmitterProductionBaseAmtTEXT, antiEmitterCurrentProductionBaseAmtTEXT, -2000, 0);
			foreach (UnitManager u in units) {
				if (u is EmitterManager) {
					u.GetComponent<ProducerManager>().startTime = int.Parse(antiEmitterStartDelayTEXT);
					u.GetComponent<ProducerManager>().productionInterval = int.Parse(antiEmitterProductionIntervalTEXT);
					u.GetComponent<ProducerManager>().productionBaseAmt = (int)(float.Parse(antiEmitterProductionBaseAmtTEXT) * 1000000f);
				}
			}
			units = null;
		}
	}
	
	/// <summary>
	/// Interval 1..100000000, population and health 0..1000, and move speed is a float from 0 to
	/// 1000. The creeper payload uses the emitters' million scale with a range of -2000..2000.
	/// </summary>
	private void DoRunnerNest(bool apply) {	
		if (first) {
			UnitManager unit = units[0];
			
			runnerNestIntervalTEXT = (unit as RunnerNestManager).RUNNER_SPAWN_INTERVAL.ToString();
			runnerNestPopulationTEXT = (unit as RunnerNestManager).MAX_RUNNER_POPULATION.ToString();
			runnerNestRunnerMoveSpeedTEXT = (unit as RunnerNestManager).RUNNER_MOVE_SPEED.ToString();
			runnerNestRunnerMaxHealthTEXT = (unit as RunnerNestManager).RUNNER_MAX_HEALTH.ToString();
			runnerNestRunnerCreeperPayloadTEXT = ((unit as RunnerNestManager).RUNNER_CREEPER_PAYLOAD / 1000000f).ToString();
			
			runnerNestCurrentIntervalTEXT = runnerNestIntervalTEXT;
			runnerNestCurrentPopulationTEXT = runnerNestPopulationTEXT;
			runnerNestCurrentRunnerMoveSpeedTEXT = runnerNestRunnerMoveSpeedTEXT;
			runnerNestCurrentRunnerMaxHealthTEXT = runnerNestRunnerMaxHealthTEXT;
			runnerNestCurrentRunnerCreeperPayloadTEXT = runnerNestRunnerCreeperPayloadTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Runner Emit Interval", GUILayout.Width(150));			
		runnerNestIntervalTEXT = GUILayout.TextField(runnerNestIntervalTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Runner Max Pop.", GUILayout.Width(150));			
		runnerNestPopulationTEXT = GUILayout.TextField(runnerNestPopulationTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Runner Move Speed", GUILayout.Width(150));			
		runnerNestRunnerMoveSpeedTEXT = GUILayout.TextField(runnerNestRunnerMoveSpeedTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Runner Health", GUILayout.Width(150));			
		runnerNestRunnerMaxHealthTEXT = GUILayout.TextField(runnerNestRunnerMaxHealthTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Runner Creeper Payload", GUILayout.Width(150));			
		runnerNestRunnerCreeperPayloadTEXT = GUILayout.TextField(runnerNestRunnerCreeperPayloadTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref runnerNestIntervalTEXT, runnerNestCurrentIntervalTEXT, 1, 100000000);
			ValidateInt(ref runnerNestPopulationTEXT, runnerNestCurrentPopulationTEXT, 0, 1000);
			ValidateFloat(ref runnerNestRunnerMoveSpeedTEXT, runnerNestCurrentRunnerMoveSpeedTEXT, 0, 1000);
			ValidateInt(ref runnerNestRunnerMaxHealthTEXT, runnerNestCurrentRunnerMaxHealthTEXT, 0, 1000);
			ValidateFloat(ref runnerNestRunnerCreeperPayloadTEXT, runnerNestCurrentRunnerCreeperPayloadTEXT, -2000, 2000);
			foreach (UnitManager u in units) {
				if (u is RunnerNestManager) {
					(u as RunnerNestManager).RUNNER_SPAWN_INTERVAL = int.Parse(runnerNestIntervalTEXT);
					(u as RunnerNestManager).MAX_RUNNER_POPULATION = int.Parse(runnerNestPopulationTEXT);
					(u as RunnerNestManager).RUNNER_MOVE_SPEED = float.Parse(runnerNestRunnerMoveSpeedTEXT);
					(u as RunnerNestManager).RUNNER_MAX_HEALTH = int.Parse(runnerNestRunnerMaxHealthTEXT);
					(u as RunnerNestManager).RUNNER_CREEPER_PAYLOAD = (int)(float.Parse(runnerNestRunnerCreeperPayloadTEXT) * 1000000f);
				}
			}
			units = null;
		}
	}
	
	
	/// <summary>
	/// Spore count 0..25. The payload range of -2147..2147 still fits int after scaling: 2147 x
	/// 1,000,000 = 2,147,000,000, which is under 2,147,483,647.
	/// </summary>
	private void DoSporeTower(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			sporeTowerInitialDelayTEXT = (unit as SporeTowerManager).initialDelay.ToString();
			sporeTowerWaveIntervalTEXT = (unit as SporeTowerManager).waveInterval.ToString();
			sporeTowerWaveCountTEXT = (unit as SporeTowerManager).waveCount.ToString();
			sporeTowerSporePayloadTEXT = ((unit as SporeTowerManager).sporePayload / 1000000f).ToString();
			
			sporeTowerCurrentInitialDelayTEXT = sporeTowerInitialDelayTEXT;
			sporeTowerCurrentWaveIntervalTEXT = sporeTowerWaveIntervalTEXT;
			sporeTowerCurrentWaveCountTEXT = sporeTowerWaveCountTEXT;
			sporeTowerCurrentSporePayloadTEXT = sporeTowerSporePayloadTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Initial Delay", GUILayout.Width(150));			
		sporeTowerInitialDelayTEXT = GUILayout.TextField(sporeTowerInitialDelayTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Wave Interval", GUILayout.Width(150));			
		sporeTowerWaveIntervalTEXT = GUILayout.TextField(sporeTowerWaveIntervalTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Spore Count", GUILayout.Width(150));			
		sporeTowerWaveCountTEXT = GUILayout.TextField(sporeTowerWaveCountTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Spore Payload", GUILayout.Width(150));			
		sporeTowerSporePayloadTEXT = GUILayout.TextField(sporeTowerSporePayloadTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref sporeTowerInitialDelayTEXT, sporeTowerCurrentInitialDelayTEXT, 0, 100000000);
			ValidateInt(ref sporeTowerWaveIntervalTEXT, sporeTowerCurrentWaveIntervalTEXT, 0, 100000000);
			ValidateInt(ref sporeTowerWaveCountTEXT, sporeTowerCurrentWaveCountTEXT, 0, 25);
			ValidateFloat(ref sporeTowerSporePayloadTEXT, sporeTowerCurrentSporePayloadTEXT, -2147, 2147);
			foreach (UnitManager u in units) {
				if (u is SporeTowerManager) {
					(u as SporeTowerManager).initialDelay = int.Parse(sporeTowerInitialDelayTEXT);
					(u as SporeTowerManager).waveInterval = int.Parse(sporeTowerWaveIntervalTEXT);
					(u as SporeTowerManager).waveCount = int.Parse(sporeTowerWaveCountTEXT);
					(u as SporeTowerManager).sporePayload = (int)(float.Parse(sporeTowerSporePayloadTEXT) * 1000000f);
				}
			}
			units = null;
		}
	}

	/// <summary>
	/// A single range field accepting 1..300, applied to every selected AETowerManager.
	/// </summary>
	private void DoAETower(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			aeTowerRangeTEXT = (unit as AETowerManager).RANGE.ToString();
			
			aeTowerCurrentRangeTEXT = aeTowerRangeTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Range", GUILayout.Width(150));			
		aeTowerRangeTEXT = GUILayout.TextField(aeTowerRangeTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref aeTowerRangeTEXT, aeTowerCurrentRangeTEXT, 1, 300);
			foreach (UnitManager u in units) {
				// The field is taken down before RANGE changes and deployed again afterwards, so
				// it is rebuilt at the new range.
				if (u is AETowerManager) {
					(u as AETowerManager).DeployField(false);
					(u as AETowerManager).RANGE = int.Parse(aeTowerRangeTEXT);
					(u as AETowerManager).DeployField(true);
				}
			}
			units = null;
		}
	}

	/// <summary>
	/// Only the name can be edited, and it is applied without validation. The GUID is shown in a
	/// field whose return value is ignored, so typing in it has no effect.
	/// </summary>
	private void DoShieldKey(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			shieldKeyNameTEXT = (unit as ShieldKeyManager).shieldKeyName;
			shieldKeyGUIDTEXT = (unit as ShieldKeyManager).GUID;
			
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Name", GUILayout.Width(150));			
		shieldKeyNameTEXT = GUILayout.TextField(shieldKeyNameTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("KEY(no edit)", GUILayout.Width(150));			
		GUILayout.TextField(shieldKeyGUIDTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			foreach (UnitManager u in units) {
				if (u is ShieldKeyManager) {
					(u as ShieldKeyManager).shieldKeyName = shieldKeyNameTEXT;
				}
			}
			units = null;
		}
	}
	
	
	/// <summary>
	/// Emitter-style production fields plus an AE field range of 0..300. The range change takes the
	/// field down and redeploys it, as in DoAETower.
	/// </summary>
	private void DoInhibitor(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			inhibitorStartDelayTEXT = unit.GetComponent<ProducerManager>().startTime.ToString();
			inhibitorProductionIntervalTEXT = unit.GetComponent<ProducerManager>().productionInterval.ToString();
			inhibitorProductionBaseAmtTEXT = (unit.GetComponent<ProducerManager>().productionBaseAmt / 1000000f).ToString();			
			
			inhibitorCurrentStartDelayTEXT = inhibitorStartDelayTEXT;
			inhibitorCurrentProductionIntervalTEXT = inhibitorProductionIntervalTEXT;
			inhibitorCurrentProductionBaseAmtTEXT = inhibitorProductionBaseAmtTEXT;
			
			inhibitorRangeTEXT = (unit as InhibitorManager).RANGE.ToString();
			
			inhibitorCurrentRangeTEXT = inhibitorRangeTEXT;
			
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Start Delay", GUILayout.Width(150));			
		inhibitorStartDelayTEXT = GUILayout.TextField(inhibitorStartDelayTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Interval", GUILayout.Width(150));			
		inhibitorProductionIntervalTEXT = GUILayout.TextField(inhibitorProductionIntervalTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Emit Amt", GUILayout.Width(150));			
		inhibitorProductionBaseAmtTEXT = GUILayout.TextField(inhibitorProductionBaseAmtTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("AE Field Range", GUILayout.Width(150));			
		inhibitorRangeTEXT = GUILayout.TextField(inhibitorRangeTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref inhibitorStartDelayTEXT, inhibitorCurrentStartDelayTEXT, 0, 100000000);
			ValidateInt(ref inhibitorProductionIntervalTEXT, inhibitorCurrentProductionIntervalTEXT, 1, 100000000);
			ValidateFloat(ref inhibitorProductionBaseAmtTEXT, inhibitorCurrentProductionBaseAmtTEXT, 0, 2000);
			ValidateInt(ref inhibitorRangeTEXT, inhibitorCurrentRangeTEXT, 0, 300);
			foreach (UnitManager u in units) {
				if (u is InhibitorManager) {
					u.GetComponent<ProducerManager>().startTime = int.Parse(inhibitorStartDelayTEXT);
					u.GetComponent<ProducerManager>().productionInterval = int.Parse(inhibitorProductionIntervalTEXT);
					u.GetComponent<ProducerManager>().productionBaseAmt = (int)(float.Parse(inhibitorProductionBaseAmtTEXT) * 1000000f);

					(u as InhibitorManager).DeployField(false);
					(u as InhibitorManager).RANGE = int.Parse(inhibitorRangeTEXT);
					(u as InhibitorManager).DeployField(true);

				}
			}
			units = null;
		}
	}
	
	
	
	
	/// <summary>
	/// The type steps through TechArtifactManager.techNames indexes. Each bound is checked after
	/// the button call, so both arrows are always drawn. The count accepts 0..999.
	/// </summary>
	private void DoTechArtifact(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			techArtifactType = (int)unit.GetComponent<TechArtifactManager>().techType;
			techArtifactCountTEXT = unit.GetComponent<TechArtifactManager>().techCount.ToString();
			
			techArtifactCurrentType = techArtifactType;
			techArtifactCurrentCountTEXT = techArtifactCountTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Type", GUILayout.Width(150));			
		if (GUILayout.Button("<", GUILayout.Width(20)) && techArtifactType > 0) {
			techArtifactType--;
		}
		GUILayout.TextField(TechArtifactManager.techNames[techArtifactType]);
		if (GUILayout.Button(">", GUILayout.Width(20)) && techArtifactType < TechArtifactManager.techNames.Length - 1) {
			techArtifactType++;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Count (0 means unlimited)", GUILayout.Width(150));			
		techArtifactCountTEXT = GUILayout.TextField(techArtifactCountTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref techArtifactCountTEXT, techArtifactCurrentCountTEXT, 0, 999);
			foreach (UnitManager u in units) {
				if (u is TechArtifactManager) {
					(u as TechArtifactManager).techType = (TechArtifactManager.TECH_TYPE)techArtifactType;
					(u as TechArtifactManager).techCount = int.Parse(techArtifactCountTEXT);
				}
			}
			units = null;
		}
	}

	/// <summary>
	/// Gives the space to the artifact's own dialog editor, 550 high, which keeps it above the
	/// button bar.
	/// </summary>
	private void DoMessageArtifact(bool apply) {
		UnitManager unit = units[0];
		
		(unit as MessageArtifactManager).mdm.ShowEditGUI(PROPERTIES_WINDOW_WIDTH, 550, false);
	}

	
	
	
	/// <summary>
	/// The type steps from 0 to 2 and is shown by its RESOURCE_TYPE enum name. The amount accepts
	/// 1..10000000, and max_amt is set equal to it.
	/// </summary>
	private void DoResourcePack(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			resourcePackType = (int)unit.GetComponent<ResourcePackManager>().resourceType;
			resourcePackAmtTEXT = unit.GetComponent<ResourcePackManager>().amt.ToString();
			
			resourcePackCurrentType = resourcePackType;
			resourcePackCurrentAmtTEXT = resourcePackAmtTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Type", GUILayout.Width(150));			
		if (GUILayout.Button("<", GUILayout.Width(20)) && resourcePackType > 0) {
			resourcePackType--;
		}
		GUILayout.TextField(Enum.GetNames(typeof(ResourcePackManager.RESOURCE_TYPE))[resourcePackType]);
		if (GUILayout.Button(">", GUILayout.Width(20)) && resourcePackType < 2) {
			resourcePackType++;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Amt", GUILayout.Width(150));			
		resourcePackAmtTEXT = GUILayout.TextField(resourcePackAmtTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref resourcePackAmtTEXT, resourcePackCurrentAmtTEXT, 1, 10000000);
			foreach (UnitManager u in units) {
				if (u is ResourcePackManager) {
					(u as ResourcePackManager).resourceType = (ResourcePackManager.RESOURCE_TYPE)resourcePackType;
					(u as ResourcePackManager).amt = int.Parse(resourcePackAmtTEXT);
					(u as ResourcePackManager).max_amt = (u as ResourcePackManager).amt;
				}
			}
			units = null;
		}
	}
	
	
	
	
	/// <summary>
	/// The type steps from 1 to 3, labelled Freeze, Mass and Convert. A loaded value outside that
	/// range shows an empty label. There is no text to validate, since only the arrows change the
	/// value.
	/// </summary>
	private void DoProspectorArtifact(bool apply) {
		if (first) {
			UnitManager unit = units[0];

			prospectorArtifactType = (int)unit.GetComponent<ProspectorArtifactManager>().artifactType;
			prospectorArtifactCurrentType = prospectorArtifactType;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Type", GUILayout.Width(150));			
		if (GUILayout.Button("<", GUILayout.Width(20)) && prospectorArtifactType > 1) {
			prospectorArtifactType--;
		}
		string artifactTypeDescription = string.Empty;

		if (prospectorArtifactType == 1) {
			artifactTypeDescription = "Freeze";
		} else if (prospectorArtifactType == 2) {
			artifactTypeDescription = "Mass";
		} else if (prospectorArtifactType == 3) {
			artifactTypeDescription = "Convert";
		}

		GUILayout.TextField(artifactTypeDescription);
		if (GUILayout.Button(">", GUILayout.Width(20)) && prospectorArtifactType < 3) {
			prospectorArtifactType++;
		}
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			foreach (UnitManager u in units) {
				if (u is ProspectorArtifactManager) {
					(u as ProspectorArtifactManager).artifactType = (ArtifactStats.ARTIFACT_TYPE)prospectorArtifactType;
				}
			}
			units = null;
		}
	}
	
	
	
	
	/// <summary>
	/// Starting experience accepts 0..100000000 and the experience interval accepts 0..1000000000,
	/// with 0 turning it off as the label says.
	/// </summary>
	private void DoTotem(bool apply) {	
		if (first) {
			UnitManager unit = units[0];

			totemStartingExperienceTEXT = unit.GetComponent<TotemManager>().startingExperience.ToString();
			totemCurrentStartingExperienceTEXT = totemStartingExperienceTEXT;
			
			totemExperienceTimeTEXT = unit.GetComponent<TotemManager>().experienceTime.ToString();
			totemCurrentExperienceTimeTEXT = totemExperienceTimeTEXT;
		}
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Starting Experience", GUILayout.Width(150));			
		totemStartingExperienceTEXT = GUILayout.TextField(totemStartingExperienceTEXT);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();		
		GUILayout.Label("Experience Interval (0=off)", GUILayout.Width(150));			
		totemExperienceTimeTEXT = GUILayout.TextField(totemExperienceTimeTEXT);
		GUILayout.EndHorizontal();
		
		if (apply || GUILayout.Button("Apply")) {
			ValidateInt(ref totemStartingExperienceTEXT, totemCurrentStartingExperienceTEXT, 0, 100000000);
			ValidateInt(ref totemExperienceTimeTEXT, totemCurrentExperienceTimeTEXT, 0, 1000000000);
			foreach (UnitManager u in units) {
				if (u is TotemManager) {
					(u as TotemManager).startingExperience = int.Parse(totemStartingExperienceTEXT);
					(u as TotemManager).experienceTime = int.Parse(totemExperienceTimeTEXT);
				}
			}
			units = null;
		}
	}
	
	/* utility functions */
	
	private void ValidateInt(ref string s, string originalS, int min, int max) {
		// Normalizes the text in place rather than returning a number. Text that does not parse
		// reverts to originalS, a number out of range becomes the nearest bound, and valid text is
		// left as typed. Example with min 1 and max 300: '0' becomes '1', '500' becomes '300', and
		// '' reverts.
		int i;
		bool valid = Int32.TryParse(s, out i);
		if (!valid) {
			s = originalS;
		} else if (i < min) {
			s = min.ToString();
		} else if (i > max) {
			s = max.ToString();
		}
	}
	
	private void ValidateFloat(ref string s, string originalS, float min, float max) {
		// Float version of ValidateInt. Bounds are written back with float.ToString. Example with
		// min 0 and max 2000: '2500.5' becomes '2000', and '1e2' is left as typed because it
		// parses to 100.
		float f;
		bool valid = Single.TryParse(s, out f);
		if (!valid) {
			s = originalS;
		} else if (f < min) {
			s = min.ToString();
		} else if (f > max) {
			s = max.ToString();
		}
	}
}
