using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 커버플로우: 붙어 있는 컨트롤의 자식들을 가로로 늘어놓고, 고른 자식을 가운데로 옮겨 온다.
	/// </summary>
	public class Coverflow : MonoBehaviour
	{
		public float time = 0.5f;		// 가운데로 옮겨 가는 시간
		public float spacing = 10f;		// 자식 사이 간격

		private dfControl container;
		private int selected;
		private float elapsed;
		private List<dfControl> items = new List<dfControl>();
		private List<Vector3> starts = new List<Vector3>();

		void Awake()
		{
			container = GetComponent<dfControl>();
		}

		/// <summary>
		/// 첫 자식을 가운데로 하여 바로 늘어놓는다.
		/// </summary>
		public void Reset()
		{
			selected = 0;
			Collect();

			elapsed = time;
			for (int i = 0; i < items.Count; ++i)
			{
				items[i].RelativePosition = GetTarget(i);
			}
		}

		/// <summary>
		/// index 번째 자식을 가운데로 옮겨 온다 (time 동안)
		/// </summary>
		public void ForceRecenter(int index)
		{
			Collect();
			if (items.Count == 0)
				return;

			selected = Mathf.Clamp(index, 0, items.Count - 1);

			starts.Clear();
			for (int i = 0; i < items.Count; ++i)
			{
				starts.Add(items[i].RelativePosition);
			}
			elapsed = 0f;

			if (time <= 0f)
				Arrange(1f);
		}

		void Update()
		{
			if (elapsed >= time || items.Count == 0)
				return;

			elapsed += Time.deltaTime;
			Arrange(Mathf.Clamp01(elapsed / time));
		}

		private void Arrange(float t)
		{
			for (int i = 0; i < items.Count && i < starts.Count; ++i)
			{
				items[i].RelativePosition = Vector3.Lerp(starts[i], GetTarget(i), t);
			}
		}

		// 자식들을 ZOrder 순으로 모은다.
		private void Collect()
		{
			items.Clear();
			if (container == null)
				return;

			for (int i = 0, count = container.Controls.Count; i < count; ++i)
			{
				items.Add(container.Controls[i]);
			}
			items.Sort((a, b) => a.ZOrder.CompareTo(b.ZOrder));
		}

		private Vector3 GetTarget(int i)
		{
			dfControl item = items[i];
			float x = (container.Width - item.Width) * 0.5f + (i - selected) * (item.Width + spacing);
			float y = (container.Height - item.Height) * 0.5f;
			return new Vector3(x, y, 0f);
		}
	}
}
