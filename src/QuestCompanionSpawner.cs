/*
 * Summons a companion when the tombstone child is picked, then kills the tombstone and sets the
 * state to Encounter. With the game initialized, a pick requires a companion serial, Bone at least
 * equal to the buy price of item 96001, the None state and the Play process; the summon consumable
 * is used before spawning. Without initialization, it spawns directly.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class QuestCompanionSpawner : CompanionSpawner
	{
		private PickerSpawnedController tombStone;
		
		void Start()
		{
			tombStone = GetComponentInChildren<PickerSpawnedController>();
			tombStone.Spawner = this;
		}

		public void OnPicked()
		{
			if(GameCore.IsInitialized)
			{
				if(companion_sn <= 0)
				{
					PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("NOFRIENDS"));
					return;
				}

				if(Player.Instance.Bone >= SystemDataMgr.Instance.ItemMgr.Find(96001).BuyPrice)
				{
					if(curState != State.None)
						return;

					if(GM != null)
					{
						if(GM.CurProcess != GameMgr.GameProcess.Play)
							return;
					}

					WebController.Instance.UseConsumable(ItemType.Summon, TradeType.EventCoinBuy);
				}
				else
				{
					PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
					return;
				}
			}

			Spawn();

			if(tombStone != null)
			{
				tombStone.HP.KillMySelf(DestructionType.Normal);
			}

			SetState(State.Encounter);
		}
	}
}
