/// <summary>
/// The game's version, held as one float constant.
/// </summary>
public class Version {
	public const float GAME_VERSION = 1.79f;
}
