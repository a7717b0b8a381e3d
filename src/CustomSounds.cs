using System.Collections.Generic;

// The game's sounds that scripts may play by name.
public class CustomSounds {
	static string[] sounds = { "buttonClick", "EntryPointEnter", "EntryPointLocked" };

	public static List<string> GetSoundList() {
		return new List<string>(sounds);
	}

	public static void Play(string sound) {
		AudioController.Play(sound);
	}
}
