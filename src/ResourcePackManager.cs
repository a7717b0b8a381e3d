// A pack of energy, ore or anti-creeper to collect.
public class ResourcePackManager : UnitManager {
	public enum RESOURCE_TYPE { ENERGY, ORE, AC }

	public RESOURCE_TYPE resourceType = RESOURCE_TYPE.ENERGY;
	public int amt = 100;
	public int max_amt = 100;
}
