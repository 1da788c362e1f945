/*
 * Item button: a press calls binding.UseItem with the configured item, then sends a mouse-up to
 * its own control so the press ends at once. The default item is ItemType cast from ~0, which is
 * -1. Joystick visibility works as in VirtualAttack.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class VirtualItem : VirtualInput
	{
		public ItemType item = unchecked((ItemType)~0);

		protected override void Start ()
		{
			base.Start ();
			var names = Input.GetJoystickNames();
			if(names == null || names.Length == 0 || names.Length == 1 && string.IsNullOrEmpty(names[0]))
			{
				control.Controls[0].IsVisible = false;
			}
			else
			{
				control.Controls[0].IsVisible = true;
			}
		}

		protected override void OnDown (Vector2 pos)
		{
			binding.UseItem(item);
			control.OnMouseUp(new dfMouseEventArgs(control));
		}
	}
}
