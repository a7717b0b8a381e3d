/*
 * Sets the audio controller's volume for the Music and SFX categories.
 */
using UnityEngine;

public class SoundManager {
	public static void SetMusicVolume(float volume) {
		AudioController.SetCategoryVolume("Music", volume);
	}

	public static void SetEffectsVolume(float volume) {
		AudioController.SetCategoryVolume("SFX", volume);
	}
}
