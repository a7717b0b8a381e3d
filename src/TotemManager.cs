// A totem that gives experience over time.
public class TotemManager : UnitManager {
	public int startingExperience = 0;
	// Frames between experience points; 0 turns it off.
	public int experienceTime = 0;
}
