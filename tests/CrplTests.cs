/*
 * Runs CRPL scripts inside the loaded Game scene and checks their trace output, flow and value
 * rules, compile errors, special functions, pausing, pooling and the serialized text of values and
 * movements. Run writes the script into a fresh map folder, loads the scene and attaches a core to
 * the CRPLTower. Recompile rewrites test.crpl and compiles it again. Trace splits the core's trace
 * log into lines. World.Frames advances the game, and the body of a script runs on each frame
 * unless it is delayed or the game is paused.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CrplTests
{
	// Loads the Game scene on a map folder holding the script and attaches it to the CRPLTower.
	public static CrplCore Run(string script, int frames)
	{
		string dir = World.NewHome();
		Directory.CreateDirectory(Path.Combine(dir, "map", "scripts"));
		File.WriteAllText(Path.Combine(dir, "map", "scripts", "test.crpl"), script);
		// The map folder is set before the scene loads, so the scene's scripts folder holds
		// test.crpl when AddCrplCore asks for it.
		Scenes.mapFolder = Path.Combine(dir, "map");
		World.Load("Game");
		CrplCore core = World.Find("CRPLTower").GetComponent<UnitManager>().AddCrplCore("test.crpl");
		World.Frames(frames);
		return core;
	}

	// Writes the test script anew and compiles it into the core.
	public static bool Recompile(CrplCore core, string script)
	{
		// The path comes from GameSpace.GetWorldEditorDir() rather than from Run's folder. Compile
		// then picks up the new text from the rewritten test.crpl.
		File.WriteAllText(Path.Combine(GameSpace.GetWorldEditorDir(), "scripts", "test.crpl"), script);
		return core.Compile();
	}

	public static string[] Trace(CrplCore core)
	{
		// The log ends with a newline. Trimming it first keeps Split from adding an empty last
		// element.
		return core.GetTraceLog().TrimEnd('\n').Split('\n');
	}

	[Fact]
	public void ScriptRunsEveryFrameInTheGame()
	{
		CrplCore core = Run(
			"once \"start\" trace endonce\n" +
			"<-count 1 add ->count <-count @twice trace\n" +
			"0 5 0 do i add loop trace\n" +
			"createlist ->l <-l 7 appendtolist <-l 0 getlistelement trace\n" +
			"once 3 settimer0 endonce gettimer0 trace\n" +
			":twice 2 mul\n", 2);
		// Frame 1 traces "start", count 1 doubled by :twice to 2, the sum 0+1+2+3+4 = 10, the list
		// element 7 and the new timer value 3. Frame 2 skips the once blocks, and count is 2,
		// doubled to 4. The list is rebuilt, and the timer has dropped to 2, so variables and
		// timers persist between frames.
		Assert.Equal(new string[] { "start", "2", "10", "7", "3", "4", "10", "7", "2" }, Trace(core));
	}

	[Fact]
	public void DelayResumesWhereItStopped()
	{
		// Over four frames the core traces "a", pauses for the delay, resumes with "b" instead of
		// restarting, and then starts the script anew with "a".
		CrplCore core = Run("\"a\" trace 2 delay \"b\" trace", 4);
		Assert.Equal(new string[] { "a", "b", "a" }, Trace(core));
	}

	[Fact]
	public void SpecialFunctionsRunAtTheirMomentsAndPauseStopsCores()
	{
		CrplCore core = Run("\"run\" trace\n:awake \"awake\" trace\n:gameloaded \"loaded\" trace\n:destroyed \"gone\" trace", 2);
		// :awake and :gameloaded both trace before the body's first run, and the body then runs
		// once on each of the two frames.
		Assert.Equal(new string[] { "awake", "loaded", "run", "run" }, Trace(core));
		GameSpace.instance.paused = true;
		World.Frames(2);
		// While the game is paused the two frames add nothing, so the count stays at 4.
		Assert.Equal(4, Trace(core).Length);
		CrplCore other = World.Find("Emitter").GetComponent<UnitManager>().AddCrplCore("test.crpl");
		// After this recompile the :awake call to operatewhilepaused lets this core trace on both
		// paused frames, while the tower's core stays idle.
		Recompile(other, "\"p\" trace :awake true operatewhilepaused");
		World.Frames(2);
		Assert.Equal(new string[] { "p", "p" }, Trace(other));
		GameSpace.instance.paused = false;
		// Emptying the queue first leaves only what the destroy adds.
		core.traceQueue.Clear();
		World.Find("CRPLTower").GetComponent<UnitManager>().DestroyUnit(0);
		// No frame runs between DestroyUnit and the assert, so :destroyed runs during the destroy
		// call itself.
		Assert.Equal(new string[] { "gone" }, Trace(core));
	}

	[Fact]
	public void InputVariablesPreloadAndKeepSetValues()
	{
		CrplCore core = Run("$speed:5 $name:\"a b\" $rate:1.5\n<-speed <-name <-rate trace3", 1);
		// trace3 joins three values with spaces. The quoted default keeps its inner space, and 1.5
		// stays a float.
		Assert.Equal("5 a b 1.5", Trace(core)[0]);
		core.setInputVars["speed"] = new CrplCore.Data(9);
		// A value in setInputVars overrides the script's $speed default when the core compiles.
		// ClearInputVars brings back the default of 5.
		core.Compile();
		Assert.Equal(9, core.GetVar("speed").GetInt());
		core.ClearInputVars();
		Assert.Equal(5, core.GetVar("speed").GetInt());
	}

	[Fact]
	public void CompileErrorsNameTheLineAndRunNothing()
	{
		string err;
		List<Command> commands;
		Dictionary<string, int> funcs;
		Dictionary<string, CrplCore.Data> vars;
		CrplCompiler c = new CrplCompiler();
		Assert.False(c.Compile("s.crpl", "1 trace\n2 frobnicate", out err, out commands, out funcs, out vars, false));
		Assert.Equal("s.crpl: line 2: Unknown word: frobnicate", err);
		Assert.Empty(commands);
		Assert.False(c.Compile("s.crpl", "1 if\n2 do\nloop", out err, out commands, out funcs, out vars, false));
		Assert.Contains("line 1", err);
		Assert.False(c.Compile("s.crpl", "@nowhere", out err, out commands, out funcs, out vars, false));
		Assert.Contains("Unknown function", err);
		Assert.False(c.Compile("s.crpl", "loop", out err, out commands, out funcs, out vars, false));
		Assert.False(c.Compile("s.crpl", "\"open", out err, out commands, out funcs, out vars, false));
		CrplCore core = Run("1 trace\nendif", 2);
		Assert.Empty(core.traceQueue);
		core = Run("add trace", 1);
		// An operand missing from an empty stack produces a warning line, and execution goes on.
		// The add still pushes a result, which traces as "0" at index 2.
		Assert.Equal("WARNING: Taking item from and empty stack: ADD at line 1", Trace(core)[0]);
		Assert.Equal("0", Trace(core)[2]);
	}

	[Fact]
	public void MessageDialogAnswersAndTraceLogWindow()
	{
		CrplCore core = Run("once \"Continue?\" \"Yes\" \"No\" showmessagedialog showtracelog endonce ismessagedialogshowing trace", 1);
		World.Frames(1);
		Assert.True(World.Shows("label \"Continue?\""));
		Assert.True(World.Shows("button#0 [Yes]") && World.Shows("[No]"));
		Assert.True(World.Shows("window \"Trace: test.crpl\""));
		World.Click("Yes");
		Assert.False(World.Shows("label \"Continue?\""));
		// Four frames run: one in Run, one here and two in World.Click. The script still sees the
		// dialog during the frame that handles the click, so only the last trace reads 0.
		Assert.Equal(new string[] { "1", "1", "1", "0" }, Trace(core));
		// The trace window's text area shows the same lines as the trace queue.
		Assert.True(World.Shows("area#0 \"1\n1\n1\n0"));
	}

	[Fact]
	public void PooledCoresComeBackResetAndTraceKeepsTheLastLines()
	{
		CrplCore core = Run("0 600 0 do i trace loop", 1);
		// The loop traces 600 lines, but the queue keeps only the last 512. Its first line is
		// therefore 600 - 512 = 88.
		Assert.Equal(512, core.traceQueue.Count);
		Assert.Equal("88", Trace(core)[0]);
		core.SetVar("v", new CrplCore.Data("x"));
		Assert.Equal("x", core.GetVar("v").GetString());
		// An unset variable comes back as a NULL-typed Data, not as null.
		Assert.Equal(CrplCore.Data.TYPE.NULL, core.GetVar("none").GetType());
		UnitManager tower = World.Find("CRPLTower").GetComponent<UnitManager>();
		core.operateWhilePaused = true;
		Assert.True(tower.RemoveCrplCore(0));
		// The second removal at index 0 finds nothing and returns false.
		Assert.False(tower.RemoveCrplCore(0));
		// The pool hands back the same instance it was given, with its script name, pause flag,
		// trace queue and variables all reset.
		Assert.Same(core, CrplCore.GetCoreFromPool(tower, null));
		Assert.Null(core.scriptName);
		Assert.False(core.operateWhilePaused);
		Assert.Empty(core.traceQueue);
		Assert.Equal(CrplCore.Data.TYPE.NULL, core.GetVar("v").GetType());
	}

	[Fact]
	public void FlowRules()
	{
		CrplCore core = Run(
			"0 if 1 trace else 2 trace endif\n" +
			"2 0 do 2 0 do 2 0 do k j i trace3 loop loop loop\n" +
			"0 ->n while <-n 3 lt repeat <-n 1 add ->n <-n 2 eq if break endif endwhile <-n trace\n" +
			"10 0 do i 2 eq if break endif loop stacksize trace\n" +
			"3 0 do @f i trace loop 2 0 do i 1 eq if return endif loop\n" +
			":f 5 0 do i 1 eq if return endif loop \"never\" trace", 1);
		string[] t = Trace(core);
		// 0 is false, so the else branch runs and traces 2.
		Assert.Equal("2", t[0]);
		Assert.Equal("0 0 0", t[1]);
		// Eight lines of "k j i" follow, and k is the outermost index. t[7] "1 1 0" and t[8] "1 1
		// 1" are the last two.
		Assert.Equal("1 1 0", t[7]);
		Assert.Equal("1 1 1", t[8]);
		// The while loop breaks when n reaches 2, and n keeps that value after the loop.
		Assert.Equal("2", t[9]);
		// A break leaves nothing behind on the stack, so stacksize is 0.
		Assert.Equal("0", t[10]);
		// The return inside :f's loop ends only :f, so "never" is not traced. The outer loop then
		// traces 0, 1 and 2.
		Assert.Equal("0 1 2", t[11] + " " + t[12] + " " + t[13]);
		// The return in the body's last loop stops the script at i = 1 without tracing, which
		// leaves 14 lines in total.
		Assert.Equal(14, t.Length);
		// Returning from inside loops still pops their entries from the loop stack.
		Assert.Empty(core.loopStack);
	}

	[Fact]
	public void ValueRules()
	{
		CrplCore core = Run(
			"7 2 div 7.0 2 div 7 2 mod trace3\n" +
			"1.5 1 gt \"b\" \"a\" gt \"a\" \"a\" eq trace3\n" +
			"-3 abs 2.5 round 2.7 floor trace3\n" +
			"\"a,b\" \",\" split 1 getlistelement \"Hello\" 1 3 substring \"ab\" toupper trace3\n" +
			"createlist ->l <-l 0 5 setlistelement <-l 3 \"x\" setlistelement <-l getlistcount <-l 3 getlistelement trace2\n" +
			"1 2 3 createlist ->m <-m appendstacktolist <-m trace\n" +
			"1 0 div \"after\" trace\n" +
			"3 4 max 1.5 2 min 0 0 3 4 distance trace3", 1);
		string[] t = Trace(core);
		// Two ints divide as integers, 7/2 = 3. A float operand gives 3.5, and 7 mod 2 is 1.
		Assert.Equal("3 3.5 1", t[0]);
		Assert.Equal("1 1 1", t[1]);
		// round takes 2.5 to 3, and floor takes 2.7 to 2.
		Assert.Equal("3 3 2", t[2]);
		// substring takes a start and a length, so ("Hello", 1, 3) gives "ell".
		Assert.Equal("b ell AB", t[3]);
		// Setting index 3 on a list that holds only index 0 grows the list to a count of 4.
		Assert.Equal("4 x", t[4]);
		// appendstacktolist keeps the stack's bottom-to-top order.
		Assert.Equal("[1, 2, 3]", t[5]);
		// Division by zero traces an ERROR line but does not stop the script, so "after" still
		// follows.
		Assert.StartsWith("ERROR:", t[6]);
		Assert.Equal("after", t[7]);
		// The distance from (0,0) to (3,4) is 5.
		Assert.Equal("4 1.5 5", t[8]);
	}

	[Fact]
	public void DeserializeReadsVersionTwoNestedList()
	{
		// LIST of [INT 5, STRING "a:b", LIST [FLOAT 1.5]] in version 2 text, written by hand.
		string inner = "2:1.5";
		// Version 2 writes each element as "type:value" and joins elements with commas. A list's
		// value is the Base64 of its joined elements, and a string's value is also Base64, so the
		// colon in "a:b" cannot split a field.
		string innerList = "4:" + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(inner));
		string payload = "1:5," + "3:" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("a:b")) + "," + innerList;
		CrplCore.Data d = new CrplCore.Data();
		d.Deserialize("4:" + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(payload)), 2);
		Assert.Equal(CrplCore.Data.TYPE.LIST, d.GetType());
		Assert.Equal(5, d.GetList()[0].GetInt());
		Assert.Equal("a:b", d.GetList()[1].GetString());
		Assert.Equal(1.5f, d.GetList()[2].GetList()[0].GetFloat());
	}

	[Fact]
	public void DeserializeReadsEveryVersionAndMovementRoundTrips()
	{
		CrplCore.Data d = new CrplCore.Data();
		// Version 0 text carries two extra fields before the Base64 string, and it may name the
		// type, as in "INT:7:0".
		d.Deserialize("3:0:0:" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("hi")), 0);
		Assert.Equal("hi", d.GetString());
		d.Deserialize("INT:7:0", 0);
		Assert.Equal(7, d.GetInt());
		// Reading an INT clears the string left over from the earlier read.
		Assert.Null(d.string_val);
		d.Deserialize("2:2.5", 1);
		Assert.Equal(2.5f, d.GetFloat());
		string v1List = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("1:1,0:"));
		d.Deserialize("4:" + v1List, 1);
		Assert.Equal(2, d.GetList().Count);
		// In version 1 a "0:" element reads as a NULL entry, not as a missing one.
		Assert.Equal(CrplCore.Data.TYPE.NULL, d.GetList()[1].GetType());
		d.Deserialize("4:", 2);
		Assert.Empty(d.GetList());
		// An empty string still leaves d with the LIST type.
		d.Deserialize(string.Empty, 2);
		Assert.Equal(CrplCore.Data.TYPE.LIST, d.GetType());

		// Movement is private, so it is built, serialized and read back through reflection.
		System.Type movement = typeof(CrplCore).GetNestedType("Movement", BindingFlags.NonPublic);
		object m = System.Activator.CreateInstance(movement, 4, 7, 1.5f);
		string text = (string)movement.GetMethod("Serialize").Invoke(m, null);
		// The constructor sets three fields. The fourth serializes as 0, and 1.5 keeps its
		// decimal.
		Assert.Equal("4:7:1.5:0", text);
		object back = Deserialized(movement, "4:7:1.5:3");
		Assert.Equal("4:7:1.5:3", (string)movement.GetMethod("Serialize").Invoke(back, null));
		// A three-field text reads with the fourth field at 0. The float 2 serializes without
		// decimals.
		Assert.Equal("5:6:2:0", (string)movement.GetMethod("Serialize").Invoke(Deserialized(movement, "5:6:2"), null));
	}

	static object Deserialized(System.Type movement, string text)
	{
		// Deserialize runs on the same object that is returned. If Movement is a value type, the
		// state it sets is still kept, which copying out before the call would lose.
		object boxed = System.Activator.CreateInstance(movement);
		movement.GetMethod("Deserialize").Invoke(boxed, new object[] { text });
		return boxed;
	}
}
