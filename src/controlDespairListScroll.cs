/*
 * Fills the despair floor list through the TabControl base, one prefab row per SDataDespair, using
 * the cleared floor count set by SetDespairLists. Rows before that count show Clear, the row at
 * that count is the only one with Start enabled, and later rows show Lock. Guide and Start carry
 * the row position as their data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 디스페어 층 목록: 깬 층, 도전할 층, 잠긴 층을 보여준다.
	/// </summary>
	public class controlDespairListScroll : TabControl
	{
		/// <summary>
		/// Static, so all instances share one control list, and Select and Clear empty it for all
		/// of them.
		/// </summary>
		private static List<dfControl> controls = new List<dfControl>();

		private List<SDataDespair> listDespair;
		private int level;		// 깬 층 수
		private GameObject prefab;

		protected override List<dfControl> GetControls()
		{
			return controls;
		}

		protected override GameObject GetListPrefab()
		{
			return prefab;
		}

		public void SetPrefab(GameObject prefab)
		{
			this.prefab = prefab;
		}

		public void SetDespairLists(List<SDataDespair> listData, int level)
		{
			listDespair = listData;
			this.level = level;
		}

		public override void Select()
		{
			Util.AllRemoveChildControl(panel);
			controls.Clear();

			SetScrollList();
			panel.ScrollToTop();
		}

		public override void Clear()
		{
			if (panel != null)
				Util.AllRemoveChildControl(panel);
			controls.Clear();
			listDespair = null;
		}

		protected override bool SetScrollData(int i, dfControl list)
		{
			if (listDespair == null || i >= listDespair.Count)
				return false;

			SDataDespair data = listDespair[i];
			// Rows are compared with level by position; with level 2, rows 0 and 1 are cleared,
			// row 2 is active, and rows 3 onward are locked.
			bool cleared = i < level;
			bool active = i == level;

			for (int j = 0, count = list.Controls.Count; j < count; ++j)
			{
				dfControl control = list.Controls[j];
				switch (control.name)
				{
					case "Step":
						(control as dfLabel).Text = string.Format(Util.LocalizedNameString("STEPSUCCESS"), data.Name);
						break;
					case "Name":
						(control as dfLabel).Text = Util.LocalizedNameString(data.QuestIndex.ToString());
						break;
					case "Clear":
						control.IsVisible = cleared;
						break;
					case "Lock":
						control.IsVisible = !cleared && !active;
						break;
					case "Guide":
						{
							ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
							binding.data = i;
							binding.click_binding = OnClickGuide;
						}
						break;
					case "Start":
						{
							control.IsEnabled = active;
							ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
							binding.data = i;
							binding.click_binding = OnClickStart;
						}
						break;
				}
			}

			return true;
		}

		private void OnClickGuide(object data)
		{
			int step = (int)data;
			// The guide is told whether this floor is the one that can be played now.
			Singleton<DespairUIMgr>.Instance.ShowGuide(step, step == level, listDespair[step]);
		}

		private void OnClickStart(object data)
		{
			int step = (int)data;
			// Start checks the step against level again, so only the active floor creates a stage.
			if (step != level)
				return;

			Singleton<DespairUIMgr>.Instance.CreateStage(step, listDespair[step]);
		}
	}
}
