using System.Collections.Generic;
using UnityEngine;

// A unit on the map: its cell, its footprint, its network and ammo settings, and its scripts.
public class UnitManager : MonoBehaviour {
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

	private List<CrplCore> crplCores = new List<CrplCore>();
	private bool footprintDeployed = false;

	protected virtual void Awake() {
		if (GameSpace.instance != null) {
			GameSpace.instance.units.Add(this);
		}
	}

	protected virtual void OnDestroy() {
		UndeployFootprint();
		if (GameSpace.instance != null) {
			GameSpace.instance.units.Remove(this);
		}
		foreach (CrplCore core in crplCores) {
			CrplCore.ReturnCoreToPool(core);
		}
		crplCores.Clear();
	}

	// Destroys the unit; its scripts run their :destroyed function first.
	public void DestroyUnit() {
		foreach (CrplCore core in crplCores.ToArray()) {
			core.GameUpdate(true);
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
		if (footprintDeployed || GameSpace.instance == null) {
			return;
		}
		GameSpace.instance.MarkCells(GameSpace.instance.footprints, FootprintX(), FootprintY(), unitGameSpaceWidth, unitGameSpaceHeight, 1);
		footprintDeployed = true;
	}

	public void UndeployFootprint() {
		if (!footprintDeployed || GameSpace.instance == null) {
			return;
		}
		GameSpace.instance.MarkCells(GameSpace.instance.footprints, FootprintX(), FootprintY(), unitGameSpaceWidth, unitGameSpaceHeight, -1);
		footprintDeployed = false;
	}
}
