/*
 * Spawns a companion on Start and spawns it again ten seconds after its object ends, if the game
 * is still in Play. When the game is initialized and companion_sn is zero or below, Init and Start
 * both return early.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BMNet;

namespace Ire
{
	public class PlunderCompanionSpawner : CompanionSpawner
	{
		public override void Init()
		{
			if(GameCore.IsInitialized)
			{
				if(companion_sn <= 0)
					return;
			}

			base.Init();
		}
		
		void Start()
		{
			if(GameCore.IsInitialized)
			{
				if(companion_sn <= 0)
					return;
			}

			Spawn();
		}
		
		public override void OnDie()
		{
		}
		
		public override void OnSpawnedEnd()
		{
			SetState(State.End);
			Despawn();

			StartCoroutine(WaitForRespawn());
		}

		IEnumerator WaitForRespawn()
		{
			yield return new WaitForSeconds(10.0f);

			if(GM.CurProcess == GameMgr.GameProcess.Play)
			{
				Spawn();
			}
		}
	}
}
