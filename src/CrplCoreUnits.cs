/*
 * Runs the unit, script and display statements of the interpreter. ExecuteGame switches on the
 * statement, takes its arguments off the shared stack in the reverse of the order a script pushed
 * them, and acts on the core's own unit (baseUnit), on a unit looked up by uid, or on a script
 * core attached to another unit. It pushes any results and passes every statement it does not
 * handle to ExecuteMap. Unit lists go onto the stack as uids followed by their count. Queued moves
 * build up in movementQueue and are consumed by UpdateMovement. Image and text statements only act
 * when the core's unit is a CRPLTowerManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The interpreter's statements about the core's own unit, other units and their scripts.
public partial class CrplCore {
    /// <summary>
    /// At most one arrow per core. CREATEINDICATORARROW creates it on first use and moves it after
    /// that, and DestroyIndicatorArrow removes it.
    /// </summary>
    GameObject indicatorArrow;

    /// <summary>
    /// Shorthand for the GameSpace singleton. Every lookup here reads it fresh rather than keeping
    /// a copy.
    /// </summary>
    static GameSpace Game() {
        return GameSpace.instance;
    }

    // Moves the core's unit toward the head of its queued moves, at the move's speed in cells a frame.
    void UpdateMovement() {
        // With no unit or nothing queued there is nothing to move. The Unity bool test also treats
        // a destroyed unit object as missing.
        if (!baseUnit || movementQueue.Count == 0) {
            return;
        }
        // Movement is a struct, so m is a copy. Any change to it must be written back into the
        // queue node to last.
        Movement m = movementQueue.First.Value;
        // A suspended head move waits one call per count. For example, suspendCount 3 holds it for
        // three calls, and it moves on the fourth.
        if (m.suspendCount > 0) {
            m.suspendCount--;
            // Without this write-back the decrement would be lost and the move would stay
            // suspended forever.
            movementQueue.First.Value = m;
            return;
        }
        Vector3 target = Game().CellToPixel(m.targetGSX, m.targetGSY);
        Vector3 pos = baseUnit.transform.position;
        // The step is converted from cells to pixels. For example, speed 0.5 moves half a
        // CELL_SIZE per call.
        float step = m.speed * GameSpace.CELL_SIZE;
        // Once the target is within one step the unit snaps onto it instead of overshooting. The
        // move is dequeued so the next queued move starts on the next call.
        if ((target - pos).magnitude <= step) {
            movementQueue.RemoveFirst();
            baseUnit.SetCell(m.targetGSX, m.targetGSY);
            return;
        }
        // Otherwise the unit moves exactly one step along the straight line to the target's pixel
        // position.
        pos = pos + (target - pos).normalized * step;
        baseUnit.transform.position = pos;
        int x = Game().PixelToCellX(pos.x);
        int y = Game().PixelToCellY(pos.y);
        // The cell is only updated when the pixel position crosses into a new cell. Mid-move
        // updates pass false, unlike the final snap, which uses the two-argument SetCell.
        if (x != baseUnit.gameSpaceX || y != baseUnit.gameSpaceY) {
            baseUnit.SetCell(x, y, false);
        }
    }

    /// <summary>
    /// The field is cleared even when the arrow was already destroyed, so the next
    /// CREATEINDICATORARROW always builds a fresh object.
    /// </summary>
    void DestroyIndicatorArrow() {
        if (indicatorArrow) {
            UnityEngine.Object.Destroy(indicatorArrow);
        }
        indicatorArrow = null;
    }

    /// <summary>
    /// Takes a uid off the stack and resolves it through GameSpace.GetUnit. Callers here check the
    /// result for null before using it.
    /// </summary>
    UnitManager GetUnitFromStack() {
        return Game().GetUnit(GetIntFromStack());
    }

    /// <summary>
    /// Takes the slot name off the stack even when the core's unit is not a tower, so the stack
    /// stays balanced. In that case it returns null.
    /// </summary>
    CRPLTowerManager.ImageData GetImageFromStack() {
        string slot = GetStringFromStack();
        CRPLTowerManager tower = baseUnit as CRPLTowerManager;
        return tower == null ? null : tower.GetImageData(slot);
    }

    /// <summary>
    /// Pushes every uid and then the count, so the count ends up on top. A script pops the count
    /// first and then that many uids; an empty result pushes just 0.
    /// </summary>
    void PushUnits(List<UnitManager> found) {
        foreach (UnitManager u in found) {
            stack.Push(new Data(u.uid));
        }
        stack.Push(new Data(found.Count));
    }

    // Units whose cell lies within range of a cell: all, the player's, or the creeper's.
    static List<UnitManager> UnitsInRange(int x, int y, float range, int side) {
        List<UnitManager> found = new List<UnitManager>();
        foreach (UnitManager u in Game().units) {
            float dx = u.gameSpaceX - x;
            float dy = u.gameSpaceY - y;
            // Distances are compared squared in cell units to avoid a square root. With centre
            // (10,10) and range 3, a unit at (12,12) gives 8 ≤ 9 and is kept, and one at (13,11)
            // gives 10 and is not. Destroyed units are always skipped.
            if (!u.isDestroyed && dx * dx + dy * dy <= range * range && (side == 0 || (side > 0) == u.IsEnemy())) {
                found.Add(u);
            }
        }
        return found;
    }

    /// <summary>
    /// Returns the first script core on the unit whose scriptName matches exactly. A null unit or
    /// no match gives null, which SETSCRIPTVAR and GETSCRIPTVAR treat as "do nothing" or "push an
    /// empty Data".
    /// </summary>
    static CrplCore FindCore(UnitManager u, string script) {
        if (u != null) {
            foreach (CrplCore core in u.GetCrplCores()) {
                if (core.scriptName == script) {
                    return core;
                }
            }
        }
        return null;
    }

    // Reads one of a unit's attributes; a missing unit reads as 0.
    static Data GetAttribute(UnitManager u, CONST_UNIT_ATTRIBUTES a) {
        // Every attribute of a missing unit reads as the integer 0, including DESTROYMODE.
        if (u == null) {
            return new Data(0);
        }
        // t is null for units that are not CRPLTowerManager. The tower-only attributes below then
        // read as 0.
        CRPLTowerManager t = u as CRPLTowerManager;
        switch (a) {
        case CONST_UNIT_ATTRIBUTES.COORDX: return new Data(u.gameSpaceX);
        case CONST_UNIT_ATTRIBUTES.COORDY: return new Data(u.gameSpaceY);
        case CONST_UNIT_ATTRIBUTES.PIXELCOORDX: return new Data(u.transform.position.x);
        case CONST_UNIT_ATTRIBUTES.PIXELCOORDY: return new Data(u.transform.position.y);
        case CONST_UNIT_ATTRIBUTES.ISBUILDING: return new Data(u.isBuilding ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.BUILDCOST: return new Data(u.buildCost);
        case CONST_UNIT_ATTRIBUTES.CONNECTABLE: return new Data(u.CONNECTABLE ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.REQUESTPACKETS: return new Data(u.REQUEST_PACKETS ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.REQUESTACPACKETS: return new Data(u.REQUEST_PACKETACS ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.PACKETREQUESTDELAY: return new Data(u.PACKET_REQUEST_RATE);
        case CONST_UNIT_ATTRIBUTES.ACPACKETREQUESTDELAY: return new Data(u.PACKETAC_REQUEST_RATE);
        case CONST_UNIT_ATTRIBUTES.CANREQUESTAMMO: return new Data(u.CAN_REQUEST_AMMO ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.ISDESTROYED: return new Data(u.isDestroyed ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.ISLANDED: return new Data(u.isLanded ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.HEALRATE: return new Data(u.healRate);
        case CONST_UNIT_ATTRIBUTES.HEALTH: return new Data(u.health);
        case CONST_UNIT_ATTRIBUTES.MAXHEALTH: return new Data(u.maxHealth);
        case CONST_UNIT_ATTRIBUTES.AMMO: return new Data(u.ammo);
        case CONST_UNIT_ATTRIBUTES.MAXAMMO: return new Data(u.MAX_AMMO);
        case CONST_UNIT_ATTRIBUTES.AMMOAC: return new Data(u.ammoAC);
        case CONST_UNIT_ATTRIBUTES.MAXAMMOAC: return new Data(u.MAX_AMMOAC);
        case CONST_UNIT_ATTRIBUTES.CREATEPZ: return new Data(t != null && t.createPowerZone ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.DESTROYONDAMAGE: return new Data(u.destroyOnDamage ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.TAKEMAPSPACE: return new Data(u.createFootprint ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.CELLWIDTH: return new Data(u.unitGameSpaceWidth);
        case CONST_UNIT_ATTRIBUTES.CELLHEIGHT: return new Data(u.unitGameSpaceHeight);
        case CONST_UNIT_ATTRIBUTES.SUPPORTSDIGITALIS: return new Data(t != null && t.supportsDigitalis ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.COUNTSFORVICTORY: return new Data(t != null && t.countsForVictory ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.NULLIFIERDAMAGES: return new Data(t != null && t.nullifierDamages ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.NULLIFIERDAMAGEAMT: return new Data(u.nullifierDamageAmt);
        case CONST_UNIT_ATTRIBUTES.SNIPERTARGET: return new Data(t != null && t.sniperTarget ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.SNIPERIGNORELOS: return new Data(u.sniperIgnoreLOS ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.BEAMTARGET: return new Data(t != null && t.beamTarget ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.THORTARGET: return new Data(u.thorTarget ? 1 : 0);
        // DESTROYMODE is the one attribute that reads -1 for a non-tower unit instead of 0.
        case CONST_UNIT_ATTRIBUTES.DESTROYMODE: return new Data(t != null ? t.destroyMode : -1);
        case CONST_UNIT_ATTRIBUTES.SHOWHEALTHBAR: return new Data(u.showHealthBar ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.SHOWAMMOBAR: return new Data(u.showAmmoBar ? 1 : 0);
        case CONST_UNIT_ATTRIBUTES.SHOWAMMOACBAR: return new Data(u.showAmmoACBar ? 1 : 0);
        // Numbers outside the enum, for example from a script passing 99, fall through to 0.
        default: return new Data(0);
        }
    }

    // Writes one of a unit's attributes: the field the editor shows for it.
    static void SetAttribute(UnitManager u, CONST_UNIT_ATTRIBUTES a, Data v) {
        if (u == null) {
            return;
        }
        // Both readings of v are taken up front, and each case uses whichever fits its field.
        // Flags use IsTrue and counts use the integer form.
        CRPLTowerManager t = u as CRPLTowerManager;
        bool b = IsTrue(v);
        int i = v.GetInt();
        switch (a) {
        case CONST_UNIT_ATTRIBUTES.COORDX: u.SetCell(i, u.gameSpaceY); break;
        case CONST_UNIT_ATTRIBUTES.COORDY: u.SetCell(u.gameSpaceX, i); break;
        case CONST_UNIT_ATTRIBUTES.PIXELCOORDX: u.transform.position = new Vector3(v.GetFloat(), u.transform.position.y, u.transform.position.z); break;
        case CONST_UNIT_ATTRIBUTES.PIXELCOORDY: u.transform.position = new Vector3(u.transform.position.x, v.GetFloat(), u.transform.position.z); break;
        case CONST_UNIT_ATTRIBUTES.ISBUILDING: u.isBuilding = b; break;
        case CONST_UNIT_ATTRIBUTES.BUILDCOST: u.buildCost = i; break;
        case CONST_UNIT_ATTRIBUTES.CONNECTABLE: u.CONNECTABLE = b; break;
        case CONST_UNIT_ATTRIBUTES.REQUESTPACKETS: u.REQUEST_PACKETS = b; break;
        case CONST_UNIT_ATTRIBUTES.REQUESTACPACKETS: u.REQUEST_PACKETACS = b; break;
        case CONST_UNIT_ATTRIBUTES.PACKETREQUESTDELAY: u.PACKET_REQUEST_RATE = i; break;
        case CONST_UNIT_ATTRIBUTES.ACPACKETREQUESTDELAY: u.PACKETAC_REQUEST_RATE = i; break;
        case CONST_UNIT_ATTRIBUTES.CANREQUESTAMMO: u.CAN_REQUEST_AMMO = b; break;
        // Only a true value acts. Writing 0 never restores a destroyed unit.
        case CONST_UNIT_ATTRIBUTES.ISDESTROYED: if (b) u.DestroyUnit(-1); break;
        case CONST_UNIT_ATTRIBUTES.ISLANDED: u.isLanded = b; break;
        case CONST_UNIT_ATTRIBUTES.HEALRATE: u.healRate = v.GetFloat(); break;
        // Health cannot be raised above the current maximum. With maxHealth 10, writing 15 stores
        // 10, so set MAXHEALTH before HEALTH when raising both.
        case CONST_UNIT_ATTRIBUTES.HEALTH: u.health = Mathf.Min(v.GetFloat(), u.maxHealth); break;
        case CONST_UNIT_ATTRIBUTES.MAXHEALTH: u.maxHealth = v.GetFloat(); break;
        // The same cap applies to both ammo kinds. With MAX_AMMO 20, writing 25 stores 20.
        case CONST_UNIT_ATTRIBUTES.AMMO: u.ammo = Mathf.Min(i, u.MAX_AMMO); break;
        case CONST_UNIT_ATTRIBUTES.MAXAMMO: u.MAX_AMMO = i; break;
        case CONST_UNIT_ATTRIBUTES.AMMOAC: u.ammoAC = Mathf.Min(i, u.MAX_AMMOAC); break;
        case CONST_UNIT_ATTRIBUTES.MAXAMMOAC: u.MAX_AMMOAC = i; break;
        case CONST_UNIT_ATTRIBUTES.CREATEPZ: if (t != null) t.createPowerZone = b; break;
        case CONST_UNIT_ATTRIBUTES.DESTROYONDAMAGE: u.destroyOnDamage = b; break;
        case CONST_UNIT_ATTRIBUTES.TAKEMAPSPACE: u.createFootprint = b; u.Redeploy(); break;
        // The footprint is removed while the old width is still in place, then redeployed with the
        // new one, so the cells of the old size are the ones cleared.
        case CONST_UNIT_ATTRIBUTES.CELLWIDTH: u.UndeployFootprint(); u.unitGameSpaceWidth = i; u.Redeploy(); break;
        case CONST_UNIT_ATTRIBUTES.CELLHEIGHT: u.UndeployFootprint(); u.unitGameSpaceHeight = i; u.Redeploy(); break;
        case CONST_UNIT_ATTRIBUTES.SUPPORTSDIGITALIS: if (t != null) t.supportsDigitalis = b; break;
        case CONST_UNIT_ATTRIBUTES.COUNTSFORVICTORY: if (t != null) t.countsForVictory = b; break;
        case CONST_UNIT_ATTRIBUTES.NULLIFIERDAMAGES: if (t != null) t.nullifierDamages = b; break;
        case CONST_UNIT_ATTRIBUTES.NULLIFIERDAMAGEAMT: u.nullifierDamageAmt = i; break;
        case CONST_UNIT_ATTRIBUTES.SNIPERTARGET: if (t != null) t.sniperTarget = b; break;
        case CONST_UNIT_ATTRIBUTES.SNIPERIGNORELOS: u.sniperIgnoreLOS = b; break;
        case CONST_UNIT_ATTRIBUTES.BEAMTARGET: if (t != null) t.beamTarget = b; break;
        case CONST_UNIT_ATTRIBUTES.THORTARGET: u.thorTarget = b; break;
        // Out-of-range modes are pulled into -1..3. For example, 7 becomes 3 and -5 becomes -1.
        case CONST_UNIT_ATTRIBUTES.DESTROYMODE: if (t != null) t.destroyMode = Mathf.Clamp(i, -1, 3); break;
        case CONST_UNIT_ATTRIBUTES.SHOWHEALTHBAR: u.showHealthBar = b; break;
        case CONST_UNIT_ATTRIBUTES.SHOWAMMOBAR: u.showAmmoBar = b; break;
        case CONST_UNIT_ATTRIBUTES.SHOWAMMOACBAR: u.showAmmoACBar = b; break;
        }
    }

    int ExecuteGame(Command c, int next) {
        STATEMENT s = c.statement;
        switch (s) {
        case STATEMENT.SELF:
            stack.Push(new Data(baseUnit != null ? baseUnit.uid : 0));
            break;
        case STATEMENT.GETUNITTYPE: {
            UnitManager u = GetUnitFromStack();
            string type;
            // Maps the unit's game object name back to its script type name. A missing or unlisted
            // unit pushes an empty string.
            stack.Push(new Data(u != null && REVERSE_UNITS.TryGetValue(u.gameObject.name, out type) ? type : string.Empty));
            break;
        }
        case STATEMENT.CREATEUNIT: {
            int y = GetIntFromStack();
            int x = GetIntFromStack();
            string kind;
            // Arguments are popped y, x, then the type name, so a script pushes name, x, y. The
            // name is upper-cased before lookup, so its case does not matter.
            if (UNITS.TryGetValue(GetStringFromStack().ToUpperInvariant(), out kind)) {
                UnitManager u = Game().CreateUnit(kind, x, y);
                createdUnits.Add(u);
                stack.Push(new Data(u.uid));
            } else {
                // An unknown type name creates nothing and pushes uid 0.
                stack.Push(new Data(0));
            }
            break;
        }
        case STATEMENT.DESTROY: {
            // The mode is on top, so a script pushes the uid and then the mode.
            int mode = GetIntFromStack();
            UnitManager u = GetUnitFromStack();
            if (u != null) {
                u.DestroyUnit(mode);
            }
            break;
        }
        case STATEMENT.DAMAGE: {
            float amount = GetFloatFromStack();
            UnitManager u = GetUnitFromStack();
            if (u != null) {
                u.health -= amount;
                // Any damage destroys a unit whose destroyOnDamage is set, even when health stays
                // positive. For example, health 5 and amount 2 leaves 3, and the unit survives
                // only without that flag.
                if (u.health <= 0 || u.destroyOnDamage) {
                    u.DestroyUnit(-1);
                }
            }
            break;
        }
        case STATEMENT.DESTROYALLENEMYUNITS:
            // The loop runs over a copy of the unit list, so it is unaffected if destroying a unit
            // changes the list.
            foreach (UnitManager u in Game().units.ToArray()) {
                if (u.IsEnemy()) {
                    u.DestroyUnit(-1);
                }
            }
            break;
        case STATEMENT.GETUNITATTRIBUTE: {
            // The number is cast straight to CONST_UNIT_ATTRIBUTES, whose order differs from the
            // CONST_ statements. Unknown numbers read 0 through GetAttribute's default.
            CONST_UNIT_ATTRIBUTES a = (CONST_UNIT_ATTRIBUTES)GetIntFromStack();
            stack.Push(GetAttribute(GetUnitFromStack(), a));
            break;
        }
        case STATEMENT.SETUNITATTRIBUTE: {
            // Stack order is unit, attribute, value, with the value on top. All three are popped
            // before the unit is looked up.
            Data v = GetDataFromStack();
            CONST_UNIT_ATTRIBUTES a = (CONST_UNIT_ATTRIBUTES)GetIntFromStack();
            SetAttribute(GetUnitFromStack(), a, v);
            break;
        }
        case STATEMENT.ADDSCRIPTTOUNIT: {
            string script = GetStringFromStack();
            UnitManager u = GetUnitFromStack();
            if (u != null) {
                u.AddCrplCore(script);
            }
            break;
        }
        // A script pushes uid, script name, variable name, then value. A unit without a core of
        // that script name silently ignores the write.
        case STATEMENT.SETSCRIPTVAR: {
            Data v = GetDataFromStack();
            string name = GetStringFromStack();
            string script = GetStringFromStack();
            CrplCore core = FindCore(GetUnitFromStack(), script);
            if (core != null) {
                core.SetVar(name, v);
            }
            break;
        }
        case STATEMENT.GETSCRIPTVAR: {
            string name = GetStringFromStack();
            string script = GetStringFromStack();
            CrplCore core = FindCore(GetUnitFromStack(), script);
            // A missing unit, script or core pushes a fresh Data instead of failing.
            stack.Push(core != null ? core.GetVar(name) : new Data());
            break;
        }
        case STATEMENT.GETCORESWITHVAR: {
            Data v = GetDataFromStack();
            string name = GetStringFromStack();
            List<UnitManager> found = new List<UnitManager>();
            foreach (UnitManager u in Game().units) {
                foreach (CrplCore core in u.GetCrplCores()) {
                    // Matching compares the string forms of the stored and wanted values. The
                    // Contains check keeps a unit from being listed twice when several of its
                    // cores match.
                    if (core.heap.ContainsKey(name) && core.heap[name].GetString() == v.GetString() && !found.Contains(u)) {
                        found.Add(u);
                    }
                }
            }
            PushUnits(found);
            break;
        }

        // x is pushed first, so y ends up on top.
        case STATEMENT.CURRENTCOORDS:
            stack.Push(new Data(baseUnit.gameSpaceX));
            stack.Push(new Data(baseUnit.gameSpaceY));
            break;
        case STATEMENT.CURRENTX:
            stack.Push(new Data(baseUnit.gameSpaceX));
            break;
        case STATEMENT.CURRENTY:
            stack.Push(new Data(baseUnit.gameSpaceY));
            break;
        case STATEMENT.SETCURRENTCOORDS: {
            // y is popped first because it was pushed last. The next pop is x.
            int y = GetIntFromStack();
            baseUnit.SetCell(GetIntFromStack(), y);
            break;
        }
        case STATEMENT.SETCURRENTX:
            baseUnit.SetCell(GetIntFromStack(), baseUnit.gameSpaceY);
            break;
        case STATEMENT.SETCURRENTY:
            baseUnit.SetCell(baseUnit.gameSpaceX, GetIntFromStack());
            break;
        case STATEMENT.CURRENTPIXELCOORDS:
            stack.Push(new Data(baseUnit.transform.position.x));
            stack.Push(new Data(baseUnit.transform.position.y));
            break;
        case STATEMENT.GETUNITTRANSFORMPOSITION: {
            UnitManager u = GetUnitFromStack();
            Vector3 p = u != null ? u.transform.position : Vector3.zero;
            stack.Push(new Data(p.x));
            stack.Push(new Data(p.y));
            stack.Push(new Data(p.z));
            break;
        }
        case STATEMENT.RANDUNITCOORDS:
            // Unity's integer Random.Range excludes its upper bound, so the result is a cell
            // inside the footprint. For FootprintX 5 and width 3 it is 5, 6 or 7; a width of 0 is
            // treated as 1.
            stack.Push(new Data(UnityEngine.Random.Range(baseUnit.FootprintX(), baseUnit.FootprintX() + Mathf.Max(1, baseUnit.unitGameSpaceWidth))));
            stack.Push(new Data(UnityEngine.Random.Range(baseUnit.FootprintY(), baseUnit.FootprintY() + Mathf.Max(1, baseUnit.unitGameSpaceHeight))));
            break;
        case STATEMENT.GETTARGETOFFSETX:
        case STATEMENT.GETTARGETOFFSETY:
        case STATEMENT.GETUNITTARGETOFFSETX:
        case STATEMENT.GETUNITTARGETOFFSETY: {
            // The two plain forms read the core's own unit and take no uid. The UNIT forms pop a
            // uid. A missing unit reads 0.
            UnitManager u = s == STATEMENT.GETTARGETOFFSETX || s == STATEMENT.GETTARGETOFFSETY ? baseUnit : GetUnitFromStack();
            bool x = s == STATEMENT.GETTARGETOFFSETX || s == STATEMENT.GETUNITTARGETOFFSETX;
            stack.Push(new Data(u == null ? 0f : (x ? u.targetOffsetX : u.targetOffsetY)));
            break;
        }
        case STATEMENT.SETTARGETOFFSETX:
        case STATEMENT.SETTARGETOFFSETY:
        case STATEMENT.SETUNITTARGETOFFSETX:
        case STATEMENT.SETUNITTARGETOFFSETY: {
            // The value comes off first, so the UNIT forms expect the uid pushed before the value.
            float v = GetFloatFromStack();
            UnitManager u = s == STATEMENT.SETTARGETOFFSETX || s == STATEMENT.SETTARGETOFFSETY ? baseUnit : GetUnitFromStack();
            if (u != null && (s == STATEMENT.SETTARGETOFFSETX || s == STATEMENT.SETUNITTARGETOFFSETX)) {
                u.targetOffsetX = v;
            } else if (u != null) {
                u.targetOffsetY = v;
            }
            break;
        }

        // Pops speed, y and then x, and adds the move at the tail. UpdateMovement only works on
        // the head, so moves run in the order they were queued.
        case STATEMENT.QUEUEMOVE: {
            float speed = GetFloatFromStack();
            int y = GetIntFromStack();
            movementQueue.AddLast(new Movement(GetIntFromStack(), y, speed));
            break;
        }
        case STATEMENT.GETQUEUEDMOVECOUNT:
            stack.Push(new Data(movementQueue.Count));
            break;
        case STATEMENT.ABORTMOVE:
            // Drops only the current head move. The next queued one becomes active on the next
            // UpdateMovement call.
            if (movementQueue.Count > 0) {
                movementQueue.RemoveFirst();
            }
            break;
        case STATEMENT.SUSPENDMOVE: {
            // The frame count is popped even with an empty queue, to keep the stack balanced. It
            // replaces the head's count rather than adding to it.
            int frames = GetIntFromStack();
            if (movementQueue.Count > 0) {
                Movement m = movementQueue.First.Value;
                m.suspendCount = frames;
                movementQueue.First.Value = m;
            }
            break;
        }
        case STATEMENT.CLEARQUEUEDMOVES:
            movementQueue.Clear();
            break;

        case STATEMENT.GETUNITAT: {
            int y = GetIntFromStack();
            int x = GetIntFromStack();
            // 0 is pushed when no living unit covers the cell. Otherwise the first unit found in
            // the units list wins.
            int found = 0;
            foreach (UnitManager u in Game().units) {
                int w = Mathf.Max(1, u.unitGameSpaceWidth);
                int h = Mathf.Max(1, u.unitGameSpaceHeight);
                // The footprint covers FootprintX up to but not including FootprintX plus width,
                // with sizes below 1 counted as 1. A unit at FootprintX 5 with width 3 covers x 5
                // to 7.
                if (!u.isDestroyed && x >= u.FootprintX() && x < u.FootprintX() + w && y >= u.FootprintY() && y < u.FootprintY() + h) {
                    found = u.uid;
                    break;
                }
            }
            stack.Push(new Data(found));
            break;
        }
        case STATEMENT.GETUNITCOUNTINRANGE:
        case STATEMENT.GETALLUNITSINRANGE:
        case STATEMENT.GETUNITSINRANGE:
        case STATEMENT.GETENEMYUNITSINRANGE:
        case STATEMENT.GETNEARESTGROUNDENEMY: {
            float range = GetFloatFromStack();
            int y = GetIntFromStack();
            int x = GetIntFromStack();
            // Side is 0 for all units, 1 for enemies in the enemy and nearest-enemy forms, and -1
            // (non-enemies) for GETUNITCOUNTINRANGE and GETUNITSINRANGE.
            int side = s == STATEMENT.GETALLUNITSINRANGE ? 0 : (s == STATEMENT.GETENEMYUNITSINRANGE || s == STATEMENT.GETNEARESTGROUNDENEMY ? 1 : -1);
            List<UnitManager> found = UnitsInRange(x, y, range, side);
            if (s == STATEMENT.GETUNITCOUNTINRANGE) {
                stack.Push(new Data(found.Count));
            } else if (s == STATEMENT.GETNEARESTGROUNDENEMY) {
                UnitManager nearest = null;
                foreach (UnitManager u in found) {
                    // Units named Spore are skipped. On equal distance the earlier unit stays
                    // nearest. 0 is pushed when none qualifies.
                    if (u.gameObject.name != "Spore" && (nearest == null || Distance(u, x, y) < Distance(nearest, x, y))) {
                        nearest = u;
                    }
                }
                stack.Push(new Data(nearest != null ? nearest.uid : 0));
            } else {
                PushUnits(found);
            }
            break;
        }
        case STATEMENT.GETRUNNERCOUNT:
        case STATEMENT.GETGLOBALRUNNERCOUNT:
        case STATEMENT.GETCOMMANDNODECOUNT: {
            string kind = s == STATEMENT.GETCOMMANDNODECOUNT ? "CommandNode" : "Runner";
            int n = 0;
            // GETRUNNERCOUNT counts only units this core created, while the other two scan every
            // unit in the game. Matching is by exact game object name, and the Unity bool test
            // skips units whose objects are gone.
            foreach (UnitManager u in s == STATEMENT.GETRUNNERCOUNT ? createdUnits : Game().units) {
                if (u && !u.isDestroyed && u.gameObject.name == kind) {
                    n++;
                }
            }
            stack.Push(new Data(n));
            break;
        }
        case STATEMENT.CREATERUNNER:
        case STATEMENT.CREATESPORE: {
            // CREATERUNNER ( x y speed health payload -- uid ), CREATESPORE ( x y targetX targetY payload -- uid ).
            // Nothing moves them here: they are units on the map like any other.
            Data[] a = GetDatasFromStack(5);
            UnitManager u = Game().CreateUnit(s == STATEMENT.CREATERUNNER ? "Runner" : "Spore", a[0].GetInt(), a[1].GetInt());
            // Both kinds become single-cell units that take no map space, whatever the defaults of
            // the created unit.
            u.createFootprint = false;
            u.unitGameSpaceWidth = 1;
            u.unitGameSpaceHeight = 1;
            // Runners take their health and maximum from the fourth argument. Spores always get 1.
            u.health = u.maxHealth = s == STATEMENT.CREATERUNNER ? a[3].GetFloat() : 1f;
            createdUnits.Add(u);
            stack.Push(new Data(u.uid));
            break;
        }

        case STATEMENT.SETIMAGE: {
            string image = GetStringFromStack();
            // The image name is on top, so a script pushes the slot first and then the image.
            string slot = GetStringFromStack();
            if (baseUnit is CRPLTowerManager) {
                ((CRPLTowerManager)baseUnit).SetImage(image, slot);
            }
            break;
        }
        case STATEMENT.REMOVEIMAGES:
            if (baseUnit is CRPLTowerManager) {
                ((CRPLTowerManager)baseUnit).RemoveImages();
            }
            break;
        case STATEMENT.SETIMAGECOLOR: {
            // Colour channels are given as 0 to 255 and scaled to Unity's 0 to 1. For example, 255
            // 128 0 255 becomes (1, about 0.502, 0, 1). The four values are pushed after the slot
            // name.
            Data[] rgba = GetDatasFromStack(4);
            CRPLTowerManager.ImageData image = GetImageFromStack();
            if (image != null) {
                image.go.GetComponent<CustomImageManager>().SetColor(new Color(rgba[0].GetFloat() / 255f, rgba[1].GetFloat() / 255f, rgba[2].GetFloat() / 255f, rgba[3].GetFloat() / 255f));
            }
            break;
        }
        case STATEMENT.SETIMAGEROTATION:
        case STATEMENT.SETIMAGEPOSITIONX:
        case STATEMENT.SETIMAGEPOSITIONY:
        case STATEMENT.SETIMAGEPOSITIONZ:
        case STATEMENT.SETIMAGESCALEX:
        case STATEMENT.SETIMAGESCALEY: {
            float v = GetFloatFromStack();
            CRPLTowerManager.ImageData image = GetImageFromStack();
            if (image != null) {
                Transform t = image.go.transform;
                Vector3 p = t.localPosition;
                Vector3 sc = t.localScale;
                if (s == STATEMENT.SETIMAGEROTATION) {
                    // Radians, about the z axis.
                    t.localEulerAngles = new Vector3(0, 0, v * Mathf.Rad2Deg);
                } else if (s == STATEMENT.SETIMAGESCALEX || s == STATEMENT.SETIMAGESCALEY) {
                    // Only the named axis changes. The other scale and position components are
                    // kept from the values read just above.
                    t.localScale = s == STATEMENT.SETIMAGESCALEX ? new Vector3(v, sc.y, sc.z) : new Vector3(sc.x, v, sc.z);
                } else {
                    t.localPosition = s == STATEMENT.SETIMAGEPOSITIONX ? new Vector3(v, p.y, p.z) : (s == STATEMENT.SETIMAGEPOSITIONY ? new Vector3(p.x, v, p.z) : new Vector3(p.x, p.y, v));
                }
            }
            break;
        }
        case STATEMENT.SETIMAGEPOSITION:
        case STATEMENT.SETIMAGESCALE: {
            // Position takes x y z and scale takes x y. They are popped before the slot name,
            // which the script pushes first.
            Data[] v = GetDatasFromStack(s == STATEMENT.SETIMAGEPOSITION ? 3 : 2);
            CRPLTowerManager.ImageData image = GetImageFromStack();
            if (image != null && s == STATEMENT.SETIMAGEPOSITION) {
                image.go.transform.localPosition = new Vector3(v[0].GetFloat(), v[1].GetFloat(), v[2].GetFloat());
            } else if (image != null) {
                // Scale leaves z as it was, so only the two-dimensional size changes.
                image.go.transform.localScale = new Vector3(v[0].GetFloat(), v[1].GetFloat(), image.go.transform.localScale.z);
            }
            break;
        }
        case STATEMENT.GETIMAGECOLOR:
        case STATEMENT.GETIMAGEROTATION:
        case STATEMENT.GETIMAGEPOSITION:
        case STATEMENT.GETIMAGEPOSITIONX:
        case STATEMENT.GETIMAGEPOSITIONY:
        case STATEMENT.GETIMAGEPOSITIONZ:
        case STATEMENT.GETIMAGESCALE:
        case STATEMENT.GETIMAGESCALEX:
        case STATEMENT.GETIMAGESCALEY: {
            PushImageValues(s, GetImageFromStack());
            break;
        }

        case STATEMENT.SETPOPUPTEXT:
        case STATEMENT.SETTEXT:
        case STATEMENT.SETTEXTANCHOR: {
            // The text is popped before the tower check, so the stack stays balanced on any unit.
            // SETTEXT goes through SetText, while the other two only store the string.
            string text = GetStringFromStack();
            CRPLTowerManager t = baseUnit as CRPLTowerManager;
            if (t != null && s == STATEMENT.SETPOPUPTEXT) {
                t.popupText = text;
            } else if (t != null && s == STATEMENT.SETTEXTANCHOR) {
                t.textAnchor = text;
            } else if (t != null) {
                t.SetText(text);
            }
            break;
        }
        case STATEMENT.SETPOPUPTEXTX:
        case STATEMENT.SETPOPUPTEXTY:
        case STATEMENT.SETPOPUPTEXTALWAYSVISIBLE:
        case STATEMENT.SETTEXTSIZE:
        case STATEMENT.SETTEXTX:
        case STATEMENT.SETTEXTY: {
            // The value is always consumed, even when the unit is not a tower and the statement
            // then does nothing.
            Data v = GetDataFromStack();
            CRPLTowerManager t = baseUnit as CRPLTowerManager;
            if (t == null) {
                break;
            }
            if (s == STATEMENT.SETPOPUPTEXTX) {
                t.popupTextX = v.GetFloat();
            } else if (s == STATEMENT.SETPOPUPTEXTY) {
                t.popupTextY = v.GetFloat();
            } else if (s == STATEMENT.SETPOPUPTEXTALWAYSVISIBLE) {
                t.popupTextAlwaysVisible = IsTrue(v);
            } else if (s == STATEMENT.SETTEXTSIZE) {
                t.textSize = v.GetInt();
            } else if (s == STATEMENT.SETTEXTX) {
                t.textX = v.GetFloat();
            } else {
                t.textY = v.GetFloat();
            }
            break;
        }
        case STATEMENT.SETTEXTCOLOR: {
            // The same 0 to 255 scaling as SETIMAGECOLOR, applied to the unit's text colour.
            Data[] rgba = GetDatasFromStack(4);
            if (baseUnit is CRPLTowerManager) {
                ((CRPLTowerManager)baseUnit).textColor = new Color(rgba[0].GetFloat() / 255f, rgba[1].GetFloat() / 255f, rgba[2].GetFloat() / 255f, rgba[3].GetFloat() / 255f);
            }
            break;
        }

        case STATEMENT.SETBUILDLIMIT: {
            int limit = GetIntFromStack();
            string kind;
            // An unknown unit name is ignored after both values are popped. The limit is stored
            // together with the cost that UnitSettings.GetUnitCost returns, and the build labels
            // are refreshed so the new limit shows.
            if (UNITS.TryGetValue(GetStringFromStack().ToUpperInvariant(), out kind)) {
                UnitSettings.SetUnitData(kind, limit, UnitSettings.GetUnitCost(kind, 0));
                BuildHandlers.UpdateBuildLabels();
            }
            break;
        }
        case STATEMENT.GETTECHLIMIT: {
            int limit;
            // An unknown tech name reads as 0.
            stack.Push(new Data(UnitSettings.techLimits.TryGetValue(GetStringFromStack(), out limit) ? limit : 0));
            break;
        }
        case STATEMENT.SETTECHLIMIT: {
            int limit = GetIntFromStack();
            string name = GetStringFromStack();
            // Only names already in techLimits are updated. An unknown name never adds a new
            // entry.
            if (UnitSettings.techLimits.ContainsKey(name)) {
                UnitSettings.techLimits[name] = limit;
            }
            break;
        }
        case STATEMENT.GETTECHARTIFACTTYPE: {
            TechArtifactManager t = GetUnitFromStack() as TechArtifactManager;
            // -1 marks a unit that is missing or is not a tech artifact.
            stack.Push(new Data(t != null ? (int)t.techType : -1));
            break;
        }
        case STATEMENT.SETTECHARTIFACTTYPE: {
            int type = GetIntFromStack();
            TechArtifactManager t = GetUnitFromStack() as TechArtifactManager;
            // Numbers outside the techNames range leave the artifact unchanged, so -1 or a
            // too-large number is ignored.
            if (t != null && type >= 0 && type < TechArtifactManager.techNames.Length) {
                t.techType = (TechArtifactManager.TECH_TYPE)type;
            }
            break;
        }
        case STATEMENT.ARTIFACTCOLLECTED:
            // Pushes true when ArtifactStats has data for the given name.
            PushBool(ArtifactStats.GetData(GetStringFromStack()) != null);
            break;
        case STATEMENT.ASCENDTOORBIT:
            // The footprint is cleared before the unit is marked as not landed. DROPFROMORBIT
            // reverses this.
            baseUnit.UndeployFootprint();
            baseUnit.isLanded = false;
            break;
        case STATEMENT.DROPFROMORBIT: {
            int y = GetIntFromStack();
            // The cell is set before the unit is marked landed and redeployed, so the footprint is
            // placed at the new cell rather than the old one.
            baseUnit.SetCell(GetIntFromStack(), y);
            baseUnit.isLanded = true;
            baseUnit.Redeploy();
            break;
        }
        case STATEMENT.CREATEINDICATORARROW: {
            int y = GetIntFromStack();
            int x = GetIntFromStack();
            // An existing arrow is reused and only moved, so repeated calls never create more than
            // one.
            if (!indicatorArrow) {
                indicatorArrow = new GameObject("IndicatorArrow");
            }
            indicatorArrow.transform.position = Game().CellToPixel(x, y);
            break;
        }
        case STATEMENT.DESTROYINDICATORARROW:
            DestroyIndicatorArrow();
            break;
        case STATEMENT.ISEDITMODE:
            // Edit mode is detected by whether GameSpace returns a world editor directory.
            PushBool(GameSpace.GetWorldEditorDir() != null);
            break;
        case STATEMENT.SETSYSTEMINHIBITED:
            // Any value is accepted and read through IsTrue.
            Game().systemInhibited = IsTrue(GetDataFromStack());
            break;
        default:
            // Any statement not handled here is passed on, and whatever ExecuteMap returns becomes
            // this call's result.
            return ExecuteMap(c, next);
        }
        // Statements handled here never jump, so execution continues at the next value passed in.
        return next;
    }

    /// <summary>
    /// Straight-line distance in cells. A unit 3 cells right and 4 up from (x,y) is at distance 5.
    /// </summary>
    static float Distance(UnitManager u, int x, int y) {
        return new Vector2(u.gameSpaceX - x, u.gameSpaceY - y).magnitude;
    }

    // Pushes what a GETIMAGE word reads; a missing image reads as zeros.
    void PushImageValues(STATEMENT s, CRPLTowerManager.ImageData image) {
        Transform t = image != null ? image.go.transform : null;
        Vector3 p = t != null ? t.localPosition : Vector3.zero;
        Vector3 sc = t != null ? t.localScale : Vector3.zero;
        if (s == STATEMENT.GETIMAGECOLOR) {
            // Channels are scaled back to 0 to 255 and rounded, so a channel set as 128 reads back
            // as 128.
            Color col = image != null ? image.go.GetComponent<CustomImageManager>().color : new Color(0, 0, 0, 0);
            stack.Push(new Data(Mathf.RoundToInt(col.r * 255)));
            stack.Push(new Data(Mathf.RoundToInt(col.g * 255)));
            stack.Push(new Data(Mathf.RoundToInt(col.b * 255)));
            stack.Push(new Data(Mathf.RoundToInt(col.a * 255)));
        } else if (s == STATEMENT.GETIMAGEROTATION) {
            // Unity reports Euler angles in 0 to 360 degrees, so a rotation set to -1.57 radians
            // reads back as about 4.71.
            stack.Push(new Data(t != null ? t.localEulerAngles.z * Mathf.Deg2Rad : 0f));
        } else if (s == STATEMENT.GETIMAGEPOSITION) {
            stack.Push(new Data(p.x));
            stack.Push(new Data(p.y));
            stack.Push(new Data(p.z));
        } else if (s == STATEMENT.GETIMAGESCALE) {
            stack.Push(new Data(sc.x));
            stack.Push(new Data(sc.y));
        } else {
            // The single-value forms pick their component here. Any statement not matched earlier
            // falls through to scale y.
            stack.Push(new Data(s == STATEMENT.GETIMAGEPOSITIONX ? p.x : s == STATEMENT.GETIMAGEPOSITIONY ? p.y : s == STATEMENT.GETIMAGEPOSITIONZ ? p.z : s == STATEMENT.GETIMAGESCALEX ? sc.x : sc.y));
        }
    }
}
