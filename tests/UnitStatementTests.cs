/*
 * Runs CRPL scripts and checks their traces together with the unit state they changed. This covers
 * created units, attributes as the editor shows them, queued moves and footprints, range searches,
 * images and texts, scripts on other units, destruction and limits.
 */
using UnityEngine;
using Xunit;

// Scripts on the CRPLTower (uid 1, cell 4,4) of the Game scene; the Emitter is uid 2 at 12,4.
public class UnitStatementTests
{
	[Fact]
	public void CreatedUnitReportsItsTypeAndMissingIdsGiveNone()
	{
		CrplCore core = CrplTests.Run(
			"once \"COLLECTOR\" 30 30 createunit ->u <-u getunittype trace\n" +
			"\"NOSUCH\" 1 1 createunit trace 999 getunittype stringlength 999 CONST_HEALTH getunitattribute trace2\n" +
			"999 CONST_HEALTH 5 setunitattribute 999 0 destroy \"still\" trace self trace endonce", 1);
		// An unknown unit type creates nothing and gives 0. Uid 999 reads as an empty type and
		// attribute 0, and writes or destroy on it do not stop the script, which goes on to
		// "still" and self, which is 1.
		Assert.Equal(new string[] { "COLLECTOR", "0", "0 0", "still", "1" }, CrplTests.Trace(core));
		// The variable u holds the new unit's uid.
		UnitManager created = GameSpace.instance.GetUnit(core.GetVar("u").GetInt());
		Assert.Equal(30, created.gameSpaceX);
		Assert.Equal("Collector", created.gameObject.name);
	}

	[Fact]
	public void AttributesReadAndWriteWhatTheEditorShows()
	{
		CrplCore core = CrplTests.Run(
			"once CONST_HEALRATE CONST_ISDESTROYED trace2\n" +
			"self CONST_MAXAMMO 50 setunitattribute self CONST_CONNECTABLE false setunitattribute self CONST_CELLWIDTH 5 setunitattribute\n" +
			"2 CONST_PACKETREQUESTDELAY 7 setunitattribute 2 CONST_PACKETREQUESTDELAY getunitattribute self CONST_MAXAMMO getunitattribute trace2\n" +
			"self CONST_DESTROYMODE 9 setunitattribute self CONST_DESTROYMODE getunitattribute trace endonce", 1);
		// Destroy mode 9 reads back as 3.
		Assert.Equal(new string[] { "14 12", "7 50", "3" }, CrplTests.Trace(core));
		CRPLTowerManager tower = World.Find("CRPLTower").GetComponent<CRPLTowerManager>();
		Assert.False(tower.CONNECTABLE);
		// A cell width of 5 stretches the footprint to 6,4, two cells from the tower's cell.
		Assert.Equal(1, GameSpace.instance.footprints[6 + 4 * GameSpace.instance.mapWidth]);
		GameSpace.instance.commandCenter.terraformCommandCenter.editMode = TerraformCommandCenter.EDIT_MODE.UNIT;
		GameSpace.instance.commandCenter.terraformCommandCenter.selectedUnits.Add(tower);
		// Selecting the tower in UNIT edit mode makes the editor draw its fields on the next
		// frame: max ammo 50, cell width 5 and the destroy mode as EXPLOSION.
		World.Frames(1);
		Assert.True(World.Shows("field#14 \"50\""));
		Assert.True(World.Shows("field#10 \"5\""));
		Assert.True(World.Shows("field#16 \"EXPLOSION\""));
	}

	[Fact]
	public void QueuedMovesArriveAndCanBeSuspendedOrAborted()
	{
		CrplCore core = CrplTests.Run("once 8 4 0.5 queuemove 8 8 1 queuemove 10 suspendmove getqueuedmovecount trace endonce", 11);
		UnitManager tower = World.Find("CRPLTower").GetComponent<UnitManager>();
		// After Run the two moves are queued and the tower has not left x 4.
		Assert.Equal("2", CrplTests.Trace(core)[0]);
		Assert.Equal(4, tower.gameSpaceX);
		World.Frames(8);
		// The first move reaches x 8 within 8 more frames, and the second reaches y 8 within 4
		// frames after that.
		Assert.Equal(8, tower.gameSpaceX);
		Assert.Equal(4, tower.gameSpaceY);
		World.Frames(4);
		Assert.Equal(8, tower.gameSpaceY);
		Assert.Equal(GameSpace.instance.CellToPixel(8, 8), tower.transform.position);
		Assert.Equal(1, GameSpace.instance.footprints[8 + 9 * GameSpace.instance.mapWidth]);
		// The old footprint at 4,4 is cleared.
		Assert.Equal(0, GameSpace.instance.footprints[4 + 4 * GameSpace.instance.mapWidth]);
		core.SetVar("x", new CrplCore.Data(0));
		CrplTests.Recompile(core, "once 20 20 1 queuemove 30 30 1 queuemove abortmove getqueuedmovecount clearqueuedmoves getqueuedmovecount trace2 endonce");
		World.Frames(1);
		// abortmove drops the move under way, leaving one queued, and clearqueuedmoves drops the
		// rest.
		Assert.Equal("1 0", CrplTests.Trace(core)[1]);
	}

	[Fact]
	public void SearchesFindUnitsInRange()
	{
		CrplCore core = CrplTests.Run(
			"once 12 4 getunitat 13 5 getunitat 0 0 getunitat trace3\n" +
			"4 4 8 getunitcountinrange trace 4 4 8 getallunitsinrange trace4 4 4 8 getenemyunitsinrange trace3\n" +
			"4 4 30 getnearestgroundenemy trace 5 5 1 10 1 createrunner pop 6 6 9 9 1 createspore pop\n" +
			"getrunnercount getglobalrunnercount getcommandnodecount trace3 endonce", 1);
		// getunitat finds the Emitter at 13,5 as well as at 12,4, and gives 0 on empty ground.
		Assert.Equal(new string[] { "2 2 0", "1", "1 2 8 3", "2 8 2", "2", "1 1 0" }, CrplTests.Trace(core));
	}

	[Fact]
	public void ImagesAndTextsOnTheUnit()
	{
		CrplCore core = CrplTests.Run(
			"once \"extra\" \"Custom1\" setimage \"extra\" 2.5 setimagepositionx \"extra\" 1 2 setimagescale\n" +
			"\"extra\" 255 0 0 128 setimagecolor \"extra\" 1.5 setimagerotation\n" +
			"\"extra\" getimagepositionx trace \"extra\" getimagescale trace2 \"extra\" getimagecolor trace4 \"extra\" getimagerotation trace\n" +
			"\"none\" getimagescalex trace \"Hello\" settext \"tip\" setpopuptext removeimages \"extra\" getimagescalex trace endonce", 1);
		string[] t = CrplTests.Trace(core);
		Assert.Equal("2.5", t[0]);
		Assert.Equal("1 2", t[1]);
		Assert.Equal("255 0 0 128", t[2]);
		Assert.StartsWith("1.5", t[3]);
		Assert.Equal("0", t[4]);
		// Reading a missing image, or one cleared by removeimages, gives 0, while the main image
		// stays.
		Assert.Equal("0", t[5]);
		CRPLTowerManager tower = World.Find("CRPLTower").GetComponent<CRPLTowerManager>();
		Assert.Equal("Hello", tower.transform.Find("Text").GetComponent<UILabel>().text);
		Assert.Equal("tip", tower.popupText);
		Assert.NotNull(tower.GetImageData("main"));
	}

	[Fact]
	public void ScriptsOnOtherUnitsAreAddedSetAndRead()
	{
		CrplCore core = CrplTests.Run(
			"self 1 eq if once 2 \"test.crpl\" addscripttounit 2 \"test.crpl\" \"team\" \"red\" setscriptvar\n" +
			"2 \"test.crpl\" \"team\" getscriptvar \"team\" \"red\" getcoreswithvar trace3 endonce endif", 1);
		Assert.Equal("red 2 1", CrplTests.Trace(core)[0]);
		Assert.Single(World.Find("Emitter").GetComponent<UnitManager>().GetCrplCores());
	}

	[Fact]
	public void DestroyRunsTheUnitsDestroyedFunction()
	{
		CrplCore core = CrplTests.Run(":destroyed \"bye\" debug", 1);
		UnitManager emitter = World.Find("Emitter").GetComponent<UnitManager>();
		CrplCore other = emitter.AddCrplCore("test.crpl");
		CrplTests.Recompile(core, "once 2 2 destroy 2 CONST_ISDESTROYED getunitattribute trace 3 100 damage destroyallenemyunits endonce");
		World.Frames(2);
		// The effect names the unit and its destroy mode, as the tower, uid 1, with mode 2 later
		// records "destroy CRPLTower 2".
		Assert.Contains("log: bye", Engine.TakeOutput());
		Assert.Equal("1", CrplTests.Trace(core)[0]);
		Assert.Null(GameSpace.instance.GetUnit(2));
		Assert.Null(GameSpace.instance.GetUnit(3));
		// Damage 100 removes unit 3, and destroyallenemyunits removes the SporeTower but leaves
		// the Collector.
		Assert.Null(World.Find("SporeTower"));
		Assert.NotNull(World.Find("Collector"));
		Assert.Contains("destroy Emitter 2", GameSpace.instance.effects);
		CRPLTowerManager tower = World.Find("CRPLTower").GetComponent<CRPLTowerManager>();
		tower.destroyMode = 2;
		tower.DestroyUnit(-1);
		Assert.Contains("destroy CRPLTower 2", GameSpace.instance.effects);
	}

	[Fact]
	public void LimitsAndArtifacts()
	{
		CrplCore core = CrplTests.Run(
			"once \"PULSECANNON\" 3 setbuildlimit \"TechFireRate\" 2 settechlimit \"TechFireRate\" gettechlimit\n" +
			"9 4 settechartifacttype 9 gettechartifacttype 2 gettechartifacttype \"g1\" artifactcollected trace4 endonce", 1);
		// The tech limit reads 2. Artifact type 9 reads 4 and an unset one reads -1, and an
		// uncollected artifact gives 0.
		Assert.Equal("2 4 -1 0", CrplTests.Trace(core)[0]);
		Assert.Equal(3, UnitSettings.GetUnitLimit(UnitSettings.UNIT_PULSECANNON));
		// The build label shows 1 / 3 against the new limit.
		Assert.Equal("1 / 3", World.Find("PulseCannonBuildLabel").GetComponent<UILabel>().text);
		// UnitSettings holds static data, so the limits are put back for later tests.
		UnitSettings.SetUnitData(UnitSettings.UNIT_PULSECANNON, -1, 1);
		UnitSettings.techLimits["TechFireRate"] = 5;
	}
}
