/*
 * Drives the map editor through its IMGUI windows in the Game scene: unit and tech limits, the
 * scripts window, custom images, characters and sounds, the conversation editor, per-unit property
 * windows and CRPL tower editing. Map makes a fresh home with two scripts and loads the scene.
 * Open clicks a toolbar button and runs one frame. Select switches to unit editing and presses the
 * mouse on a unit through Physics.pointed. UnitSettings values are statics that outlive a test, so
 * tests that change them set them back at the end.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// a.crpl declares the input variables speed and label, which the CRPL tower test edits. b.crpl
	/// only traces.
	/// </summary>
	static string Map()
	{
		string dir = World.NewHome();
		string map = Path.Combine(dir, "map");
		Directory.CreateDirectory(Path.Combine(map, "scripts"));
		File.WriteAllText(Path.Combine(map, "scripts", "a.crpl"), "$speed:5 $label:\"x\" <-speed trace");
		File.WriteAllText(Path.Combine(map, "scripts", "b.crpl"), "1 trace");
		Scenes.mapFolder = map;
		World.Load("Game");
		return map;
	}

	static void Open(string button)
	{
		UICamera.Click(World.Find(button));
		World.Frames(1);
	}

	static T Unit<T>(string name) where T : Component
	{
		return World.Find(name).GetComponent<T>();
	}

	/// <summary>
	/// The button is held for one frame and released with two more frames, so the selection is
	/// handled and its properties window is drawn before the caller types.
	/// </summary>
	static void Select(string name)
	{
		Open("UnitButton");
		TerraformCommandCenter tcc = GameSpace.instance.commandCenter.terraformCommandCenter;
		Physics.pointed = World.Find(name);
		Input.SetButton(0, true);
		World.Frames(1);
		Input.SetButton(0, false);
		World.Frames(2);
	}

	static TerraformCommandCenter.EDIT_MODE Mode()
	{
		return GameSpace.instance.commandCenter.terraformCommandCenter.editMode;
	}

	/// <summary>
	/// Only the first 24 bytes are written: the PNG signature, the IHDR chunk header and the width
	/// and height fields. Each dimension goes in the last byte of its big-endian field, so values
	/// above 255 do not fit.
	/// </summary>
	static void WritePng(string path, int w, int h)
	{
		byte[] png = new byte[24];
		byte[] head = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
		head.CopyTo(png, 0);
		png[19] = (byte)w;
		png[23] = (byte)h;
		File.WriteAllBytes(path, png);
	}

	[Fact]
	public void UnitSettingsAreValidatedStoredAndLabelled()
	{
		Map();
		Open("UnitSettingsButton");
		Assert.True(World.Shows("window \"Unit Settings\""));
		World.Type(0, "abc");
		World.Type(2, "999999");
		World.Type(3, "-5");
		World.Type(32, "7");
		GUI.Toggle(0);
		World.Click("APPLY & CLOSE");
		// The asserts show each kind of bad input. Non-numeric text is stored as -1, 999999 is
		// capped at 100000 and a negative cost becomes 0.
		Assert.Equal(-1, UnitSettings.GetUnitLimit(UnitSettings.UNIT_COLLECTOR));
		Assert.Equal(100000, UnitSettings.GetUnitLimit(UnitSettings.UNIT_RELAY));
		Assert.Equal(0, UnitSettings.GetUnitCost(UnitSettings.UNIT_RELAY, 0));
		Assert.Equal(1, UnitSettings.GetUnitLimit(UnitSettings.UNIT_NUMEN));
		Assert.True(UnitSettings.freeBuildNullifier);
		// The relay label shows built units against the new limit.
		Assert.Equal("0 / 100000", World.Find("RelayBuildLabel").GetComponent<UILabel>().text);
		Assert.Equal(TerraformCommandCenter.EDIT_MODE.UNIT, Mode());
		Open("UnitSettingsButton");
		World.Type(2, "5");
		World.Click("CANCEL & CLOSE");
		// Cancel discards the 5 typed before it, so the limit stays 100000.
		Assert.Equal(100000, UnitSettings.GetUnitLimit(UnitSettings.UNIT_RELAY));
		// These settings are static, so they are restored for the tests that follow.
		UnitSettings.freeBuildNullifier = false;
		UnitSettings.SetUnitData(UnitSettings.UNIT_RELAY, -1, 1);
		UnitSettings.SetUnitData(UnitSettings.UNIT_NUMEN, -1, 1);
	}

	[Fact]
	public void TechLevelsAreValidated()
	{
		Map();
		Open("TechSettingsButton");
		World.Type(0, "-7");
		World.Type(3, "11");
		World.Type(6, "x");
		GUI.Toggle(0);
		World.Click("APPLY & CLOSE");
		// A tech level of -7 is stored as -1, 11 is capped at 10 and the non-numeric "x" leaves 5.
		Assert.Equal(-1, UnitSettings.techLimits["TechEnergyStorage"]);
		Assert.Equal(10, UnitSettings.techLimits["TechEnergyEfficiency"]);
		Assert.Equal(5, UnitSettings.techLimits["TechMoveSpeed"]);
		Assert.False(UnitSettings.allowSingularity);
		UnitSettings.allowSingularity = true;
	}

	[Fact]
	public void ScriptsWindowCreatesCompilesEditsAndDeletes()
	{
		string map = Map();
		Open("ScriptsButton");
		World.Type(0, "new");
		World.Click("Create");
		// Create writes new.crpl with a header line naming the file.
		Assert.StartsWith("# new.crpl", File.ReadAllText(Path.Combine(map, "scripts", "new.crpl")));
		Assert.True(World.Shows("label \"new.crpl\""));
		// Overwriting the file with a bare "if" makes COMPILE ALL report an error for it alongside
		// the other files' OK lines.
		File.WriteAllText(Path.Combine(map, "scripts", "new.crpl"), "if");
		World.Click("COMPILE ALL");
		Assert.True(World.Shows("a.crpl: OK"));
		Assert.True(World.Shows("new.crpl: line 1: Unclosed block: if"));
		// The dialog list is cleared so the ALERT shows. Ticking its box and pressing OK stores id
		// 3, and clearing again then calling Read proves the id was saved to disk.
		GameSettings.dontShowAgainDialogIDs.Clear();
		World.Click("Edit");
		Assert.True(World.Shows("label \"ALERT:\""));
		GUI.Toggle(0);
		World.Click("OK");
		GameSettings.dontShowAgainDialogIDs.Clear();
		GameSettings.Read();
		Assert.Contains(3, GameSettings.dontShowAgainDialogIDs);
		GUI.Click("Delete", 3);
		World.Frames(2);
		// Delete asks for confirmation before it removes the file.
		Assert.True(World.Shows("Confirm Deletion:"));
		World.Click("OK");
		Assert.False(File.Exists(Path.Combine(map, "scripts", "new.crpl")));
		GameSpace.instance.worldEditorDir = null;
		// drawn is cleared so Shows sees only this direct OnGUI call. With no editor folder set,
		// that call draws the not-in-edit-mode message.
		GUI.drawn.Clear();
		GameSpace.instance.editMapGUI.OnGUI(null);
		Assert.True(World.Shows("Not In Edit Mode!"));
	}

	[Fact]
	public void CustomImagesAndCharactersLoadAndClear()
	{
		string map = Map();
		WritePng(Path.Combine(map, "ship.png"), 64, 32);
		UICamera.Click(World.Find("CustomImagesButton"));
		World.Frames(1);
		Assert.True(World.Shows("window \"Custom Images\""));
		Assert.True(World.Shows("label \"Custom89\""));
		// The second GUI.Click number picks the nth button with that text, counting from 1, so
		// "Select", 2 fills slot [1].
		GUI.Click("Select", 2);
		World.Frames(2);
		World.Click("ship.png");
		World.Click("Open");
		// The height 32 comes from the written header.
		Assert.Equal(32, GameSpace.instance.customImages.GetUnitImages()[1].height);
		World.Click("128x128 PP");
		Assert.True(World.Shows("label \"Custom44_128pp\""));
		World.Click("64x64");
		// The X button clears the image in that same slot.
		GUI.Click("X", 2);
		World.Frames(2);
		Assert.Null(GameSpace.instance.customImages.GetUnitImages()[1]);

		Open("CustomCharactersButton");
		GUI.Click("Select", 1);
		World.Frames(2);
		World.Click("ship.png");
		World.Click("Open");
		Assert.NotNull(GameSpace.instance.customCharacters.GetCharacterImages()[0]);
		World.Click("SET");
		World.Type(0, "A name much longer than nineteen");
		// Names are cut to 19 characters, which ends this one after "longer ".
		Assert.Equal("A name much longer ", GameSpace.instance.customCharacters.GetCharacterNames()[0]);
		World.Click("Clear");
		Assert.Null(GameSpace.instance.customCharacters.GetCharacterNames()[0]);
		GUI.Click("X", 1);
		World.Frames(2);
		Assert.Null(GameSpace.instance.customCharacters.GetCharacterImages()[0]);
		Open("CustomSoundsButton");
		World.Click("Play");
		// Play sends the click sound to the engine output.
		Assert.Contains("sound: buttonClick", Engine.TakeOutput());
	}

	[Fact]
	public void ConversationIsEditedAndShownInTheGame()
	{
		Map();
		Open("ConversationButton");
		World.Click("Add Message");
		World.Click("Add Message");
		World.Type(0, "Hello");
		World.Type(1, "Bye");
		// ">" on the first message moves its character from 0 to 1, as the label "Character 1:
		// Hello" shows.
		GUI.Click(">", 1);
		World.Frames(2);
		World.Click("CLOSE");
		// Closing the conversation window puts the editor back in TERRAIN mode.
		Assert.Equal(TerraformCommandCenter.EDIT_MODE.TERRAIN, Mode());
		MessageDialogManager mdm = Unit<MessageDialogManager>("MessageDialog");
		mdm.Show();
		World.Frames(1);
		Assert.Equal("Character 1: Hello", World.Find("MessageLabel").GetComponent<UILabel>().text);
		UICamera.Click(World.Find("NextButton"));
		// After two Next clicks the dialog shows the last message, and one Prev then returns to
		// index 0. The second click therefore does not go past the end.
		UICamera.Click(World.Find("NextButton"));
		World.Frames(1);
		Assert.Equal("Character 0: Bye", World.Find("MessageLabel").GetComponent<UILabel>().text);
		UICamera.Click(World.Find("PrevButton"));
		Assert.Equal(0, mdm.currentMessage);
		UICamera.Click(World.Find("SkipButton"));
		Assert.False(mdm.gameObject.active);
	}

	[Fact]
	public void PropertiesApplyToEverySelectedUnitOfTheKind()
	{
		Map();
		// The copy has the same name, so World.Find and Select reach the original, and the copy is
		// added to the selection by hand.
		GameObject second = Object.Instantiate(World.Find("Emitter")) as GameObject;
		second.name = "Emitter";
		Select("Emitter");
		GameSpace.instance.commandCenter.terraformCommandCenter.selectedUnits.Add(second.GetComponent<UnitManager>());
		World.Frames(2);
		Assert.True(World.Shows("window \"Properties\""));
		World.Type(0, "15");
		World.Type(1, "0");
		World.Type(2, "3000");
		World.Click("APPLY & CLOSE");
		// The values apply to both selected emitters. An interval of 0 is raised to 1, and the
		// selection is emptied after the apply.
		Assert.Equal(15, second.GetComponent<ProducerManager>().startTime);
		Assert.Equal(1, Unit<ProducerManager>("Emitter").productionInterval);
		Assert.Equal(2000000000, Unit<ProducerManager>("Emitter").productionBaseAmt);
		Assert.Empty(GameSpace.instance.commandCenter.terraformCommandCenter.selectedUnits);

		AETowerManager ae = Unit<AETowerManager>("AETower");
		ae.DeployField(true);
		Select("AETower");
		World.Type(0, "2");
		World.Click("APPLY & CLOSE");
		Assert.Equal(2, ae.RANGE);
		// Fields index cells as x + y * mapWidth. With RANGE 2 the cell two to the right is
		// covered and the cell three to the right is not.
		Assert.Equal(1, GameSpace.instance.fields[(ae.gameSpaceX + 2) + ae.gameSpaceY * GameSpace.instance.mapWidth]);
		Assert.Equal(0, GameSpace.instance.fields[(ae.gameSpaceX + 3) + ae.gameSpaceY * GameSpace.instance.mapWidth]);

		Select("TechArtifact");
		World.Click(">");
		World.Type(1, "1000");
		World.Click("APPLY & CLOSE");
		Assert.Equal(TechArtifactManager.TECH_TYPE.AC_STORAGE, Unit<TechArtifactManager>("TechArtifact").techType);
		// The typed count of 1000 is capped at 999.
		Assert.Equal(999, Unit<TechArtifactManager>("TechArtifact").techCount);

		Select("ShieldKey");
		Assert.True(World.Shows(Unit<ShieldKeyManager>("ShieldKey").GUID));
		World.Type(0, "Gate");
		World.Click("Apply");
		Assert.Equal("Gate", Unit<ShieldKeyManager>("ShieldKey").shieldKeyName);

		Select("ProspectorArtifact");
		World.Click(">");
		World.Click("APPLY & CLOSE");
		Assert.Equal(ArtifactStats.ARTIFACT_TYPE.PROSPECTOR_TYPE1, Unit<ProspectorArtifactManager>("ProspectorArtifact").artifactType);

		UnitManager collector = Unit<UnitManager>("Collector");
		collector.MAX_AMMO = 20;
		Select("Collector");
		GUI.Toggle(0);
		World.Frames(2);
		// Toggling the option fills the collector's ammo up to its MAX_AMMO of 20.
		Assert.Equal(20, collector.ammo);
	}

	[Fact]
	public void CrplTowerImagesFootprintAndScripts()
	{
		Map();
		CRPLTowerManager tower = Unit<CRPLTowerManager>("CRPLTower");
		Select("CRPLTower");
		Assert.NotNull(tower.GetImageData("MAIN"));
		// "MAIN", "main" and "Main" reach one image slot, which starts with no image.
		Assert.Null(tower.GetImageData("main").image);
		World.Click("CRPLCore");
		GUI.Pick(0, 5);
		World.Frames(2);
		Assert.Equal("Custom3", tower.GetImageData("Main").image);
		World.Type(10, "5");
		// A width of 5 scales the edit handle and marks footprint cells. The cell two to the right
		// of the tower's origin is one of them.
		Assert.Equal(5, tower.unitGameSpaceWidth);
		Assert.Equal(5, World.Find("EditHandle").transform.localScale.x);
		Assert.Equal(1, GameSpace.instance.footprints[(tower.gameSpaceX + 2) + tower.gameSpaceY * GameSpace.instance.mapWidth]);
		World.Type(6, "0");
		Assert.Equal(0f, tower.GetImageData("main").go.GetComponent<CustomImageManager>().color.r);
		World.Click("ADD");
		World.Click("a.crpl");
		GUI.Pick(0, 1);
		World.Frames(2);
		World.Click("ADD");
		// Cores keep the order they were added in, first a.crpl and then b.crpl.
		Assert.Equal("a.crpl", tower.GetCrplCores()[0].scriptName);
		Assert.Equal("b.crpl", tower.GetCrplCores()[1].scriptName);
		GUI.Pick(0, 0);
		World.Frames(2);
		// Picking core 0 shows the input variables declared by a.crpl.
		Assert.True(World.Shows("label \"speed\""));
		World.Type(17, "8");
		World.Click("APPLY VALUES & RECOMPILE");
		Assert.Equal(8, tower.GetCrplCores()[0].GetVar("speed").GetInt());
		World.Click("Reset Values");
		// Reset Values brings back the script's $speed default of 5.
		Assert.Equal(5, tower.GetCrplCores()[0].GetVar("speed").GetInt());
		World.Click("Down");
		// Down moves the selected a.crpl core below b.crpl.
		Assert.Equal("a.crpl", tower.GetCrplCores()[1].scriptName);
		World.Click("Remove");
		Assert.True(World.Shows("Confirm Removal:"));
		World.Click("OK");
		// Remove asks for confirmation, and after OK a single core remains.
		Assert.Single(tower.GetCrplCores());
	}
}
