// Stand-in of the audio toolkit's AudioController: prints what plays, keeps a volume per category.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public static Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	public static void Play(string audioID) { Engine.Print("sound: " + audioID); }
	public static void PlayMusic(string audioID) { Engine.Print("music: " + audioID); }
	public static void StopAll(float fadeOut) { Engine.Print("sound: stop all"); }
	public static void SetCategoryVolume(string category, float volume) { categoryVolumes[category] = volume; }
}
