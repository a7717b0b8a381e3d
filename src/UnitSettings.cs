using System.Collections.Generic;

// The map's build limits and costs of the player's units, and its tech limits.
public class UnitSettings {
	public const string UNIT_COLLECTOR = "Collector";
	public const string UNIT_RELAY = "Relay";
	public const string UNIT_REACTOR = "Reactor";
	public const string UNIT_SHIELD = "ShieldGenerator";
	public const string UNIT_OREMINE = "OreMine";
	public const string UNIT_SIPHON = "Siphon";
	public const string UNIT_TERP = "TerraPod";
	public const string UNIT_GUPPYPAD = "SupplyDroneLandingPad";
	public const string UNIT_PULSECANNON = "PulseCannon";
	public const string UNIT_MORTAR = "Mortar";
	public const string UNIT_STRAFERPAD = "StrafeDroneLandingPad";
	public const string UNIT_BOMBERPAD = "BomberDroneLandingPad";
	public const string UNIT_SPRAYER = "Sprayer";
	public const string UNIT_NULLIFIER = "Nullifier";
	public const string UNIT_BEAM = "ParticleBeam";
	public const string UNIT_SNIPER = "Sniper";
	public const string UNIT_NUMEN = "Numen";
	public const string UNIT_BERTHA = "Bertha";
	public const string UNIT_THOR = "Thor";
	public const string UNIT_COMMANDNODE = "CommandNode";

	public static string[] UNIT_NAMES = { UNIT_COLLECTOR, UNIT_RELAY, UNIT_REACTOR, UNIT_SHIELD, UNIT_OREMINE, UNIT_SIPHON, UNIT_TERP, UNIT_GUPPYPAD, UNIT_PULSECANNON, UNIT_MORTAR, UNIT_STRAFERPAD, UNIT_BOMBERPAD, UNIT_SPRAYER, UNIT_NULLIFIER, UNIT_BEAM, UNIT_SNIPER, UNIT_NUMEN, UNIT_BERTHA, UNIT_THOR, UNIT_COMMANDNODE };

	public static bool freeBuildNullifier = false;
	public static bool allowSingularity = true;
	// Max tech level by tech name; -1 is unlimited.
	public static Dictionary<string, int> techLimits = new Dictionary<string, int>() {
		{"TechEnergyStorage", -1}, {"TechACStorage", -1}, {"TechPacketSpeed", -1},
		{"TechEnergyEfficiency", 10}, {"TechOreEfficiency", 10}, {"TechBuildSpeed", 10},
		{"TechMoveSpeed", 5}, {"TechFireRate", 5}, {"TechFireRange", 5}
	};

	// Limits (-1 unlimited) and costs by unit name; one Forge unless the map says none.
	static Dictionary<string, int> limits = new Dictionary<string, int>() { {UNIT_NUMEN, 1} };
	static Dictionary<string, int> costs = new Dictionary<string, int>();

	public static int GetUnitLimit(string unitName) {
		int limit;
		return limits.TryGetValue(unitName, out limit) ? limit : -1;
	}

	// The cost of a unit; the editor asks for the base cost, at tech level 0.
	public static int GetUnitCost(string unitName, int techLevel) {
		int cost;
		return costs.TryGetValue(unitName, out cost) ? cost : 1;
	}

	public static void SetUnitData(string unitName, int limit, int cost) {
		limits[unitName] = limit;
		costs[unitName] = cost;
	}
}
