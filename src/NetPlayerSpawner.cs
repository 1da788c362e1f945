/*
 * Represents another networked player as a pooled character. SetPlayerInfo must be called before
 * Init, because Init's Pooling reads the slot indices, name, items and the friendly flag. Pooling
 * assembles the NetPlayer body for the weapon type, colours it blue or red by side and sets the
 * matching team. Spawn reuses the base placement and then applies the player's buffs.
 */
using UnityEngine;
using System.Collections.Generic;
using Ire;
using BMNet;

namespace Ire
{
	public class NetPlayerSpawner : MonsterBaseSpawner
	{
		/// <summary>
		/// Chooses the blue or red colour pair and the Blue or Red team in Pooling.
		/// </summary>
		bool friendly;
		public Color32 red_MainColor = Color.red;
		public Color32 red_RimColor = Color.red;

		public Color32 blue_MainColor = Color.red;
		public Color32 blue_RimColor = Color.red;

		public float rimPower = 3.0f;
		public float rimIntensity = 3.0f;
		public float intensity = 1.0f;

		protected CombineCharacter character = new CombineCharacter();
		protected string player_resource = string.Empty;
		string player_name = string.Empty;
		int level = 1;
		int weapon;
		int upper;
		int lower;
		[HideInInspector]
		int head;
		int gloves;
		int boots;
		int cape;
		List<CharacterBuff> buffs;
		int emblem;
		string guildName;

		/// <summary>
		/// Filled only by SetPlayerInfo and passed to SetCharacterInfo in Pooling.
		/// </summary>
		protected List<InventoryData> items = new List<InventoryData>();

		public NetPlayerSpawner()
		{
		}
		
		public override void Init()
		{
			base.Init();
			// Cleared after base.Init, which resolved the Mother and ran Pooling.
			mother = null;
		}
		
		public override GameObject Spawn()
		{
			// Nothing happens when Pooling produced no body.
			if (spawned == null)
				return null;
			
			// This runs ItemBaseSpawner's placement, which activates the object and grounds it at
			// the target or cached position.
			base.Spawn();
			
			if (controller != null)
			{
				NetPlayerController npc = controller as NetPlayerController;
				npc.Spawner = this;

				// buffs must be non-null, so SetPlayerInfo must have run.
				for (int i=0; i<buffs.Count; i++)
					npc.AddBuff( SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((BMNet.SkillType)buffs[i].type) );

				npc.OnSpawned();
			}
			
			return spawned;
		}

		public override void Despawn()
		{
			if (spawned == null)
				return;

			if (controller != null)
				controller.OnDespawned();

			base.Despawn();
		}

		public override void OnSpawnedDie()
		{
		}
		
		public override void OnSpawnedEnd()
		{
			Despawn();
		}
		
		public override void OnDie()
		{
		}
		
		protected override void Pooling()
		{
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);
			// Kept in player_resource; the weapon's item Type selects the folder.
			player_resource = Util.AppendString("Player/", item.Type, "/NetPlayer");
			GameObject origin = ResourcesMgr.LoadResource(player_resource) as GameObject;
			GameObject prefab = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
			
			if (prefab != null)
			{
				spawned = character.Combine(false, false, prefab, weapon, upper, lower, head, gloves, boots, cape);
				spawned.SetActive(true);
				cachedSpawnedTransform = spawned.transform;
				cachedSpawnedTransform.parent = cachedTransform;
				cachedSpawnedTransform.localPosition = Vector3.zero;
				cachedSpawnedTransform.localRotation = Quaternion.identity;
				NetPlayerController npc = spawned.GetComponent<NetPlayerController>();

				if (npc != null)
				{
					controller = npc;
					if (friendly)
						npc.SetRimMaterial(blue_MainColor, blue_RimColor, rimPower, rimIntensity, intensity);
					else
						npc.SetRimMaterial(red_MainColor, red_RimColor, rimPower, rimIntensity, intensity);
					npc.SetCharacterInfo(player_name, level, items, emblem, guildName);
					npc.LoadAdditionalData();
					
					if (friendly)
						npc.TeamType = Ire.TeamType.Blue;
					else
						npc.TeamType = Ire.TeamType.Red;
				}
				
				spawned.SetActive(false);
			}
			
			origin = null;
		}
		
		public void SetPlayerInfo(string name, int lv, bool friendly, List<InventoryData> equiped, List<CharacterBuff> buffs, int emblem, string guild_name)
		{
			player_name = name;
			level = lv;
			this.friendly = friendly;
			this.buffs = buffs;
			this.emblem = emblem;
			this.guildName = guild_name;

			int size = equiped.Count;
			
			// Slot fields start at 0, so the first item of each slot type wins; a second helmet is
			// neither kept in head nor added to items. Item types outside these slots are always
			// added.
			for (int i=0; i<size; i++)
			{
				InventoryData data = equiped[i];
				SDataItem idata = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
				
				switch (idata.Type)
				{
				case ItemType.Weapon_Sword:
				case ItemType.Weapon_1H_Axe:
				case ItemType.Weapon_1H_Spear:
				case ItemType.Weapon_Shield:
				case ItemType.Weapon_Bow:
				case ItemType.Weapon_Tool:
					if (weapon == 0)
					{
						weapon = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Head:
					if (head == 0)
					{
						head = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Upper:
					if (upper == 0)
					{
						upper = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Lower:
					if (lower == 0)
					{
						lower = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Gloves:
					if (gloves == 0)
					{
						gloves = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Boots:
					if (boots == 0)
					{
						boots = data.item_index;
						items.Add(data);
					}
					break;
					
				case ItemType.Cape:
					if (cape == 0)
					{
						cape = data.item_index;
						items.Add(data);
					}
					break;
					
				default:
					items.Add(data);
					break;
				}
			}
		}

		public int GetHelmet()
		{
			// Returns 0 when no head item was equipped.
			return head;
		}
		
		public int GetLevel()
		{
			return level;
		}
	}
}
