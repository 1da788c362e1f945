using UnityEngine;
using System.Collections;

namespace Ire
{
	/// <summary>
	/// 대화 연출. 대화 번호의 지역화 문장을 줄 단위로 하나씩 보여주고, 끝나면 receiver 를 부른다.
	/// </summary>
	public class ConversationControl : MonoBehaviour
	{
		public dfControl panel;
		public dfLabel speech;
		public float lineTime = 3f;

		public IEnumerator PlayConversation(int index, System.Action receiver)
		{
			string text = Util.LocalizedContentsString(index.ToString());
			string[] lines = string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');

			if (panel != null)
			{
				panel.IsVisible = true;
			}

			for (int i = 0; i < lines.Length; ++i)
			{
				if (string.IsNullOrEmpty(lines[i]))
					continue;

				if (speech != null)
				{
					speech.Text = lines[i];
				}

				// 게임이 멈춰 있어도 진행되도록 실제 시간으로 기다립니다.
				float end_time = Time.realtimeSinceStartup + lineTime;
				while (Time.realtimeSinceStartup < end_time)
				{
					yield return null;
				}
			}

			if (panel != null)
			{
				panel.IsVisible = false;
			}

			if (receiver != null)
			{
				receiver();
			}
		}
	}
}
