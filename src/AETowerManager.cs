// A tower whose anti-energy field covers the cells within its range.
public class AETowerManager : UnitManager {
	public int RANGE = 10;

	// Sets its field on the map, or takes it off.
	public void DeployField(bool deploy) {
		GameSpace.instance.MarkCells(GameSpace.instance.fields, gameSpaceX - RANGE, gameSpaceY - RANGE, RANGE * 2 + 1, RANGE * 2 + 1, deploy ? 1 : -1);
	}
}
