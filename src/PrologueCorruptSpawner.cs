/*
 * Sets up a hostile comrade from the spawner's own slot indices. Init turns the slots into an
 * inventory list, then pools one combined Comrade character as a hidden child of the spawner.
 * Spawn is refused once the game is waiting to end or has ended. Otherwise it shows the character
 * through the base class, runs SpawnCoroutine, and announces the comrade with a toast and a
 * vibration.
 */
using System;
using UnityEngine;

using BMNet;

namespace Ire
{
	public class PrologueCorruptSpawner : CorruptSpawner
	{
		public override void Init()
		{
			// The list is rebuilt on each Init. The cape is added only when its index is nonzero,
			// while the other slots are added even when 0.
			items.Clear();

			InventoryData invenData = new InventoryData();
			invenData.item_index = weapon;
			items.Add(invenData);

			invenData = new InventoryData();
			invenData.item_index = head;
			items.Add(invenData);

			invenData = new InventoryData();
			invenData.item_index = upper;
			items.Add(invenData);

			invenData = new InventoryData();
			invenData.item_index = lower;
			items.Add(invenData);

			invenData = new InventoryData();
			invenData.item_index = gloves;
			items.Add(invenData);

			invenData = new InventoryData();
			invenData.item_index = boots;
			items.Add(invenData);

			if(cape != 0)
			{
				invenData = new InventoryData();
				invenData.item_index = cape;
				items.Add(invenData);
			}

			mother = GetComponentInParent<Mother>();
			
			SetCachedTransform();
			Pooling();

			SetState(State.None);
		}

		protected override void Pooling()
		{
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);
			player_resource = Util.AppendString("Player/", item.Type, "/Comrade");
			
			GameObject playerResource = ResourcesMgr.LoadResource(player_resource) as GameObject;
			GameObject go = Instantiate(playerResource, Vector3.zero, Quaternion.identity) as GameObject;
			if(go != null)
			{
				spawned = character.Combine(false, false, go, weapon, new int[]{upper, lower, head, gloves, boots, cape});
				spawned.SetActive(true);

				cachedSpawnedTransform = spawned.transform;
				cachedSpawnedTransform.parent = cachedTransform;
				cachedSpawnedTransform.localPosition = Vector3.zero;
				cachedSpawnedTransform.localRotation = Quaternion.identity;
				
				ComradeController controller = spawned.GetComponent<ComradeController>();
				if(controller != null)
				{
					this.controller = controller;
					
					controller.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);
					controller.SetCharacterInfo(corrupt_sn, corrupt_name, level, 0, string.Empty, items);
					controller.LoadAdditionalData();
					controller.TeamType = TeamType.Red;
				}
				
				// The object is active only while its controller is configured, then hidden until
				// spawn.
				spawned.SetActive(false);
			}
			
			playerResource = null;
		}

		public override GameObject Spawn()
		{
			if(GM.CurProcess == GameMgr.GameProcess.WaitEnd || GM.CurProcess == GameMgr.GameProcess.End)
				return null;

			base.Spawn();

			SpawnCoroutine();

			if(controller != null)
			{
				ComradeController comradeController = controller as ComradeController;
				if(GameMgr.game_data != null)
				{
					string[] str = new string[1];
					string localStr = string.Empty;
					
					// FriendsInvasion quests take the toast text from the name table and other
					// quests from the contents table. The comrade's name fills the format's {0}.
					if(GameMgr.game_data.QuestType == QuestType.FriendsInvasion)
						localStr = Util.LocalizedNameString("JOINCORRUPT");
					else
						localStr = Util.LocalizedContentsString("JOINCORRUPT");

					str[0] = string.Format(localStr, comradeController.Comrade_Name);
					PlayerHUD.Instance.AddEventToast(str);

					StartCoroutine(Util.StartVibrate(0.5f, 0.5f, 1));
				}
			}

			return spawned;
		}
		
		/// <summary>
		/// Overridden as a no-op, so map data imported into this spawner is ignored.
		/// </summary>
		public override void ImportMapInfo<T>(T data)
		{
		}
	}
}
