// Stand-in for Daikon Forge's dfSpriteAnimation (GUI plug-in): shows a clip's sprites one after another over Length seconds, setting the SpriteName of the sprite on its GameObject, looping while it plays.
using System.Collections.Generic;
using UnityEngine;

public class dfSpriteAnimation : dfTweenPlayableBase
{
	// The clip: the sprite names in the order shown.
	public List<string> Frames = new List<string>();
	[SerializeField] protected float length = 1f;

	bool playing;
	float elapsed;

	public override void Play()
	{
		elapsed = 0f;
		playing = true;
		ShowFrame();
	}

	public override void Stop()
	{
		playing = false;
	}

	public override void Reset()
	{
		playing = false;
		elapsed = 0f;
		ShowFrame();
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed = Mathf.Repeat(elapsed + Time.deltaTime, length);
		ShowFrame();
	}

	void ShowFrame()
	{
		dfSprite sprite = GetComponent<dfSprite>();
		if (sprite == null || Frames.Count == 0)
			return;
		int frame = Mathf.Min(Frames.Count - 1, (int)(elapsed / length * Frames.Count));
		sprite.SpriteName = Frames[frame];
	}
}
