/*
 * Queues non-empty message lines and shows them one at a time, each for showTime seconds, through
 * the PlayToast coroutine. isPlaying keeps a single coroutine running. CancelToast stops it,
 * empties the queue and hides the display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 이벤트/공지 메시지를 한 줄씩 차례로 보여준다.
	/// </summary>
	public class EventToastController : MonoBehaviour
	{
		public dfControl panel;
		public dfLabel label;
		public float showTime = 3f;

		Queue<string> messages = new Queue<string>();
		bool isPlaying = false;

		public void AddToast(string[] lines)
		{
			if (lines == null)
				return;

			for (int i = 0; i < lines.Length; ++i)
			{
				if (string.IsNullOrEmpty(lines[i]) == false)
				{
					messages.Enqueue(lines[i]);
				}
			}

			// Lines added during playback join the queue, and the running loop picks them up.
			if (isPlaying == false && messages.Count > 0)
			{
				StartCoroutine(PlayToast());
			}
		}

		public void CancelToast()
		{
			StopAllCoroutines();
			messages.Clear();
			isPlaying = false;

			Show(false);
		}

		IEnumerator PlayToast()
		{
			isPlaying = true;

			while (messages.Count > 0)
			{
				if (label != null)
				{
					label.Text = messages.Dequeue();
				}
				else
				{
					// Without a label the message is still dequeued, so the loop can end.
					messages.Dequeue();
				}

				Show(true);

				yield return new WaitForSeconds(showTime);
			}

			Show(false);

			isPlaying = false;
		}

		void Show(bool show)
		{
			// The panel is toggled when it is set; otherwise only the label is toggled.
			if (panel != null)
			{
				panel.IsVisible = show;
			}
			else if (label != null)
			{
				label.IsVisible = show;
			}
		}
	}
}
