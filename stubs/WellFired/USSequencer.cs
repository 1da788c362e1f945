// Stand-in for WellFired.USSequencer (uSequencer cut-scene plug-in): the cut scenes' timelines are not shipped, so a sequence played here is empty and finishes on the next frame.
using System;
using UnityEngine;

namespace WellFired
{
	public class USSequencer : MonoBehaviour
	{
		public Action<USSequencer> PlaybackFinished;

		// No timelines are shipped, so every sequence here is empty: it lasts no time.
		private const float duration = 0f;

		private float runningTime;
		private bool isPlaying;

		public void ResetCachedData()
		{
		}

		public void SetPlaybackTime(float time)
		{
			runningTime = time;
		}

		public void Play()
		{
			isPlaying = true;
		}

		void Update()
		{
			if (!isPlaying)
				return;

			runningTime += Time.deltaTime;
			if (runningTime < duration)
				return;

			isPlaying = false;
			if (PlaybackFinished != null)
				PlaybackFinished(this);
		}
	}
}
