/*
 * Language button: a click asks the current Option section to switch to this language. Becoming
 * visible focuses the button there, and hiding it drops focus.
 */
using UnityEngine;
using System;

namespace Ire
{
	public class SelectLanguage : MonoBehaviour
	{
		public GameLanguage language;
		public Action<object> binding;

		protected void Awake ()
		{
			dfControl control = GetComponent<dfControl> ();
			control.Click += OnClick;
			control.IsVisibleChanged += OnVisible;
		}

		public void OnClick (dfControl sender, dfMouseEventArgs args)
		{
			// Requires CampMgr's current section to be an Option.
			Option option = CampMgr.Instance.CurSection as Option;
			option.ChangeLanguage (language);
		}

		public void OnVisible (dfControl control, bool visible)
		{
			Option option = CampMgr.Instance.CurSection as Option;
			if (visible)
			{
				option.FocusLanguage (control, language);
			}
			else
			{
				control.Unfocus ();
			}
		}
	}
}
