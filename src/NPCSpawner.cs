/*
 * Spawns a friendly NPC companion chosen by the current quest level. Init picks the NPC index from
 * npc, copies its level and equipment, builds the item list, and assembles a hidden
 * ComradeController body through Pooling. If the level has no NPC, or the data is missing, it
 * removes itself from the Mother and destroys its own object. OnPicked spawns the NPC into combat,
 * with its configured buff. Death and end events are reported to the Mother before the base
 * handles them.
 */
using UnityEngine;
using System.Collections.Generic;
using Ire;
using BMNet;

namespace Ire
{
	public class NPCSpawner : CompanionSpawner
	{
		SDataNPC npc_data;
		string npc_name = string.Empty;
		int npc_level;
		/// <summary>
		/// Holds one NPC index per quest level, read at QuestLevel-1, so level 1 uses npc[0];
		/// QuestLevel must be between 1 and 5.
		/// </summary>
		public int[] npc = new int[5];
		Mother mother;

		public NPCSpawner()
		{
		}
		
		public override void Init()
		{
			mother = GetComponentInParent<Mother>();
			
			GameMgr gm = Util.GetGameManager();
			int index = npc[gm.QuestLevel-1];
					
			// Zero means this quest level has no NPC.
			if ( index == 0 )
			{
				mother.RemoveUnusedSpawner(this);
				DestroyImmediate(gameObject);
				return;
			}

			npc_data = SystemDataMgr.Instance.NPCMgr.Find(index);

			if (npc_data == null)
			{
				mother.RemoveUnusedSpawner(this);
				DestroyImmediate(gameObject);
				return;
			}

			npc_name = Util.LocalizedNameString(index.ToString());
			npc_level = npc_data.Level;
			weapon = npc_data.Weapon;
			head = npc_data.Head;
			upper = npc_data.Upper;
			lower = npc_data.Lower;
			gloves = npc_data.Gloves;
			boots = npc_data.Boots;
			// NPCs never wear a cape, so Combine gets cape 0.
			cape = 0;
			
			List<SDataItem> cloths = SystemDataMgr.Instance.NPCMgr.GetNPCItems(index);
			
			if (cloths != null)
			{
				for (int i=0, size=cloths.Count; i<size; i++)
				{
					SDataItem cloth = cloths[i];
					InventoryData data = new InventoryData();
					data.item_index = cloth.Index;
					data.item_type = (int)cloth.Type;
					items.Add(data);
				}
			}

			// It runs before Pooling, which places the body at cachedPosition.
			SetCachedTransform();
			Pooling();

			SetState( State.None );
		}
		
		public override GameObject Spawn()
		{
			spawned.SetActive(true);
			cachedSpawnedTransform.parent = null;
			cachedSpawnedTransform.position = cachedPosition;
			cachedSpawnedTransform.rotation = cachedRotation;
			
			if (controller != null)
			{
				ComradeController comrade = controller as ComradeController;
				comrade.Spawner = this;

				// The buff is added only when the NPC data names a defined skill type.
				if (npc_data.Buff != BMNet.SkillType.Undefined)
					comrade.AddBuff( SystemDataMgr.Instance.PlayerSkillMgr.FindBuff(npc_data.Buff) );

				comrade.OnSpawned();
				comrade.StartCombat();
			}

			return spawned;
		}

		protected override void Pooling()
		{
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);
			GameObject origin = ResourcesMgr.LoadResource(Util.AppendString("Player/", item.Type, "/Comrade")) as GameObject;
			GameObject prefab = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
			
			// If Combine fails, spawned is null and the setup below is skipped.
			if (prefab != null)
				spawned = character.Combine(false, false, prefab, weapon, upper, lower, head, gloves, boots, cape);
			
			if (spawned != null)
			{
				spawned.SetActive(true);
				cachedSpawnedTransform = spawned.transform;
				cachedSpawnedTransform.parent = cachedTransform;
				cachedSpawnedTransform.position = cachedPosition;
				cachedSpawnedTransform.rotation = cachedRotation;

				ComradeController comrade = spawned.GetComponent<ComradeController>();
				
				if (comrade != null)
				{
					controller = comrade;
					comrade.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);
					// Passes -1 as the serial, no guild emblem or name, and the NPC's own level.
					comrade.SetCharacterInfo(-1, npc_name, npc_level, 0, string.Empty, items);
					comrade.LoadAdditionalData();
					comrade.TeamType = Ire.TeamType.Blue;
				}

				spawned.SetActive(false);
			}
		}

		public override void OnSpawnedDie()
		{
			mother.DieSpawner(this);
			base.OnSpawnedDie();
		}

		public override void OnSpawnedEnd()
		{
			mother.EndSpawner(this);
			base.OnSpawnedEnd();
		}

		public void OnPicked()
		{
			// The state is forced to Attack and the NPC spawned whatever the current state.
			SetState(State.Attack);
			Spawn();
		}
		
		public override void ImportMapInfo<T>(T data)
		{
		}
	}
}
