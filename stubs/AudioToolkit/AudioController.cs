// Stand-in for AudioController (ClockStone Audio Toolkit plug-in): starts sounds and music by audio ID and keeps what plays; no sound is heard.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public bool UnloadAudioClipsOnDestroy = false;

	private static readonly List<AudioObject> playing = new List<AudioObject>();
	private static AudioObject music;
	private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, Vector3.zero, null);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition)
	{
		return Play(audioID, worldPosition, null);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj)
	{
		playing.RemoveAll(o => !o.IsPlaying());
		// Unknown audio IDs still get an object here, unlike the toolkit's null.
		var audioObject = new AudioObject(audioID, worldPosition, parentObj);
		playing.Add(audioObject);
		return audioObject;
	}

	// Only one music track plays at a time: a new one stops the last.
	public static AudioObject PlayMusic(string audioID)
	{
		if (music != null)
			music.Stop();
		music = Play(audioID);
		return music;
	}
}
