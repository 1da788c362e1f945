/*
 * Makes the tab strip select the tab whose index equals this control's ZOrder each time the
 * strip's visibility changes, and falls back to the parent strip and its own dfControl when none
 * are assigned.
 */
using UnityEngine;

namespace Ire
{
	public class StartTab : MonoBehaviour
	{
		public dfTabstrip tabStrip;
		public dfControl control;

		// Use this for initialization
		void Start()
		{
			if( tabStrip == null ) {
				tabStrip = transform.parent.GetComponent<dfTabstrip>();
			}

			if( control == null ) {
				control = GetComponent<dfControl>();
			}

			tabStrip.IsVisibleChanged += VisibleChanged;
		}

		void VisibleChanged( dfControl container, bool isVisible )
		{		
			tabStrip.SelectedIndex = control.ZOrder;
		}
	}
}
