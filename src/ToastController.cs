/*
 * Stacks UI controls as toasts down a panel in the order they were added. AddToast appends and
 * shows a control, and each later add, removal or expiry rearranges the whole list. When showTime
 * is positive, Update counts each toast down and removes expired ones. Removing a toast takes the
 * control out of the panel and destroys its game object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 패널에 컨트롤(토스트)을 위에서부터 차례로 쌓는다.
	/// showTime 이 있으면 그 시간이 지난 토스트는 사라지고, 0 이면 RemoveToast 할 때까지 남는다 (보스 게이지 목록).
	/// </summary>
	public class ToastController : MonoBehaviour
	{
		public dfPanel panel;
		public float showTime = 3f;
		public float spacing = 2f;

		class Toast
		{
			public dfControl control;
			public float remainTime;
		}

		/// <summary>
		/// List order is display order, top first.
		/// </summary>
		List<Toast> toasts = new List<Toast>();

		public void AddToast(dfControl control)
		{
			if (control == null)
				return;

			Toast toast = new Toast();
			toast.control = control;
			// Copies showTime at add time, so later changes to showTime do not alter toasts
			// already shown.
			toast.remainTime = showTime;
			toasts.Add(toast);

			control.IsVisible = true;

			Arrange();
		}

		// 토스트 또는 토스트 안의 컨트롤을 받아 그 토스트를 지웁니다.
		public void RemoveToast(dfControl control)
		{
			// IsPartOf walks up the parent chain, so passing any child of a toast removes that
			// whole toast.
			int index = toasts.FindIndex(t => IsPartOf(control, t.control));
			if (index < 0)
				return;

			RemoveAt(index);
			Arrange();
		}

		public void Clear()
		{
			// Walks from the end so RemoveAt does not shift indices still to be visited.
			for (int i = toasts.Count - 1; i >= 0; --i)
			{
				RemoveAt(i);
			}
		}

		static bool IsPartOf(dfControl control, dfControl toast)
		{
			for (dfControl c = control; c != null; c = c.Parent)
			{
				if (c == toast)
					return true;
			}

			return false;
		}

		void RemoveAt(int index)
		{
			dfControl control = toasts[index].control;
			toasts.RemoveAt(index);

			if (control != null)
			{
				if (panel != null)
				{
					panel.RemoveControl(control);
				}
				Destroy(control.gameObject);
			}
		}

		void Update()
		{
			// A showTime of zero or less turns expiry off entirely.
			if (showTime <= 0f || toasts.Count == 0)
				return;

			bool removed = false;
			// Iterates backward so removing an item does not skip the next one.
			for (int i = toasts.Count - 1; i >= 0; --i)
			{
				Toast toast = toasts[i];
				toast.remainTime -= Time.deltaTime;
				if (toast.remainTime <= 0f)
				{
					RemoveAt(i);
					removed = true;
				}
			}

			if (removed)
			{
				Arrange();
			}
		}

		// 위에서부터 차례로 놓습니다.
		void Arrange()
		{
			float y = 0f;
			for (int i = 0; i < toasts.Count; ++i)
			{
				dfControl control = toasts[i].control;
				// Null controls are skipped and take up no space.
				if (control == null)
					continue;

				control.RelativePosition = new Vector3(0f, y, 0f);
				// For example, heights of 30 and 40 with spacing 2 place the toasts at y 0 and y
				// 32.
				y += control.Height + spacing;
			}
		}
	}
}
