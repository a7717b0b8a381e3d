// A tower that launches waves of spores.
public class SporeTowerManager : UnitManager {
	public int initialDelay = 900;
	public int waveInterval = 900;
	public int waveCount = 1;
	// Millionths of creeper carried by each spore.
	public int sporePayload = 20000000;
}
