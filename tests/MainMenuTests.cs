/*
 * Drives the MainMenu scene through the World helpers. Each test starts from a fresh HOME, sets
 * GameSettings or MainMenu statics, loads the scene and steps frames. It then checks labels, the
 * loaded level name, lines from Engine.TakeOutput, or settings read back from disk. Statics
 * survive between tests, so tests that change them put them back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
	// Behind the licence check: the test puts its own value in place.
	static MainMenu Menu()
	{
		// NewHome clears licenseAccepted, so the flag is set after it and before Load; without it
		// the menu goes to KeyEntry, as the next test checks.
		World.NewHome();
		GameSettings.licenseAccepted = true;
		World.Load("MainMenu");
		return MainMenu.instance;
	}

	static void ClickSprite(string name)
	{
		// The sprite under the pointer gets the press in one frame and the release in the next.
		Physics.pointed = World.Find(name);
		Input.SetButton(0, true);
		Engine.Frame();
		Input.SetButton(0, false);
		World.Frames(1);
	}

	[Fact]
	public void WithoutLicenceTheMenuLoadsKeyEntry()
	{
		World.NewHome();
		World.Load("MainMenu");
		Assert.Equal("KeyEntry", Application.loadedLevelName);
	}

	[Fact]
	public void VersionLabelAndPopupsFollowTheMouse()
	{
		Menu();
		Assert.Equal("1.79", World.Find("GameVersion").GetComponent<UILabel>().text);
		Physics.pointed = World.Find("AlphaEntrySprite");
		World.Frames(1);
		Assert.Contains("Precursor worlds", World.Find("PopupHelpLabel").GetComponent<UILabel>().text);
		Assert.Contains("Not available in the DEMO", World.Find("PopupHelpLabel").GetComponent<UILabel>().text);
		Physics.pointed = World.Find("WorldMachineSprite");
		World.Frames(2);
		Assert.Contains("(D)ial (M)ap (D)evice", World.Find("PopupHelpLabel").GetComponent<UILabel>().text);
		// With nothing under the pointer the popup object is switched off.
		Physics.pointed = null;
		World.Frames(1);
		Assert.False(World.Find("PopupHelp").active);
	}

	[Fact]
	public void ArcEternalLoadsPreludeOnceThenGal()
	{
		Menu();
		ClickSprite("ArcEternalEntrySprite");
		// Fifteen frames give the level change time to finish before the name is read.
		World.Frames(15);
		Assert.Equal("Prelude", Application.loadedLevelName);
		Assert.Equal(1, SectorManager.ID);
		// The flag is cleared in memory and then read back, which proves the menu wrote
		// seenPrelude to disk.
		GameSettings.seenPrelude = false;
		GameSettings.Read();
		Assert.True(GameSettings.seenPrelude);
		World.Load("MainMenu");
		ClickSprite("ArcEternalEntrySprite");
		World.Frames(15);
		Assert.Equal("Gal", Application.loadedLevelName);
	}

	[Fact]
	public void LockedEntriesSettingsKcAndExit()
	{
		Menu();
		ClickSprite("TormentedSpaceEntrySprite");
		Assert.Contains("sound: EntryPointLocked", Engine.TakeOutput());
		ClickSprite("SettingsSprite");
		Assert.True(World.Find("SettingsPanel").activeInHierarchy);
		Assert.Equal("ExitGame: F10", World.Find("KeyBindings").GetComponent<UILabel>().text);
		ClickSprite("KCSprite");
		Assert.Contains("url: http://daltador.com", Engine.TakeOutput());
		ClickSprite("ExitGameSprite");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ExitKeyFromTheBindingsFileQuits()
	{
		Menu();
		// A bindings file in the app data folder replaces the default F10 exit key once
		// InputManager.Read loads it, so F10 no longer quits and Q does.
		File.WriteAllText(FileManager.GetAppDataDir() + "keybindings.xml", "<KeyBindings><ExitGame>Q</ExitGame></KeyBindings>");
		InputManager.Read();
		Input.SetKey(KeyCode.F10, true);
		World.Frames(1);
		Input.SetKey(KeyCode.F10, false);
		Assert.False(Engine.quit);
		Input.SetKey(KeyCode.Q, true);
		World.Frames(1);
		Input.SetKey(KeyCode.Q, false);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ResizedWindowIsSaved()
	{
		Menu();
		Screen.SetResolution(800, 600, false);
		World.Frames(1);
		// Zeroing the width means the assert can only pass if Read loads 800 from the saved file.
		GameSettings.windowWidth = 0;
		GameSettings.Read();
		Assert.Equal(800, GameSettings.windowWidth);
		Assert.Equal(600, GameSettings.windowHeight);
		// Puts the screen back to 1024x768 for later tests in the same run.
		Screen.SetResolution(1024, 768, false);
	}

	[Fact]
	public void JumpFlagsOpenTheirPanels()
	{
		World.NewHome();
		GameSettings.licenseAccepted = true;
		global::MainMenu.jumpIntoWorldMachine = true;
		global::MainMenu.jumpIntoColonialSpace = true;
		World.Load("MainMenu");
		Assert.True(World.Find("WorldMachinePanel").active);
		Assert.True(World.Find("ColonialSpacePanel").active);
		// The menu clears jumpIntoWorldMachine once used, so the jump happens on one load only.
		Assert.False(global::MainMenu.jumpIntoWorldMachine);
	}

	// The menu asks the server once a run; only a higher version opens the update panel.
	[Fact]
	public void UpdatePanelOpensForAHigherVersionOnly()
	{
		ScoreServer server = new ScoreServer();
		int port = World.FreePort();
		server.Start(port);
		try
		{
			// With the check off, the server offers 1.80 and no panel opens. A server version
			// equal to the game's 1.79 opens none either; only 1.80 does.
			foreach (string version in new string[] { "off", "1.79", "1.80" })
			{
				World.NewHome();
				GameSettings.licenseAccepted = true;
				GameSettings.scoreServer = "http://127.0.0.1:" + port + "/";
				GameSettings.checkForUpdate = version != "off";
				server.latestVersion = version == "off" ? "1.80" : version;
				// Resetting updateChecked makes each load ask the server again.
				World.SetStatic(typeof(MainMenu), "updateChecked", false);
				World.Load("MainMenu");
				// The request is answered on another thread, and the sleep gives it time before
				// the frame that reads the answer.
				System.Threading.Thread.Sleep(500);
				World.Frames(1);
				Assert.Equal(version == "1.80", World.Find("UpdatePanel").active);
			}
		}
		finally
		{
			server.Stop();
			GameSettings.checkForUpdate = true;
			World.SetStatic(typeof(MainMenu), "newVersionAvailable", false);
		}
	}

	[Fact]
	public void LoadFileOpensTheBrowserAndLoadsTheChosenFile()
	{
		MainMenu menu = Menu();
		Assert.True(menu.loadFileSprite.locked);
		menu.loadFileSprite.locked = false;
		ClickSprite("LoadFileSprite");
		// Clicking Load File creates a devgames folder under the base data folder and shows the
		// cover panel.
		string dir = FileManager.GetBaseDataDir() + "devgames";
		Assert.True(Directory.Exists(dir));
		Assert.True(World.Find("CoverPanel").active);
		File.WriteAllText(Path.Combine(dir, "map.cw3"), "x");
		World.Frames(1);
		World.Click("map.cw3");
		World.Click("Open");
		World.Frames(15);
		Assert.Equal("Game", Application.loadedLevelName);
		// A game loaded from a file runs with sector ID -1 and keeps the full path in
		// GameSpace.loadFile; the browser's folder is saved as lastLoadFileDir.
		Assert.Equal(-1, SectorManager.ID);
		Assert.Equal(GameSpace.LOAD_TYPE.LOADFILEGAME, GameSpace.loadType);
		Assert.Equal(Path.Combine(dir, "map.cw3"), GameSpace.loadFile);
		GameSettings.lastLoadFileDir = null;
		GameSettings.Read();
		Assert.Equal(dir, GameSettings.lastLoadFileDir);
	}
}
