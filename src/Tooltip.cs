/*
 * On start, it routes clicks to the camp tooltip viewer with this control.
 */
using UnityEngine;

namespace Ire
{
	public class Tooltip : ButtonDataBinding
	{
		public Tooltip() { }

		private void Start()
		{
			click_binding = CampMgr.Instance.ViewTooltip;
			data = GetComponent<dfControl>();
		}
	}
}
