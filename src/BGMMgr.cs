/*
 * Keeps one request per actor and audio id pair. Every PlayBGM or StopBGM call updates the list
 * and then runs Refresh, which picks the winning request and starts it through AudioController
 * only when it differs from the song already playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 배경음 관리.
	/// 여러 곳(게임 매니저, 마더 등)에서 배경음을 요청하면 우선순위가 가장 높은(같으면 나중에 요청한) 곡을 재생하고,
	/// 요청이 끝나면 남은 요청 중 가장 높은 곡으로 돌아간다.
	/// </summary>
	public class BGMMgr
	{
		class Request
		{
			public Object actor;
			public string audio_id;
			public int priority;
			public int order;
		}

		List<Request> requests = new List<Request>();
		/// <summary>
		/// This counter only grows and stamps each request, so a higher order means a more recent
		/// request; it breaks ties between equal priorities.
		/// </summary>
		int requestCount = 0;

		string curAudioID = string.Empty;
		AudioObject curMusic = null;

		public void PlayBGM(Object actor, string audio_id, int priority)
		{
			if (string.IsNullOrEmpty(audio_id))
				return;

			// When the same actor asks for the same id again, the existing entry is reused. It
			// takes the new priority and becomes the newest at that priority, instead of adding a
			// duplicate.
			Request request = requests.Find(r => r.actor == actor && r.audio_id == audio_id);
			if (request == null)
			{
				request = new Request();
				request.actor = actor;
				request.audio_id = audio_id;
				requests.Add(request);
			}

			request.priority = priority;
			request.order = ++requestCount;

			Refresh();
		}

		public void StopBGM(Object actor, string audio_id)
		{
			requests.RemoveAll(r => r.actor == actor && r.audio_id == audio_id);

			Refresh();
		}

		// 모든 요청을 지우고 배경음을 멈춥니다.
		public void StopAll(float fade_out)
		{
			requests.Clear();

			StopMusic();
		}

		void Refresh()
		{
			Request top = null;
			for (int i = 0; i < requests.Count; ++i)
			{
				Request request = requests[i];
				// Example: A (priority 1, order 1), B (2, 2) and C (2, 3) gives C, because it ties
				// B on priority and has the higher order.
				if (top == null || request.priority > top.priority || (request.priority == top.priority && request.order > top.order))
				{
					top = request;
				}
			}

			if (top == null)
			{
				StopMusic();
				return;
			}

			// If the winning song is the same one and is still playing, it is left alone so it
			// does not restart from the beginning.
			if (top.audio_id == curAudioID && curMusic != null && curMusic.IsPlaying())
				return;

			curAudioID = top.audio_id;
			curMusic = AudioController.PlayMusic(curAudioID);
		}

		void StopMusic()
		{
			if (curMusic != null)
			{
				curMusic.Stop();
				curMusic = null;
			}

			curAudioID = string.Empty;
		}
	}
}
