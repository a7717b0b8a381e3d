/*
 * A stack-based script interpreter that lives with one unit. It holds the compiled command list, a
 * function table, input-variable defaults, value and control stacks, a heap of named variables and
 * a bounded trace log. Cores are built new or reused through a shared pool. Compile fetches the
 * script text, compiles it, resets execution state and seeds the heap from input defaults or
 * overrides. The update entry points drive ProcessCommands with different flags, and the stack
 * helpers, Compare and Math pop operands, substituting defaults and logging a warning when the
 * stack runs dry.
 */
using System.Collections.Generic;
using System;

public partial class CrplCore {
    /// <summary>
    /// Maps upper-case script names to internal unit names; each value appears once, so
    /// REVERSE_UNITS built from it keeps every entry.
    /// </summary>
    public Dictionary<string, string> UNITS = new Dictionary<string, string>()
    {
        {"CRPLCORE", "CRPLTower"},
        {"COLLECTOR", "Collector"},
        {"RELAY", "Relay"},
        {"REACTOR", "Reactor"},
        {"OREMINE", "OreMine"},
        {"SIPHON", "Siphon"},
        {"TERP", "TerraPod"},
        {"GUPPY", "SupplyDroneLandingPad"},
        {"GUPPYAIR", "SupplyDrone"},
        {"PULSECANNON", "PulseCannon"},
        {"MORTAR", "Mortar"},
        {"STRAFER", "StrafeDroneLandingPad"},
        {"STRAFERAIR", "StrafeDrone"},
        {"BOMBER", "BomberDroneLandingPad"},
        {"BOMBERAIR", "BomberDrone"},
        {"SPRAYER", "Sprayer"},
        {"NULLIFIER", "Nullifier"},
        {"SHIELD", "ShieldGenerator"},
        {"BEAM", "ParticleBeam"},
        {"SNIPER", "Sniper"},
        {"FORGE", "Numen"},
        {"BERTHA", "Bertha"},
        {"THOR", "Thor"},
        {"POWERZONE", "PowerZone"},
        {"OREDEPOSIT", "OreDeposit"},
        {"TOTEM", "Totem"},
        {"RESOURCEPACK", "ResourcePack"},
        {"SHIELDKEY", "ShieldKey"},
        {"TECHARTIFACT", "TechArtifact"},
        {"MESSAGEARTIFACT", "MessageArtifact"},
        {"AOO", "ProspectorArtifact"},
        {"EMITTER", "Emitter"},
        {"SPORETOWER", "SporeTower"},
        {"AETOWER", "AETower"},
        {"RUNNERNEST", "RunnerNest"},
        {"RUNNER", "Runner"},
        {"INHIBITOR", "Inhibitor"}
    };

    private const int MAX_COMMANDS = 1000 * 1000;
    /// <summary>
    /// Built in the constructor from UNITS with keys and values swapped, e.g. "Relay" maps back to
    /// "RELAY"; ResetCore leaves it in place, so pooled cores keep theirs.
    /// </summary>
    public  Dictionary<string, string> REVERSE_UNITS;
    public bool operateWhilePaused = false;

    /// <summary>
    /// Excluded from serialization by the NonSerialized attribute.
    /// </summary>
    [NonSerialized]
    public string scriptName;

    // Compiled script
    public List<Command> commands;
    /// <summary>
    /// Filled by the compiler along with commands and inputVars; replaced on every Compile and
    /// nulled by ResetCore.
    /// </summary>
    public Dictionary<string, int> funcTable;
    /// <summary>
    /// Compiler-supplied defaults that Compile copies into the heap unless setInputVars holds an
    /// override for the same name.
    /// </summary>
    public Dictionary<string, Data> inputVars;

    // Script variables
    public Stack<Data> stack = new Stack<Data>();
    public Stack<Data> loopStack = new Stack<Data>();
    public Stack<Data> whileStack = new Stack<Data>();
    public Stack<int> callStack = new Stack<int>();
    public Dictionary<string, Data> heap = new Dictionary<string, Data>();
    /// <summary>
    /// Holds at most 512 entries; the stack-underflow warnings land here and GetTraceLog joins
    /// them.
    /// </summary>
    public FixedSizedQueue<string> traceQueue = new FixedSizedQueue<string>(512);

    /// <summary>
    /// Overrides for input variables; they survive Compile and are dropped only by ClearInputVars
    /// or ResetCore.
    /// </summary>
    public Dictionary<string, Data> setInputVars = new Dictionary<string, Data>();

    public HashSet<string> notPersist = new HashSet<string>();

    int infoMessageResult = -1;
    UnityEngine.GameObject infoPanel;

    /// <summary>
    /// Index of the running command; the warning helpers use it to report that command's statement
    /// and line.
    /// </summary>
    int currentCommandIndex = 0;
    int delay = 0;
    int currentDelayCount = 0;
    /// <summary>
    /// Advances only on unpaused GameUpdate calls, unlike invocationCount.
    /// </summary>
    int updateCount = 0;

    /// <summary>
    /// Reallocated by Compile with one zeroed slot per command.
    /// </summary>
    int[] onceArray = null;
    /// <summary>
    /// Four slots; Compile zeroes them in place while ResetCore swaps in a new array.
    /// </summary>
    int[] timers = new int[4];
    LinkedList<Movement> movementQueue = new LinkedList<Movement>();
    private List<UnitManager> createdUnits = new List<UnitManager>();
    /// <summary>
    /// Counts every GameUpdate call, paused or not; zero means no update has run since construction
    /// or reset.
    /// </summary>
    int invocationCount = 0;

    /// <summary>
    /// Saved dialog text and button titles, so GameUpdate can show the message panel again.
    /// </summary>
    bool messageDialogIsShowing = false;
    string messageDialogMessage = null;
    string messageDialogOkTitle = null;
    string messageDialogCancelTitle = null;

    private UnitManager baseUnit = null;

    private bool preProcessed = false;
    private bool gameLoadedProcessed = false;

    /// <summary>
    /// Static, so these sets are shared by every core.
    /// </summary>
    static HashSet<int> openHashSet = new HashSet<int>();
    static HashSet<int> closedHashSet = new HashSet<int>();

    private int version = 1;

    /// <summary>
    /// Raises DEBUGCOUNT, which the finalizer lowers, builds the reverse unit map and compiles at
    /// once when a script name is given.
    /// </summary>
    public CrplCore(UnitManager baseUnit, string scriptName) {
        GameSpace.instance.DEBUGCOUNT++;
        if (REVERSE_UNITS == null) {
            REVERSE_UNITS = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in UNITS) {
                REVERSE_UNITS[kvp.Value] = kvp.Key;
            }
        }

        this.baseUnit = baseUnit;
        this.scriptName = scriptName;

        if (scriptName != null) {
            Compile();
        }
    }

    /// <summary>
    /// Reuses a pooled core when one exists; that path skips the constructor, so DEBUGCOUNT is not
    /// raised again and the existing REVERSE_UNITS is kept.
    /// </summary>
    public static CrplCore GetCoreFromPool(UnitManager baseUnit, string scriptName) {
        if (GameSpace.instance.corePool.Count == 0) {
            return new CrplCore(baseUnit, scriptName);
        }

        CrplCore core = GameSpace.instance.corePool.Pop();
        core.baseUnit = baseUnit;
        core.scriptName = scriptName;
        if (scriptName != null) {
            core.Compile();
        }
        return core;
    }

    /// <summary>
    /// The pool holds up to 1000 cores; each is reset before it is pushed so the next caller starts
    /// from a blank state, and when the pool is full the core is only logged and not kept.
    /// </summary>
    public static void ReturnCoreToPool(CrplCore core) {
        if (GameSpace.instance.corePool.Count < 1000) {
            core.ResetCore();
            GameSpace.instance.corePool.Push(core);
        } else {
            UnityEngine.Debug.Log("corePool is full.  Dropping core");
        }
    }

    /// <summary>
    /// Returns every per-script field to its starting value while keeping UNITS and REVERSE_UNITS.
    /// </summary>
    public void ResetCore() {
        scriptName = null;

        commands = null;
        funcTable = null;
        inputVars = null;
        stack.Clear();
        loopStack.Clear();
        whileStack.Clear();
        callStack.Clear();
        heap.Clear();
        traceQueue.Clear();

        setInputVars.Clear();

        notPersist.Clear();

        infoMessageResult = -1;
        infoPanel = null;

        currentCommandIndex = 0;
        delay = 0;
        currentDelayCount = 0;
        updateCount = 0;

        onceArray = null;
        timers = new int[4];
        movementQueue.Clear();

        createdUnits.Clear();

        invocationCount = 0;

        messageDialogIsShowing = false;
        messageDialogMessage = null;
        messageDialogOkTitle = null;
        messageDialogCancelTitle = null;

        // The field and the arrow go with the core.
        DisableTowerField();
        DestroyIndicatorArrow();
        // Cleared only after the two calls above.
        baseUnit = null;

        preProcessed = false;
        gameLoadedProcessed = false;

        operateWhilePaused = false;
        showTraceLog = false;
    }

    ~CrplCore() {
        GameSpace.instance.DEBUGCOUNT--;
    }

    /// <summary>
    /// Runs ProcessCommands once in its first mode; preProcessed blocks repeats and is cleared by
    /// ResetCore, not by Compile.
    /// </summary>
    public void PreGameUpdate() {
        if (!preProcessed) {
            ProcessCommands(true, false, false, false);
            preProcessed = true;
        }
    }

    /// <summary>
    /// Same once-only guard as PreGameUpdate, using ProcessCommands' third flag and
    /// gameLoadedProcessed.
    /// </summary>
    public void GameLoadedGameUpdate() {
        if (!gameLoadedProcessed) {
            ProcessCommands(false, false, true, false);
            gameLoadedProcessed = true;
        }
    }

    /// <summary>
    /// The dialog check runs before invocationCount is raised, so a pending dialog is re-shown only
    /// on the first call after construction or reset. A paused call leaves updateCount unchanged
    /// but still counts an invocation and passes paused through to ProcessCommands.
    /// </summary>
    public void GameUpdate(bool final, bool paused = false) {
        if (messageDialogIsShowing && invocationCount == 0) {
            CRPLInfoPanel.ShowInfoMessage(messageDialogMessage, -1, messageDialogOkTitle, messageDialogCancelTitle, InfoMessageCallback);
        }

        if (!paused) {
            updateCount++;
        }

        invocationCount++;

        ProcessCommands(false, final, false, paused);
    }

    /// <summary>
    /// Writes each entry followed by a newline in the queue's enumeration order; an empty queue
    /// gives an empty string.
    /// </summary>
    public string GetTraceLog() {
        var sb = new System.Text.StringBuilder();
        foreach (var item in traceQueue) {
            sb.Append(item);
            sb.Append("\n");
        }
        return sb.ToString();
    }

    public void SetVar(string varName, Data d) {
        heap[varName] = d;
    }

    /// <summary>
    /// A missing name yields a fresh default Data, which is not stored in the heap.
    /// </summary>
    public Data GetVar(string varName) {
        if (heap.ContainsKey(varName)) {
            return heap[varName];
        }
        return new Data();
    }

    /// <summary>
    /// Dropping the overrides and recompiling puts the compiler defaults back into the heap and
    /// also resets all execution state.
    /// </summary>
    public void ClearInputVars() {
        setInputVars.Clear();
        Compile();
    }

    /// <summary>
    /// Returns false without touching any state when there is no script name. Otherwise the
    /// execution state is reset whatever the compiler reports, and the result is returned only at
    /// the end.
    /// </summary>
    public bool Compile() {
        if (scriptName == null) {
            return false;
        }

        string script = GameSpace.instance.scriptManager.GetScript(scriptName);

        string err;
        CrplCompiler compiler = new CrplCompiler();
        bool success = compiler.Compile(scriptName, script, out err, out commands, out funcTable, out inputVars, false);

        // Reset Script Data
        delay = 0;
        currentDelayCount = 0;
        currentCommandIndex = 0;
        updateCount = 0;
        onceArray = null;
        for(int i = 0; i < timers.Length; i++) {
            timers[i] = 0;
        }
        movementQueue.Clear();

        // Clear and initialize stacks
        loopStack.Clear();
        whileStack.Clear();
        callStack.Clear();
        stack.Clear();

        // Preload input variables
        heap.Clear();
        onceArray = new int[commands.Count];

        // Example: inputVars {speed:1} with setInputVars {speed:5} puts 5 in the heap; overrides
        // for names the script does not declare are never copied.
        foreach (KeyValuePair<string, Data> kvp in inputVars) {
            if (setInputVars.ContainsKey(kvp.Key)) {
                heap[kvp.Key] = setInputVars[kvp.Key];
            } else {
                heap[kvp.Key] = kvp.Value;
            }
        }

        return success;
    }

    /// <summary>
    /// Pops and converts to int; on an empty stack it logs the current statement and line and
    /// returns 0. The float, string and list helpers below follow the same pattern, with 0, an
    /// empty string or a new empty list as their fallbacks.
    /// </summary>
    private int GetIntFromStack() {
        if (stack.Count > 0) {
            return stack.Pop().GetInt();
        } else {
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
            return 0;
        }
    }

    private float GetFloatFromStack() {
        if (stack.Count > 0) {
            return stack.Pop().GetFloat();
        } else {
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
            return 0;
        }
    }

    private string GetStringFromStack() {
        if (stack.Count > 0) {
            return stack.Pop().GetString();
        } else {
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
            return string.Empty;
        }
    }

    private List<Data> GetListFromStack() {
        if (stack.Count > 0) {
            return stack.Pop().GetList();
        } else {
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
            return new List<Data>();
        }
    }

    /// <summary>
    /// The top of the stack is the right operand: pushing 3, then 5, then GT tests 3 &gt; 5 and
    /// pushes 0. Each missing operand becomes Data(0) with its own warning, and the result is
    /// always pushed as 1 or 0.
    /// </summary>
    private void Compare(STATEMENT s) {
        Data d1, d2;

        if (stack.Count > 0) {
            d2 = stack.Pop();
        } else {
            d2 = new Data(0);
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
        }

        if (stack.Count > 0) {
            d1 = stack.Pop();
        } else {
            d1 = new Data(0);
            traceQueue.Enqueue("WARNING: Taking item from an empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
        }

        bool compResult = false;
        Data.TYPE d1Type = d1.GetType();
        Data.TYPE d2Type = d2.GetType();
        // A float on either side makes both sides compare as floats, e.g. 2 and 2.5 compare as 2.0
        // and 2.5.
        if (d1Type == Data.TYPE.FLOAT || d2Type == Data.TYPE.FLOAT) {
            if (s == STATEMENT.GT) {
                compResult = d1.GetFloat() > d2.GetFloat();
            } else if (s == STATEMENT.GTE) {
                compResult = d1.GetFloat() >= d2.GetFloat();
            } else if (s == STATEMENT.LT) {
                compResult = d1.GetFloat() < d2.GetFloat();
            } else if (s == STATEMENT.LTE) {
                compResult = d1.GetFloat() <= d2.GetFloat();
            } else if (s == STATEMENT.EQ) {
                compResult = d1.GetFloat() == d2.GetFloat();
            } else if (s == STATEMENT.NEQ) {
                compResult = d1.GetFloat() != d2.GetFloat();
            }
        } else if (d1Type == Data.TYPE.STRING && d2Type == Data.TYPE.STRING) {
            // Ordering uses string.Compare, which is culture-sensitive, while EQ and NEQ use the
            // ordinal == operator.
            if (s == STATEMENT.GT) {
                compResult = string.Compare(d1.GetString(), d2.GetString()) > 0;
            } else if (s == STATEMENT.GTE) {
                compResult = string.Compare(d1.GetString(), d2.GetString()) >= 0;
            } else if (s == STATEMENT.LT) {
                compResult = string.Compare(d1.GetString(), d2.GetString()) < 0;
            } else if (s == STATEMENT.LTE) {
                compResult = string.Compare(d1.GetString(), d2.GetString()) <= 0;
            } else if (s == STATEMENT.EQ) {
                compResult = d1.GetString() == d2.GetString();
            } else if (s == STATEMENT.NEQ) {
                compResult = d1.GetString() != d2.GetString();
            }
        } else {
            // Every other mix, including a string against an int, compares through GetInt.
            if (s == STATEMENT.GT) {
                compResult = d1.GetInt() > d2.GetInt();
            } else if (s == STATEMENT.GTE) {
                compResult = d1.GetInt() >= d2.GetInt();
            } else if (s == STATEMENT.LT) {
                compResult = d1.GetInt() < d2.GetInt();
            } else if (s == STATEMENT.LTE) {
                compResult = d1.GetInt() <= d2.GetInt();
            } else if (s == STATEMENT.EQ) {
                compResult = d1.GetInt() == d2.GetInt();
            } else if (s == STATEMENT.NEQ) {
                compResult = d1.GetInt() != d2.GetInt();
            }
        }

        if (compResult) {
            stack.Push(new Data(1));
        } else {
            stack.Push(new Data(0));
        }
    }

    /// <summary>
    /// Operands come in the same order as Compare: pushing 7, then 2, then SUB gives 5. With two
    /// ints, DIV truncates, so 7 / 2 gives 3, and DIV or MOD by zero throws DivideByZeroException.
    /// If either operand is a float, 7.0 / 2 gives 3.5 and division by zero gives infinity or NaN.
    /// An unmatched statement pushes 0.
    /// </summary>
    private void Math(STATEMENT s) {
        Data d1, d2;
        if (stack.Count > 0) {
            d2 = stack.Pop();
        } else {
            d2 = new Data(0);
            traceQueue.Enqueue("WARNING: Taking item from and empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
        }

        if (stack.Count > 0) {
            d1 = stack.Pop();
        } else {
            traceQueue.Enqueue("WARNING: Taking item from and empty stack: " + commands[currentCommandIndex].statement.ToString()
                + " at line " + commands[currentCommandIndex].lineNumber);
            d1 = new Data(0);
        }

        if (d1.GetType() == Data.TYPE.FLOAT || d2.GetType() == Data.TYPE.FLOAT) {
            float r = 0;
            if (s == STATEMENT.ADD) {
                r = d1.GetFloat() + d2.GetFloat();
            } else if (s == STATEMENT.SUB) {
                r = d1.GetFloat() - d2.GetFloat();
            } else if (s == STATEMENT.MUL) {
                r = d1.GetFloat() * d2.GetFloat();
            } else if (s == STATEMENT.DIV) {
                r = d1.GetFloat() / d2.GetFloat();
            } else if (s == STATEMENT.MOD) {
                r = d1.GetFloat() % d2.GetFloat();
            }
            stack.Push(new Data(r));
        } else {
            int r = 0;
            if (s == STATEMENT.ADD) {
                r = d1.GetInt() + d2.GetInt();
            } else if (s == STATEMENT.SUB) {
                r = d1.GetInt() - d2.GetInt();
            } else if (s == STATEMENT.MUL) {
                r = d1.GetInt() * d2.GetInt();
            } else if (s == STATEMENT.DIV) {
                r = d1.GetInt() / d2.GetInt();
            } else if (s == STATEMENT.MOD) {
                r = d1.GetInt() % d2.GetInt();
            }
            stack.Push(new Data(r));
        }
    }
}
