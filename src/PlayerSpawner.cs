/*
 * Builds the player character on the first Spawn from the equipped slots, and reuses and revives
 * the same object on later spawns. The weapon's item type picks the resource, CombineCharacter
 * assembles the body, and the controller gets level, inventory and a skill list chosen by quest
 * type. Despawn stores the pose that the next Spawn uses. SetItems and SetLevel must run before
 * the first Spawn, which reads the slots, items and level.
 */
using UnityEngine;
using System.Collections.Generic;

using BMNet;

namespace Ire
{
	public class PlayerSpawner : PlayerBaseSpawner
	{
		public string[] start_animation;
		/// <summary>
		/// Level passed to the controller on the first Spawn; it is set through SetLevel.
		/// </summary>
		int level = 0;
		List<InventoryData> items;
		/// <summary>
		/// Transform of the light created in Init, or null when none was made; Update moves it.
		/// </summary>
		Transform playerLight;

		public override void Init()
		{
			base.Init();

			// A Light on the spawner serves as a template: its settings are copied onto a new,
			// unparented light. The original is destroyed in either case.
			Light originalLight = GetComponent<Light>();
			if(originalLight != null)
			{
				if ( GameCore.UseLight)
				{
					GameObject lightGo = new GameObject("Player Light");
					Light playerLight = lightGo.AddComponent<Light>();
					if(playerLight != null)
					{
						playerLight.type = originalLight.type;
						playerLight.color = originalLight.color;
						playerLight.intensity = originalLight.intensity;
						playerLight.range = originalLight.range;
						playerLight.renderMode = originalLight.renderMode;
						playerLight.cullingMask = originalLight.cullingMask;

						this.playerLight = lightGo.transform;
					}
				}

				Destroy(originalLight);
			}
		}

		public override GameObject Spawn()
		{
			if(spawned == null)
			{
				// The resource path puts the weapon's item type between "Player/" and "/Player".
				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);
				GameObject playerResource = ResourcesMgr.LoadResource( Util.AppendString("Player/", item.Type, "/Player") ) as GameObject;
				playerResource.SetActive(false);
				if(playerResource != null)
				{
					GameObject go = Instantiate(playerResource, Vector3.zero, Quaternion.identity) as GameObject;
					if(go != null)
					{
						// With capes hidden, the cape index is left out, so only five parts are
						// combined.
						if ( GameCore.VisibleCape )
						{
							spawned = character.Combine(true, false, go, weapon, new int[]{upper, lower, head, gloves, boots, cape});
						}
						else
						{
							spawned = character.Combine(true, false, go, weapon, new int[]{upper, lower, head, gloves, boots});
						}
						cachedSpawnedTransform = spawned.transform;
						cachedSpawnedTransform.parent = null;
						cachedSpawnedTransform.position = Util.GetGroundContact(cachedPosition);
						cachedSpawnedTransform.rotation = cachedRotation;

						spawned.SetActive(true);

						PlayerController controller = spawned.GetComponent<PlayerController>();
						if(controller != null)
						{
							controller.SetCharacterInfo(level);
							controller.Spawner = this;

							// 스킬.
							List<SDataSkill> skills = new List<SDataSkill>();
							// Labyrinth quests take up to five skills from the quest's data entry
							// and skip None. Challenge quests take only the five listed buff types
							// from the player's buffs. Any other quest takes buffs whose
							// remain_sec is positive or -1. Without an initialized game or game
							// data, the list stays empty.
							if ( GameCore.IsInitialized && GameMgr.game_data != null )
							{
								if ( GameMgr.game_data.QuestType == QuestType.Labyrinth )
								{
									SDataBloodMemory sBM = SystemDataMgr.Instance.BmMgr.Find(GameMgr.game_data.Index);

									if ( sBM.Skill1 != SkillType.None )
										skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(sBM.Skill1) );

									if ( sBM.Skill2 != SkillType.None )
										skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(sBM.Skill2) );

									if ( sBM.Skill3 != SkillType.None )
										skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(sBM.Skill3) );

									if ( sBM.Skill4 != SkillType.None )
										skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(sBM.Skill4) );

									if ( sBM.Skill5 != SkillType.None )
										skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(sBM.Skill5) );
								}
								else if ( GameMgr.game_data.QuestType == QuestType.Challenge )
								{
									if ( Player.Instance.Buff != null )
									{
										int buffCount = Player.Instance.Buff.Count;
										for ( int i = 0; i < buffCount; ++i )
										{
											CharacterBuff pb = Player.Instance.Buff[i];

											switch ( (SkillType)pb.type )
											{
											case SkillType.PlayerGrowUpGodlikeness:
											case SkillType.PlayerGrowUpWisdom:
											case SkillType.PlayerPoisoningDamage:
											case SkillType.PlayerDamageAttackTimes2:
											case SkillType.PlayerExecuteOpponent:
												skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((SkillType)pb.type) );
												break;
											}
										}
									}
								}
								else if ( Player.Instance.Buff != null )
								{
									int buffCount = Player.Instance.Buff.Count;
									for ( int i = 0; i < buffCount; ++i )
									{
										CharacterBuff pb = Player.Instance.Buff[i];

										if( pb.remain_sec > 0 || pb.remain_sec == -1)
										{
											skills.Add( SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((SkillType)pb.type) );
										}
									}
								}
							}

							controller.SetData(items, skills);
							controller.SetWeapon(item);
							controller.LoadAdditionalData();
						}
					}

					playerResource = null;
				}
			}
			else
			{
				// On respawn, the existing object is shown again at the pose Despawn stored, and
				// its controller is revived.
				spawned.SetActive(true);
				cachedSpawnedTransform.parent = null;
				cachedSpawnedTransform.position = Util.GetGroundContact(cachedPosition);
				cachedSpawnedTransform.rotation = cachedRotation;

				PlayerController controller = spawned.GetComponent<PlayerController>();
				if(controller != null)
				{
					controller.Revive();
				}
			}

			return spawned;
		}

		public void SetItems(List<InventoryData> invens)
		{
			// The list is kept by reference. Each entry's item data is looked up to fill the
			// slots, and the last match per slot wins.
			items = invens;

			weapon = head = upper = lower = gloves = boots = cape = 0;

			int itemCount = items.Count;
			for (int i = 0; i < itemCount; ++i)
			{
				InventoryData inven = items[i];

				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);

				switch ( item.Type )
				{
				case ItemType.SwordOneHand:
				case ItemType.SwordTwoHand:
				case ItemType.DaggerT1:
				case ItemType.DaggerT2:
				case ItemType.Scyth:
				case ItemType.Hammer:
					weapon = item.Index;
					break;

				case ItemType.Head:
					head = item.Index;
					break;

				case ItemType.Upper:
					upper = item.Index;
					break;

				case ItemType.Lower:
					lower = item.Index;
					break;

				case ItemType.Gloves:
					gloves = item.Index;
					break;

				case ItemType.Boots:
					boots = item.Index;
					break;

				case ItemType.Cape:
					cape = item.Index;
					break;
				}
			}
		}

		public override void SetItems(List<SDataItem> items)
		{
			// Builds a new inventory list holding only item indices, so the controller receives
			// the same kind of data as from the inventory overload.
			this.items = new List<InventoryData>();

			weapon = head = upper = lower = gloves = boots = cape = 0;

			int itemCount = items.Count;
			for (int i = 0; i < itemCount; ++i)
			{
				SDataItem item = items[i];

				InventoryData invenData = new InventoryData();
				invenData.item_index = item.Index;
				this.items.Add(invenData);

				switch ( item.Type )
				{
				case ItemType.SwordOneHand:
				case ItemType.SwordTwoHand:
				case ItemType.DaggerT1:
				case ItemType.DaggerT2:
				case ItemType.Scyth:
				case ItemType.Hammer:
					weapon = item.Index;
					break;

				case ItemType.Head:
					head = item.Index;
					break;

				case ItemType.Upper:
					upper = item.Index;
					break;

				case ItemType.Lower:
					lower = item.Index;
					break;

				case ItemType.Gloves:
					gloves = item.Index;
					break;

				case ItemType.Boots:
					boots = item.Index;
					break;

				case ItemType.Cape:
					cape = item.Index;
					break;
				}
			}
		}

		protected override void Update()
		{
			// Keeps the light 2.7 units above the spawned character. Nothing moves without a light
			// or before the first spawn.
			if(playerLight != null && cachedSpawnedTransform != null)
			{
				Vector3 i = cachedSpawnedTransform.position;
				i.y += 2.7f;
				playerLight.position = i;
			}
		}

		public void PlayStartAnimation()
		{
			if ( start_animation != null && start_animation.Length > 0 )
			{
				// Quest level 1 reads index 0, so the array must have at least as many entries as
				// the quest level. An empty string plays nothing.
				string animation = start_animation[GM.QuestLevel - 1];
				if(animation != string.Empty)
				{
					PlayerController controller = spawned.GetComponent<PlayerController>();
					if(controller != null)
					{
						controller.CharacterAnimation.PlayAnimation(animation);
					}
				}
			}
		}

		public void SetLevel(int lv)
		{
			level = lv;
		}

		public override void Despawn()
		{
			// Works out where the next Spawn places the player. A ray of length 20 is cast down on
			// the "ground" layer from 5 units above the current position; a hit stores a point 0.1
			// above the ground.
			Vector3 point = cachedSpawnedTransform.position;
			point.y += 5;

			// In Plunder and net match modes the stored pose is left unchanged, so the player
			// returns to the previous spawn point.
			if(!(GM is PlunderMgr) && !(GM is NetMatchMgr))
			{
				RaycastHit hit;
				int layerMask = 1 << LayerMask.NameToLayer("ground");

				if(Physics.Raycast(point, -Vector3.up, out hit, 20, layerMask))
				{
					Vector3 groundPoint = hit.point;
					groundPoint.y += 0.1f;
					cachedPosition = groundPoint;
				}
				else
				{
					// With no ground below, the controller's StartFallingPoint is used instead. A
					// y of float.MaxValue means there is none, and then the current x and z with y
					// 0 are used.
					PlayerController controller = spawned.GetComponent<PlayerController>();
					if (controller != null)
						point = controller.StartFallingPoint;

					if (point.y == float.MaxValue)
					{
						point = cachedSpawnedTransform.position;
						point.y = 0;
					}

					// If the navmesh search returns the same point, the cached position is left
					// unchanged.
					Vector3 closestPoint = Util.GetClosestPointOnNavMesh(point, 100);
					if(closestPoint != point)
					{
						closestPoint.y += 0.1f;
						cachedPosition = closestPoint;
					}
				}
				
				cachedRotation = cachedSpawnedTransform.rotation;
			}

			// The spawner moves to the stored spot, so base Despawn re-parents the character there
			// at zero local offset.
			cachedTransform.position = cachedPosition;

			base.Despawn();
		}
	}
}
