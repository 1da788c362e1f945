/*
 * Spawns a friendly, player-like companion from a Picker. ImportMapInfo fills in the companion's
 * identity and one worn item per equipment slot. Init then builds the character once with Pooling,
 * which combines a weapon-specific Comrade prefab with those items and keeps it hidden under the
 * spawner. Spawn shows it, stacks buffs, shows a join toast and counts the spawn in respawn.
 * OnSpawnedEnd and Despawn tear it down, and OnDie ends the parent Picker. Without GameCore
 * initialized, the inspector's equipment ids are used in place of map data.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class CompanionSpawner : PlayerBaseSpawner
    {
        protected long		    companion_sn            = -1;
        protected string        companion_name          = string.Empty;
        protected bool          is_online               = false;

        /// <summary>
        /// Number of earlier spawns of this companion; Spawn adds one buff per count, and because
        /// this is a byte it wraps back to 0 after 256 increments.
        /// </summary>
        protected byte          respawn                 = 0;

        protected int           guild_emblem;
        protected string        guild_name              = string.Empty;

        protected List<InventoryData>
                                items                   = new List<InventoryData>();

		protected MonsterController controller;

		/// <summary>
		/// Quest levels below this value delete the whole parent Picker in Init.
		/// </summary>
		public int minimum_level = 1;

		public Color32          mainColor               = Color.blue;
        public Color32          rimColor                = Color.blue;
        public float            rimPower                = 3.0f;
        public float            rimIntensity            = 3.0f;
        public float            intensity               = 1.0f;


#region Monobehaviour Functions
        public override void Init()
        {
            base.Init();

            var tempgm = Util.GetGameManager();
            if (tempgm.QuestLevel < minimum_level)
            {
                Picker parent = GetComponentInParent<Picker>();
                // DestroyImmediate on the Picker takes this spawner with it, so Init returns at
                // once.
                DestroyImmediate(parent.gameObject);
                return;
            }

            if ( GameCore.IsInitialized )
            {
                // A companion_sn of -1 (the default) or 0 means ImportMapInfo supplied no
                // companion, so Pooling is skipped.
                if (companion_sn > 0)
                {
                    Pooling();
                }
            }
            else
            {
                // Builds the items list from the inspector slot ids: six fixed slots, plus the
                // cape only when it is non-zero.
                InventoryData temp = new InventoryData();
                temp.item_index = weapon;
                items.Add(temp);

                temp = new InventoryData();
                temp.item_index = head;
                items.Add(temp);

                temp = new InventoryData();
                temp.item_index = upper;
                items.Add(temp);

                temp = new InventoryData();
                temp.item_index = lower;
                items.Add(temp);

                temp = new InventoryData();
                temp.item_index = gloves;
                items.Add(temp);

                temp = new InventoryData();
                temp.item_index = boots;
                items.Add(temp);

                if (cape != 0)
                {
                    temp = new InventoryData();
                    temp.item_index = cape;
                    items.Add(temp);
                }

                Pooling();
            }

            // Each Init restarts the spawn count, so stacked buffs from before it do not carry
            // over.
            respawn = 0;
            SetState(State.None);
        }

        public override GameObject Spawn()
        {
            // Returns null without showing the companion once the game is ending.
            if( GM.CurProcess == GameMgr.GameProcess.WaitEnd || GM.CurProcess == GameMgr.GameProcess.End)
                return null;

            spawned.SetActive(true);

            cachedSpawnedTransform.parent   = null;
            cachedSpawnedTransform.position = Util.GetGroundContact(cachedPosition);
            cachedSpawnedTransform.rotation = cachedRotation;

            if( controller != null )
            {
                var tempController = controller as ComradeController;
                tempController.Spawner = this;

                // -1 marks no buff. The stored companion buff is applied only if it is a defined
                // SkillType other than -1, and offline it stays -1.
                SkillType type = (SkillType)(-1);

                // 포트리스일 경우 현재 속성값을 지속시간 늘려주는 버프를 받는다.
                if (GameCore.IsInitialized)
                    type = GameMgr.game_data.CompanionBuff;

				if (System.Enum.IsDefined(typeof(BMNet.SkillType), type) && type != (BMNet.SkillType)(-1))
				{
					var data = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff(type);
					tempController.AddBuff(data);
				}

                if (is_online)
                {
                    // 접속 상태 버프. 기분 좋음.
                    var data = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((SkillType)224);
                    tempController.AddBuff(data);
                }

                // 죽을 때마다 스탯 버프를 하나씩 추가로 받는다.
                for (int i = 0; i < respawn; ++i)
                {
                    // Example: on the third Spawn respawn is 2, so this buff is added twice; the
                    // first Spawn adds none.
                    var data = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((SkillType)104);
                    tempController.AddBuff(data);
                }

                tempController.OnSpawned();
                tempController.Encounter();

                // With game data present, the summon is recorded by serial number, and the join
                // toast is skipped only for ASSETDEFENCE quests.
                if(GameMgr.game_data != null)
                {
                    GM.Recorder.AddSummonCompanion(companion_sn);

                    if(GameMgr.game_data.QuestType != QuestType.ASSETDEFENCE)
                    {
                        string[] param = { string.Format(Util.LocalizedContentsString("JOINCOMPANION"), tempController.Comrade_Name) };
                        PlayerHUD.Instance.AddEventToast(param);
                    }
                }
            }

            if (GameMgr.game_data != null && GameMgr.game_data.QuestType == QuestType.DAILY)
            {
                StartCoroutine(Util.StartVibrate(0.5f, 0.5f, 1));
            }

            // Attack is set on every spawn that gets past the ending check, even when no
            // controller was found.
            SetState(Spawner.State.Attack);

            // Raised after the buffs are added, so they reflect earlier spawns only.
            ++respawn;

            return spawned;
        }

        public override void OnDie()
        {
            Picker parent = GetComponentInParent<Picker>();

            if (parent != null)
                parent.End();
        }

        public override void OnSpawnedEnd()
        {
            SetState(Spawner.State.End);
            Despawn();
        }

        public override void Despawn()
        {
            // The controller is told first, then the base class handles the spawned object.
            if( controller != null )
            {
                controller.OnDespawned();
            }

            base.Despawn();
        }
#endregion


        public void Broken()
        {
            Picker parent = GetComponentInParent<Picker>();
            parent.End();
        }

        /// <summary>
        /// NPC를 생성 시킨다.
        /// </summary>
        protected virtual void Pooling()
        {
            // The weapon's item type picks the folder, so a weapon whose Type is SWORD loads
            // Player/SWORD/Comrade.
            SDataItem weaponItem = SystemDataMgr.Instance.ItemMgr.Find(weapon);
            GameObject temp = ResourcesMgr.LoadResource("Player/" + weaponItem.Type + "/Comrade") as GameObject;
            GameObject doll = Instantiate(temp, Vector3.zero, Quaternion.identity) as GameObject;

            if (doll != null)
            {
                // Armour ids go in the fixed order upper, lower, head, gloves, boots, cape; a cape
                // of 0 is still passed.
                spawned = character.Combine(false, false, doll, weapon, new int[] { upper, lower, head, gloves, boots, cape });

				spawned.SetActive(true);

				cachedSpawnedTransform = spawned.transform;
				cachedSpawnedTransform.parent = cachedTransform;
				cachedSpawnedTransform.localPosition = Vector3.zero;
				cachedSpawnedTransform.localRotation = Quaternion.identity;

				ComradeController temp_controller = spawned.GetComponent<ComradeController>();
				if (temp_controller != null)
				{
					// The ComradeController is stored in the MonsterController field, and Spawn
					// casts it back.
					controller = temp_controller;

                    temp_controller.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);

                    // Offline the level is always 1; online it comes from the experience the game
                    // manager holds for this companion.
                    int level = 1;

                    if (GameCore.IsInitialized)
                        level = SystemDataMgr.Instance.PlayerMgr.FindByExp(GM.GetComradeData(companion_sn).character_exp).Level;

                    temp_controller.SetCharacterInfo(companion_sn, companion_name, level, guild_emblem, guild_name, items);

					temp_controller.LoadAdditionalData();

					temp_controller.TeamType = TeamType.Blue;
				}

				// Stays hidden until Spawn activates and unparents it.
				spawned.SetActive(false);
			}

			temp = null;
        }
        public void VisiblePickerBone()
        {
            // 96001 is the same item id whose BuyPrice DespairCompanionSpawner checks against the
            // player's Bone.
            PlayerHUD.Instance.VisibleBoneIcon(96001);
        }

        public override void ImportMapInfo<T>(T data)
        {
            SpawnComradeData temp = data as SpawnComradeData;

            companion_sn        = temp.comrade_data.character_sn;
            companion_name      = temp.comrade_data.character_name;
            guild_emblem        = temp.comrade_data.guild_emblem;
            guild_name          = temp.comrade_data.guild_name;
            is_online           = temp.comrade_data.is_login;

            // All slots are reset to 0, so a slot with no worn item stays empty rather than
            // keeping an earlier or inspector value.
            weapon = upper = lower = head = gloves = boots = cape = 0;

            items.Clear();

            int length = temp.comrade_data.wear_item.Count;
            for (int i = 0; i < length; ++i)
            {
                var item                = temp.comrade_data.wear_item[i];
                // Only the first item of each equipment type fills its slot and joins items; later
                // items of that type are dropped, and items of any other type are always kept.
                // Example: worn HEAD A then HEAD B sets head to A and adds only A.
                SDataItem itemData      = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

                //weapon, head, upper, lower, gloves, boots
                switch (itemData.Type)
                {
                    case ItemType.SWORD:
                    case ItemType.BLASTER:
                    case ItemType.BOMB:
                    case ItemType.SHOOT:
                    case ItemType.SHURIKEN:
                    case ItemType.KATANA:
                        if (weapon == 0)
                        {
                            weapon      = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.HEAD:
                        if (head == 0)
                        {
                            head        = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.TOP:
                        if (upper == 0)
                        {
                            upper       = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.BOTTOM:
                        if (lower == 0)
                        {
                            lower       = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.GLOVES:
                        if (gloves == 0)
                        {
                            gloves      = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.BOOTS:
                        if (boots == 0)
                        {
                            boots       = item.item_index;
                            items.Add(item);
                        }
                        break;
                    case ItemType.CAPE:
                        if (cape == 0)
                        {
                            cape        = item.item_index;
                            items.Add(item);
                        }
                        break;
                    default:
                        items.Add(item);
                        break;
                }
            }
        }
    }
} // namespace Ire
