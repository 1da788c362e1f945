/*
 * Base for camp screens: Awake hides an active root, ViewSection runs Init (which closes an open
 * menu and fades in) before showing root and panel, and HideSection runs Clear before hiding them.
 */
using UnityEngine;

namespace Ire
{
	public class Section : MonoBehaviour
	{
		public GameObject root;

		public dfPanel panel;

		protected virtual void Awake()
		{
			if (root != null && root.activeSelf)
			{
				root.SetActive(false);
				panel.IsVisible = false;
			}
		}

		protected virtual void Init()
		{
			if (CampMgr.Instance.closeMenu.IsVisible)
			{
				// Closes an open menu by simulating a click on it.
				CampMgr.Instance.closeMenu.OnClick(new dfMouseEventArgs(CampMgr.Instance.closeMenu));
			}
			CampMgr.Instance.FadeIn(OnEndFadeIn);
		}

		protected virtual void OnEndFadeIn()
		{
		}

		public virtual string GetBackground()
		{
			return "UI/Section/Background_Default";
		}

		protected virtual void Clear()
		{
			if (CampMgr.Instance.section_back.Texture != null)
			{
				// Unloads the current background texture by its name under the section resource
				// folder.
				ResourcesMgr.UnLoadResource(Util.AppendString("UI/Section/", CampMgr.Instance.section_back.Texture.name));
			}
		}

		public virtual void ViewSection()
		{
			Init();
			if (!root.activeSelf)
			{
				root.SetActive(true);
			}
			if (!panel.IsVisible)
			{
				panel.IsVisible = true;
			}
		}

		public virtual void HideSection()
		{
			Clear();
			if (panel.IsVisible)
			{
				panel.IsVisible = false;
			}
			if (root.activeSelf)
			{
				root.SetActive(false);
			}
		}
	}
}
