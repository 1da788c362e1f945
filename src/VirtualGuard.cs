/*
 * Guard button: a press sends the command through Attack like its base, and a release calls
 * StopGuard.
 */
using UnityEngine;

namespace Ire
{
	public class VirtualGuard : VirtualAttack
	{
		protected override void OnDown (Vector2 pos)
		{
			binding.Attack( command );
		}
		protected override void OnUp (Vector2 pos)
		{
			binding.StopGuard();
		}
	}
}
