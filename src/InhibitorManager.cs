// An inhibitor: it produces like an emitter (its ProducerManager) and holds a field within its range.
public class InhibitorManager : UnitManager {
	public int RANGE = 10;

	public void DeployField(bool deploy) {
		GameSpace.instance.MarkCells(GameSpace.instance.fields, gameSpaceX - RANGE, gameSpaceY - RANGE, RANGE * 2 + 1, RANGE * 2 + 1, deploy ? 1 : -1);
	}
}
