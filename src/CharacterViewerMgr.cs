/*
 * Turns off quest handling for the character viewer: every GameMgr hook shown is overridden, Awake
 * and Start skip the base setup, and both coroutines yield once and end.
 */
using System.Collections;

namespace Ire
{
	public class CharacterViewerMgr : GameMgr
	{
		protected override void Awake()
		{
		}

		protected override void InitQuest()
		{
		}

		protected override void Start()
		{
		}

		protected override IEnumerator CheckTime()
		{
			yield return null;
		}

		protected override IEnumerator SuccessQuest()
		{
			yield return null;
		}


		protected override void OnEndPlayerDie()
		{
		}

		public override void FailQuest()
		{
		}
	}
}
