/*
 * Spawns a hostile copy of a player character, on the Red team, inside a Mother. ImportMapInfo
 * fills in the identity and one worn item per slot. Init removes the spawner unless online data
 * names a character with all six required slots; offline it builds items from the inspector
 * defaults. It then defers to base initialization and marks the Mother's tribe. Pooling combines a
 * weapon-specific Comrade prefab with the equipment into a hidden instance. Spawn runs the base
 * spawn, stacks buffs by respawn count and shows a join toast that depends on the quest.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class CorruptSpawner : MonsterBaseSpawner
    {
        /// <summary>
        /// Display name passed to the character info; online it is overwritten from map data.
        /// </summary>
        public string           corrupt_name            = string.Empty;

        protected CombineCharacter
                                character               = new CombineCharacter();

        /// <summary>
        /// Stays -1 until ImportMapInfo sets it; online, any value at or below 0 makes Init remove
        /// the spawner.
        /// </summary>
        protected long          corrupt_sn              = -1;
        protected bool          is_online               = false;

        public int              level                   = 1;
        public int              weapon                  = 30000;        // 검 1
        public int              upper                   = 60000;        // 상의  
        public int              lower                   = 65000;        // 하의
        public int              head                    = 55000;        // 헤드기어 
        public int              gloves                  = 70000;        // 장갑
        public int              boots                   = 75000;        // 신발
        /// <summary>
        /// A cape of 0 means none. Unlike the other six slots, the cape is optional in Init and
        /// left out of the offline items list when 0.
        /// </summary>
        public int              cape                    = 0;            // 망토

        protected int           guild_emblem;
        protected string        guild_name              = string.Empty;

        public Color32          mainColor               = Color.red;
        public Color32          rimColor                = Color.red;
        public float            rimPower                = 3.0f;
        public float            rimIntensity            = 3.0f;
        public float            intensity               = 1.0f;

        protected List<InventoryData>
                                items                   = new List<InventoryData>();

        /// <summary>
        /// Resource path that Pooling builds from the weapon's item type.
        /// </summary>
        protected string        player_resource         = string.Empty;

        /// <summary>
        /// Spawn count; Spawn adds one buff per earlier spawn, and because this is a byte it wraps
        /// to 0 after 256 increments.
        /// </summary>
        private byte            respawn                 = 0;

#region Monobehaviour Functions
        public override void Init()
        {
            if ( GameCore.IsInitialized )
            {
                // Map data names no character, so the spawner unregisters from its Mother and is
                // removed at once.
                if (corrupt_sn <= 0)
                {
                    mother                  = GetComponentInParent<Mother>();
                    mother.RemoveUnusedSpawner(this);

                    DestroyImmediate(gameObject);

                    return;
                }

                // The cape is excluded from this check; any other empty slot removes the spawner
                // the same way.
                if( weapon == 0 || head == 0 || upper == 0 || lower == 0 || gloves == 0 || boots == 0)
                {
                    mother = GetComponentInParent<Mother>();
                    mother.RemoveUnusedSpawner(this);

                    DestroyImmediate(gameObject);

                    return;
                }
            }
            else
            {
                // Cleared first, so repeated Init calls do not add the inspector items twice.
                items.Clear();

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
                    temp            = new InventoryData();
                    temp.item_index = cape;
                    items.Add(temp);
                }
            }

            respawn = 0;

            // Items and the respawn count are prepared before base.Init, and the Mother's tribe is
            // changed only after it.
            base.Init();

            mother.Tribe = Tribe.Nightmare;
        }

        public override GameObject Spawn()
        {
            // Returns null once the game is ending, before the base spawn runs.
            if (GM.CurProcess == GameMgr.GameProcess.WaitEnd || GM.CurProcess == GameMgr.GameProcess.End)
                return null;

            base.Spawn();

            SpawnCoroutine();


            if ( controller != null )
            {
                var tempController = controller as ComradeController;

                // -1 means no buff. The stored corrupt buff is read only online and applied only
                // if it is a defined SkillType other than -1.
                SkillType type = (SkillType)(-1);

                // 포트리스일 경우 현재 속성값을 지속시간 늘려주는 버프를 받는다.
                if (GameCore.IsInitialized)
                    type = GameMgr.game_data.CorruptBuff;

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
                    // Example: the first Spawn adds none of this buff, and the fourth adds three.
                    var data = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff((SkillType)104);
                    tempController.AddBuff(data);
                }

                tempController.OnSpawned();

                // Only online ASSETDEFENCE quests call Encounter here; elsewhere the controller is
                // only told it spawned.
                if (GameCore.IsInitialized && GameMgr.game_data.QuestType == QuestType.ASSETDEFENCE)
                    tempController.Encounter();

                // ASSETDEFENCE gets no toast; RAID reads the JOINCORRUPT format from the name
                // table, and other quests read it from the contents table.
                if (GameMgr.game_data != null && GameMgr.game_data.QuestType != QuestType.ASSETDEFENCE)
                {
                    string[] param = { string.Empty };

                    if (GameMgr.game_data.QuestType == QuestType.RAID)
                        param = new string[1] { string.Format(          Util.LocalizedNameString("JOINCORRUPT"), tempController.Comrade_Name) };
                    else
                        param = new string[1] { string.Format(          Util.LocalizedContentsString("JOINCORRUPT"), tempController.Comrade_Name) };
                    PlayerHUD.Instance.AddEventToast(param);
                }
            }

            if(GameMgr.game_data != null && GameMgr.game_data.QuestType == QuestType.DAILY)
            {
                StartCoroutine(Util.StartVibrate(0.5f, 0.5f, 1));
            }

            // Raised after the buffs are added, so the count covers earlier spawns only.
            ++respawn;

            return spawned;
        }
#endregion

        protected override void Pooling()
        {
            SDataItem weaponItem    = SystemDataMgr.Instance.ItemMgr.Find(weapon);
            // A KATANA weapon, for instance, gives Player/KATANA/Comrade.
            player_resource         = "Player/" + weaponItem.Type + "/Comrade";

            GameObject temp         = ResourcesMgr.LoadResource(player_resource) as GameObject;
            GameObject doll         = Instantiate(temp, Vector3.zero, Quaternion.identity) as GameObject;

            if( doll != null )
            {
                // Weapon weapon, Upper upper, Upper lower, Upper head, Upper gloves, Upper boots

                spawned     = character.Combine(false, false, doll, weapon, new int[] { upper, lower, head, gloves, boots, cape });

                spawned.SetActive(true);

                cachedSpawnedTransform          = spawned.transform;
                cachedSpawnedTransform.parent   = cachedTransform;
                cachedSpawnedTransform.localPosition = Vector3.zero;
                cachedSpawnedTransform.localRotation = Quaternion.identity;

                ComradeController temp_controller
                                                = spawned.GetComponent<ComradeController>();

                if( temp_controller != null )
                {
                    controller                  = temp_controller;

                    temp_controller.SetRimMaterial( mainColor, rimColor, rimPower, rimIntensity, intensity );

                    int level = 1;

                    // The level stays 1 offline; online it is looked up from this character's
                    // stored experience.
                    if (GameCore.IsInitialized)
                        level = SystemDataMgr.Instance.PlayerMgr.FindByExp(GM.GetComradeData(corrupt_sn).character_exp).Level;

                    temp_controller.SetCharacterInfo(corrupt_sn, corrupt_name, level, guild_emblem, guild_name, items);

                    temp_controller.LoadAdditionalData();

                    // Red, where the companion and actor spawners set Blue.
                    temp_controller.TeamType    = TeamType.Red;
                }

                // Hidden until Spawn shows it.
                spawned.SetActive(false);
            }

            temp = null;
        }

        public override void ImportMapInfo<T>(T data)
        {
            SpawnComradeData temp       = data as SpawnComradeData;

            corrupt_sn                  = temp.comrade_data.character_sn;
            corrupt_name                = temp.comrade_data.character_name;
            guild_emblem                = temp.comrade_data.guild_emblem;
            guild_name                  = temp.comrade_data.guild_name;
            is_online                   = temp.comrade_data.is_login;

            // Every slot is reset to 0, so a slot the character does not wear stays 0 and then
            // fails the Init check, except the cape.
            weapon = upper = lower = head = gloves = boots = cape = 0;

            items.Clear();

            int length = temp.comrade_data.wear_item.Count;
            for (int i = 0; i < length; ++i)
            {
                var item                = temp.comrade_data.wear_item[i];
                // The first weapon, head, top, bottom, gloves, boots or cape item fills its slot
                // and is kept in items, later items for a filled slot are dropped, and any other
                // type is always kept. Example: two SWORD items keep only the first, while each
                // non-equipment item is kept.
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
