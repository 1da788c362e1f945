/*
 * Base for a skill panel that switches between an info view and a per-slot points view. Subclasses
 * supply the data and draw the labels. SelectSkill stores the skill and redraws at once.
 */
using UnityEngine;

namespace Ire
{
	public abstract class SkillInformation : MonoBehaviour
	{
		#region Components
		public dfLabel type = null;
		public dfLabel description = null;
		public dfPanel skill_info = null;
		public dfScrollPanel points = null;
		#endregion

		protected SDataSkill skill = null;

		public abstract void SetData<T>(T data);
		public abstract void SetInformation();
		public abstract void Clear();

		public void Init()
		{
			// Every Init starts on the info view, whatever was showing before.
			VisibleInfo();
		}

		public void SelectSkill(SDataSkill skill)
		{
			this.skill = skill;

			SetInformation();
		}

		#region Visible Control
		private void VisibleInfo()
		{
			skill_info.IsVisible = true;
			points.IsVisible = false;
		}

		private void VisiblePoints()
		{
			skill_info.IsVisible = false;
			points.IsVisible = true;
		}

		public void Next()
		{
			// Next toggles between the two views, keyed on whether the info view is visible.
			if (skill_info.IsVisible) VisiblePoints();
			else VisibleInfo();
		}
		#endregion
	}
}
