/*
 * A pad button that passes its configured Command to binding.Attack when pressed; at start it
 * shows its first child only if at least one non-empty joystick name is reported.
 */
using UnityEngine;

namespace Ire
{
	public class VirtualAttack : VirtualInput
	{
		public Command command = Command.None;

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
			binding.Attack( command );
		}
    }
}
