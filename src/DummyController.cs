/*
 * Inert character that skips the base Update and only forwards commands to its animation. It
 * reports the grade of a weapon set through SetWeapon, or the base grade when none is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Ire
{
	[RequireComponent(typeof(CharacterController))]
	public class DummyController : MoveController
	{
		SDataItem weapon;
		
		
		
		
		#region Update
		protected override void Update()
		{
			// no update
		}
		
		public override void SetCommand(Vector3 move_input, Command cmd, bool is_playerinput)
		{
			characterAnimation.SetCommand(move_input, cmd);
		}
		#endregion
		
		public void SetWeapon(SDataItem weapon)
		{
			this.weapon = weapon;
		}
		
		public override int GetWeaponGrade()
		{
			if(null != weapon)
			{
				return weapon.Grade;
			}
			return base.GetWeaponGrade();
		}
	}
}
