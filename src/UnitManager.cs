using System.Collections.Generic;
using UnityEngine;

// A unit on the map: its cell, its footprint, its network and ammo settings, and its scripts.
public class UnitManager : MonoBehaviour {
	// The unit's id on the map; 0 is no unit.
	public int uid;
	public int gameSpaceX;
	public int gameSpaceY;
	public int unitGameSpaceWidth = 3;
	public int unitGameSpaceHeight = 3;
	public bool createFootprint = true;

	public bool CONNECTABLE = true;
	public bool REQUEST_PACKETS = true;
	public bool REQUEST_PACKETACS = false;
	public bool CAN_REQUEST_AMMO = true;
	public int PACKET_REQUEST_RATE = 0;
	public int PACKETAC_REQUEST_RATE = 0;
	public int MAX_AMMO = 0;
	public int MAX_AMMOAC = 0;
	public int ammo = 0;
	public int ammoAC = 0;
	public float health = 10f;
	public float maxHealth = 10f;
	public float healRate = 0f;
	public bool isBuilding = false;
	public int buildCost = 0;
	public bool isDestroyed = false;
	public bool isLanded = true;
	public bool destroyOnDamage = false;
	public int nullifierDamageAmt = 0;
	public bool sniperIgnoreLOS = false;
	public bool thorTarget = false;
	public bool showHealthBar = true;
	public bool showAmmoBar = false;
	public bool showAmmoACBar = false;
	public float targetOffsetX = 0f;
	public float targetOffsetY = 0f;

	private List<CrplCore> crplCores = new List<CrplCore>();
	private bool footprintDeployed = false;

	protected virtual void Awake() {
		uid = GameSpace.instance.nextUID++;
		GameSpace.instance.units.Add(this);
	}

	void Start() {
		Redeploy();
	}

	// Takes the footprint off the map and, when the unit takes map space, puts it back.
	public void Redeploy() {
		UndeployFootprint();
		if (createFootprint) {
			DeployFootprint();
		}
	}

	// Moves the unit to a cell, its footprint with it; the transform to the cell's centre unless
	// the unit is on its way between cells.
	public void SetCell(int x, int y, bool moveTransform = true) {
		bool deployed = footprintDeployed;
		UndeployFootprint();
		gameSpaceX = x;
		gameSpaceY = y;
		if (moveTransform) {
			transform.position = GameSpace.instance.CellToPixel(x, y);
		}
		if (deployed) {
			DeployFootprint();
		}
	}

	// The creeper's side: what the player fights.
	public bool IsEnemy() {
		string kind = gameObject.name;
		return this is SporeTowerManager || this is RunnerNestManager || this is AETowerManager || this is InhibitorManager
			|| kind == "Emitter" || kind == "Runner" || kind == "Spore";
	}

	protected virtual void OnDestroy() {
		UndeployFootprint();
		GameSpace.instance.units.Remove(this);
		foreach (CrplCore core in crplCores) {
			CrplCore.ReturnCoreToPool(core);
		}
		crplCores.Clear();
	}

	// Destroys the unit once; its scripts run their :destroyed function first. The destroy mode is
	// the effect shown: -1 the unit's own, 0 none, 1 flash, 2 explosion with sound, 3 explosion.
	public void DestroyUnit(int destroyMode) {
		if (isDestroyed) {
			return;
		}
		isDestroyed = true;
		if (destroyMode < 0 && this is CRPLTowerManager) {
			destroyMode = ((CRPLTowerManager)this).destroyMode;
		}
		foreach (CrplCore core in crplCores.ToArray()) {
			core.GameUpdate(true);
		}
		if (destroyMode > 0) {
			GameSpace.instance.effects.Add("destroy " + gameObject.name + " " + destroyMode);
		}
		if (destroyMode == 2) {
			AudioController.Play("explosion");
		}
		Destroy(gameObject);
	}

	public List<CrplCore> GetCrplCores() {
		return crplCores;
	}

	public CrplCore AddCrplCore(string scriptName) {
		CrplCore core = CrplCore.GetCoreFromPool(this, scriptName);
		crplCores.Add(core);
		return core;
	}

	public bool RemoveCrplCore(int i) {
		if (i < 0 || i >= crplCores.Count) {
			return false;
		}
		CrplCore core = crplCores[i];
		crplCores.RemoveAt(i);
		CrplCore.ReturnCoreToPool(core);
		return true;
	}

	public bool MoveCrplCoreUp(int i) {
		if (i <= 0 || i >= crplCores.Count) {
			return false;
		}
		CrplCore core = crplCores[i];
		crplCores[i] = crplCores[i - 1];
		crplCores[i - 1] = core;
		return true;
	}

	public bool MoveCrplCoreDown(int i) {
		if (i < 0 || i >= crplCores.Count - 1) {
			return false;
		}
		return MoveCrplCoreUp(i + 1);
	}

	// The first cell of the footprint, which is centred on the unit's cell.
	public int FootprintX() {
		return gameSpaceX - (unitGameSpaceWidth - 1) / 2;
	}

	public int FootprintY() {
		return gameSpaceY - (unitGameSpaceHeight - 1) / 2;
	}

	public void DeployFootprint() {
		if (footprintDeployed) {
			return;
		}
		GameSpace.instance.MarkCells(GameSpace.instance.footprints, FootprintX(), FootprintY(), unitGameSpaceWidth, unitGameSpaceHeight, 1);
		footprintDeployed = true;
	}

	public void UndeployFootprint() {
		if (!footprintDeployed) {
			return;
		}
		GameSpace.instance.MarkCells(GameSpace.instance.footprints, FootprintX(), FootprintY(), unitGameSpaceWidth, unitGameSpaceHeight, -1);
		footprintDeployed = false;
	}
}
