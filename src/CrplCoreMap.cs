/*
 * Runs the script statements that read and change the map grid, creeper, force fields, mission
 * state, dialogs, camera and input. ExecuteMap pops its arguments from the interpreter stack,
 * reads or writes arrays that GameSpace holds, pushes any results, and always returns next, so
 * none of these statements change control flow. Cells are flat indices whose x is index % mapWidth
 * and whose y is index / mapWidth. FloodFill, PathFind and DigitalisConnected all clear and refill
 * the shared static closedHashSet, and PathFind also uses openHashSet, so these searches must not
 * run interleaved. towerFieldRadius is the only per-core state here; it records the field that
 * ENABLETOWERFIELD wrote so that it can be erased later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The interpreter's statements about the map, the mission, the screen and input. The game's
// simulation is not here: what feeds it is stored where GameSpace keeps it.
public partial class CrplCore {
    /// <summary>
    /// -1 means this core has no tower field on the map. Any other value is the radius last
    /// written, which DisableTowerField uses to zero the same circle around baseUnit's current
    /// cell.
    /// </summary>
    int towerFieldRadius = -1;

    // The array a per-cell statement reads or writes.
    static int[] CellArray(STATEMENT s) {
        // Each GET and SET pair maps to the same array, so one lookup serves both reading and
        // writing.
        GameSpace g = Game();
        switch (s) {
        case STATEMENT.GETTERRAIN: case STATEMENT.SETTERRAIN: return g.terrain;
        case STATEMENT.GETVOID: case STATEMENT.SETVOID: return g.voids;
        case STATEMENT.GETWALL: case STATEMENT.SETWALL: return g.walls;
        case STATEMENT.GETTERRAINOVERRIDE: case STATEMENT.SETTERRAINOVERRIDE: return g.terrainOverride;
        case STATEMENT.GETDIGITALISRAW: case STATEMENT.SETDIGITALISRAW: return g.digitalis;
        case STATEMENT.GETDIGITALISGROWTH: case STATEMENT.SETDIGITALISGROWTH: return g.digitalisGrowth;
        case STATEMENT.GETPINFIELDCELL: case STATEMENT.SETPINFIELDCELL: return g.pinField;
        }
        // Any other statement gets null. ExecuteMap calls this only from the fourteen matching
        // cases, so the null is never indexed.
        return null;
    }

    /// <summary>
    /// Flattens the cells into one list of x, y pairs and pushes it as a single value. For example,
    /// cells 5 and 12 with mapWidth 10 give [5, 0, 2, 1]. No cells give an empty list.
    /// </summary>
    void PushCells(List<int> cells) {
        List<Data> list = new List<Data>();
        foreach (int cell in cells) {
            list.Add(new Data(cell % Game().mapWidth));
            list.Add(new Data(cell / Game().mapWidth));
        }
        stack.Push(new Data(list));
    }

    // The cells of the same height connected to a cell, in the order reached.
    static List<int> FloodFill(int x, int y) {
        GameSpace g = Game();
        List<int> found = new List<int>();
        // Cell returns a negative index off the map, and that case yields an empty list.
        int start = g.Cell(x, y);
        if (start < 0) {
            return found;
        }
        // closedHashSet marks cells when they are queued, not when they are dequeued, so each cell
        // enters the queue at most once. The search is breadth-first, so the start cell comes
        // first and nearer cells come before farther ones.
        closedHashSet.Clear();
        Queue<int> open = new Queue<int>();
        open.Enqueue(start);
        closedHashSet.Add(start);
        while (open.Count > 0) {
            int cell = open.Dequeue();
            found.Add(cell);
            foreach (int n in Neighbours(cell)) {
                // Every neighbour is compared with the start cell's height, not with the current
                // cell's height. HashSet.Add returns false for a cell already seen, which skips
                // it.
                if (g.terrain[n] == g.terrain[start] && closedHashSet.Add(n)) {
                    open.Enqueue(n);
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Returns the in-map orthogonal neighbours in the order x+1, x-1, y+1, y-1. Positions for
    /// which Cell gives a negative index are dropped, so a corner cell yields two neighbours.
    /// </summary>
    static List<int> Neighbours(int cell) {
        GameSpace g = Game();
        int x = cell % g.mapWidth;
        int y = cell / g.mapWidth;
        List<int> n = new List<int>();
        int[] dx = { 1, -1, 0, 0 };
        int[] dy = { 0, 0, 1, -1 };
        for (int i = 0; i < 4; i++) {
            int c = g.Cell(x + dx[i], y + dy[i]);
            if (c >= 0) {
                n.Add(c);
            }
        }
        return n;
    }

    // A shortest path of cells from start to end over cells no higher than maxHeight and not void;
    // empty when there is none.
    static List<int> PathFind(int x1, int y1, int x2, int y2, int maxHeight) {
        GameSpace g = Game();
        List<int> path = new List<int>();
        int start = g.Cell(x1, y1);
        int end = g.Cell(x2, y2);
        if (start < 0 || end < 0) {
            return path;
        }
        // Maps each reached cell to the cell it was first reached from. Because the search is
        // breadth-first, this gives a path with the fewest steps.
        Dictionary<int, int> from = new Dictionary<int, int>();
        openHashSet.Clear();
        closedHashSet.Clear();
        Queue<int> open = new Queue<int>();
        open.Enqueue(start);
        // Only neighbours are tested against maxHeight and voids. The start cell itself is
        // accepted whatever its height.
        openHashSet.Add(start);
        while (open.Count > 0) {
            int cell = open.Dequeue();
            closedHashSet.Add(cell);
            if (cell == end) {
                // Walks the predecessors back from end and inserts each one at the front, then
                // adds start. When start equals end, the result is just [start].
                for (int c = end; c != start; c = from[c]) {
                    path.Insert(0, c);
                }
                path.Insert(0, start);
                return path;
            }
            foreach (int n in Neighbours(cell)) {
                // openHashSet keeps a cell from being queued twice, so the first predecessor
                // recorded for a cell is never overwritten.
                if (g.terrain[n] <= maxHeight && g.voids[n] == 0 && !closedHashSet.Contains(n) && openHashSet.Add(n)) {
                    from[n] = cell;
                    open.Enqueue(n);
                }
            }
        }
        return path;
    }

    // No cell on the line between two cells is higher than both ends.
    static bool TerrainLOS(int x1, int y1, int x2, int y2) {
        GameSpace g = Game();
        if (g.Cell(x1, y1) < 0 || g.Cell(x2, y2) < 0) {
            return false;
        }
        // The limit is the higher of the two end heights, so a ridge equal to the taller end does
        // not block the line.
        int top = Mathf.Max(g.terrain[g.Cell(x1, y1)], g.terrain[g.Cell(x2, y2)]);
        // Samples steps - 1 interior points with rounding. For example, (2,5) to (2,8) gives steps
        // = 3 and checks (2,6) and (2,7). The same or adjacent cells skip the loop and return
        // true.
        int steps = Mathf.Max(Mathf.Abs(x2 - x1), Mathf.Abs(y2 - y1));
        for (int i = 1; i < steps; i++) {
            int x = Mathf.RoundToInt(x1 + (x2 - x1) * (float)i / steps);
            int y = Mathf.RoundToInt(y1 + (y2 - y1) * (float)i / steps);
            if (g.terrain[g.Cell(x, y)] > top) {
                return false;
            }
        }
        return true;
    }

    // Connected through digitalis to a cell under a unit that supports digitalis.
    static bool DigitalisConnected(int x, int y) {
        GameSpace g = Game();
        int start = g.Cell(x, y);
        // The start cell must itself hold digitalis, so bare ground is never connected.
        if (start < 0 || g.digitalis[start] <= 0) {
            return false;
        }
        // Breadth-first search over cells with digitalis. Each dequeued cell is tested against
        // every unit, so the cost grows with cells reached times unit count.
        closedHashSet.Clear();
        Queue<int> open = new Queue<int>();
        open.Enqueue(start);
        closedHashSet.Add(start);
        while (open.Count > 0) {
            int cell = open.Dequeue();
            foreach (UnitManager u in g.units) {
                CRPLTowerManager t = u as CRPLTowerManager;
                int cx = cell % g.mapWidth;
                int cy = cell / g.mapWidth;
                // A footprint spans FootprintX up to, but not including, FootprintX +
                // unitGameSpaceWidth, and likewise in y. Only CRPLTowerManager units with
                // supportsDigitalis count.
                if (t != null && t.supportsDigitalis && cx >= t.FootprintX() && cx < t.FootprintX() + t.unitGameSpaceWidth && cy >= t.FootprintY() && cy < t.FootprintY() + t.unitGameSpaceHeight) {
                    return true;
                }
            }
            foreach (int n in Neighbours(cell)) {
                if (g.digitalis[n] > 0 && closedHashSet.Add(n)) {
                    open.Enqueue(n);
                }
            }
        }
        return false;
    }

    // The cells within range of a cell that lie on the map.
    static List<int> CellsInRange(int x, int y, float range) {
        List<int> cells = new List<int>();
        // Scans a square with side 2r + 1, where r is range truncated, and keeps cells within
        // Euclidean distance range. Range 1.5 keeps all nine cells of a 3x3 square because corners
        // have distance² 2 <= 2.25. Range 1 drops the corners and leaves five. Order is x outer, y
        // inner.
        int r = (int)range;
        for (int cx = x - r; cx <= x + r; cx++) {
            for (int cy = y - r; cy <= y + r; cy++) {
                int c = Game().Cell(cx, cy);
                if (c >= 0 && (cx - x) * (cx - x) + (cy - y) * (cy - y) <= range * range) {
                    cells.Add(c);
                }
            }
        }
        return cells;
    }

    // Pops a cell ( x y ): its index, or -1 off the map.
    int GetCellFromStack() {
        // y is on top of the stack because scripts push x first, so it is popped before x.
        int y = GetIntFromStack();
        return Game().Cell(GetIntFromStack(), y);
    }

    MessageDialogManager Conversation() {
        // Gives null when the dialog object or its component is not found, and every caller checks
        // for that.
        GameObject go = UberFind.Find("UI Root (2D)", "MessageDialog");
        return go != null ? go.GetComponent<MessageDialogManager>() : null;
    }

    static bool GetKeyState(STATEMENT s, string name) {
        KeyCode k;
        try {
            // The key name is matched case-insensitively. A name that does not parse reads as not
            // pressed instead of throwing.
            k = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        } catch (ArgumentException) {
            return false;
        }
        // Any statement other than GETKEY or GETKEYDOWN reads key-up. Only the three key
        // statements call this.
        return s == STATEMENT.GETKEY ? Input.GetKey(k) : (s == STATEMENT.GETKEYDOWN ? Input.GetKeyDown(k) : Input.GetKeyUp(k));
    }

    void MoveCamera(float x, float y, bool moveX, bool moveY) {
        Transform cam = Camera.main.transform;
        // z is always kept, and an axis whose flag is false keeps its current value, so callers
        // pass 0 for the axis they leave alone.
        cam.position = new Vector3(moveX ? x : cam.position.x, moveY ? y : cam.position.y, cam.position.z);
    }

    // Takes the core's tower field off the map.
    void DisableTowerField() {
        if (towerFieldRadius >= 0) {
            foreach (int cell in CellsInRange(baseUnit.gameSpaceX, baseUnit.gameSpaceY, towerFieldRadius)) {
                Game().fieldX[cell] = 0;
                Game().fieldY[cell] = 0;
            }
            towerFieldRadius = -1;
        }
    }

    int ExecuteMap(Command c, int next) {
        STATEMENT s = c.statement;
        GameSpace g = Game();
        switch (s) {
        case STATEMENT.MAPWIDTH:
            stack.Push(new Data(g.mapWidth));
            break;
        case STATEMENT.MAPHEIGHT:
            stack.Push(new Data(g.mapHeight));
            break;
        case STATEMENT.RANDXCOORD:
            // The integer Random.Range excludes its upper bound, giving 0 to mapWidth - 1.
            stack.Push(new Data(UnityEngine.Random.Range(0, g.mapWidth)));
            break;
        case STATEMENT.RANDYCOORD:
            stack.Push(new Data(UnityEngine.Random.Range(0, g.mapHeight)));
            break;
        case STATEMENT.RANDCOORDS:
            stack.Push(new Data(UnityEngine.Random.Range(0, g.mapWidth)));
            stack.Push(new Data(UnityEngine.Random.Range(0, g.mapHeight)));
            break;
        case STATEMENT.RANDCOORDSINRANGE: {
            float range = GetFloatFromStack();
            int y = GetIntFromStack();
            List<int> cells = CellsInRange(GetIntFromStack(), y, range);
            // ( x y range -- x y ). Picks uniformly among in-range, in-map cells and pushes -1 -1
            // when there is none.
            int cell = cells.Count > 0 ? cells[UnityEngine.Random.Range(0, cells.Count)] : -1;
            stack.Push(new Data(cell < 0 ? -1 : cell % g.mapWidth));
            stack.Push(new Data(cell < 0 ? -1 : cell / g.mapWidth));
            break;
        }
        case STATEMENT.CELLTOPIXEL: {
            float y = GetFloatFromStack();
            // ( x y -- px py ). x is popped last because it sits below y.
            Vector3 p = g.CellToPixel(GetFloatFromStack(), y);
            stack.Push(new Data(p.x));
            stack.Push(new Data(p.y));
            break;
        }
        case STATEMENT.PIXELTOCELL: {
            float py = GetFloatFromStack();
            stack.Push(new Data(g.PixelToCellX(GetFloatFromStack())));
            stack.Push(new Data(g.PixelToCellY(py)));
            break;
        }

        case STATEMENT.GETTERRAIN:
        case STATEMENT.GETVOID:
        case STATEMENT.GETWALL:
        case STATEMENT.GETTERRAINOVERRIDE:
        case STATEMENT.GETDIGITALISRAW:
        case STATEMENT.GETDIGITALISGROWTH:
        case STATEMENT.GETPINFIELDCELL: {
            // ( x y -- value ). Off-map cells read as 0.
            int cell = GetCellFromStack();
            stack.Push(new Data(cell < 0 ? 0 : CellArray(s)[cell]));
            break;
        }
        case STATEMENT.SETTERRAIN:
        case STATEMENT.SETVOID:
        case STATEMENT.SETWALL:
        case STATEMENT.SETTERRAINOVERRIDE:
        case STATEMENT.SETDIGITALISRAW:
        case STATEMENT.SETDIGITALISGROWTH:
        case STATEMENT.SETPINFIELDCELL: {
            // ( x y value -- ). The value is popped before the cell, and writes to off-map cells
            // are ignored.
            Data v = GetDataFromStack();
            int cell = GetCellFromStack();
            if (cell >= 0) {
                CellArray(s)[cell] = v.GetInt();
            }
            break;
        }
        case STATEMENT.GETDIGITALIS: {
            int cell = GetCellFromStack();
            // The raw array holds millionths, so a raw value of 2500000 reads as 2.5.
            stack.Push(new Data(cell < 0 ? 0f : g.digitalis[cell] / 1000000f));
            break;
        }
        case STATEMENT.SETDIGITALIS: {
            float v = GetFloatFromStack();
            int cell = GetCellFromStack();
            if (cell >= 0) {
                // Converts to millionths, truncating toward zero, so 0.75 is stored as 750000.
                g.digitalis[cell] = (int)(v * 1000000f);
            }
            break;
        }
        case STATEMENT.ISDIGITALISCONNECTED: {
            int y = GetIntFromStack();
            PushBool(DigitalisConnected(GetIntFromStack(), y));
            break;
        }
        case STATEMENT.ISTERRAINLOS: {
            Data[] a = GetDatasFromStack(4);
            PushBool(TerrainLOS(a[0].GetInt(), a[1].GetInt(), a[2].GetInt(), a[3].GetInt()));
            break;
        }
        case STATEMENT.FLOODFILLTERRAIN: {
            int y = GetIntFromStack();
            PushCells(FloodFill(GetIntFromStack(), y));
            break;
        }
        case STATEMENT.PATHFINDTERRAIN: {
            Data[] a = GetDatasFromStack(5);
            // The fifth value is maxHeight. The result is pushed as a flat x, y list, which is
            // empty when no path exists.
            PushCells(PathFind(a[0].GetInt(), a[1].GetInt(), a[2].GetInt(), a[3].GetInt(), a[4].GetInt()));
            break;
        }

        case STATEMENT.SETCREEPER:
        case STATEMENT.SETCREEPERNOLOWER:
        case STATEMENT.ADDCREEPER: {
            float v = GetFloatFromStack();
            int cell = GetCellFromStack();
            if (cell >= 0) {
                // ADDCREEPER adds v and SETCREEPER replaces the value. SETCREEPERNOLOWER keeps the
                // larger of the two, so a cell holding 3 stays 3 for v = 2 and becomes 5 for v =
                // 5.
                g.creeper[cell] = s == STATEMENT.ADDCREEPER ? g.creeper[cell] + v : (s == STATEMENT.SETCREEPER ? v : Mathf.Max(g.creeper[cell], v));
            }
            break;
        }
        case STATEMENT.GETCREEPER: {
            int cell = GetCellFromStack();
            stack.Push(new Data(cell < 0 ? 0f : g.creeper[cell]));
            break;
        }
        case STATEMENT.ISCREEPERINRANGE:
        case STATEMENT.GETDEEPESTCREEPERCELL: {
            float range = GetFloatFromStack();
            int y = GetIntFromStack();
            int deepest = -1;
            foreach (int cell in CellsInRange(GetIntFromStack(), y, range)) {
                // Keeps the cell with the largest positive creeper. Ties keep the first cell in
                // CellsInRange order, and cells at zero or below never qualify.
                if (g.creeper[cell] > 0 && (deepest < 0 || g.creeper[cell] > g.creeper[deepest])) {
                    deepest = cell;
                }
            }
            if (s == STATEMENT.ISCREEPERINRANGE) {
                PushBool(deepest >= 0);
            } else {
                // ( x y range -- x y ) with -1 -1 when no cell in range has creeper.
                // ISCREEPERINRANGE instead pushes whether one was found.
                stack.Push(new Data(deepest < 0 ? -1 : deepest % g.mapWidth));
                stack.Push(new Data(deepest < 0 ? -1 : deepest / g.mapWidth));
            }
            break;
        }
        case STATEMENT.DAMAGECREEPER: {
            // ( x y range amount -- ): takes up to amount of creeper from each cell in range.
            float amount = GetFloatFromStack();
            float range = GetFloatFromStack();
            int y = GetIntFromStack();
            foreach (int cell in CellsInRange(GetIntFromStack(), y, range)) {
                // Cells at zero or below are left untouched. Positive cells are floored at 0, so a
                // cell holding 2 hit for 5 ends at 0.
                if (g.creeper[cell] > 0) {
                    g.creeper[cell] = Mathf.Max(0, g.creeper[cell] - amount);
                }
            }
            break;
        }
        case STATEMENT.SETCREEPERFLOWRATE:
        case STATEMENT.SETCREEPERFLOWRATEONDIGITALIS:
        case STATEMENT.SETCREEPERFLOWRATERL:
        case STATEMENT.SETCREEPERFLOWRATEUD:
        case STATEMENT.SETCREEPERFLOWRATEONDIGITALISRL:
        case STATEMENT.SETCREEPERFLOWRATEONDIGITALISUD:
        case STATEMENT.SETCREEPEREVAPORATIONLIMIT:
        case STATEMENT.SETCREEPERMAX:
        case STATEMENT.SETANTICREEPERMAX:
            // Every setting is stored under the statement's own name, so each statement keeps a
            // separate entry.
            g.creeperSettings[s.ToString()] = GetFloatFromStack();
            break;
        case STATEMENT.SETCREEPERCOLORS: {
            // ( r g b antiR antiG antiB -- )
            Data[] a = GetDatasFromStack(6);
            for (int i = 0; i < 6; i++) {
                // Each of the six channels is clamped to 0 to 255.
                g.creeperColors[i] = Mathf.Clamp(a[i].GetInt(), 0, 255);
            }
            break;
        }
        case STATEMENT.GETCREEPERCOLORS:
            // Pushes every entry in array order, the reverse of how SETCREEPERCOLORS pops them.
            foreach (int col in g.creeperColors) {
                stack.Push(new Data(col));
            }
            break;

        case STATEMENT.ENABLETOWERFIELD:
        case STATEMENT.DISABLETOWERFIELD: {
            // ENABLETOWERFIELD ( radius strength -- ) pushes away from the unit (pulls when negative).
            float strength = 0;
            // Clearing first means that enabling replaces any earlier field, and disabling needs
            // no arguments.
            DisableTowerField();
            if (s == STATEMENT.ENABLETOWERFIELD) {
                // Strength is on top, so it is popped before radius. The radius is taken as an
                // integer.
                strength = GetFloatFromStack();
                towerFieldRadius = GetIntFromStack();
                foreach (int cell in CellsInRange(baseUnit.gameSpaceX, baseUnit.gameSpaceY, towerFieldRadius)) {
                    // Each cell gets the unit vector pointing away from baseUnit, scaled by
                    // strength. For example, a cell 3 right and 4 up with strength 2 gets (1.2,
                    // 1.6). The unit's own cell has zero length and is skipped.
                    Vector2 d = new Vector2(cell % g.mapWidth - baseUnit.gameSpaceX, cell / g.mapWidth - baseUnit.gameSpaceY);
                    if (d.magnitude > 0) {
                        g.fieldX[cell] = d.x / d.magnitude * strength;
                        g.fieldY[cell] = d.y / d.magnitude * strength;
                    }
                }
            }
            break;
        }
        case STATEMENT.SETFIELDCELL: {
            // ( x y fx fy -- ). fy is on top.
            float fy = GetFloatFromStack();
            float fx = GetFloatFromStack();
            int cell = GetCellFromStack();
            if (cell >= 0) {
                g.fieldX[cell] = fx;
                g.fieldY[cell] = fy;
            }
            break;
        }
        case STATEMENT.GETFIELDCELL: {
            int cell = GetCellFromStack();
            // ( x y -- fx fy ). Off-map cells read as 0 0.
            stack.Push(new Data(cell < 0 ? 0f : g.fieldX[cell]));
            stack.Push(new Data(cell < 0 ? 0f : g.fieldY[cell]));
            break;
        }
        case STATEMENT.SETWIND:
        case STATEMENT.CREATEMIST:
        case STATEMENT.FIREAOO:
        case STATEMENT.CREATEEFFECT:
        case STATEMENT.CREATEEFFECTCLIPPED:
        case STATEMENT.MAKERAIN: {
            // SETWIND ( x y -- ), CREATEMIST ( x y -- ), FIREAOO ( x y type -- ),
            // CREATEEFFECT[CLIPPED] ( name x y -- ), MAKERAIN ( amount -- ): kept for the effects.
            int n = s == STATEMENT.MAKERAIN ? 1 : (s == STATEMENT.SETWIND || s == STATEMENT.CREATEMIST ? 2 : 3);
            Data[] a = GetDatasFromStack(n);
            // The record is the statement name followed by each argument's GetString, separated by
            // spaces, and it is appended to g.effects.
            string effect = s.ToString();
            foreach (Data d in a) {
                effect += " " + d.GetString();
            }
            g.effects.Add(effect);
            break;
        }

        case STATEMENT.RESETGAMETIME:
            g.gameTimeFrames = 0;
            break;
        case STATEMENT.SETGAMETIME:
            // Seconds are converted at 30 frames each and truncated, so 1.5 becomes 45.
            g.gameTimeFrames = (int)(GetFloatFromStack() * 30);
            break;
        case STATEMENT.SETGAMETIMEFRAMES:
            g.gameTimeFrames = GetIntFromStack();
            break;
        case STATEMENT.GETGAMETIMEFRAMES:
            stack.Push(new Data(g.gameTimeFrames));
            break;
        case STATEMENT.PAUSEGAME:
        case STATEMENT.UNPAUSEGAME:
            g.paused = s == STATEMENT.PAUSEGAME;
            break;
        case STATEMENT.ISPAUSED:
            PushBool(g.paused);
            break;
        case STATEMENT.SETADDITIONALSCORE:
            g.additionalScore = GetIntFromStack();
            break;
        case STATEMENT.ADDADDITIONALSCORE:
            g.additionalScore += GetIntFromStack();
            break;
        case STATEMENT.GETSCORE:
        case STATEMENT.GETADDITIONALSCORE:
            // GETSCORE and GETADDITIONALSCORE both push additionalScore.
            stack.Push(new Data(g.additionalScore));
            break;
        case STATEMENT.FAILMISSION:
            g.missionFailed = true;
            Debug.Log("Mission failed");
            break;
        case STATEMENT.GETCURRENTBUILDTAB:
            stack.Push(new Data(g.currentBuildTab));
            break;

        case STATEMENT.PLAYSOUND:
            CustomSounds.Play(GetStringFromStack());
            break;
        case STATEMENT.SHOWCONVERSATION:
        case STATEMENT.SHOWOPENINGCONVERSATION:
        case STATEMENT.CLEARCONVERSATION:
        case STATEMENT.DESTROYCONVERSATION: {
            MessageDialogManager mdm = Conversation();
            if (mdm == null) {
                break;
            }
            // Both show statements call Show. Clearing empties the messages and rewinds to the
            // first one, and destroying also hides the dialog.
            if (s == STATEMENT.SHOWCONVERSATION || s == STATEMENT.SHOWOPENINGCONVERSATION) {
                mdm.Show();
            } else {
                mdm.messages.Clear();
                mdm.currentMessage = 0;
                if (s == STATEMENT.DESTROYCONVERSATION) {
                    mdm.Hide();
                }
            }
            break;
        }
        case STATEMENT.ADDCONVERSATIONMESSAGE: {
            // ( character text -- )
            MessageDialogManager.Message m = new MessageDialogManager.Message();
            // Text is on top and is popped before the character index, which is clamped to 0 to
            // CHARACTER_COUNT - 1.
            m.text = GetStringFromStack();
            m.character = Mathf.Clamp(GetIntFromStack(), 0, CustomCharacters.CHARACTER_COUNT - 1);
            MessageDialogManager mdm = Conversation();
            // Without a dialog, the message is built and then dropped.
            if (mdm != null) {
                mdm.messages.Add(m);
            }
            break;
        }
        case STATEMENT.CONVERSATIONSHOWING: {
            MessageDialogManager mdm = Conversation();
            // Counts as showing only when the dialog exists and is active in the hierarchy.
            PushBool(mdm != null && mdm.gameObject.activeInHierarchy);
            break;
        }
        case STATEMENT.SHOWMESSAGE:
        case STATEMENT.SHOWMESSAGEDISMISSIBLE:
            g.message = GetStringFromStack();
            g.messageDismissible = s == STATEMENT.SHOWMESSAGEDISMISSIBLE;
            // Resets the dismissed flag so that a dismissal recorded for an earlier message does
            // not carry over to this one.
            g.messageDismissed = false;
            break;
        case STATEMENT.WASMESSAGEDISMISSED:
            PushBool(g.messageDismissed);
            break;

        case STATEMENT.SCREENWIDTH:
            stack.Push(new Data(Screen.width));
            break;
        case STATEMENT.SCREENHEIGHT:
            stack.Push(new Data(Screen.height));
            break;
        case STATEMENT.SETSCREENMODE:
            g.screenMode = GetIntFromStack();
            break;
        case STATEMENT.SETSCREENCOORDS: {
            float y = GetFloatFromStack();
            // Converts the cell to pixels and moves the camera in x and y only.
            Vector3 p = g.CellToPixel(GetFloatFromStack(), y);
            MoveCamera(p.x, p.y, true, true);
            break;
        }
        case STATEMENT.SETSCREENCOORDX:
            // The other coordinate passed to CellToPixel is 0, and only the x result is used.
            MoveCamera(g.CellToPixel(GetFloatFromStack(), 0).x, 0, true, false);
            break;
        case STATEMENT.SETSCREENCOORDY:
            MoveCamera(0, g.CellToPixel(0, GetFloatFromStack()).y, false, true);
            break;
        case STATEMENT.SETSCREENPIXELCOORDS: {
            float y = GetFloatFromStack();
            MoveCamera(GetFloatFromStack(), y, true, true);
            break;
        }
        case STATEMENT.SETSCREENPIXELCOORDX:
            MoveCamera(GetFloatFromStack(), 0, true, false);
            break;
        case STATEMENT.SETSCREENPIXELCOORDY:
            MoveCamera(0, GetFloatFromStack(), false, true);
            break;
        case STATEMENT.SETCAMERAPOSITION: {
            Data[] a = GetDatasFromStack(3);
            // Unlike the screen-coordinate statements, this one sets z as well.
            Camera.main.transform.position = new Vector3(a[0].GetFloat(), a[1].GetFloat(), a[2].GetFloat());
            break;
        }
        case STATEMENT.GETCAMERAPOSITION: {
            Vector3 p = Camera.main.transform.position;
            stack.Push(new Data(p.x));
            stack.Push(new Data(p.y));
            stack.Push(new Data(p.z));
            break;
        }
        case STATEMENT.GETKEY:
        case STATEMENT.GETKEYDOWN:
        case STATEMENT.GETKEYUP:
            PushBool(GetKeyState(s, GetStringFromStack()));
            break;
        case STATEMENT.GETMOUSEBUTTON:
            PushBool(Input.GetMouseButton(GetIntFromStack()));
            break;
        case STATEMENT.GETMOUSEBUTTONDOWN:
            PushBool(Input.GetMouseButtonDown(GetIntFromStack()));
            break;
        case STATEMENT.GETMOUSEBUTTONUP:
            PushBool(Input.GetMouseButtonUp(GetIntFromStack()));
            break;
        case STATEMENT.GETMOUSEPOSITION:
        case STATEMENT.GETMOUSECELL: {
            // The mouse is converted to world coordinates, which this code treats as the same
            // space that PixelToCellX and PixelToCellY take.
            Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (s == STATEMENT.GETMOUSECELL) {
                stack.Push(new Data(g.PixelToCellX(p.x)));
                stack.Push(new Data(g.PixelToCellY(p.y)));
            } else {
                stack.Push(new Data(p.x));
                stack.Push(new Data(p.y));
            }
            break;
        }
        case STATEMENT.GETMOUSESCREENPOSITION:
            // As a part of the screen, 0 to 1.
            stack.Push(new Data(Input.mousePosition.x / Screen.width));
            stack.Push(new Data(Input.mousePosition.y / Screen.height));
            break;
        case STATEMENT.GETMOUSESCREENPIXELPOSITION:
            stack.Push(new Data(Input.mousePosition.x));
            stack.Push(new Data(Input.mousePosition.y));
            break;
        case STATEMENT.ENABLENORMALKEYINPUT:
            // Each of these three flags takes IsTrue of the popped value.
            g.normalKeyInput = IsTrue(GetDataFromStack());
            break;
        case STATEMENT.ENABLENORMALMOUSE:
            g.normalMouse = IsTrue(GetDataFromStack());
            break;
        case STATEMENT.ENABLEALTERNATECONTROLMODE:
            g.alternateControlMode = IsTrue(GetDataFromStack());
            break;
        default:
            // Statements not handled here are reported to the trace queue with the script line,
            // and execution continues.
            traceQueue.Enqueue("WARNING: Not available here: " + s + " at line " + c.lineNumber);
            break;
        }
        return next;
    }
}
