// A nest that sends out runners.
public class RunnerNestManager : UnitManager {
	public int RUNNER_SPAWN_INTERVAL = 300;
	public int MAX_RUNNER_POPULATION = 5;
	public float RUNNER_MOVE_SPEED = 1f;
	public int RUNNER_MAX_HEALTH = 10;
	// Millionths of creeper carried by each runner.
	public int RUNNER_CREEPER_PAYLOAD = 20000000;
}
