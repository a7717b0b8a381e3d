/*
 * Runs CRPL scripts with CrplTests.Run and checks what they traced, read back with
 * CrplTests.Trace. Each trace call gives one string, with its values joined by spaces. Some tests
 * also read the UI or GameSpace.instance.effects.
 */
using UnityEngine;
using Xunit;

public class MapStatementTests
{
	[Fact]
	public void CellValuesComeBackAndTheMapEdgeReadsEmpty()
	{
		// Terrain 7 reads 7. Creeper 2.5 plus 1 is 3.5, and setcreepernolower with 1 keeps 3.5.
		// Digitalis 0.75 reads raw as 750000. Writes at x -1 or y 64, outside the 64 by 64 map,
		// are dropped, and reads there give 0. Damaging 1 from 3.5 leaves 2.5.
		CrplCore core = CrplTests.Run(
			"once 3 3 7 setterrain 3 3 getterrain 3 3 2.5 setcreeper 3 3 1 addcreeper 3 3 getcreeper 3 3 1 setcreepernolower 3 3 getcreeper trace3\n" +
			"3 3 0.75 setdigitalis 3 3 getdigitalis 3 3 getdigitalisraw 3 3 1 setvoid 3 3 getvoid trace3\n" +
			"-1 0 5 setterrain -1 0 getterrain 64 3 9 setcreeper 64 3 getcreeper 0 64 getdigitalis mapwidth mapheight trace5\n" +
			"3 3 2 getdeepestcreepercell 3 3 1 iscreeperinrange 3 3 1 1 damagecreeper 3 3 getcreeper trace4 endonce", 1);
		string[] t = CrplTests.Trace(core);
		Assert.Equal("7 3.5 3.5", t[0]);
		Assert.Equal("0.75 750000 1", t[1]);
		Assert.Equal("0 0 0 64 64", t[2]);
		Assert.Equal("3 3 1 2.5", t[3]);
	}

	[Fact]
	public void PathGoesAroundHighTerrainAndFloodFillKeepsToOneHeight()
	{
		// A height-5 wall stands at x 2, y 0 to 2. Path lists hold x then y for each cell. With
		// last argument 1, the path from 0,0 to 4,0 is 11 cells (22 entries) around the wall; with
		// 9 it is 5 cells straight across. A target on the wall gives none. The flood fill from
		// 2,0 finds the 3 wall cells.
		CrplCore core = CrplTests.Run(
			"once 3 0 do 2 i 5 setterrain loop\n" +
			"0 0 4 0 1 pathfindterrain getlistcount 0 0 4 0 9 pathfindterrain getlistcount 0 0 2 1 1 pathfindterrain getlistcount trace3\n" +
			"0 0 4 0 1 pathfindterrain ->p <-p 0 getlistelement <-p 1 getlistelement <-p 20 getlistelement <-p 21 getlistelement trace4\n" +
			"2 0 floodfillterrain getlistcount 0 0 4 0 isterrainlos 0 4 4 4 isterrainlos trace3 endonce", 1);
		string[] t = CrplTests.Trace(core);
		Assert.Equal("22 10 0", t[0]);
		Assert.Equal("0 0 4 0", t[1]);
		Assert.Equal("6 0 1", t[2]);
	}

	[Fact]
	public void PausingStopsCoresThatDidNotAsk()
	{
		// The third tick pauses the game, so only three of Run's frames trace.
		CrplCore core = CrplTests.Run("\"tick\" trace <-n 1 add ->n <-n 3 eq if pausegame endif", 5);
		Assert.Equal(3, CrplTests.Trace(core).Length);
		Assert.True(GameSpace.instance.paused);
		int frames = GameSpace.instance.gameTimeFrames;
		World.Frames(2);
		// Game time stands still while paused.
		Assert.Equal(frames, GameSpace.instance.gameTimeFrames);
		// This script sets operatewhilepaused in :awake, so it runs while paused. It sees ispaused
		// as 1, unpauses, and sets 40 plus 2 additional score, which getscore also reports as 42.
		System.IO.File.WriteAllText(System.IO.Path.Combine(GameSpace.GetWorldEditorDir(), "scripts", "other.crpl"),
			"once ispaused trace unpausegame 90 setgametimeframes 40 setadditionalscore 2 addadditionalscore endonce\n" +
			"getgametimeframes getscore getadditionalscore trace3\n:awake true operatewhilepaused");
		CrplCore other = World.Find("Emitter").GetComponent<UnitManager>().AddCrplCore("other.crpl");
		World.Frames(1);
		Assert.Equal(new string[] { "1", "90 42 42" }, CrplTests.Trace(other));
		Assert.False(GameSpace.instance.paused);
		World.Frames(1);
		// Once unpaused, the first core runs again and traces a fourth time.
		Assert.Equal(4, CrplTests.Trace(core).Length);
	}

	[Fact]
	public void SoundsConversationAndMessages()
	{
		CrplCore core = CrplTests.Run(
			"once \"buttonClick\" playsound clearconversation 1 \"Hi there\" addconversationmessage 0 \"Go\" addconversationmessage\n" +
			"showconversation conversationshowing trace \"Read me\" showmessagedismissible endonce wasmessagedismissed trace", 1);
		Assert.Contains("sound: buttonClick", Engine.TakeOutput());
		Assert.Equal("Character 1: Hi there", World.Find("MessageLabel").GetComponent<UILabel>().text);
		UICamera.Click(World.Find("NextButton"));
		World.Frames(1);
		Assert.Equal("Character 0: Go", World.Find("MessageLabel").GetComponent<UILabel>().text);
		Assert.True(World.Shows("label \"Read me\""));
		World.Click("Dismiss");
		// wasmessagedismissed traces every frame: in Run's frame, the NextButton frame and Click's
		// two frames. Only the last of these comes after Dismiss.
		Assert.Equal(new string[] { "1", "0", "0", "0", "1" }, CrplTests.Trace(core));
		Assert.False(World.Shows("label \"Read me\""));
	}

	[Fact]
	public void KeysMouseAndCamera()
	{
		CrplCore core = CrplTests.Run("\"Space\" getkeydown 0 getmousebutton getmousecell trace4", 1);
		Input.SetKey(KeyCode.Space, true);
		Input.SetButton(0, true);
		// The main camera shows one world unit a pixel, centred on the map.
		Vector3 cell = GameSpace.instance.CellToPixel(10, 20) - Camera.main.transform.position;
		Input.MoveMouse(cell.x + Screen.width / 2f, cell.y + Screen.height / 2f);
		World.Frames(1);
		Input.SetKey(KeyCode.Space, false);
		Input.SetButton(0, false);
		World.Frames(1);
		string[] t = CrplTests.Trace(core);
		Assert.Equal("1 1 10 20", t[1]);
		Assert.StartsWith("0 0", t[2]);
		// A misspelled command makes Recompile return false.
		Assert.False(CrplTests.Recompile(core, "once 5 6 setscreencoords getcamerapositon endonce"));
		CrplTests.Recompile(core, "once 5 6 setscreencoords getcameraposition trace3 endonce");
		World.Frames(1);
		Assert.Equal("44 460 0", CrplTests.Trace(core)[3]);
	}

	[Fact]
	public void DigitalisFieldsAndEffectsAreKept()
	{
		CrplCore core = CrplTests.Run(
			"once self CONST_SUPPORTSDIGITALIS true setunitattribute 4 0 do i 4 add 4 1 setdigitalisraw loop\n" +
			"7 4 isdigitalisconnected 9 4 1 setdigitalisraw 9 4 isdigitalisconnected trace2\n" +
			"2 3 1.5 -2 setfieldcell 2 3 getfieldcell 3 2.0 enabletowerfield 6 4 getfieldcell trace4\n" +
			"\"boom\" 1 2 createeffect 10 makerain 1 2 3 4 5 6 setcreepercolors getcreepercolors trace2 endonce", 1);
		string[] t = CrplTests.Trace(core);
		// Cells 4 to 7 on row 4 are linked, so 7,4 is connected, while 9,4 is cut off by the empty
		// cell 8,4.
		Assert.Equal("1 0", t[0]);
		Assert.Equal("1.5 -2 2 0", t[1]);
		Assert.Equal("5 6", t[2]);
		// Effects are recorded as strings, in order.
		Assert.Equal(new string[] { "CREATEEFFECT boom 1 2", "MAKERAIN 10" }, GameSpace.instance.effects.ToArray());
	}
}
