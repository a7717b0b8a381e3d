/*
 * Runs a core's compiled commands each update. ProcessCommands decides whether a call runs the
 * awake, gameloaded or destroyed function, or counts down timers and any DELAY before resuming the
 * main body where it stopped. Run steps through commands by currentCommandIndex, keeping return
 * places in callStack and DO loop bounds in loopStack, and stops at EOS, a DELAY or the per-update
 * command cap. Execute carries out the language's own words on the data stack and the variable
 * heap, following the jump indices CrplCompiler set, and hands every other word to ExecuteGame. An
 * error in one command is traced and that command skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The interpreter: runs a core's compiled commands.
public partial class CrplCore {
    // Whether the core's trace log window is shown.
    public bool showTraceLog = false;

    /// <summary>
    /// Given to CRPLInfoPanel by SHOWMESSAGEDIALOG. It stores 1 or 0 for the script and clears the
    /// flag that ISMESSAGEDIALOGSHOWING reads; the id is not used.
    /// </summary>
    public void InfoMessageCallback(int id, int result) {
        infoMessageResult = result;
        messageDialogIsShowing = false;
    }

    void ProcessCommands(bool pre, bool final, bool gameLoaded, bool paused) {
        if (commands == null || commands.Count == 0) {
            return;
        }
        // When paused without OPERATEWHILEPAUSED nothing happens at all, not even timer countdown.
        if (paused && !operateWhilePaused) {
            return;
        }
        if (pre || gameLoaded || final) {
            int f;
            // pre is checked first, then gameLoaded, then final. A lifecycle call runs only its
            // function, if the script defines one, and never the main body.
            if (funcTable.TryGetValue(pre ? "awake" : (gameLoaded ? "gameloaded" : "destroyed"), out f)) {
                RunFunction(f);
            }
            return;
        }
        // Timers and movement advance only while unpaused; a paused core gets this far only with
        // operateWhilePaused set.
        if (!paused) {
            for (int i = 0; i < timers.Length; i++) {
                if (timers[i] > 0) {
                    timers[i]--;
                }
            }
            UpdateMovement();
        }
        if (delay > 0) {
            // With delay 3, the first two calls return here and the third resets the count and
            // runs, so the main body resumes on the third update. Timers keep counting down
            // meanwhile.
            currentDelayCount++;
            if (currentDelayCount < delay) {
                return;
            }
            delay = 0;
            currentDelayCount = 0;
        }
        // Resumes the main body at currentCommandIndex, where an earlier DELAY or EOS left it.
        Run(false);
    }

    // Runs one function to its end, leaving the main body's place and loops as they were.
    void RunFunction(int funcIndex) {
        int savedIndex = currentCommandIndex;
        Stack<int> savedCalls = callStack;
        Stack<Data> savedLoops = loopStack;
        callStack = new Stack<int>();
        loopStack = new Stack<Data>();
        // Starts after the FUNC command. The saved state is put back afterwards, so a lifecycle
        // function does not disturb a main body paused in a DELAY.
        currentCommandIndex = funcIndex + 1;
        Run(true);
        callStack = savedCalls;
        loopStack = savedLoops;
        currentCommandIndex = savedIndex;
    }

    // Leaves a function, and the loops opened in it; false when the body being run has ended.
    bool Return(bool function) {
        if (callStack.Count > 0) {
            currentCommandIndex = callStack.Pop();
            // callStack holds pairs pushed by CALL: the return index on top and the loop depth
            // beneath it. Loops opened inside the function are dropped down to that depth.
            int loopDepth = callStack.Pop();
            while (loopStack.Count > loopDepth) {
                loopStack.Pop();
            }
            return true;
        }
        // With no caller left, the body that was running has ended. The main body starts again
        // from 0 on the next update, while a function's index is restored by RunFunction.
        loopStack.Clear();
        if (!function) {
            currentCommandIndex = 0;
        }
        return false;
    }

    void Run(bool function) {
        int executed = 0;
        while (true) {
            if (currentCommandIndex >= commands.Count) {
                // Running past the last command acts like a return.
                if (Return(function)) {
                    continue;
                }
                return;
            }
            // The cap counts commands within one Run call. Hitting it restarts the main body from
            // 0 on the next update and drops pending calls and loops.
            if (++executed > MAX_COMMANDS) {
                traceQueue.Enqueue("WARNING: Too many commands in one update; stopped at line " + commands[currentCommandIndex].lineNumber);
                currentCommandIndex = 0;
                callStack.Clear();
                loopStack.Clear();
                return;
            }
            Command c = commands[currentCommandIndex];
            int next = currentCommandIndex + 1;
            STATEMENT s = c.statement;
            try {
                // EOS ends the main body's update. The next update starts again from the first
                // command.
                if (s == STATEMENT.EOS) {
                    currentCommandIndex = 0;
                    callStack.Clear();
                    return;
                } else if (s == STATEMENT.RETURN || s == STATEMENT.FUNC) {
                    if (Return(function)) {
                        continue;
                    }
                    return;
                } else if (s == STATEMENT.DELAY) {
                    int frames = GetIntFromStack();
                    // Only the main body can be suspended. Inside a function run by RunFunction,
                    // the frame count is popped and ignored.
                    if (!function) {
                        currentCommandIndex = next;
                        delay = frames;
                        currentDelayCount = 0;
                        return;
                    }
                } else if (s == STATEMENT.CALL) {
                    // The loop depth to return to, under the place to return to.
                    callStack.Push(loopStack.Count);
                    callStack.Push(next);
                    // jump is the FUNC command's index, so execution starts with the command after
                    // it.
                    next = c.jump + 1;
                } else {
                    next = Execute(c, next);
                }
            } catch (Exception e) {
                traceQueue.Enqueue("ERROR: " + e.Message + " " + s + " at line " + c.lineNumber);
            }
            // Also reached after a caught error, so the failing command is passed over and the run
            // continues with the next one.
            currentCommandIndex = next;
        }
    }

    Data GetDataFromStack() {
        if (stack.Count > 0) {
            return stack.Pop();
        }
        traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
            + " at line " + commands[currentCommandIndex].lineNumber);
        // An empty stack is traced as a warning, and the caller gets an empty Data instead of an
        // exception.
        return new Data();
    }

    static bool IsTrue(Data d) {
        // Floats are true when non-zero; every other type is judged by GetInt.
        return d.GetType() == Data.TYPE.FLOAT ? d.GetFloat() != 0 : d.GetInt() != 0;
    }

    void PushBool(bool b) {
        // Truth values are the ints 1 and 0.
        stack.Push(new Data(b ? 1 : 0));
    }

    // Pops n values; the first in the array is the deepest.
    Data[] GetDatasFromStack(int n) {
        Data[] d = new Data[n];
        // For a stack holding a then b with b on top, this gives d[0]=a and d[1]=b.
        for (int i = n - 1; i >= 0; i--) {
            d[i] = GetDataFromStack();
        }
        return d;
    }

    static Data DeepCopy(Data d) {
        if (d.GetType() != Data.TYPE.LIST) {
            // Non-list values are returned as the same object; only lists, and lists nested inside
            // them, are rebuilt.
            return d;
        }
        List<Data> copy = new List<Data>();
        foreach (Data item in d.GetList()) {
            copy.Add(DeepCopy(item));
        }
        return new Data(copy);
    }

    // Carries out one command of the language itself, or hands it on; gives the next command's index.
    int Execute(Command c, int next) {
        STATEMENT s = c.statement;
        switch (s) {
        case STATEMENT.PUSH:
            stack.Push(c.data);
            break;
        case STATEMENT.READ:
            stack.Push(GetVar(c.name));
            break;
        case STATEMENT.WRITE:
            heap[c.name] = GetDataFromStack();
            break;
        case STATEMENT.DELETE:
            heap.Remove(c.name);
            break;
        case STATEMENT.EXISTS:
            PushBool(heap.ContainsKey(c.name));
            break;
        case STATEMENT.REFREAD:
            stack.Push(GetVar(GetStringFromStack()));
            break;
        case STATEMENT.REFWRITE: {
            // The name is on top, so a script pushes the value first: "5 \"x\" ->!" stores 5 in x.
            string name = GetStringFromStack();
            heap[name] = GetDataFromStack();
            break;
        }
        case STATEMENT.REFEXISTS:
            PushBool(heap.ContainsKey(GetStringFromStack()));
            break;
        case STATEMENT.CLEARLOCALS:
            // Removes every variable of this core, not just some.
            heap.Clear();
            break;
        case STATEMENT.NOTPERSIST:
            notPersist.Add(GetStringFromStack());
            break;
        case STATEMENT.OPENTRAN:
        case STATEMENT.CLOSETRAN:
            // A script's commands run without interruption, so a transaction needs no work.
            break;
        case STATEMENT.NULLCOMMAND:
        case STATEMENT.WHILE:
        case STATEMENT.ENDIF:
        case STATEMENT.ENDONCE:
            // Markers: the blocks' other ends jump past them.
            break;

        case STATEMENT.IF:
            if (!IsTrue(GetDataFromStack())) {
                // IF's jump is its ELSE or its ENDIF, so a false condition lands in the else
                // branch or just after the block.
                next = c.jump + 1;
            }
            break;
        case STATEMENT.ELSE:
            // ELSE is reached only at the end of the true branch, and its jump is ENDIF, so
            // execution skips the else branch.
            next = c.jump + 1;
            break;
        case STATEMENT.DO: {
            // The start is on top, so "3 0 do" runs with I = 0, 1, 2. When start is not below
            // limit, the loop is skipped past LOOP and nothing is pushed on loopStack.
            int start = GetIntFromStack();
            int limit = GetIntFromStack();
            if (start < limit) {
                loopStack.Push(new Data(limit));
                loopStack.Push(new Data(start));
            } else {
                next = c.jump + 1;
            }
            break;
        }
        case STATEMENT.LOOP: {
            // The index is popped, incremented and compared with the limit under it. Another pass
            // pushes it back and jumps to just after DO; the last pass also pops the limit.
            int index = loopStack.Pop().GetInt() + 1;
            if (index < loopStack.Peek().GetInt()) {
                loopStack.Push(new Data(index));
                next = c.jump + 1;
            } else {
                loopStack.Pop();
            }
            break;
        }
        case STATEMENT.I:
        case STATEMENT.J:
        case STATEMENT.K: {
            // Each loop keeps its index above its limit.
            int depth = (s == STATEMENT.I ? 0 : (s == STATEMENT.J ? 1 : 2)) * 2;
            Data[] loops = loopStack.ToArray();
            stack.Push(depth < loops.Length ? loops[depth] : new Data(0));
            break;
        }
        case STATEMENT.REPEAT:
            // REPEAT's jump is ENDWHILE, so a false condition leaves the loop.
            if (!IsTrue(GetDataFromStack())) {
                next = c.jump + 1;
            }
            break;
        case STATEMENT.ENDWHILE:
            // ENDWHILE's jump is WHILE, so the condition commands between WHILE and REPEAT run
            // again.
            next = c.jump + 1;
            break;
        case STATEMENT.BREAK:
            // Only a DO loop has bounds on loopStack to drop. The jump is LOOP or ENDWHILE, so
            // execution goes on after the loop's end.
            if (c.name == "DO" && loopStack.Count >= 2) {
                loopStack.Pop();
                loopStack.Pop();
            }
            next = c.jump + 1;
            break;
        case STATEMENT.ONCE:
            // onceArray is indexed by command index, so each ONCE block runs only the first time
            // it is reached and is skipped after that.
            if (onceArray[currentCommandIndex] != 0) {
                next = c.jump + 1;
            } else {
                onceArray[currentCommandIndex] = 1;
            }
            break;
        case STATEMENT.INVOCATIONCOUNT:
            stack.Push(new Data(invocationCount));
            break;

        case STATEMENT.DUP: {
            Data d = GetDataFromStack();
            stack.Push(d);
            stack.Push(d);
            break;
        }
        case STATEMENT.DUP2: {
            Data[] d = GetDatasFromStack(2);
            // With a then b on the stack, the result is a b a b.
            stack.Push(d[0]); stack.Push(d[1]); stack.Push(d[0]); stack.Push(d[1]);
            break;
        }
        case STATEMENT.SWAP: {
            Data[] d = GetDatasFromStack(2);
            stack.Push(d[1]);
            stack.Push(d[0]);
            break;
        }
        case STATEMENT.POP:
            GetDataFromStack();
            break;
        case STATEMENT.CLEARSTACK:
            stack.Clear();
            break;
        case STATEMENT.STACKSIZE:
            stack.Push(new Data(stack.Count));
            break;
        case STATEMENT.ASINT:
            stack.Push(new Data(GetIntFromStack()));
            break;
        case STATEMENT.ASFLOAT:
            stack.Push(new Data(GetFloatFromStack()));
            break;

        case STATEMENT.GT:
        case STATEMENT.GTE:
        case STATEMENT.LT:
        case STATEMENT.LTE:
        case STATEMENT.EQ:
        case STATEMENT.NEQ:
            Compare(s);
            break;
        case STATEMENT.EQ0:
        case STATEMENT.NEQ0:
            // "x eq0" works as "x 0 eq".
            stack.Push(new Data(0));
            Compare(s == STATEMENT.EQ0 ? STATEMENT.EQ : STATEMENT.NEQ);
            break;
        case STATEMENT.ADD:
        case STATEMENT.SUB:
        case STATEMENT.MUL:
        case STATEMENT.DIV:
        case STATEMENT.MOD:
            Math(s);
            break;
        case STATEMENT.ABS:
        case STATEMENT.NEG: {
            Data d = GetDataFromStack();
            // The result keeps the operand's type: floats stay floats and every other type goes
            // through GetInt.
            if (d.GetType() == Data.TYPE.FLOAT) {
                stack.Push(new Data(s == STATEMENT.ABS ? System.Math.Abs(d.GetFloat()) : -d.GetFloat()));
            } else {
                stack.Push(new Data(s == STATEMENT.ABS ? System.Math.Abs(d.GetInt()) : -d.GetInt()));
            }
            break;
        }
        case STATEMENT.ROUND:
            // Halves round away from zero, so 2.5 gives 3 and -2.5 gives -3. The result is an int.
            stack.Push(new Data((int)System.Math.Round(GetFloatFromStack(), MidpointRounding.AwayFromZero)));
            break;
        case STATEMENT.FLOOR:
            // Floor moves toward negative infinity before the int cast, so -1.5 gives -2; CEIL of
            // -1.5 gives -1.
            stack.Push(new Data((int)System.Math.Floor(GetFloatFromStack())));
            break;
        case STATEMENT.CEIL:
            stack.Push(new Data((int)System.Math.Ceiling(GetFloatFromStack())));
            break;
        case STATEMENT.SIN:
        case STATEMENT.COS:
        case STATEMENT.TAN:
        case STATEMENT.ASIN:
        case STATEMENT.ACOS:
        case STATEMENT.ATAN:
        case STATEMENT.SQRT:
        case STATEMENT.LN:
        case STATEMENT.LOG10: {
            // Angles are in radians. The result is always pushed as a float.
            double f = GetFloatFromStack();
            double r = s == STATEMENT.SIN ? System.Math.Sin(f) : s == STATEMENT.COS ? System.Math.Cos(f) : s == STATEMENT.TAN ? System.Math.Tan(f)
                : s == STATEMENT.ASIN ? System.Math.Asin(f) : s == STATEMENT.ACOS ? System.Math.Acos(f) : s == STATEMENT.ATAN ? System.Math.Atan(f)
                : s == STATEMENT.SQRT ? System.Math.Sqrt(f) : s == STATEMENT.LN ? System.Math.Log(f) : System.Math.Log10(f);
            stack.Push(new Data((float)r));
            break;
        }
        case STATEMENT.ATAN2:
        case STATEMENT.POW:
        case STATEMENT.LOG: {
            float b = GetFloatFromStack();
            float a = GetFloatFromStack();
            // a is the deeper value: "y x atan2" is Atan2(y, x), "2 3 pow" gives 8, and "8 2 log"
            // is log base 2 of 8, which is 3.
            double r = s == STATEMENT.ATAN2 ? System.Math.Atan2(a, b) : (s == STATEMENT.POW ? System.Math.Pow(a, b) : System.Math.Log(a, b));
            stack.Push(new Data((float)r));
            break;
        }
        case STATEMENT.PI:
            stack.Push(new Data((float)System.Math.PI));
            break;
        case STATEMENT.E:
            stack.Push(new Data((float)System.Math.E));
            break;
        case STATEMENT.MIN:
        case STATEMENT.MAX: {
            Data[] d = GetDatasFromStack(2);
            // The values are compared as floats and a tie picks the deeper one. The result is a
            // float if either input was a float, so "2 3.5 min" gives 2.0.
            bool first = s == STATEMENT.MIN ? d[0].GetFloat() <= d[1].GetFloat() : d[0].GetFloat() >= d[1].GetFloat();
            Data r = first ? d[0] : d[1];
            if (d[0].GetType() == Data.TYPE.FLOAT || d[1].GetType() == Data.TYPE.FLOAT) {
                stack.Push(new Data(r.GetFloat()));
            } else {
                stack.Push(new Data(r.GetInt()));
            }
            break;
        }
        case STATEMENT.APPROXIMATELY: {
            float b = GetFloatFromStack();
            PushBool(Mathf.Approximately(GetFloatFromStack(), b));
            break;
        }
        case STATEMENT.RANDINT: {
            // The maximum is on top. Unity's integer Random.Range excludes it, so "1 4 randint"
            // gives 1, 2 or 3.
            int max = GetIntFromStack();
            stack.Push(new Data(UnityEngine.Random.Range(GetIntFromStack(), max)));
            break;
        }
        case STATEMENT.RANDFLOAT:
            stack.Push(new Data(UnityEngine.Random.value));
            break;
        case STATEMENT.DISTANCE: {
            // Popped in reverse, so the script pushes x1 y1 x2 y2.
            float y2 = GetFloatFromStack();
            float x2 = GetFloatFromStack();
            float y1 = GetFloatFromStack();
            float x1 = GetFloatFromStack();
            stack.Push(new Data((float)System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1))));
            break;
        }
        case STATEMENT.SHORTESTANGLE: {
            // The signed turn in radians from the first angle to the second, within -pi..pi.
            double to = GetFloatFromStack();
            double from = GetFloatFromStack();
            // C#'s % keeps the sign of (to - from). From 0.1 to 6.2, d is 6.1, more than pi, so
            // the result is 6.1 - 2pi, about -0.18.
            double d = (to - from) % (2 * System.Math.PI);
            if (d > System.Math.PI) {
                d -= 2 * System.Math.PI;
            } else if (d < -System.Math.PI) {
                d += 2 * System.Math.PI;
            }
            stack.Push(new Data((float)d));
            break;
        }

        case STATEMENT.AND:
        case STATEMENT.OR:
        case STATEMENT.XOR: {
            bool b = IsTrue(GetDataFromStack());
            bool a = IsTrue(GetDataFromStack());
            PushBool(s == STATEMENT.AND ? a && b : (s == STATEMENT.OR ? a || b : a != b));
            break;
        }
        case STATEMENT.NOT:
            PushBool(!IsTrue(GetDataFromStack()));
            break;
        case STATEMENT.TRUE:
        case STATEMENT.FALSE:
            PushBool(s == STATEMENT.TRUE);
            break;

        case STATEMENT.CREATELIST:
            stack.Push(new Data(new List<Data>()));
            break;
        case STATEMENT.CREATELISTSTARTINGSIZE: {
            int n = GetIntFromStack();
            List<Data> l = new List<Data>();
            // A zero or negative size gives an empty list.
            for (int i = 0; i < n; i++) {
                l.Add(new Data());
            }
            stack.Push(new Data(l));
            break;
        }
        case STATEMENT.GETLISTELEMENT: {
            int i = GetIntFromStack();
            List<Data> l = GetListFromStack();
            // An index outside the list gives an empty Data rather than an error.
            stack.Push(i >= 0 && i < l.Count ? l[i] : new Data());
            break;
        }
        case STATEMENT.SETLISTELEMENT:
        case STATEMENT.INSERTLISTELEMENT: {
            Data v = GetDataFromStack();
            int i = GetIntFromStack();
            List<Data> l = GetListFromStack();
            if (i >= 0) {
                // The stack holds the list, then the index, then the value on top. A gap is padded
                // with empty Data, so setting index 4 in a 2-item list gives 5 items. An index
                // equal to the count appends, and a negative index does nothing.
                while (l.Count < i) {
                    l.Add(new Data());
                }
                if (s == STATEMENT.INSERTLISTELEMENT || i == l.Count) {
                    l.Insert(i, v);
                } else {
                    l[i] = v;
                }
            }
            break;
        }
        case STATEMENT.APPENDTOLIST:
        case STATEMENT.PREPENDTOLIST: {
            Data v = GetDataFromStack();
            List<Data> l = GetListFromStack();
            // The list is below the value on the stack. Append puts the value at the end, prepend
            // at the front.
            l.Insert(s == STATEMENT.APPENDTOLIST ? l.Count : 0, v);
            break;
        }
        case STATEMENT.APPENDSTACKTOLIST:
        case STATEMENT.PREPENDSTACKTOLIST: {
            List<Data> l = GetListFromStack();
            // After the list is popped, the rest of the stack goes in bottom-first and the stack
            // is left empty.
            Data[] items = stack.ToArray();
            Array.Reverse(items);
            stack.Clear();
            l.InsertRange(s == STATEMENT.APPENDSTACKTOLIST ? l.Count : 0, items);
            break;
        }
        case STATEMENT.REMOVELISTELEMENT: {
            int i = GetIntFromStack();
            List<Data> l = GetListFromStack();
            if (i >= 0 && i < l.Count) {
                l.RemoveAt(i);
            }
            break;
        }
        case STATEMENT.GETLISTCOUNT:
            stack.Push(new Data(GetListFromStack().Count));
            break;
        case STATEMENT.COPYLIST:
            // A shallow copy: nested lists and other items are shared with the original.
            stack.Push(new Data(new List<Data>(GetListFromStack())));
            break;
        case STATEMENT.DEEPCOPYLIST:
            stack.Push(DeepCopy(new Data(GetListFromStack())));
            break;

        case STATEMENT.CONCAT: {
            string b = GetStringFromStack();
            // b was pushed last, so "\"ab\" \"cd\" concat" gives "abcd".
            stack.Push(new Data(GetStringFromStack() + b));
            break;
        }
        case STATEMENT.SUBSTRING: {
            int length = GetIntFromStack();
            int start = GetIntFromStack();
            string str = GetStringFromStack();
            // Start and length are clamped to the string, so "hello" 3 10 gives "lo" and a start
            // past the end gives "".
            start = Mathf.Clamp(start, 0, str.Length);
            stack.Push(new Data(str.Substring(start, Mathf.Clamp(length, 0, str.Length - start))));
            break;
        }
        case STATEMENT.STARTSWITH:
        case STATEMENT.ENDSWITH: {
            string b = GetStringFromStack();
            string a = GetStringFromStack();
            PushBool(s == STATEMENT.STARTSWITH ? a.StartsWith(b, StringComparison.Ordinal) : a.EndsWith(b, StringComparison.Ordinal));
            break;
        }
        case STATEMENT.SPLIT: {
            string delim = GetStringFromStack();
            string str = GetStringFromStack();
            List<Data> l = new List<Data>();
            // An empty delimiter gives a one-item list holding the whole string.
            foreach (string part in delim == string.Empty ? new string[] { str } : str.Split(new string[] { delim }, StringSplitOptions.None)) {
                l.Add(new Data(part));
            }
            stack.Push(new Data(l));
            break;
        }
        case STATEMENT.STRINGTOLIST: {
            List<Data> l = new List<Data>();
            foreach (char ch in GetStringFromStack()) {
                l.Add(new Data(ch.ToString()));
            }
            stack.Push(new Data(l));
            break;
        }
        case STATEMENT.STRINGLENGTH:
            stack.Push(new Data(GetStringFromStack().Length));
            break;
        case STATEMENT.TOUPPER:
            stack.Push(new Data(GetStringFromStack().ToUpperInvariant()));
            break;
        case STATEMENT.TOLOWER:
            stack.Push(new Data(GetStringFromStack().ToLowerInvariant()));
            break;

        case STATEMENT.SETTIMER0:
        case STATEMENT.SETTIMER1:
        case STATEMENT.SETTIMER2:
        case STATEMENT.SETTIMER3:
            // The timer number comes from the word's distance to SETTIMER0, so the four words must
            // stay consecutive in STATEMENT, as must the four GETTIMER words.
            timers[s - STATEMENT.SETTIMER0] = GetIntFromStack();
            break;
        case STATEMENT.GETTIMER0:
        case STATEMENT.GETTIMER1:
        case STATEMENT.GETTIMER2:
        case STATEMENT.GETTIMER3:
            stack.Push(new Data(timers[s - STATEMENT.GETTIMER0]));
            break;

        case STATEMENT.DEBUG:
            Debug.Log(GetDataFromStack().GetString());
            break;
        case STATEMENT.TRACE:
        case STATEMENT.TRACE2:
        case STATEMENT.TRACE3:
        case STATEMENT.TRACE4:
        case STATEMENT.TRACE5: {
            // TRACE pops one value and TRACE5 pops five, counted by distance in the enum. The
            // values are printed deepest first, joined by spaces.
            Data[] d = GetDatasFromStack(s - STATEMENT.TRACE + 1);
            string[] texts = new string[d.Length];
            for (int i = 0; i < d.Length; i++) {
                texts[i] = d[i].GetString();
            }
            traceQueue.Enqueue(string.Join(" ", texts));
            break;
        }
        case STATEMENT.TRACESTACK: {
            // Prints the whole stack bottom-first without popping anything.
            Data[] d = stack.ToArray();
            Array.Reverse(d);
            string[] texts = new string[d.Length];
            for (int i = 0; i < d.Length; i++) {
                texts[i] = d[i].GetString();
            }
            traceQueue.Enqueue(string.Join(" ", texts));
            break;
        }
        case STATEMENT.CLEARTRACELOG:
            traceQueue.Clear();
            break;
        case STATEMENT.SHOWTRACELOG:
        case STATEMENT.HIDETRACELOG:
            showTraceLog = s == STATEMENT.SHOWTRACELOG;
            break;
        case STATEMENT.GETUPDATECOUNT:
            stack.Push(new Data(updateCount));
            break;
        case STATEMENT.ELAPSEDTIME:
            // Milliseconds since the game started.
            stack.Push(new Data((int)((DateTime.Now.Ticks - GameSpace.appStartTime) / TimeSpan.TicksPerMillisecond)));
            break;
        case STATEMENT.SHOWMESSAGEDIALOG:
            // Popped in reverse, so the script pushes message, OK title, cancel title. The result
            // stays -1 until InfoMessageCallback gets a button.
            messageDialogCancelTitle = GetStringFromStack();
            messageDialogOkTitle = GetStringFromStack();
            messageDialogMessage = GetStringFromStack();
            messageDialogIsShowing = true;
            infoMessageResult = -1;
            CRPLInfoPanel.ShowInfoMessage(messageDialogMessage, -1, messageDialogOkTitle, messageDialogCancelTitle, InfoMessageCallback);
            break;
        case STATEMENT.ISMESSAGEDIALOGSHOWING:
            PushBool(messageDialogIsShowing);
            break;
        case STATEMENT.OPERATEWHILEPAUSED:
            operateWhilePaused = IsTrue(GetDataFromStack());
            break;

        default:
            if (s >= STATEMENT.CONST_COORDX) {
                // Each CONST_ word gives the attribute of the same name, whose number differs.
                stack.Push(new Data((int)Enum.Parse(typeof(CONST_UNIT_ATTRIBUTES), s.ToString().Substring(6))));
            } else {
                // Words below CONST_COORDX that are not handled above belong to the game, and
                // ExecuteGame may also change the next index.
                next = ExecuteGame(c, next);
            }
            break;
        }
        return next;
    }
}
