// An artifact that raises a tech level when collected.
public class TechArtifactManager : UnitManager {
	public enum TECH_TYPE { ENERGY_STORAGE, AC_STORAGE, PACKET_SPEED, ENERGY_EFFICIENCY, ORE_EFFICIENCY, BUILD_SPEED, MOVE_SPEED, FIRE_RATE, FIRE_RANGE }
	public static string[] techNames = { "Energy Storage", "AC Storage", "Packet Speed", "Energy Efficiency", "Ore Efficiency", "Build Speed", "Move Speed", "Fire Rate", "Fire Range" };

	public TECH_TYPE techType = TECH_TYPE.ENERGY_STORAGE;
	// How many may be collected; 0 means unlimited.
	public int techCount = 1;
}
