// Stand-in for AudioObject (ClockStone Audio Toolkit plug-in): one started sound; it counts as playing until stopped.
using UnityEngine;

public class AudioObject
{
	private readonly string audioID;
	private readonly Vector3 position;
	private readonly Transform parent;

	private bool isPlaying = true;

	internal AudioObject(string audioID, Vector3 position, Transform parent)
	{
		this.audioID = audioID;
		this.position = position;
		this.parent = parent;
	}

	public void Stop()
	{
		isPlaying = false;
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}
}
