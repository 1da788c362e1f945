/*
 * WebController sits between game code and the game server. Most public methods fill one BMNet
 * request from their arguments and from Player state, then start bmWebClient.Send_AndWait as a
 * coroutine with the caller's Action<object> receiver. OnArriveResponse is the callback the client
 * is given in Start. It drops null packets and lets ErrorParse show UI for failed calls and stop
 * early. Otherwise it decodes the packet by PACKET_ID, copies the returned balances, items, buffs
 * and character_sn into Player and the camp UI, and passes the typed response to the receiver. A
 * second switch then feeds achievement counters through AchievementMgr, CheckDailyAchievement and
 * UpdateDailyAchievement. The client exists only after Start has run, and BackupPacket and
 * RestorePacket keep a first-in, first-out store of requests that can be resent one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;
using BMNet;
using MatchType = BMNet.MatchType;
using SA.Common.Pattern;
using System;
using System.Linq;

namespace Ire
{
    /// <summary>
    /// Awake calls DontDestroyOnLoad, so this component, its two queues and character_sn survive
    /// scene loads. Every request coroutine is started on this component, so deactivating or
    /// destroying its GameObject stops the requests it is still running.
    /// </summary>
    public class WebController : MonoBehaviour
    {
        /// <summary>
        /// A request held back by BackupPacket: the request object, typed only as object, and the
        /// receiver that RestorePacket later passes back to Send_AndWait with it.
        /// </summary>
        struct Queue_Data
        {
            public object req;
            public Action<object> receiver;
        }
        /// <summary>
        /// One server notice with its sender. AddServerMessage creates these entries and Notice
        /// exposes the queue that holds them.
        /// </summary>
        public struct ServerMessage
        {
            public string sender;
            public string message;
        }

        /// <summary>
        /// Assigned in Start rather than Awake, so Instance reads null for any code that runs
        /// before this component's Start. A second WebController whose Start ran later would
        /// overwrite it.
        /// </summary>
        private static WebController m_instance;
        /// <summary>
        /// Created in Start with OnArriveResponse as its response callback. SetServer, PVPURL and
        /// every Send_AndWait call dereference it, so all of them need Start to have run first.
        /// </summary>
        private BmWebClient bmWebClient;

        /// <summary>
        /// Serial of the logged-in character. It stays 0 until a login, character-create or
        /// my-character-data response sets it in OnArriveResponse. FinishRaid uses it to look up
        /// the player's own damage, and LeaveGuild sends it as the target.
        /// </summary>
        public long character_sn = 0;

        /// <summary>
        /// Requests saved by BackupPacket in arrival order. RestorePacket takes from the front, and
        /// ClearQueue empties the whole queue.
        /// </summary>
        private Queue<Queue_Data> queue_request = new Queue<Queue_Data>();
        /// <summary>
        /// Notices added through AddServerMessage, oldest first. This class only ever enqueues;
        /// readers take entries out through Notice.
        /// </summary>
        private Queue<ServerMessage> queue_notice = new Queue<ServerMessage>();

        /// <summary>
        /// Returns the queue object itself, not a copy, so a caller that dequeues here removes that
        /// notice for every other reader as well.
        /// </summary>
        public Queue<ServerMessage> Notice
        {
            get { return queue_notice; }
        }

        /// <summary>
        /// Appends with no size limit and no duplicate check, so the same sender and message pair
        /// can be queued any number of times.
        /// </summary>
        public void AddServerMessage(string _sender, string _message)
        {
            queue_notice.Enqueue(new ServerMessage()
            {
                sender = _sender,
                message = _message
            });
        }

        /// <summary>
        /// Read-only access to the component registered in Start; it returns null before then.
        /// </summary>
        public static WebController Instance
        {
            get
            {
                return m_instance;
            }
        }

        private string id = string.Empty;
        public string ID { get { return id; } }
        /// <summary>
        /// Reads straight from bmWebClient, so it throws a NullReferenceException if Start has not
        /// created the client yet.
        /// </summary>
        public string[] PVPURL
        {
            get
            {
                return bmWebClient.PvPURL;
            }
        }

        void Awake()
        {
            // Runs before any Start, so the object that later owns the client and its coroutines
            // is already marked to persist across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            // Registers this component as Instance. Until this line runs, scripts reading
            // WebController.Instance get null.
            m_instance = this;

            // The client receives this component and OnArriveResponse. OnArriveResponse takes the
            // packet together with the same Action<object> type that every Send_AndWait call here
            // supplies.
            bmWebClient = new BmWebClient(this, OnArriveResponse);
        }


        /// <summary>
        /// Forwards the server address to the client. Like the request methods, it needs Start to
        /// have created bmWebClient.
        /// </summary>
        public void SetServer(string url)
        {
            bmWebClient.SetServer(url);
        }

        /// <summary>
        /// Only stores the request and its receiver; nothing is sent until RestorePacket runs. The
        /// generic type is lost, because req is held as object, and a value-type request would be
        /// boxed here.
        /// </summary>
        public void BackupPacket<T>(T req_object, Action<object> receiver)
        {
            Queue_Data data = new Queue_Data();
            data.req = req_object;
            data.receiver = receiver;

            queue_request.Enqueue(data);
        }

        /// <summary>
        /// Sends just the oldest saved request on each call. On an empty queue it does nothing, and
        /// no receiver is called. Because data.req is typed object, Send_AndWait's type argument is
        /// inferred as object here, not as the original request type.
        /// </summary>
        public void RestorePacket()
        {
            if (queue_request.Count > 0)
            {
                Queue_Data data = queue_request.Dequeue();
                StartCoroutine(bmWebClient.Send_AndWait(data.req, data.receiver));
            }
        }

        /// <summary>
        /// Drops every saved request without sending it, so their receivers are never called.
        /// </summary>
        public void ClearQueue()
        {
            queue_request.Clear();
        }

        /// <summary>
        /// Builds the version check from the running bundle version and the device id, then sends
        /// it. The version response case passes Res_CheckVersion straight to receiver without
        /// touching Player.
        /// </summary>
        public void CheckUpdate(Action<object> receiver)
        {
            Req_CheckVersion req = new Req_CheckVersion();

            // FindObjectOfType returns null when no active GameCore exists in the loaded scenes,
            // and the next line would then throw before anything is sent.
            var core = GameObject.FindObjectOfType<GameCore>();
            req.version_string = core.bundleversion;
            req.device_uid = Util.GetAndroid_UID();
            // This method always sends os_type_I0_A1 as 1.
            req.os_type_I0_A1 = 1;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CheckVersion>(req, receiver));
        }

        /// <summary>
        /// Reads playerId from GooglePlayManager.Instance.player, so that player object must
        /// already exist. Sends device type GOOGLE, SnsType.GOOGLE and an empty user name.
        /// </summary>
        public void LoginUseSNS(Action<object> receiver)
        {
            Login(BMNet.DeviceType.GOOGLE, GooglePlayManager.Instance.player.playerId, SnsType.GOOGLE, string.Empty, receiver);
        }

        /// <summary>
        /// Device login with the same device type, an empty SNS id and SnsType.OWN. This leaves
        /// android_uid, added by Login, as the only filled id field.
        /// </summary>
        public void LoginUseDevice(Action<object> receiver)
        {
            Login(BMNet.DeviceType.GOOGLE, string.Empty, SnsType.OWN, string.Empty, receiver);
        }

        /// <summary>
        /// Shared body of both login methods. user_id ends up in sns_user_name, and both callers
        /// pass an empty string. The login response case stores character_sn before it calls
        /// receiver.
        /// </summary>
        private void Login(BMNet.DeviceType device_type, string sns_sn, SnsType sns_type, string user_id, Action<object> receiver)
        {
            Req_Login req = new Req_Login();

            req.device_type = (byte)device_type;
            req.android_uid = Util.GetAndroid_UID();
            req.sns_sn = sns_sn;
            req.sns_type = (byte)sns_type;
            req.sns_user_name = user_id;
            // Reports the result of Util.IsJailbreak. ErrorParse has a separate JAIL_BROKEN_USER
            // branch that shows an info popup.
            req.jailbreak = Util.IsJailbreak();

            StartCoroutine(bmWebClient.Send_AndWait<Req_Login>(req, receiver));
        }

        // GCM
        public void SendPushRegisteredId(BMNet.DeviceType device_type, string gcm_id, Action<object> receiver)
        {
            // Only the empty string is filtered out, and in that case the method returns without
            // sending and never calls receiver. A null gcm_id is not equal to string.Empty, so it
            // is sent as is.
            if (gcm_id == string.Empty)
            {
                return;
            }

            // The request carries only the device type and the id. The response case hands
            // Res_UpdateRegistrationId to receiver unchanged.
            Req_UpdateRegistrationId req = new Req_UpdateRegistrationId();
            req.device_type = (byte)device_type;
            req.reg_id = gcm_id;

            StartCoroutine(bmWebClient.Send_AndWait<Req_UpdateRegistrationId>(req, receiver));
        }

        // 캐릭터 생성
        public void CreateCharacter(string nick, ItemType weapon, Action<object> receiver)
        {
            // On success the create response initialises Player, connects chat and forces the
            // first-login values, so receiver already sees an initialised Player.
            Req_CharacterCreate req = new Req_CharacterCreate();

            // Login casts the caller's DeviceType, but this value is fixed at 2 whatever device
            // the game runs on.
            req.device_type = 2; // device_type : 구글, 애플구분
            req.character_name = nick;
            req.weapon_item_type = (byte)weapon;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CharacterCreate>(req, receiver));
        }

        // 로그인 후 내 캐릭터 정보
        public void GetMyCharacterData(Action<object> receiver)
        {
            Req_GetMyCharacterData req = new Req_GetMyCharacterData();
            // Same fixed device type as CreateCharacter. The response case stops early when
            // GameCore.CheckIfDetectHack reports true, and then receiver is never called.
            req.device_type = 2;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetMyCharacterData>(req, receiver));
        }

        // 인벤토리 데이터
        public void GetInventory(Action<object> receiver)
        {
            // Sends no fields. The response clears the inventory, then rebuilds items, preset
            // count and slot index before receiver runs.
            Req_GetInventoryData req = new Req_GetInventoryData();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetInventoryData>(req, receiver));
        }

        // 잡화상점
        public void BuyMaterial(int item_index, int count, Action<object> receiver)
        {
            // The buy count is sent as given, with no range check here. The response adds the
            // bought item and overwrites gold and gem.
            Req_ItemMaterialBuy req = new Req_ItemMaterialBuy();
            req.item_index = item_index;
            req.buy_count = count;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemMaterialBuy>(req, receiver));
        }

        // 구매금액처리
        public void SendPurchase(BMNet.DeviceType device_type, string sku, string message_json, string receipt, string signature, Action<object> receiver)
        {
            // Passes the store purchase data through untouched; the receipt string goes into
            // receipt_bytes. The response adds items, animates any currency that rose, then sets
            // gem, gold, bone and mileage.
            Req_InAppPurchase req = new Req_InAppPurchase();

            req.device_type = (byte)device_type;
            req.SKU = sku;
            req.message_json = message_json;
            req.receipt_bytes = receipt;
            req.signature = signature;

            StartCoroutine(bmWebClient.Send_AndWait<Req_InAppPurchase>(req, receiver));
        }

        // Premium Shop 구입
        public void BuyPremiumItem(int item_index, Action<object> receiver)
        {
            // Sends the index plus the fixed device type 2. The response case both adds
            // reward_items and passes del_item to SetItem.
            Req_PremiumShopBuyItem req = new Req_PremiumShopBuyItem();
            req.index = item_index;
            req.device_type = 2;         // device_type : 구글, 애플구분

            StartCoroutine(bmWebClient.Send_AndWait<Req_PremiumShopBuyItem>(req, receiver));
        }

        // 아이템 장착 처리
        public void ChangeItem(InventoryData item_info, Action<object> receiver)
        {
            // Sends the inventory serial and item index of the piece to equip. On success
            // EquipItem is called with the serial the server echoes back, not with item_info.
            Req_ItemChange req = new Req_ItemChange();

            req.inven_sn = item_info.inven_sn;
            req.item_index = item_info.item_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemChange>(req, receiver));
        }

        // 아이템 Lock 설정
        public void LockItem(InventoryData item_info, Action<object> receiver)
        {
            Req_ItemLock req = new Req_ItemLock();

            req.inven_sn = item_info.inven_sn;
            // Sends the opposite of the current is_lock, so each call toggles. item_info is not
            // changed here, so two calls made before the first response arrives send the same
            // value.
            req.islock = !item_info.is_lock;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemLock>(req, receiver));
        }

        // 퀘스트 목록 불러오기
        public void GetQuestList(Action<object> receiver)
        {
            // Loaded quests act as a cache: a request goes out only when Player.Instance.Quests is
            // null or empty.
            if (Player.Instance.Quests == null || Player.Instance.Quests.Count == 0)
            {
                Req_GetMyQuestList req = new Req_GetMyQuestList();
                StartCoroutine(bmWebClient.Send_AndWait<Req_GetMyQuestList>(req, receiver));
            }
            else
            {
                // Called synchronously with null instead of a response. Receivers of this method
                // must accept null; the quests are then only in Player.Instance.Quests.
                receiver(null);
            }
        }

        // 던전 목록 불러오기
        public void GetDungeonList(Action<object> receiver)
        {
            // The dungeon list response goes to receiver without updating Player.
            Req_GetDungeonList req = new Req_GetDungeonList();
            StartCoroutine(bmWebClient.Send_AndWait<Req_GetDungeonList>(req, receiver));
        }

        // 아이템 팔기
        public void SellItem(List<ItemData> items, Action<object> receiver)
        {
            // The list is sent as given. The response replaces entries with remain_item via
            // SetItems and also triggers AchievementMgr.OnGetGoods.
            Req_ItemSell req = new Req_ItemSell();
            req.items = items;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemSell>(req, receiver));
        }

        // 아이템 강화
        public void UpgradeItem(InventoryData item, List<ItemData> stones, Action<object> receiver)
        {
            // The upgrade response case counts the consumed stones. It compares current inventory
            // counts with remain_stone before the inventory is overwritten.
            Req_ItemUpgrade req = new Req_ItemUpgrade();

            req.inven_sn = item.inven_sn;
            req.item_index = item.item_index;
            // The item's current item_exp is sent as level_point.
            req.level_point = item.item_exp;
            req.ugr_stone = stones;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemUpgrade>(req, receiver));
        }

        // 아이템 초월
        public void TranscendenceItem(InventoryData item, List<ItemData_Transcendence> mat, Action<object> receiver)
        {
            // Sends the whole InventoryData and the material list. The response replaces the
            // result item and the materials and sets gold.
            Req_ItemTranscendence req = new Req_ItemTranscendence();
            req.item_main = item;
            req.item_material = mat;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemTranscendence>(req, receiver));
        }

        // 아이템 경험치 아이템으로 강화
        public void UseExpItem(List<ItemData> item, Action<object> receiver)
        {
            // The response sets the player's EXP, replaces result_item and raises the
            // item-upgrade-exp achievement.
            Req_ItemUpgradeExp req = new Req_ItemUpgradeExp();
            req.use_item = item;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemUpgradeExp>(req, receiver));
        }

        // 아이템 스톤 슬롯에 장착
        public void AddShard(InventoryData item, long shard_sn, int shard_index, Action<object> receiver)
        {
            // Picks the lowest-numbered free shard slot and sends the shard into it. If no slot is
            // free, nothing is sent and receiver is never called.
            Req_ItemEnchantReg req = new Req_ItemEnchantReg();

            req.inven_sn = item.inven_sn;
            // 10 is both the starting value and the no-slot marker: a socket replaces it only if
            // its socket_arr is below 10.
            req.shard_slot_num = 10;
            for (int i = 0; i < item.items_socket.Count; ++i)
            {
                // A socket counts as free when socket_index is 0, and the smallest socket_arr
                // among them wins. Example: sockets (arr 2, index 5), (arr 3, index 0) and (arr 1,
                // index 0) give shard_slot_num 1.
                if (item.items_socket[i].socket_index == 0 && item.items_socket[i].socket_arr < req.shard_slot_num)
                    req.shard_slot_num = (byte)item.items_socket[i].socket_arr;
            }
            // No free socket below 10 was found, so the method ends silently without a callback.
            if (req.shard_slot_num == 10)
                return;

            req.item_index = item.item_index;
            req.shard_inven_sn = shard_sn;
            req.shard_item_index = shard_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemEnchantReg>(req, receiver));
        }

        // 아이템 스톤 슬롯에서 제거
        public void RemoveShard(InventoryData item, int shard_index, int slot, Action<object> receiver)
        {
            // The caller names the slot; it is not checked against item.items_socket here. The
            // response sets gem and adds both the item and the removed shard back to the
            // inventory.
            Req_ItemEnchantDel req = new Req_ItemEnchantDel();

            req.inven_sn = item.inven_sn;
            req.item_index = item.item_index;
            req.shard_item_index = shard_index;
            // In C#'s default unchecked context the cast keeps only the low 8 bits, so a slot of
            // 256 would be sent as 0.
            req.shard_slot_num = (byte)slot;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ItemEnchantDel>(req, receiver));
        }

        // 장비 분해
        public void DisAssembleItem(List<ItemData> item, Action<object> receiver)
        {
            // The response sets gold, adds items_get and applies items_remove through SetItems. It
            // then raises the disassemble camp achievement counter.
            Req_DisAssembleItem req = new Req_DisAssembleItem();

            req.items = item;

            StartCoroutine(bmWebClient.Send_AndWait<Req_DisAssembleItem>(req, receiver));
        }

        // 아이템 합성
        public void ComposeItem(ItemData main, List<ItemData> mains, List<ItemData> subs, Action<object> receiver)
        {
            // Main item, main materials and sub materials go in three separate fields. The
            // response applies all three and then adds compose_result.
            Req_ComposeItem req = new Req_ComposeItem();

            req.compose_main = main;
            req.compose_material = mains;
            req.compose_sub = subs;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ComposeItem>(req, receiver));
        }

        // 아이템 재세공
        public void ReforgingItem(long sn, Action<object> receiver)
        {
            // Sends only the inventory serial. The response sets gem and replaces the item with
            // item_info.
            Req_ChangeItemSkill req = new Req_ChangeItemSkill();
            req.inven_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ChangeItemSkill>(req, receiver));
        }

        // 슬롯 개방 [루비]
        public void UnlockSlot(long sn, Action<object> receiver)
        {
            Req_BuyShardSlot req = new Req_BuyShardSlot();

            // Both slot-unlock methods send only the serial, and both responses add item_info.
            // This one's response also sets gem.
            req.inven_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BuyShardSlot>(req, receiver));
        }

        // 슬롯 개방 [호박]
        public void UnlockSlotByAmber(long sn, Action<object> receiver)
        {
            Req_BuyLimitShardSlot req = new Req_BuyLimitShardSlot();

            // This one's response applies item_material through SetItems and leaves gem untouched.
            req.inven_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BuyLimitShardSlot>(req, receiver));
        }

        // 보물 상자 열기
        public void OpenBox(long sn, int index, Action<object> receiver)
        {
            Req_GetIteminBox req = new Req_GetIteminBox();

            // The response sets gold, replaces the opened box through remain_item and adds
            // get_item.
            req.inven_sn = sn;
            req.item_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetIteminBox>(req, receiver));
        }

        // 프리셋 슬롯 구입
        public void AddPresetSlot(int count, Action<object> receiver)
        {
            Req_AddPresetSlot req = new Req_AddPresetSlot();

            // count is sent as presetslot_count. The response only sets gold and refreshes camp
            // data; SetPreset is called only from the inventory response.
            req.presetslot_count = count;

            StartCoroutine(bmWebClient.Send_AndWait<Req_AddPresetSlot>(req, receiver));
        }

        // 잠재옵션 초기화
        public void BonusResetItem(ItemData main, List<ItemData> mat, Action<object> receiver)
        {
            Req_BounsReset req = new Req_BounsReset();

            // The response replaces the reset item and its materials with the server's results and
            // sets gold.
            req.bonusreset_item = main;
            req.bonusreset_material = mat;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BounsReset>(req, receiver));
        }

        // 잠재옵션 스킬 강화
        public void UpgradeBonusSkill(InventoryData main, List<ItemData> mat, int type, Action<object> receiver)
        {
            Req_BonusPassiveUpgrade req = new Req_BonusPassiveUpgrade();

            req.item_main = main;
            req.item_material = mat;
            // type is sent as an int with no check here. The response applies item_result and
            // item_material and sets gem.
            req.type = type;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BonusPassiveUpgrade>(req, receiver));
        }

        // 업적 갱신
        public void SendAchievements(List<Achievement> achievements, Action<object> receiver)
        {
            Req_UpdateAchieve req = new Req_UpdateAchieve();
            // Converts every Achievement to index, grade and current count before sending. The
            // update response also runs through CheckDailyAchievement.
            var update_datas = GetAchievementUpdateData(achievements);

            req.update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_UpdateAchieve>(req, receiver));
        }

        // 업적 보상 요구
        public void RequestAchievementReward(Achievement achievement, Action<object> receiver)
        {
            Req_GetAchieveReward req = new Req_GetAchieveReward();

            // Sends a single achievement's index, grade and current count. The response animates
            // any currency that rose, sets gem, gold and bone, adds the reward item and calls
            // OnGetGoods.
            req.achieve_data.index = achievement.Index;
            req.achieve_data.grade = achievement.Grade;
            req.achieve_data.count = achievement.GetCurCount();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetAchieveReward>(req, receiver));
        }

        // 모험 관련 도감 획득 목록 요구
        public void RequestCollectionList(Action<object> receiver)
        {
            Req_CollectionList req = new Req_CollectionList();

            // The collection list response goes to receiver unchanged.
            StartCoroutine(bmWebClient.Send_AndWait<Req_CollectionList>(req, receiver));
        }

        // 모험에서 행적의 성공 알림
        public void RequestCollectionSuccess(CollectionType type, int index, byte grade, Action<object> receiver)
        {
            Req_CollectionSuccess req = new Req_CollectionSuccess();

            // type is narrowed to a byte. The response may add a collection buff to
            // Player.Instance.Buff or upgrade one already there.
            req.collection_type = (byte)type;
            req.collection_index = index;
            req.collection_grade = grade;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CollectionSuccess>(req, receiver));
        }

        // 현재 리그에 참여한 아비도스 목록 및 정보
        public void RequestGetDespairList(Action<object> receiver)
        {
            Req_GetDespairList req = new Req_GetDespairList();

            // The despair list response goes to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_GetDespairList>(req, receiver));
        }

        // 리그 랭킹 목록
        public void RequestDespairRankList(int leagueType, Action<object> receiver)
        {
            Req_DespairRankList req = new Req_DespairRankList();
            // leagueType is narrowed to a byte, so a value above 255 loses its high bits.
            req.league_type = (byte)leagueType;
            StartCoroutine(bmWebClient.Send_AndWait<Req_DespairRankList>(req, receiver));
        }

        // 참여 횟수 초기화
        public void RequestResetDespair(Action<object> receiver)
        {
            // The response sets gem from remain_gem and refreshes camp data.
            Req_ResetDespair req = new Req_ResetDespair();
            StartCoroutine(bmWebClient.Send_AndWait<Req_ResetDespair>(req, receiver));
        }

        // 아비도스 시작
        public void RequestCreateDespair(int index, byte round, Action<object> receiver)
        {
            Req_CreateDespair req = new Req_CreateDespair();

            req.despair_index = index;
            // round is sent as despair_lev. The response replaces Player.Instance.Buff with
            // character_buff.
            req.despair_lev = round;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateDespair>(req, receiver));
        }

        // 아비도스 성공
        public void RequestSuccessDespair(float playTime, List<Achievement> achievements, Action<object> receiver)
        {
            Req_SuccessDespair req = new Req_SuccessDespair();

            // Index and level come from the static GameMgr.game_data, which must still be set when
            // the despair run ends.
            req.despair_index = GameMgr.game_data.Index;
            req.despair_level = GameMgr.game_data.QuestLevel;
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();
            // Skill points from every equipped item are summed into one dictionary by
            // AbilityCalculator.GetSkillPoint, which receives it by ref.
            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // TryGetValue sets the out field to 0 when the skill is absent, so a missing bonus is
            // sent as 0.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_GOLD, out req.add_reward_gold);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_ITEM, out req.add_reward_item);
            // Only gold, exp and item bonuses are read for despair; SuccessQuest also reads the
            // bone bonus.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            // 클리어 시간에 따른 등급
            if (playTime <= 25f)
                req.clear_rank = 1;
            else if (playTime <= 35f)
                req.clear_rank = 2;
            else if (playTime <= 50f)
                req.clear_rank = 3;
            else if (playTime <= 70f)
                req.clear_rank = 4;
            else if (playTime <= 90f)
                req.clear_rank = 5;
            else
                req.clear_rank = 6;

            // clear_rank was chosen above from playTime, with inclusive limits of 25, 35, 50, 70
            // and 90. Example: 25.0 gives 1, 30 gives 2, 70 gives 4 and 90.5 gives 6.
            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessDespair>(req, receiver));
        }

        // 아비도스 실패
        public void RequestFailDespair(List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailDespair req = new Req_FailDespair();

            // Sends only achievement progress. The fail response goes to receiver and then through
            // CheckDailyAchievement.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailDespair>(req, receiver));
        }

        // 아레나 정보
        public void RequestArenaData(Action<object> receiver)
        {
            Req_ArenaData req = new Req_ArenaData();

            StartCoroutine(bmWebClient.Send_AndWait<Req_ArenaData>(req, receiver));
        }

        // 아레나 종료
        public void RequestArenaEnd(bool isWin, MatchType type, List<Achievement> achievements, Action<object> receiver)
        {
            Req_ArenaEnd req = new Req_ArenaEnd();

            // The arena end response adds get_item to the inventory before receiver runs.
            req.is_win = isWin;
            req.match_type = type;
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ArenaEnd>(req, receiver));
        }

        // 영혼 목록
        public void GetSalvation(Action<object> receiver)
        {
            Req_GetSalvationList req = new Req_GetSalvationList();

            // The salvation list response goes to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_GetSalvationList>(req, receiver));
        }

        // 영혼 랭킹 목록
        public void GetSalvationRankList(byte league, Action<object> receiver)
        {
            Req_SalvationRankList req = new Req_SalvationRankList();

            // league is already a byte and is sent unchanged.
            req.league_type = league;

            StartCoroutine(bmWebClient.Send_AndWait<Req_SalvationRankList>(req, receiver));
        }

        // 퀘스트 생성
        public void CreateQuest(int index, byte round, Action<object> receiver)
        {
            Req_CreateQuest req = new Req_CreateQuest();

            req.quest_index = index;
            req.quest_level = round;
            // This method always sends quest_type 0. The response replaces Player.Instance.Buff
            // with character_buff.
            req.quest_type = 0;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateQuest>(req, receiver));
        }

        public void CreateDungeon(int index, int round, TradeType type, Action<object> receiver)
        {
            Req_CreateDungeon req = new Req_CreateDungeon();

            req.dungeon_index = index;
            req.dungeon_lev = round;
            // buy_type carries the TradeType without conversion. The response sets buffs and gem
            // and passes item_data to SetItem.
            req.buy_type = type;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateDungeon>(req, receiver));
        }

        // 업적 영혼
        public void CreateSalvation(int index, int round, int price, long target, Action<object> receiver)
        {
            Req_CreateSalvation req = new Req_CreateSalvation();

            req.quest_index = index;
            // round is narrowed to a byte and price is sent as use_bone. In the camp scene the
            // response starts the loading wait first, then sets buffs and bone.
            req.quest_level = (byte)round;
            req.use_bone = price;
            req.target_character_sn = target;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateSalvation>(req, receiver));
        }

        // 월드 보스
        public void CreateWorldboss(int index, byte grade, Action<object> receiver)
        {
            Req_CreateWorldboss req = new Req_CreateWorldboss();

            req.boss_index = index;
            // The response replaces buffs and sets bone from remain_bone.
            req.boss_grade = grade;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateWorldboss>(req, receiver));
        }

        // 퀘스트 성공
        public void SuccessQuest(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            // Gathers equipment reward bonuses, achievement progress and recorder statistics. It
            // then merges per-comrade damage and kill counts into one list.
            Req_SuccessQuest req = new Req_SuccessQuest();
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();
            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // Four bonuses are read; any skill not present leaves its field at 0.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_BONE, out req.add_reward_bone);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_GOLD, out req.add_reward_gold);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_ITEM, out req.add_reward_item);

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;
            req.items_drop = recorder.DropItems;
            // Any non-zero recorded Damage, including a negative one, sends isdamage as true.
            req.isdamage = recorder.Damage == 0 ? false : true;
            req.killedCorrupts = recorder.KillCorrupts;
            req.summonedCompanions = recorder.SummonComapnions;
            req.recovery_use_count = recorder.UsePortionCount;
            req.quest = recorder.GetQuest();

            // Keyed by character serial, so one ComradeCombatData holds both the damage and the
            // kills of that character.
            Dictionary<long, ComradeCombatData> dic = new Dictionary<long, ComradeCombatData>();
            foreach(var pair in recorder.DamageByCorrupts)
            {
                var data = new ComradeCombatData();
                data.character_sn = pair.Key;
                // FloorToInt rounds down, so 12.7 becomes 12 and -0.5 becomes -1.
                data.damageByCorrupt = Mathf.FloorToInt(pair.Value);
                dic.Add(data.character_sn, data);
            }

            foreach(var pair in recorder.KilledByCorrupts)
            {
                ComradeCombatData data = null;
                // A character that already has damage gets its kill count set; any other gets a
                // new entry with damage left at its default. Example: damage {A: 10.9, B: 5} and
                // kills {B: 2, C: 1} give A (10, default kills), B (5, 2) and C (default damage,
                // 1).
                if (dic.TryGetValue(pair.Key, out data))
                    data.killByCorrupts = pair.Value;
                else
                {
                    data = new ComradeCombatData();
                    data.character_sn = pair.Key;
                    data.killByCorrupts = pair.Value;
                    dic.Add(data.character_sn, data);
                }
            }


            // The dictionary values become the sent list. Their order follows Dictionary
            // enumeration, not the recorder's order.
            req.comrade_combat_datas = dic.Values.ToList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessQuest>(req, receiver));
        }

        // 퀘스트 실패
        public void FailQuest(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailQuest req = new Req_FailQuest();

            // Uses the same comrade merge as SuccessQuest, but sends no reward bonuses, drops or
            // quest data.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;
            Dictionary<long, ComradeCombatData> dic = new Dictionary<long, ComradeCombatData>();
            foreach (var pair in recorder.DamageByCorrupts)
            {
                var data = new ComradeCombatData();
                data.character_sn = pair.Key;
                data.damageByCorrupt = Mathf.FloorToInt(pair.Value);
                dic.Add(data.character_sn, data);
            }

            foreach (var pair in recorder.KilledByCorrupts)
            {
                ComradeCombatData data = null;
                if (dic.TryGetValue(pair.Key, out data))
                    data.killByCorrupts = pair.Value;
                else
                {
                    data = new ComradeCombatData();
                    data.character_sn = pair.Key;
                    data.killByCorrupts = pair.Value;
                    dic.Add(data.character_sn, data);
                }
            }

            req.comrade_combat_datas = dic.Values.ToList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailQuest>(req, receiver));
        }

        public void SuccessDungeon(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            Req_SuccessDungeon req = new Req_SuccessDungeon();

            // The dungeon index comes from DungeonMgr.dungeon_data while the level comes from
            // GameMgr.game_data, so both statics must be set.
            req.dungeon_index = DungeonMgr.dungeon_data.Index;
            req.dungeon_level = GameMgr.game_data.QuestLevel;
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();
            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // Same four bonus lookups as SuccessQuest; an absent skill sends 0.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_BONE, out req.add_reward_bone);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_GOLD, out req.add_reward_gold);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_ITEM, out req.add_reward_item);
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            // No comrade combat data is built here, unlike SuccessQuest.
            req.isdamage = recorder.Damage == 0 ? false : true;
            req.items_drop = recorder.DropItems;
            req.recovery_use_count = recorder.UsePortionCount;
            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessDungeon>(req, receiver));
        }

        // 던전 실패
        public void FailDungeon(List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailDungeon req = new Req_FailDungeon();

            // A failed dungeon sends only achievement progress.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailDungeon>(req, receiver));
        }

        // 영혼 성공
        public void SuccessSalvation(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            Req_SuccessSalvation req = new Req_SuccessSalvation();
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();

            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // Salvation success reads only the EXP bonus and sends it with achievements and quest
            // data.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessSalvation>(req, receiver));
        }

        // 영혼 실패
        public void FailSalvation(List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailSalvation req = new Req_FailSalvation();

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailSalvation>(req, receiver));
        }

        // 볼드 보스 성공
        public void SuccessWorldboss(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            Req_SuccessWorldboss req = new Req_SuccessWorldboss();
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();

            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // World boss success sends gold, item and exp bonuses together with drops, summoned
            // companions and potion use.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_GOLD, out req.add_reward_gold);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_ITEM, out req.add_reward_item);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            req.items_drop = recorder.DropItems;

            req.isdamage = recorder.Damage == 0 ? false : true;
            req.summonedCompanions = recorder.SummonComapnions;
            req.recovery_use_count = recorder.UsePortionCount;
            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessWorldboss>(req, receiver));
        }

        // 볼드 보스 실패
        public void FailWorldboss(List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailWorldboss req = new Req_FailWorldboss();

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            // A failed world boss run sends only achievement progress.
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailWorldboss>(req, receiver));
        }

        // 월드 보스 보상 교환
        public void WorldBossLevelDown(int index, Action<object> receiver)
        {
            Req_WorldbossLevelDown req = new Req_WorldbossLevelDown();

            // Sends only the boss index. The response sets gem and refreshes camp data.
            req.boss_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_WorldbossLevelDown>(req, receiver));
        }

        // 퀘스트 소모품 아이템
        public void UseConsumable(ItemType item_type, TradeType trade_type, Action<object> receiver = null)
        {
            // receiver is optional. The consumable response case tests it for null before calling
            // it, and first updates Bone or Revive and the currencies depending on return_type.
            Req_UseConsumable req = new Req_UseConsumable();
            req.use_type = (int)item_type;
            req.trade_type = (int)trade_type;

            // With no type argument written, T is inferred as Req_UseConsumable from req.
            StartCoroutine(bmWebClient.Send_AndWait(req, receiver));
        }

        // Avydos 야블류
        public void UseConsumableForDespair(ItemType item_type, TradeType trade_type, Action<object> receiver)
        {
            // Same shape as UseConsumable but a separate request type. Its response branch for
            // return_type 305 sets gem but not gold.
            Req_DespairUseConsumable req = new Req_DespairUseConsumable();
            req.use_type = (int)item_type;
            req.trade_type = (int)trade_type;

            StartCoroutine(bmWebClient.Send_AndWait(req, receiver));
        }

        // 던전 캐릭터 부활
        public void DungeonRevive(Action<object> receiver)
        {
            // Sends fixed values, trade_type 1 and use_type 305; 305 is the same number the
            // consumable response cases branch on. The response sets gem and the game manager's
            // Revive count.
            Req_DungeonUseConsumable req = new Req_DungeonUseConsumable();
            req.trade_type = 1;
            req.use_type = 305;

            StartCoroutine(bmWebClient.Send_AndWait(req, receiver));
        }

        // 내 친구 목록 불러오기
        public void GetMyFriends(Action<object> receiver)
        {
            // The friend list response also replaces Player.Instance.Friends and reports the
            // friend count to achievements.
            Req_FriendList req = new Req_FriendList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendList>(req, receiver));
        }

        // 추천 친구 목록 불러오기
        public void GetRecommendFriends(Action<object> receiver)
        {
            Req_FriendRecommendList req = new Req_FriendRecommendList();

            // The recommendation list goes to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendRecommendList>(req, receiver));
        }

        // 요청중인 목록 불러오기
        public void GetRequestFriends(Action<object> receiver)
        {
            Req_FriendRequestList req = new Req_FriendRequestList();

            // Pending requests go to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendRequestList>(req, receiver));
        }

        // 친구에게 요청 
        public void RequestFriend(long sn, string name, Action<object> receiver)
        {
            // Both the serial and the name of the target are sent.
            Req_FriendRequest req = new Req_FriendRequest();
            req.character_name_res = name;
            req.character_sn_res = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendRequest>(req, receiver));
        }

        // 친구 수락/거절
        public void AcceptFriend(FriendsData friend, Action<object> receiver)
        {
            // Accept and Decline send the same request type and differ only in is_accept.
            Req_FriendAccept req = new Req_FriendAccept();

            req.is_accept = true;
            req.request_sn = friend.request_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendAccept>(req, receiver));
        }

        public void DeclineFriend(FriendsData friend, Action<object> receiver)
        {
            Req_FriendAccept req = new Req_FriendAccept();

            req.is_accept = false;
            req.request_sn = friend.request_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendAccept>(req, receiver));
        }

        // 친구 찾기
        public void FindFriend(string friend_name, Action<object> receiver)
        {
            Req_FriendSearch req = new Req_FriendSearch();

            // The search name is sent as given, and the result goes to receiver unchanged.
            req.character_name = friend_name;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendSearch>(req, receiver));
        }

        // 친구 정보 자세히
        public void GetFriendsInfo(long sn, Action<object> receiver)
        {
            // Fetches another character's data by serial; the response arrives through the
            // FRIEND_INFO case.
            Req_GetOtherCharacterData req = new Req_GetOtherCharacterData();

            req.character_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetOtherCharacterData>(req, receiver));
        }

        // 친구 삭제
        public void RemoveFriend(FriendsData friend, Action<object> receiver)
        {
            // The response replaces Player.Instance.Friends with the server's list and reports
            // friends_current_count to achievements.
            Req_FriendDel req = new Req_FriendDel();

            req.character_sn_friend = friend.character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendDel>(req, receiver));
        }

        // 우편
        public void GetPostList(Action<object> receiver)
        {
            Req_PostList req = new Req_PostList();

            // The post list goes to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_PostList>(req, receiver));
        }

        // 우편 아이템 획득
        public void ReceivePost(bool all, PostData post, Action<object> receiver)
        {

            // When all is true, post is ignored and may be null; otherwise its post_sn is read.
            Req_PostAttachReceive req = new Req_PostAttachReceive();

            // post_sn 0 is the value sent for the receive-all case.
            if (all)
                req.post_sn = 0;
            else
                req.post_sn = post.post_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PostAttachReceive>(req, receiver));
        }

        // 계정등록
        public void RequestCertCode(Action<object> receiver)
        {
            // Sends no fields. The cert code response goes to receiver unchanged.
            Req_DeviceCertCode req = new Req_DeviceCertCode();

            StartCoroutine(bmWebClient.Send_AndWait<Req_DeviceCertCode>(req, receiver));
        }

        /// <summary>
        /// Unlike Login, this sends both the device id and the Android id along with the code and
        /// SNS details.
        /// </summary>
        public void SendCertCode(string code, BMNet.DeviceType device_type, string sns_sn, SnsType sns_type, string sns_user_name, Action<object> receiver)
        {
            Req_AddDevice req = new Req_AddDevice();

            req.code = code;
            req.device_type = (byte)device_type;
            req.device_uid = Util.GetDevice_UID();
            req.android_uid = Util.GetAndroid_UID();
            req.sns_sn = sns_sn;
            req.sns_type = (byte)sns_type;
            req.sns_user_name = sns_user_name;

            StartCoroutine(bmWebClient.Send_AndWait<Req_AddDevice>(req, receiver));
        }

        // 균열 획득
        public void GetCrack(Action<object> receiver)
        {
            Req_CrackList req = new Req_CrackList();

            // The crack list response goes to receiver unchanged.
            StartCoroutine(bmWebClient.Send_AndWait<Req_CrackList>(req, receiver));
        }

        // 균열 열기
        public void OpenCrack(int crack_index, bool is_gem, Action<object> receiver)
        {
            Req_CrackOpen req = new Req_CrackOpen();

            // is_gem selects the payment flag. The response sets gem, applies item_data and
            // refreshes camp data.
            req.is_gem = is_gem;
            req.crack_index = crack_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CrackOpen>(req, receiver));
        }

        // 균열 참여
        public void JoinCrack(int crack_index, Action<object> receiver)
        {
            Req_CrackJoin req = new Req_CrackJoin();

            // The response sets bone, refreshes camp data and counts toward a camp achievement.
            req.crack_index = crack_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CrackJoin>(req, receiver));
        }

        // 균열 삭제
        public void RemoveCrack(int crack_index, Action<object> receiver)
        {
            Req_CrackShareDel req = new Req_CrackShareDel();

            // The share-delete response goes to receiver unchanged.
            req.crack_index = crack_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CrackShareDel>(req, receiver));
        }

        // 균열 시작
        public void CreateCrack(int index, byte level, List<long> friends, Action<object> receiver)
        {
            Req_CreateCrack req = new Req_CreateCrack();

            req.crack_index = index;
            req.crack_level = 1;
            // friends is sent as the caller's list of serials. The start response replaces the
            // buff list.
            req.friends = friends;
            

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateCrack>(req, receiver));
        }

        // 균열 성공
        public void SuccessCrack(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            Req_SuccessCrack req = new Req_SuccessCrack();
            Dictionary<SkillType, int> skill_dic = new Dictionary<SkillType, int>();
            List<InventoryData> equipments = Player.Instance.InvenMgr.GetEquippedItems();
            for (int i = 0; i < equipments.Count; i++)
                AbilityCalculator.GetSkillPoint(equipments[i], ref skill_dic);

            // Gold, exp and item bonuses are read here, with drops, potion count and quest data.
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_GOLD, out req.add_reward_gold);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_EXP, out req.add_reward_exp);
            skill_dic.TryGetValue(SkillType.PVE_ADD_REWARD_QUEST_ITEM, out req.add_reward_item);
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            req.items_drop = recorder.DropItems;
            req.recovery_use_count = recorder.UsePortionCount;
            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessCrack>(req, receiver));
        }

        // 균열 실패
        public void FailCrack(List<Achievement> achievements, Action<object> receiver)
        {
            Req_FailCrack req = new Req_FailCrack();
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailCrack>(req, receiver));
        }

        // 전승의 시작
        public void CreateBM(int index, Action<object> receiver)
        {
            Req_CreateBloodmemory req = new Req_CreateBloodmemory();

            // The response replaces buffs, sets bone and refreshes camp data.
            req.bm_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CreateBloodmemory>(req, receiver));
        }

        // 전승 성공
        public void SuccessBM(QuestRecorder recorder, List<Achievement> achievements, float playtime, Action<object> receiver)
        {
            Req_SuccessBloodmemory req = new Req_SuccessBloodmemory();
            // Sends the play time in seconds with drops and quest data; no equipment bonuses are
            // read for this mode.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;
            req.items_drop = recorder.DropItems;
            req.play_time_sec = playtime;
            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_SuccessBloodmemory>(req, receiver));
        }

        // 전승 실패
        public void FailBM(List<Achievement> achievements, float playtime, Action<object> receiver)
        {
            Req_FailBloodmemory req = new Req_FailBloodmemory();

            // Only achievement progress reaches the server on failure.
            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_FailBloodmemory>(req, receiver));
        }

        // 길드 레이드 양식에 맞추어 데미지 계산
        public void FinishRaid(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
        {
            // Builds one helper entry per summoned companion and sends a total that includes their
            // damage.
            Req_GuildRaidBossFinish req = new Req_GuildRaidBossFinish();

            // 본인 데미지
            float my_damage = recorder.GetAttackDamage(character_sn);

            // 소환한 길드원 데미지 배열 생성
            req.helper = new List<GuildBossDamageData>();
            // Example: own damage 100.6 and helpers 50.7 and 20.9 give helper entries 50 and 20.
            // attack_damage is then floor(172.2) = 172, which can exceed the sum of the floored
            // parts (170).
            for (int i = 0; i < recorder.SummonComapnions.Count; ++i)
            {
                GuildBossDamageData temp = new GuildBossDamageData();
                temp.character_sn = recorder.SummonComapnions[i];
                // GetAttackDamage is queried by each companion's serial, so a serial listed twice
                // in SummonComapnions adds its damage twice.
                float damage = recorder.GetAttackDamage(temp.character_sn);
                // 본인 데미지에 더함
                my_damage += damage;
                temp.attack_damage = Mathf.FloorToInt(damage);

                req.helper.Add(temp);
            }

            // Floored once after summing, so fractions from separate parts can add up to an extra
            // point.
            req.attack_damage = Mathf.FloorToInt(my_damage);

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);

            req.achieve_update_datas = update_datas;

            req.items_drop = recorder.DropItems;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidBossFinish>(req, receiver));
        }

        // 전승 정보
        public void GetBloodMemoryData(int index, Action<object> receiver)
        {
            Req_Bloodmemory req = new Req_Bloodmemory();

            // Sends only the index; the data goes to receiver unchanged.
            req.bm_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_Bloodmemory>(req, receiver));
        }

        // 전승 랭킹
        public void GetBloodMemoryRankList(int index, Action<object> receiver)
        {
            Req_BloodmemoryRankList req = new Req_BloodmemoryRankList();

            // The rank list goes to receiver unchanged.
            req.bm_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BloodmemoryRankList>(req, receiver));
        }

        // 마을 : 제작소
        public void GetUnlockedRecipes(Action<object> receiver)
        {
            // Unlike GetQuestList, only null triggers a request, so an empty list counts as
            // loaded.
            if (Player.Instance.unlocked_recipes == null)
            {
                Req_RecipeUnlockedList req = new Req_RecipeUnlockedList();
                StartCoroutine(bmWebClient.Send_AndWait<Req_RecipeUnlockedList>(req, receiver));
            }
            else
            {
                // Synchronous null callback; the data is then in Player.Instance.unlocked_recipes.
                receiver(null);
            }
        }

        /// <summary>
        /// The response calls unlocked_recipes.Add, so the list must have been loaded by
        /// GetUnlockedRecipes first.
        /// </summary>
        public void UnlockRecipe(int index, Action<object> receiver)
        {
            Req_RecipeUnlock req = new Req_RecipeUnlock();
            req.index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_RecipeUnlock>(req, receiver));
        }

        // 마을 : 상점
        public void GetShopInfo(Action<object> receiver)
        {
            Req_MyShopInfo req = new Req_MyShopInfo();

            // Shop info goes to receiver without updating Player.
            StartCoroutine(bmWebClient.Send_AndWait<Req_MyShopInfo>(req, receiver));
        }

        // 마을 : 문명의 중심지
        public void GetCampData(Action<object> receiver)
        {
            Req_Campzone req = new Req_Campzone();

            // The response also replaces Player.Instance.Buff and sets FreeShop from
            // freebuy_remind_sec.
            StartCoroutine(bmWebClient.Send_AndWait<Req_Campzone>(req, receiver));
        }

        // 월드 맵
        public void GetWorldData(Action<object> receiver)
        {
            Req_Worldzone req = new Req_Worldzone();

            // The response sets the season-end flag and BuyEco and initialises
            // CampMgr.Instance.tasksMgr, so CampMgr must exist.
            StartCoroutine(bmWebClient.Send_AndWait<Req_Worldzone>(req, receiver));
        }

        // 탐험 슬롯 처리
        public void EndExpedition(int index, Action<object> receiver)
        {
            Req_ExpeditionEnd req = new Req_ExpeditionEnd();

            // The response applies get_buff through ApplyCharacterBuff, updates the expedition
            // task and feeds the expedition achievements.
            req.index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ExpeditionEnd>(req, receiver));
        }

        // 숙련도 갱신
        public void UpgradeExpedition(int index, TradeType pay_type, Action<object> receiver)
        {
            Req_ExpeditionUpgrade req = new Req_ExpeditionUpgrade();

            req.expedition_index = index;
            // pay_type is the TradeType narrowed to a byte. The response updates the task and then
            // applies get_buff.
            req.pay_type = (byte)pay_type;

            StartCoroutine(bmWebClient.Send_AndWait<Req_ExpeditionUpgrade>(req, receiver));
        }

        // 월드맵 효율구입
        public void BuyEcoBuff(Action<object> receiver)
        {
            Req_EcoBuffBuy req = new Req_EcoBuffBuy();

            // The response replaces the first buff of the returned type, or adds it, and then sets
            // gem and BuyEco.
            StartCoroutine(bmWebClient.Send_AndWait<Req_EcoBuffBuy>(req, receiver));
        }

        // 광고보고 천공동굴 도전횟수 얻기
        public void AdsForTemple(Action<object> receiver)
        {
            Req_TempleBuffAD req = new Req_TempleBuffAD();

            // The response applies character_buff and refreshes the expedition task, as
            // EndExpedition's response does.
            StartCoroutine(bmWebClient.Send_AndWait<Req_TempleBuffAD>(req, receiver));
        }

        // 광고보고 루비얻기
        public void AdsForGem(Action<object> receiver)
        {
            Req_AdReward req = new Req_AdReward();
            // The response always calls IncreaseGem with the old and new values, even when the gem
            // count did not rise, and then sets Gem.
            StartCoroutine(bmWebClient.Send_AndWait<Req_AdReward>(req, receiver));
        }

        // 월드 보스
        public void GetWorldBoss(int index, Action<object> receiver)
        {
            Req_GetWorldboss req = new Req_GetWorldboss();

            // Sends only the boss index; the data goes to receiver unchanged.
            req.boss_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetWorldboss>(req, receiver));
        }

        // 마을 : 수상한 인물의 상점
        public void GetBlackMarketList(bool refresh, Action<object> receiver)
        {
            Req_BlackMarketList req = new Req_BlackMarketList();
            // The refresh flag travels inside the list request. RefreshBlackMarket is a separate
            // request whose response sets gem.
            req.is_refresh_market_list = refresh;

            StartCoroutine(bmWebClient.Send_AndWait<Req_BlackMarketList>(req, receiver));
        }

        public void RefreshBlackMarket(Action<object> receiver)
        {
            Req_BlackMarketRefresh req = new Req_BlackMarketRefresh();

            // The response sets gem from remaind_gem and refreshes camp data.
            StartCoroutine(bmWebClient.Send_AndWait<Req_BlackMarketRefresh>(req, receiver));
        }

        // 마을 : 약탈대
        // 약탈 내역
        public void GetPlunder(Action<object> receiver)
        {
            Req_GetPlunder req = new Req_GetPlunder();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetPlunder>(req, receiver));
        }

        // 약탈 대상 찾기
        public void FindPlunderTarget(int index, Action<object> receiver)
        {
            Req_GetPlunderTarget req = new Req_GetPlunderTarget();
            // The response overwrites gold and bone, updates the expedition task and refreshes
            // camp data.
            req.expedition_index = index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GetPlunderTarget>(req, receiver));
        }

        // 약탈 시작
        public void CreatePlunder(PlunderTarget target, List<long> friends, Action<object> receiver)
        {
            // Attack and retake both send Req_PlunderCreate. CreateReclaim differs only by setting
            // is_retake to true.
            Req_PlunderCreate req = new Req_PlunderCreate();

            req.is_retake = false;
            req.target_character_sn = target.character_sn;
            req.expedition_index = target.expedition_index;
            req.friends = friends;
            
            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderCreate>(req, receiver));
        }

        // 약탈 회수 시작
        public void CreateReclaim(PlunderTarget target, List<long> friends, Action<object> receiver)
        {
            Req_PlunderCreate req = new Req_PlunderCreate();

            req.is_retake = true;
            req.target_character_sn = target.character_sn;
            req.expedition_index = target.expedition_index;
            req.friends = friends;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderCreate>(req, receiver));
        }

        // 약탈 성공
        public void SuccessPlunder(QuestRecorder recorder, List<Achievement> achievements,  Action<object> receiver)
        {
            // Sends achievements and quest data. The response credits gold, bone or an item
            // depending on the expedition's type.
            Req_PlunderSuccess req = new Req_PlunderSuccess();

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            req.achieve_update_datas = update_datas;
            req.quest = recorder.GetQuest();

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderSuccess>(req, receiver));
        }

        // 약탈 실패
        public void FailPlunder(List<Achievement> achievements, Action<object> receiver)
        {
            Req_PlunderFail req = new Req_PlunderFail();

            List<AchievementUpdateData> update_datas = GetAchievementUpdateData(achievements);
            // Only achievement progress is sent on a failed plunder.
            req.achieve_update_datas = update_datas;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderFail>(req, receiver));
        }

        // 약탈 종료
        public void GetPlunderReward(ExpeditionInfo plunder, Action<object> receiver)
        {
            Req_PlunderAttackerEnd req = new Req_PlunderAttackerEnd();

            // Sends only the expedition index, and the attacker-end response goes to receiver
            // unchanged.
            req.expedition_index = plunder.expedition_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderAttackerEnd>(req, receiver));
        }

        // 약탈 보상
        public void GivePlunderReward(ExpeditionInfo plunder, Action<object> receiver)
        {
            Req_PlunderDefenderEnd req = new Req_PlunderDefenderEnd();

            req.expedition_index = plunder.expedition_index;
            // The defender end also sends plunder_name. The response refreshes the expedition
            // task.
            req.plunder_name = plunder.plunder_name;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderDefenderEnd>(req, receiver));
        }

        // 약탈 정보 보기
        public void GetPlunderInfo(ExpeditionInfo plunder, Action<object> receiver)
        {
            Req_PlunderTaskInfo req = new Req_PlunderTaskInfo();

            // The task info response goes to receiver unchanged.
            req.expedition_index = plunder.expedition_index;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderTaskInfo>(req, receiver));
        }

        // 약탈 실드 사용
        public void UseExpeditionShield(ExpeditionInfo expedition, int item, Action<object> receiver)
        {
            Req_PlunderShield req = new Req_PlunderShield();

            req.expedition_index = expedition.expedition_index;
            // item is the shield's item index. The response sets gem, updates the task and
            // refreshes camp data.
            req.item_index = item;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderShield>(req, receiver));
        }

        // 친구 소환 쿨타임 초기화
        public void ResetSummonLimit(Action<object> receiver)
        {
            Req_FriendSummonReset req = new Req_FriendSummonReset();

            // The response replaces the friends list, sets gem and refreshes camp data.
            StartCoroutine(bmWebClient.Send_AndWait<Req_FriendSummonReset>(req, receiver));
        }

        // 약탈 메시지 설정
        public void SetPlunderMessage(byte message, Action<object> receiver)
        {
            Req_PlunderMessage req = new Req_PlunderMessage();

            // message is a byte code chosen by the caller and is sent as given.
            req.plunder_message = message;

            StartCoroutine(bmWebClient.Send_AndWait<Req_PlunderMessage>(req, receiver));
        }

        // 가방 칸 추가
        public void AddInventorySlot(int num, TradeType trade, Action<object> receiver)
        {
            Req_SetInventorySlot req = new Req_SetInventorySlot();

            // num is sent as inven_index. The response sets InvenIndex, calls SetInvenSlot and
            // overwrites gem and gold.
            req.inven_index = num;
            req.buy_type = trade;

            StartCoroutine(bmWebClient.Send_AndWait<Req_SetInventorySlot>(req, receiver));
        }

        // 튜토리얼
        public void StartTutorial(Action<object> receiver)
        {
            Req_TutorialStart req = new Req_TutorialStart();

            // The tutorial start response adds item_list to the inventory.
            StartCoroutine(bmWebClient.Send_AndWait<Req_TutorialStart>(req, receiver));
        }

        // 옵션 변경
        public void OptionControl(GameLanguage language, bool all, bool night, Action<object> receiver)
        {
            Req_OptionControl req = new Req_OptionControl();

            // Sends the language, both push switches and the saved push registration id, with the
            // fixed device type 2.
            req.device_type = 2; // device_type : 구글, 애플구분
            req.language_type = (int)language;
            req.push_all = all;
            req.push_night = night;
            string gcm_key;
            // When nothing is stored under that key, an empty reg_id is sent instead.
            if (SaveDataMgr.LoadApplicationData<string>("?tag=GCM", out gcm_key))
            {
                req.reg_id = gcm_key;
            }
            else
            {
                req.reg_id = string.Empty;
            }

            StartCoroutine(bmWebClient.Send_AndWait<Req_OptionControl>(req, receiver));
        }


        // 길드 정보
        public void GetGuildInfo(Action<object> receiver)
        {
            Req_GuildInfo req = new Req_GuildInfo();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildInfo>(req, receiver));
        }

        // 길드 목록
        public void GetGuildList(Action<object> receiver)
        {
            Req_GuildList req = new Req_GuildList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildList>(req, receiver));
        }

        // 길드 이름 검색
        public void SearchGuild(string name, Action<object> receiver)
        {
            Req_GuildSearch req = new Req_GuildSearch();

            // The search name is sent as given.
            req.search_name = name;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildSearch>(req, receiver));
        }

        // 길드 가입
        public void JoinGuild(int sn, Action<object> receiver)
        {
            Req_GuildJoin req = new Req_GuildJoin();

            req.guild_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildJoin>(req, receiver));
        }

        // 길드 창설
        public void InceptionGuild(string name, string introduce, int emblem, Action<object> receiver)
        {
            Req_GuildCreate req = new Req_GuildCreate();

            req.guild_name = name;
            req.guild_info = introduce;
            // The create response sets gem from remain_gem and refreshes camp data.
            req.emblem = emblem;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildCreate>(req, receiver));
        }

        // 길드원 조회
        public void GetGuildMembers(int sn, Action<object> receiver)
        {
            // sn 0 selects the player's own guild member list; any other value asks for that
            // guild's members.
            if (sn == 0)
            {
                Req_GuildMemberList req = new Req_GuildMemberList();

                StartCoroutine(bmWebClient.Send_AndWait<Req_GuildMemberList>(req, receiver));
            }
            else
            {
                Req_OtherGuildMemberList req = new Req_OtherGuildMemberList();

                req.guild_sn = sn;

                StartCoroutine(bmWebClient.Send_AndWait<Req_OtherGuildMemberList>(req, receiver));
            }
        }

        // 길드가입 설정
        public void JoinableGuild(bool joinable,Action<object> receiver)
        {
            Req_GuildJoinStauts req = new Req_GuildJoinStauts();

            // joinable is sent as status.
            req.status = joinable;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildJoinStauts>(req, receiver));
        }

        // 길드맴버 정원 증가
        public void ExtendGuildMember(Action<object> receiver)
        {
            Req_GuildExtendMember req = new Req_GuildExtendMember();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildExtendMember>(req, receiver));
        }

        // 가입요청자 목록
        public void GetJoinGuildMember(Action<object> receiver)
        {
            Req_GuildJoinList req = new Req_GuildJoinList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildJoinList>(req, receiver));
        }

        // 가입요청 수락 (proc_type : 0) 혹은 거절 (proc_type : 1)
        public void AcceptJoinGuildMember(long character_sn, Action<object> receiver)
        {
            // Accept and Reject share Req_GuildPermission and differ only in proc_type.
            Req_GuildPermission req = new Req_GuildPermission();

            req.proc_type = 0;
            req.target_character_sn = character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildPermission>(req, receiver));
        }

        public void RejectJoinGuildMember(long character_sn, Action<object> receiver)
        {
            Req_GuildPermission req = new Req_GuildPermission();

            req.proc_type = 1;
            req.target_character_sn = character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildPermission>(req, receiver));
        }

        // 길드원 추방 (proc_type : 1)
        public void ExpelGuildMember(long character_sn, Action<object> receiver)
        {
            // Same request type as LeaveGuild, but with proc_type 1 and another character as the
            // target.
            Req_GuildQuit req = new Req_GuildQuit();

            req.target_character_sn = character_sn;
            req.proc_type = 1;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildQuit>(req, receiver));
        }

        // 출석
        public void AttendanceGulid(Action<object> receiver)
        {
            Req_GuildAttend req = new Req_GuildAttend();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildAttend>(req, receiver));
        }

        // 레벨 보상
        public void GuildLevelReward(Action<object> receiver)
        {
            Req_GuildLevelReward req = new Req_GuildLevelReward();

            // The level reward response adds item_list to the inventory.
            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildLevelReward>(req, receiver));
        }

        // 길드 랭킹
        public void GetGuildRankList(Action<object> receiver)
        {
            Req_GuildRankList req = new Req_GuildRankList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRankList>(req, receiver));
        }

        // 길드 랭킹 보상
        public void GetGuildRankRewardList(Action<object> receiver)
        {
            Req_GuildRankRewardList req = new Req_GuildRankRewardList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRankRewardList>(req, receiver));
        }

        // 길드 랭킹 보상 획득
        public void GetGuildRankReward(Action<object> receiver)
        {
            Req_GuildRankGetReward req = new Req_GuildRankGetReward();

            // The response sets gem from remain_gem without refreshing camp data.
            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRankGetReward>(req, receiver));
        }

        // 길드에 재화 기부
        public void DonateGuildCoin(TradeType type, int amount, Action<object> receiver)
        {
            Req_GuildCoinGive req = new Req_GuildCoinGive();

            // amount and type are sent as given. The response overwrites gem, bone and gold
            // whatever type was donated.
            req.give_coin = amount;
            req.trade_type = (int)type;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildCoinGive>(req, receiver));
        }

        // 길드 공지
        public void ChangeGuildNotice(string notice, Action<object> receiver)
        {
            Req_GuildNotice req = new Req_GuildNotice();

            // The notice and the introduction share Req_GuildNotice; proc_type 0 is used here and
            // 1 in ChangeGuildIntroduce.
            req.text_value = notice;
            req.proc_type = 0;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildNotice>(req, receiver));
        }

        // 길드 소개문
        public void ChangeGuildIntroduce(string introduce, Action<object> receiver)
        {
            Req_GuildNotice req = new Req_GuildNotice();

            req.text_value = introduce;
            req.proc_type = 1;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildNotice>(req, receiver));
        }

        // 길드 랭킹 참여순
        public void GetGuildRank(Action<object> receiver)
        {
            // No request is made; receiver is called at once with null.
            receiver(null);
        }

        // 길드 맴버 권한 변경/규정
        // 길드마스터로 권한 이전
        public void DelegateGuildMaster(long character_sn, Action<object> receiver)
        {
            Req_GuildGrade req = new Req_GuildGrade();

            // proc_type selects the grade change: 0 here, 1 in AppointGuildViceMaster and 2 in
            // DemotionGuildViceMaster.
            req.proc_type = 0;
            req.target_character_sn = character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildGrade>(req, receiver));
        }

        // 부길마 등급 으로 임명
        public void AppointGuildViceMaster(long character_sn, Action<object> receiver)
        {
            Req_GuildGrade req = new Req_GuildGrade();

            req.proc_type = 1;
            req.target_character_sn = character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildGrade>(req, receiver));
        }

        // 부길마 등급 해임
        public void DemotionGuildViceMaster(long character_sn, Action<object> receiver)
        {
            Req_GuildGrade req = new Req_GuildGrade();

            req.proc_type = 2;
            req.target_character_sn = character_sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildGrade>(req, receiver));
        }

        // 길드 탈퇴
        public void LeaveGuild(Action<object> receiver)
        {
            Req_GuildQuit req = new Req_GuildQuit();

            // Targets the player's own character_sn, so a login or character response must have
            // set it first.
            req.target_character_sn = character_sn;
            req.proc_type = 0;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildQuit>(req, receiver));
        }

        // 길드 해산
        public void DeleteGuild(Action<object> receiver)
        {
            Req_GuildDelete req = new Req_GuildDelete();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildDelete>(req, receiver));
        }

        // 우편 확인
        public void GetGuildPost(long sn, Action<object> receiver)
        {
            Req_GuildPostGet req = new Req_GuildPostGet();

            // Sends only the post serial; the result goes to receiver unchanged.
            req.post_sn = sn;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildPostGet>(req, receiver));
        }

        // 길드 레이드

        // 길드 레이드 보스 정보
        public void GetGuildRaid(Action<object> receiver)
        {
            Req_GuildRaidInfo req = new Req_GuildRaidInfo();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidInfo>(req, receiver));
        }

        // 길드 레이드 보스 소환
        public void SummonGuildRaid(int index, byte level, Action<object> receiver)
        {
            Req_GuildRaidBossSpwan req = new Req_GuildRaidBossSpwan();

            req.boss_index = index;
            // boss_level is a byte. The spawn response goes to receiver unchanged.
            req.boss_level = level;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidBossSpwan>(req, receiver));
        }

        // 길드 레이드 참가자 정보
        public void GetGuildRaidMember(Action<object> receiver)
        {
            Req_GuildRaidMemberList req = new Req_GuildRaidMemberList();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidMemberList>(req, receiver));
        }

        // 길드 레이드 보상
        public void GetGuildRaidReward(int index, byte level, Action<object> receiver)
        {
            Req_GuildRaidReward req = new Req_GuildRaidReward();

            // The reward response adds reward_item to the inventory.
            req.boss_index = index;
            req.boss_level = level;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidReward>(req, receiver));
        }

        // 길드 레이드 강제 종료
        public void CloseGuildRaid(int index, byte level, Action<object> receiver)
        {
            Req_GuildRaidBossEnd req = new Req_GuildRaidBossEnd();

            // Uses the same index and level fields as the reward request. The end response goes to
            // receiver unchanged.
            req.boss_index = index;
            req.boss_level = level;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidBossEnd>(req, receiver));
        }

        // 길드 레이드 시작
        public void CreateGuildRaid(int index, byte level, List<long> friends, Action<object> receiver)
        {
            Req_GuildRaidBossCreate req = new Req_GuildRaidBossCreate();

            req.boss_index = index;
            req.boss_level = level;
            // friends lists the serials sent with the start. The response goes to receiver
            // unchanged.
            req.friends = friends;

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidBossCreate>(req, receiver));
        }

        // 길드 레이드 랭킹
        public void GetGuildRaidContribution(Action<object> receiver)
        {
            Req_GuildRaidMemberContribution req = new Req_GuildRaidMemberContribution();

            StartCoroutine(bmWebClient.Send_AndWait<Req_GuildRaidMemberContribution>(req, receiver));
        }

        // 닉네임 변경
        public void ChangeNickname(string nickname, Action<object> receiver)
        {
            Req_CharacternameChange req = new Req_CharacternameChange();

            // The name change response only reaches receiver; no Player field is changed here.
            req.character_name = nickname;

            StartCoroutine(bmWebClient.Send_AndWait<Req_CharacternameChange>(req, receiver));
        }

        // 매크로 체크 실패
        public void FailMacroVerify()
        {
            Req_MacroCheckFail req = new Req_MacroCheckFail();

            // Passes null as receiver, so the caller gets no result back.
            StartCoroutine(bmWebClient.Send_AndWait<Req_MacroCheckFail>(req, null));
        }

        // 콜백
        private void OnArriveResponse(BMNet.PurePacket purePacket, Action<object> receiver)
        {
            // A null packet ends handling at once: no receiver call and no achievement updates.
            if (purePacket == null)
            {
                return;
            }

            // Every non-null packet is first read as ResponseBase to get the shared error_code,
            // before any typed decoding.
            BMNet.ResponseBase head_pak = purePacket.GetPacket<BMNet.ResponseBase>();
            // Any code other than SUCCESS takes this branch after ErrorParse has shown its own UI,
            // so receiver is never called for a failed request.
            if (ErrorParse(head_pak.error_code) == false)
            {
                // 불필요한 응답 제거 : 마물퇴치 요청 에러시 처리
                if (head_pak.error_code == 308)
                {
                    // ui 삭제
                    if (PlayerHUD.Instance != null)
                    {
                        // For this code the payload is still decoded as Res_UseConsumable, so the
                        // HUD can undo its consumable UI.
                        var res = purePacket.GetPacket<Res_UseConsumable>();
                        PlayerHUD.Instance.FailUseConsumables(res);
                    }
                }

                // 길드 가입에 의한 오류
                if (head_pak.error_code == 1106)
                {
                    // Code 1106 re-enters the guild chat channel and refreshes the guild GUI, even
                    // though the request itself failed.
                    ChatMgr.EnterGroupChannel(ChatMgr.ChannelType.Guild);
                    GuildGUI.Instance.SetGuildInfo();
                }

                // 이미 가입된 길드에 소속 중일시
                if (head_pak.error_code == 1118 && CampMgr.Instance.CurSection is GuildSection)
                {
                    // Closes the guild section when code 1118 arrives while that section is the
                    // open one.
                    CampMgr.Instance.CloseSection();
                }

                // tutorial 진행중일 경우
                if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                {
                    // In the camp or guild scene, every failed response also skips the tutorial if
                    // CampMgr exists.
                    if (CampMgr.Instance != null)
                    {
                        CampMgr.Instance.SkipTutorial();
                    }
                }

                // Failed responses stop here, so neither the typed switch nor the achievement
                // updates below run for them.
                return;
            }

            // 강화에 사용된 강화석 개수
            int used_stone_count = 0;

            /************************** 로그인/캐릭터 생성 **************************/
            BMNet.Res_CheckVersion res_check_version_pak;
            // Locals for all cases are declared once here. The case sections of one switch share a
            // single scope, so names must be unique across it. res_friend_list, res_accept_friend,
            // res_friend_del and res_expedition_end_pak are reused by the achievement switch
            // further down.
            BMNet.Res_Login res_login_pak;
            BMNet.Res_GetMyCharacterData res_get_character_pak;
            BMNet.Res_UpdateRegistrationId res_update_registration_id_pak;
            BMNet.Res_OptionControl res_option_control_pak;
            BMNet.Res_CharacterCreate res_create_character_pak;
            BMNet.Res_GetInventoryData res_get_inventory_pak;
            BMNet.Res_PremiumShopBuyItem res_premiumshop_buy_pak;
            BMNet.Res_ItemMaterialBuy res_material_by_pak;
            BMNet.Res_ItemChange res_change_item;
            BMNet.Res_ItemLock res_lock_item;
            BMNet.Res_GetAchieveList res_achieve_list_pak;
            BMNet.Res_UpdateAchieve res_update_achievement_pak;
            BMNet.Res_GetAchieveReward res_get_achievement_reward_pak;

            BMNet.Res_GetSalvationList res_get_salvation_list_pak;
            BMNet.Res_SalvationRankList res_get_salvation_rank_pak;

            BMNet.Res_CreateQuest res_create_quest_pak;
            BMNet.Res_SuccessQuest res_success_quest_pak;
            BMNet.Res_FailQuest res_fail_quest_pak;

            BMNet.Res_CreateSalvation res_create_salvation_pak;
            BMNet.Res_SuccessSalvation res_success_salvation_pak;
            BMNet.Res_FailSalvation res_fail_salvation_pak;

            BMNet.Res_CreateWorldboss res_create_worldboss_pak;
            BMNet.Res_SuccessWorldboss res_success_worldboss_pak;
            BMNet.Res_FailWorldboss res_fail_worldboss_pak;
            BMNet.Res_WorldbossLevelDown res_worldboss_leveldown_pak;
            BMNet.Res_GetMyQuestList res_get_my_quest_list_pak; // 바로 접속했을 때, 보관된 모험 정보
            // Counters and temporaries for the quest-list case, which finds the highest cleared
            // level of each quest.
            int total_stone_get;
            int total_stone_count;
            Dictionary<int, int> dic;
            int q_count, q_count2;
            MyQuestData q_data;
            int get_max;
            int level_count, level_count2;
            QuestRankData q_rank_data;

            BMNet.Res_ItemSell res_item_sell_pak;
            BMNet.Res_ItemUpgrade res_item_selld_pak;
            ItemData remain_stone;
            InventoryData remain_stone_item;
            BMNet.Res_ItemEnchantReg res_addshard_pak;
            BMNet.Res_ItemEnchantDel res_removeshard_pak;
            BMNet.Res_DisAssembleItem res_dis_assemble_pak;
            BMNet.Res_ComposeItem res_compose_item_pak;
            BMNet.Res_BuyShardSlot res_buy_shard_pak;
            BMNet.Res_BuyLimitShardSlot res_buy_limit_shard_pak;
            BMNet.Res_GetIteminBox res_open_box_pak;
            BMNet.Res_AddPresetSlot res_add_preset_slot_pak;
            BMNet.Res_ChangeItemSkill res_re_forging_pak;
            BMNet.Res_BounsReset res_bonus_reset_pak;
            BMNet.Res_BonusPassiveUpgrade res_upgrade_b_skill_pak;
            BMNet.Res_ItemTranscendence res_Transcendence_pak;
            BMNet.Res_ItemUpgradeExp res_upgrade_exp_pak;

            BMNet.Res_UseConsumable res_use_consumable_pak;
            BMNet.Res_DespairUseConsumable res_despair_use_consumable_pak;
            GameMgr gmgr;
            GameMgr despair_gmgr;
            BMNet.Res_DungeonUseConsumable res_dungeon_use_consumable_pak;
            GameMgr g_mgr;

            BMNet.Res_InAppPurchase res_in_app_purchase_pak;

            /************************** 친구 목록 **************************/
            BMNet.Res_FriendList res_friend_list;
            BMNet.Res_FriendRecommendList res_friend_recommend_list_pak;
            BMNet.Res_FriendRequestList res_friend_request_list_pak;
            BMNet.Res_FriendRequest res_friend_request_pak;
            BMNet.Res_FriendAccept res_accept_friend;
            BMNet.Res_GetOtherCharacterData res_other_character_pak;
            BMNet.Res_FriendDel res_friend_del;
            BMNet.Res_FriendSearch res_friend_search_pak;

            /************************** 우편 목록 **************************/
            BMNet.Res_PostList res_post_list_pak;
            BMNet.Res_PostAttachReceive res_post_attach_pak;

            BMNet.Res_DeviceCertCode res_cert_code;
            BMNet.Res_AddDevice res_add_device;

            BMNet.Res_CrackList res_crack_list;
            BMNet.Res_CrackOpen res_crack_open;
            BMNet.Res_CrackJoin res_crack_join;
            BMNet.Res_CrackShareDel res_crack_del;
            BMNet.Res_CreateCrack res_create_crack;
            BMNet.Res_SuccessCrack res_success_crack;
            BMNet.Res_FailCrack res_fail_crack;

            BMNet.Res_Bloodmemory res_bloodmemory;
            BMNet.Res_BloodmemoryRankList res_rank_list;
            BMNet.Res_CreateBloodmemory res_create_bm;
            BMNet.Res_SuccessBloodmemory res_success_bm;
            BMNet.Res_FailBloodmemory res_fail_bm;

            BMNet.Res_RecipeUnlockedList res_recipe_unlocked_list;
            BMNet.Res_RecipeUnlock res_recipe_unlock;

            BMNet.Res_MyShopInfo res_shopinfo;
            BMNet.Res_Worldzone res_worldzone;
            BMNet.Res_Campzone res_campzone;
            BMNet.Res_GetWorldboss res_worldboss;
            BMNet.Res_GetDungeonList res_dungeon_list;
            BMNet.Res_CreateDungeon res_create_dungeon;
            BMNet.Res_SuccessDungeon res_success_dungeon;
            BMNet.Res_FailDungeon res_fail_dungeon;
            BMNet.Res_ExpeditionEnd res_expedition_end_pak;
            BMNet.Res_ExpeditionUpgrade res_expedition_upgrade_pak;
            BMNet.Res_EcoBuffBuy res_res_eco_buff_buy_pak;
            // Loop state for the eco buff purchase case.
            bool eco_already;
            int eco_buff_count;
            int eco_buff_index;
            BMNet.Res_TempleBuffAD res_temple_buff_ad_pak;
            BMNet.Res_AdReward res_ad_reward_pak;
            BMNet.Res_BlackMarketList res_market_list_pak;
            BMNet.Res_BlackMarketRefresh res_market_refresh_pak;
            BMNet.Res_GetPlunder res_get_plunder_pak;
            BMNet.Res_GetPlunderTarget res_get_plunder_target_pak;
            BMNet.Res_PlunderCreate res_create_plunder_pak;
            // Loop state for the plunder create case.
            int plunder_buff_count;
            int plunder_buff_index;
            BMNet.Res_PlunderSuccess res_success_plunder_pak;
            SDataExpedition plunder_expedition;
            BMNet.Res_PlunderFail res_fail_plunder_pak;
            BMNet.Res_PlunderAttackerEnd res_plunder_end_pak;
            BMNet.Res_PlunderDefenderEnd res_plunder_reward_pak;
            BMNet.Res_PlunderTaskInfo res_plunder_info_pak;
            BMNet.Res_PlunderShield res_plunder_shield_pak;
            BMNet.Res_FriendSummonReset res_reset_summon_limit_pak;
            BMNet.Res_PlunderMessage res_plunder_message_pak;
            BMNet.Res_SetInventorySlot res_set_inventory_slot_pak;
            BMNet.Res_TutorialStart res_tutorial_start_pak;

            BMNet.Res_CollectionList res_collection_list_pak;
            BMNet.Res_CollectionSuccess res_collection_success_pak;
            // Temporaries for the collection buff merge.
            bool success;
            int count;
            int j;
            string buff_type;
            int cur;
            int now;

            BMNet.Res_GetDespairList res_get_despair_list_pak;
            BMNet.Res_DespairRankList res_despair_rank_list_pak;
            BMNet.Res_ResetDespair res_reset_despair_pak;
            BMNet.Res_CreateDespair res_create_despair_pak;
            BMNet.Res_SuccessDespair res_success_despair_pak;
            BMNet.Res_FailDespair res_fail_despair_pak;

            BMNet.Res_ArenaData res_arena_data_pak;
            BMNet.Res_ArenaEnd res_arena_end_pak;

            BMNet.Res_FailDespair res_fail_despair;

            BMNet.Res_GuildInfo res_guild_info;
            BMNet.Res_GuildList res_guild_list;
            BMNet.Res_GuildJoin res_guild_join;
            BMNet.Res_GuildCreate res_guild_create;
            BMNet.Res_GuildJoinStauts res_guild_join_status;
            BMNet.Res_GuildMemberList res_member_list;
            BMNet.Res_OtherGuildMemberList res_other_members;
            BMNet.Res_GuildAttend res_guild_attend;
            BMNet.Res_GuildCoinGive res_coin_give;
            BMNet.Res_GuildDelete res_guild_delete;
            BMNet.Res_GuildQuit res_guild_quit;
            BMNet.Res_GuildJoinList res_guild_join_list;
            BMNet.Res_GuildPermission res_guild_permission;
            BMNet.Req_GuildExtendMember guild_extend_member;
            BMNet.Res_GuildSearch res_guild_search;
            BMNet.Res_GuildNotice res_notice;
            BMNet.Res_CharacternameChange res_characternameChange;
            BMNet.Res_GuildGrade res_guildGrade;
            BMNet.Res_GuildRankList res_guild_rank_list;
            BMNet.Res_GuildRankRewardList res_guild_rank_reward_list;
            BMNet.Res_GuildRankGetReward res_guild_rank_reward;
            BMNet.Res_GuildLevelReward res_guild_level_reward;
            BMNet.Res_GuildPostGet res_guild_post;

            BMNet.Res_GuildRaidInfo res_guild_raid_info_pak;
            BMNet.Res_GuildRaidBossSpwan res_guild_raid_spawn_pak;
            BMNet.Res_GuildRaidMemberList res_guild_raid_member_list_pak;
            BMNet.Res_GuildRaidBossCreate res_guild_raid_create_pak;
            BMNet.Res_GuildRaidBossFinish res_guild_raid_finish_pak;
            BMNet.Res_GuildRaidReward res_guild_raid_reward_pak;
            BMNet.Res_GuildRaidBossEnd res_guild_raid_end_pak;
            BMNet.Res_GuildRaidMemberContribution res_guild_raid_contribution_pak;

            // Dispatches on the packet id. Ids without a case fall to default, where receiver is
            // not called.
            switch ((PACKET_ID)purePacket.pid)
            {
                #region 구현완료 응답(로그인, 캐릭터)
                case PACKET_ID.PROTOCOL_CHECK_VERSION_RES:
                    // Version data is not stored here; receiver decides what to do with it.
                    res_check_version_pak = purePacket.GetPacket<Res_CheckVersion>();
                    receiver(res_check_version_pak);
                    break;
                case PACKET_ID.PROTOCOL_LOGIN_RES:
                    res_login_pak = purePacket.GetPacket<Res_Login>();
                    // Stored before receiver runs, so code in the callback can already use
                    // character_sn.
                    character_sn = res_login_pak.character_sn;
                    receiver(res_login_pak);
                    break;
                case PACKET_ID.PROTOCOL_HEART_BEAT_RES:
                    // The heartbeat passes null to receiver.
                    receiver(null);
                    break;
                case PACKET_ID.PROTOCOL_UPDATE_REGISTRATION_ID_RES:
                    res_update_registration_id_pak = purePacket.GetPacket<Res_UpdateRegistrationId>();
                    receiver(res_update_registration_id_pak);
                    break;
                case PACKET_ID.PROTOCOL_OPTION_CONTROL_RES:
                    res_option_control_pak = purePacket.GetPacket<Res_OptionControl>();
                    receiver(res_option_control_pak);
                    break;
                case PACKET_ID.PROTOCOL_DEVICE_CERT_CODE_RES:
                    res_cert_code = purePacket.GetPacket<Res_DeviceCertCode>();
                    receiver(res_cert_code);
                    break;
                case PACKET_ID.PROTOCOL_ADD_DEVICE_RES:
                    res_add_device = purePacket.GetPacket<Res_AddDevice>();
                    receiver(res_add_device);
                    break;
                case PACKET_ID.PROTOCOL_CHARACTER_CREATE_RES:
                    res_create_character_pak = purePacket.GetPacket<Res_CharacterCreate>();

                    // The new character's serial replaces character_sn before Player.Instance.Init
                    // and the chat connection use it.
                    character_sn = res_create_character_pak.character_data.character_sn;

                    Player.Instance.Init(res_create_character_pak.character_data, res_create_character_pak.achievement_list, res_create_character_pak.strore_key);
                    // 채팅 연결
                    ChatMgr.Connect(character_sn.ToString(), res_create_character_pak.character_data.character_name);
                    // 튜토리얼로 초기화
                    Player.Instance.FirstLogin = true;
                    // A new character starts with Attendance and Letegift both at 1 instead of
                    // values from the server.
                    Player.Instance.Attendance = 1;
                    Player.Instance.Letegift = 1;

                    // 초기 캐릭터는 푸시 설정을 강제로 모두 켜준다(서버)
                    Player.Instance.PushAgree = new MyPushAgreeData();
                    // Both push settings are set to true locally for a new character.
                    Player.Instance.PushAgree.push_all = true;
                    Player.Instance.PushAgree.push_night = true;

                    // Push registration and the other GameCore calls run only after Player is
                    // initialised, and receiver runs last.
                    GameCore.RegisterGCM();
                    GameCore.SendOneSignalTags();
                    GameCore.MatchNaverCafeID(res_create_character_pak.character_data.character_name);
                    receiver(res_create_character_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_MY_CHARACTER_DATA_RES:
                    res_get_character_pak = purePacket.GetPacket<Res_GetMyCharacterData>();

                    // Send_Login runs before the hack check, so it is called even when the check
                    // then stops handling.
                    GameCore.Send_Login(res_get_character_pak.character_data.character_name);
                    // A positive check ends the case early: character_sn keeps its old value,
                    // Player is not initialised and receiver is never called.
                    if (true == GameCore.CheckIfDetectHack(res_get_character_pak.character_data.character_name))
                    {
                        break;
                    }
                    character_sn = res_get_character_pak.character_data.character_sn;

                    // Player data, push settings, ad count, chat, first-login and attendance
                    // values are all set from the response before receiver runs.
                    Player.Instance.Init(res_get_character_pak.character_data, res_get_character_pak.achievement_list, res_get_character_pak.strore_key);
                    Player.Instance.PushAgree = res_get_character_pak.push_data;
                    Player.Instance.AdsForGem = res_get_character_pak.ad_count;
                    // 채팅 연결
                    ChatMgr.Connect(character_sn.ToString(), res_get_character_pak.character_data.character_name);
                    Player.Instance.FirstLogin = res_get_character_pak.is_today_first_login;

                    Player.Instance.Attendance = res_get_character_pak.attend_count;
                    Player.Instance.Letegift = res_get_character_pak.lete_count;

                    GameCore.RegisterGCM();
                    GameCore.SendOneSignalTags();
                    GameCore.MatchNaverCafeID(res_get_character_pak.character_data.character_name);

                    receiver(res_get_character_pak);
                    break;
                #endregion
                #region 길드 응답
                case PACKET_ID.PROTOCOL_GUILD_INFO_RES:
                    res_guild_info = purePacket.GetPacket<Res_GuildInfo>();
                    receiver(res_guild_info);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_LIST_RES:
                    res_guild_list = purePacket.GetPacket<Res_GuildList>();
                    receiver(res_guild_list);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_JOIN_RES:
                    res_guild_join = purePacket.GetPacket<Res_GuildJoin>();
                    receiver(res_guild_join);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_CREATE_RES:
                    res_guild_create = purePacket.GetPacket<Res_GuildCreate>();
                    // Gem is overwritten with the server's balance and the camp display is
                    // refreshed before receiver runs.
                    Player.Instance.Gem = res_guild_create.remain_gem;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_guild_create);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_JOINSTATUS_RES:
                    res_guild_join_status = purePacket.GetPacket<Res_GuildJoinStauts>();
                    receiver(res_guild_join_status);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_MEMBER_LIST_RES:
                    res_member_list = purePacket.GetPacket<Res_GuildMemberList>();
                    receiver(res_member_list);
                    break;
                case PACKET_ID.PROTOCOL_OTHER_GUILD_MEMBER_LIST_RES:
                    res_other_members = purePacket.GetPacket<Res_OtherGuildMemberList>();
                    receiver(res_other_members);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_ATTEND_RES:
                    res_guild_attend = purePacket.GetPacket<Res_GuildAttend>();
                    receiver(res_guild_attend);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_COIN_GIVE_RES:
                    res_coin_give = purePacket.GetPacket<Res_GuildCoinGive>();
                    // All three currencies are overwritten from the response, whatever type was
                    // donated.
                    Player.Instance.Gem = res_coin_give.remain_gem;
                    Player.Instance.Bone = res_coin_give.remain_bone;
                    Player.Instance.Gold = res_coin_give.remain_gold;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_coin_give);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_DELETE_RES:
                    res_guild_delete = purePacket.GetPacket<Res_GuildDelete>();
                    receiver(res_guild_delete);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_QUIT_RES:
                    res_guild_quit = purePacket.GetPacket<Res_GuildQuit>();
                    receiver(res_guild_quit);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_JOIN_LIST_RES:
                    res_guild_join_list = purePacket.GetPacket<Res_GuildJoinList>();
                    receiver(res_guild_join_list);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_PERMISSION_RES:
                    res_guild_permission = purePacket.GetPacket<Res_GuildPermission>();
                    receiver(res_guild_permission);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_EXTENDMEMBER_RES:
                    guild_extend_member = purePacket.GetPacket<Req_GuildExtendMember>();
                    receiver(guild_extend_member);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_SEARCH_RES:
                    res_guild_search = purePacket.GetPacket<Res_GuildSearch>();
                    receiver(res_guild_search);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_NOTICE_RES:
                    res_notice = purePacket.GetPacket<Res_GuildNotice>();
                    receiver(res_notice);
                    break;
                case PACKET_ID.PROTOCOL_CHARACTERNAME_CHANGE_RES:
                    res_characternameChange = purePacket.GetPacket<Res_CharacternameChange>();
                    receiver(res_characternameChange);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_GRADE_RES:
                    res_guildGrade = purePacket.GetPacket<Res_GuildGrade>();
                    receiver(res_guildGrade);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RANK_LIST_RES:
                    res_guild_rank_list = purePacket.GetPacket<Res_GuildRankList>();
                    receiver(res_guild_rank_list);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RANK_REWARD_LIST_RES:
                    res_guild_rank_reward_list = purePacket.GetPacket<Res_GuildRankRewardList>();
                    receiver(res_guild_rank_reward_list);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RANK_GET_REWARD_RES:
                    res_guild_rank_reward = purePacket.GetPacket<Res_GuildRankGetReward>();
                    // Only gem is refreshed; camp data is not redrawn in this case.
                    Player.Instance.Gem = res_guild_rank_reward.remain_gem;
                    receiver(res_guild_rank_reward);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_LEVEL_REWARD_RES:
                    res_guild_level_reward = purePacket.GetPacket<Res_GuildLevelReward>();
                    // Reward items go straight into the inventory before receiver runs.
                    Player.Instance.InvenMgr.AddItems(res_guild_level_reward.item_list);
                    receiver(res_guild_level_reward);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_POST_GET_RES:
                    res_guild_post = purePacket.GetPacket<Res_GuildPostGet>();
                    receiver(res_guild_post);
                    break;
                #endregion
                #region 길드레이드 응답
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_INFO_RES:
                    res_guild_raid_info_pak = purePacket.GetPacket<Res_GuildRaidInfo>();
                    receiver(res_guild_raid_info_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_SPAWN_RES:
                    res_guild_raid_spawn_pak = purePacket.GetPacket<Res_GuildRaidBossSpwan>();
                    receiver(res_guild_raid_spawn_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_MEMBER_LIST_RES:
                    res_guild_raid_member_list_pak = purePacket.GetPacket<Res_GuildRaidMemberList>();
                    receiver(res_guild_raid_member_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_START_RES:
                    res_guild_raid_create_pak = purePacket.GetPacket<Res_GuildRaidBossCreate>();
                    receiver(res_guild_raid_create_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_FINISH_RES:
                    res_guild_raid_finish_pak = purePacket.GetPacket<Res_GuildRaidBossFinish>();
                    // Remaining items are added first; daily achievements are checked after the
                    // switch, because this id is in that list.
                    Player.Instance.InvenMgr.AddItems(res_guild_raid_finish_pak.total_remain_items);
                    receiver(res_guild_raid_finish_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_REWARD_RES:
                    res_guild_raid_reward_pak = purePacket.GetPacket<Res_GuildRaidReward>();
                    // A single reward item is added to the inventory.
                    Player.Instance.InvenMgr.AddItem(res_guild_raid_reward_pak.reward_item);
                    receiver(res_guild_raid_reward_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_END_RES:
                    res_guild_raid_end_pak = purePacket.GetPacket<Res_GuildRaidBossEnd>();
                    receiver(res_guild_raid_end_pak);
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_CONTRIBUTION_RES:
                    res_guild_raid_contribution_pak = purePacket.GetPacket<Res_GuildRaidMemberContribution>();
                    receiver(res_guild_raid_contribution_pak);
                    break;
                #endregion



                #region 아비도스/업적
                case PACKET_ID.PROTOCOL_DISPAIR_LIST_RES:
                    res_get_despair_list_pak = purePacket.GetPacket<Res_GetDespairList>();
                    receiver(res_get_despair_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_RANK_LIST_RES:
                    res_despair_rank_list_pak = purePacket.GetPacket<Res_DespairRankList>();
                    receiver(res_despair_rank_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_RESET_DESPAIR_RES:
                    res_reset_despair_pak = purePacket.GetPacket<Res_ResetDespair>();
                    // Gem is overwritten and the camp display refreshed before receiver runs.
                    Player.Instance.Gem = res_reset_despair_pak.remain_gem;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_reset_despair_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_QUEST_CREATE_RES:
                    res_create_despair_pak = purePacket.GetPacket<Res_CreateDespair>();
                    // The whole buff list is replaced with the server's list, not merged.
                    Player.Instance.Buff = res_create_despair_pak.character_buff;
                    receiver(res_create_despair_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_QUEST_SUCCESS_RES:
                    res_success_despair_pak = purePacket.GetPacket<Res_SuccessDespair>();
                    // Gold and EXP are overwritten and total_remain_items added; daily
                    // achievements are checked after the switch.
                    Player.Instance.Gold = res_success_despair_pak.remain_gold;
                    Player.Instance.EXP = res_success_despair_pak.remain_exp;
                    Player.Instance.InvenMgr.AddItems(res_success_despair_pak.total_remain_items);
                    receiver(res_success_despair_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_QUEST_FAIL_RES:
                    res_fail_despair_pak = purePacket.GetPacket<Res_FailDespair>();
                    receiver(res_fail_despair_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_USECONSUMABLE_RES:
                    res_despair_use_consumable_pak = purePacket.GetPacket<Res_DespairUseConsumable>();

                    // return_type decides where remain_count goes: for 307 and 350 into Bone, for
                    // 305 into the game manager's Revive. Other types change nothing.
                    if (res_despair_use_consumable_pak.return_type == 307 || res_despair_use_consumable_pak.return_type == 350)   // 마물퇴치
                    {
                        Player.Instance.Bone = res_despair_use_consumable_pak.remain_count;
                    }
                    else if (res_despair_use_consumable_pak.return_type == 305)   // 부활 보유 갯수
                    {
                        // Util.GetGameManager must return a live GameMgr here, because Revive is
                        // set on it directly.
                        despair_gmgr = Util.GetGameManager();
                        despair_gmgr.Revive = res_despair_use_consumable_pak.remain_count;
                        // Unlike the general consumable case, this branch sets only gem, not gold.
                        Player.Instance.Gem = res_despair_use_consumable_pak.remain_gem;
                    }

                    // receiver can be null for consumable calls, so it is tested before the call.
                    if (null != receiver)
                    {
                        receiver(res_despair_use_consumable_pak);
                    }
                    break;
                case PACKET_ID.PROTOCOL_ARENA_DATA_RES:
                    res_arena_data_pak = purePacket.GetPacket<Res_ArenaData>();
                    receiver(res_arena_data_pak);
                    break;
                case PACKET_ID.PROTOCOL_ARENA_END_RES:
                    res_arena_end_pak = purePacket.GetPacket<Res_ArenaEnd>();
                    // The arena reward item is added to the inventory.
                    Player.Instance.InvenMgr.AddItem(res_arena_end_pak.get_item);
                    receiver(res_arena_end_pak);
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_FAIL_RES:
                    // This id is decoded with the same Res_FailDespair type as the despair quest
                    // fail case above.
                    res_fail_despair = purePacket.GetPacket<Res_FailDespair>();
                    receiver(res_fail_despair);
                    break;
                #endregion
                #region 인벤토리 응답
                case PACKET_ID.PROTOCOL_GET_INVENTORY_DATAS_RES:
                    res_get_inventory_pak = purePacket.GetPacket<Res_GetInventoryData>();

                    // Clearing first means items missing from inven_data do not survive the
                    // reload.
                    Player.Instance.InvenMgr.ClearItems();
                    Player.Instance.InvenMgr.InitItems(res_get_inventory_pak.inven_data);
                    // The preset count and the inventory slot index come from the same response.
                    Player.Instance.InvenMgr.SetPreset(res_get_inventory_pak.presetslot_count);
                    Player.Instance.InvenMgr.InvenIndex = res_get_inventory_pak.inven_index;

                    receiver(res_get_inventory_pak);
                    break;
                case PACKET_ID.PROTOCOL_PREMIUMSHOP_BUY_RES:        // 프리미엄 상점 구입
                    res_premiumshop_buy_pak = purePacket.GetPacket<Res_PremiumShopBuyItem>();

                    // Items are added first. Each currency that rose is then animated from the old
                    // to the new value; the comparison must run before the assignments below,
                    // which would make old and new equal. Example: Gem 100 and remain_gem 150 call
                    // IncreaseGem(100, 150), while remain_gem 80 skips the call.
                    Player.Instance.InvenMgr.AddItems(res_premiumshop_buy_pak.reward_items);
                    if (Player.Instance.Gem < res_premiumshop_buy_pak.remain_gem)
                        CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_premiumshop_buy_pak.remain_gem);
                    if (Player.Instance.Gold < res_premiumshop_buy_pak.remain_gold)
                        CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res_premiumshop_buy_pak.remain_gold);
                    if (Player.Instance.Bone < res_premiumshop_buy_pak.remain_bone)
                        CampMgr.Instance.IncreaseBone(Player.Instance.Bone, res_premiumshop_buy_pak.remain_bone);
                    // The balances are then overwritten whether they went up or down.
                    Player.Instance.Gem = res_premiumshop_buy_pak.remain_gem;
                    Player.Instance.Gold = res_premiumshop_buy_pak.remain_gold;
                    Player.Instance.Bone = res_premiumshop_buy_pak.remain_bone;
                    Player.Instance.Mileage = res_premiumshop_buy_pak.remain_mileage;

                    // del_item is passed to SetItem after the rewards and balances are applied.
                    Player.Instance.InvenMgr.SetItem(res_premiumshop_buy_pak.del_item);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_premiumshop_buy_pak);
                    break;

                case PACKET_ID.PROTOCOL_ITEM_MATERIAL_BUY_RES:
                    res_material_by_pak = purePacket.GetPacket<Res_ItemMaterialBuy>();

                    // Adds the bought item, overwrites gold and gem, then refreshes camp data.
                    Player.Instance.InvenMgr.AddItem(res_material_by_pak.itembuy_data);
                    Player.Instance.Gold = res_material_by_pak.remain_gold;
                    Player.Instance.Gem = res_material_by_pak.remain_gem;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_material_by_pak);
                    break;

                case PACKET_ID.PROTOCOL_ITEM_CHANGE_RES:
                    res_change_item = purePacket.GetPacket<Res_ItemChange>();

                    // Equips by the serial echoed in the response.
                    Player.Instance.InvenMgr.EquipItem(res_change_item.inven_sn);
                    receiver(res_change_item);
                    break;

                case PACKET_ID.PROTOCOL_ITEM_LOCK_RES:
                    res_lock_item = purePacket.GetPacket<Res_ItemLock>();

                    // The lock response updates no local item state; any local change is left to
                    // receiver.
                    receiver(res_lock_item);
                    break;
                #endregion
                #region 업적 응답
                case PACKET_ID.PROTOCOL_GET_ACHIEVE_LIST_RES:
                    res_achieve_list_pak = purePacket.GetPacket<Res_GetAchieveList>();

                    receiver(res_achieve_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_UPDATE_ACHIEVE_RES:
                    res_update_achievement_pak = purePacket.GetPacket<Res_UpdateAchieve>();

                    receiver(res_update_achievement_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_ACHIEVE_REWARD_RES:
                    res_get_achievement_reward_pak = purePacket.GetPacket<Res_GetAchieveReward>();

                    // Same animate-then-assign order as the premium shop case.
                    if (Player.Instance.Gem < res_get_achievement_reward_pak.remain_gem)
                        CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_get_achievement_reward_pak.remain_gem);
                    if (Player.Instance.Gold < res_get_achievement_reward_pak.remain_gold)
                        CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res_get_achievement_reward_pak.remain_gold);
                    if (Player.Instance.Bone < res_get_achievement_reward_pak.remain_bone)
                        CampMgr.Instance.IncreaseBone(Player.Instance.Bone, res_get_achievement_reward_pak.remain_bone);
                    Player.Instance.Gem = res_get_achievement_reward_pak.remain_gem;
                    Player.Instance.Gold = res_get_achievement_reward_pak.remain_gold;
                    Player.Instance.Bone = res_get_achievement_reward_pak.remain_bone;

                    // The reward item is added after the currencies are set.
                    Player.Instance.InvenMgr.AddItem(res_get_achievement_reward_pak.item);

                    receiver(res_get_achievement_reward_pak);
                    break;
                #endregion
                #region 영혼/월드보스 응답
                case PACKET_ID.PROTOCOL_SALVATION_LIST_RES:
                    res_get_salvation_list_pak = purePacket.GetPacket<Res_GetSalvationList>();

                    receiver(res_get_salvation_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_RANK_LIST_RES:
                    res_get_salvation_rank_pak = purePacket.GetPacket<Res_SalvationRankList>();

                    receiver(res_get_salvation_rank_pak);
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_QUEST_CREATE_RES:
                    // In the camp scene the loading wait starts before the packet is decoded.
                    if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                    {
                        PopupMgr.StartWaitForLoading();
                    }
                    res_create_salvation_pak = purePacket.GetPacket<Res_CreateSalvation>();

                    // Buffs are replaced and bone set from the response.
                    Player.Instance.Buff = res_create_salvation_pak.character_buff;

                    Player.Instance.Bone = res_create_salvation_pak.remain_bone;

                    receiver(res_create_salvation_pak);
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_QUEST_SUCCESS_RES:
                    res_success_salvation_pak = purePacket.GetPacket<Res_SuccessSalvation>();

                    // Only EXP changes on salvation success.
                    Player.Instance.EXP = res_success_salvation_pak.remain_exp;

                    receiver(res_success_salvation_pak);
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_QUEST_FAIL_RES:
                    res_fail_salvation_pak = purePacket.GetPacket<Res_FailSalvation>();

                    receiver(res_fail_salvation_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_WORLDBOSS_RES:
                    res_worldboss = purePacket.GetPacket<Res_GetWorldboss>();

                    receiver(res_worldboss);
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_CREATE_RES:
                    res_create_worldboss_pak = purePacket.GetPacket<Res_CreateWorldboss>();

                    // The buff list is replaced, then bone is overwritten.
                    Player.Instance.Buff = res_create_worldboss_pak.character_buff;

                    Player.Instance.Bone = res_create_worldboss_pak.remain_bone;

                    receiver(res_create_worldboss_pak);
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_SUCCESS_RES:
                    res_success_worldboss_pak = purePacket.GetPacket<Res_SuccessWorldboss>();

                    // Gold and EXP are overwritten.
                    Player.Instance.Gold = res_success_worldboss_pak.remain_gold;
                    Player.Instance.EXP = res_success_worldboss_pak.remain_exp;

                    receiver(res_success_worldboss_pak);
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_FAIL_RES:
                    res_fail_worldboss_pak = purePacket.GetPacket<Res_FailWorldboss>();

                    receiver(res_fail_worldboss_pak);
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_LEVELDOWN_RES:
                    res_worldboss_leveldown_pak = purePacket.GetPacket<Res_WorldbossLevelDown>();

                    // Gem is set and camp data refreshed.
                    Player.Instance.Gem = res_worldboss_leveldown_pak.remain_gem;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_worldboss_leveldown_pak);
                    break;
                case PACKET_ID.PROTOCOL_BUY_LIMIT_SLOT_RES:
                    res_buy_limit_shard_pak = purePacket.GetPacket<Res_BuyLimitShardSlot>();

                    // item_info is added and item_material applied, then camp data is refreshed.
                    Player.Instance.InvenMgr.AddItem(res_buy_limit_shard_pak.item_info);

                    Player.Instance.InvenMgr.SetItems(res_buy_limit_shard_pak.item_material);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_buy_limit_shard_pak);
                    break;
                case PACKET_ID.PROTOCOL_ITEM_UPGRADE_EXP_RES:
                    res_upgrade_exp_pak = purePacket.GetPacket<Res_ItemUpgradeExp>();

                    // EXP is set before the result items are applied.
                    Player.Instance.EXP = res_upgrade_exp_pak.remain_exp;

                    Player.Instance.InvenMgr.SetItems(res_upgrade_exp_pak.result_item);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_upgrade_exp_pak);
                    break;
                #endregion
                #region 퀘스트 응답
                case PACKET_ID.PROTOCOL_QUEST_CREATE_RES:
                    res_create_quest_pak = purePacket.GetPacket<Res_CreateQuest>();

                    // The quest start response replaces the buff list.
                    Player.Instance.Buff = res_create_quest_pak.character_buff;

                    receiver(res_create_quest_pak);
                    break;
                case PACKET_ID.PROTOCOL_QUEST_SUCCESS_RES:
                    res_success_quest_pak = purePacket.GetPacket<Res_SuccessQuest>();

                    // Gold, EXP and bone are overwritten from the response.
                    Player.Instance.Gold = res_success_quest_pak.remain_gold;
                    Player.Instance.EXP = res_success_quest_pak.remain_exp;
                    Player.Instance.Bone = res_success_quest_pak.remain_bone;

                    receiver(res_success_quest_pak);
                    break;
                case PACKET_ID.PROTOCOL_QUEST_FAIL_RES:
                    res_fail_quest_pak = purePacket.GetPacket<Res_FailQuest>();

                    receiver(res_fail_quest_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_MY_QUEST_LIST_RES:
                    res_get_my_quest_list_pak = purePacket.GetPacket<Res_GetMyQuestList>();

                    // Quests are stored first; then the highest cleared level of each quest is
                    // saved to user data.
                    Player.Instance.SetQuests(res_get_my_quest_list_pak.quest_info);

                    // 퀘스트 최대 진행단계 저장
                    dic = new Dictionary<int, int>();
                    // q_count holds the list length and q_count2 the position.
                    for (q_count = res_get_my_quest_list_pak.quest_info.Count, q_count2 = 0; q_count2 < q_count; ++q_count2)
                    {
                        q_data = res_get_my_quest_list_pak.quest_info[q_count2];
                        // Starts at 1, so a quest with no clear ranks is saved as level 1.
                        // Example: ranks with levels 2, 5 and 3 give 5.
                        get_max = 1;
                        for (level_count = q_data.clear_rank_info.Count, level_count2 = 0; level_count2 < level_count; ++level_count2)
                        {
                            q_rank_data = q_data.clear_rank_info[level_count2];
                            get_max = Mathf.Max(get_max, (int)q_rank_data.quest_level);
                        }

                        // Dictionary.Add throws ArgumentException if the same quest_index appears
                        // twice in quest_info.
                        dic.Add(q_data.quest_index, get_max);
                    }
                    // The map is written under this tag and then persisted with SaveUserData.
                    SaveDataMgr.WriteUserData("?tag=CLEARQUEST", dic);
                    SaveDataMgr.SaveUserData();

                    receiver(res_get_my_quest_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_ITEM_ENCHANT_REG_RES:
                    res_addshard_pak = purePacket.GetPacket<Res_ItemEnchantReg>();

                    // Gold is set, the enchanted item added and the remaining shard stack applied.
                    Player.Instance.Gold = res_addshard_pak.remain_gold;
                    Player.Instance.InvenMgr.AddItem(res_addshard_pak.remain_item);
                    Player.Instance.InvenMgr.SetItem(res_addshard_pak.remain_shard);

                    receiver(res_addshard_pak);
                    break;
                case PACKET_ID.PROTOCOL_ITEM_ENCHANT_DEL_RES:
                    res_removeshard_pak = purePacket.GetPacket<Res_ItemEnchantDel>();

                    // Gem is set, and both the item and the removed shard are added.
                    Player.Instance.Gem = res_removeshard_pak.remain_gem;
                    Player.Instance.InvenMgr.AddItem(res_removeshard_pak.remain_item);
                    Player.Instance.InvenMgr.AddItem(res_removeshard_pak.new_shard);

                    receiver(res_removeshard_pak);
                    break;
                case PACKET_ID.PROTOCOL_BONUS_PASSIVE_UPGRADE_RES:
                    res_upgrade_b_skill_pak = purePacket.GetPacket<Res_BonusPassiveUpgrade>();

                    // The result item and the materials are applied, gem is set and camp data
                    // refreshed.
                    Player.Instance.InvenMgr.SetItem(res_upgrade_b_skill_pak.item_result);
                    Player.Instance.InvenMgr.SetItems(res_upgrade_b_skill_pak.item_material);
                    Player.Instance.Gem = res_upgrade_b_skill_pak.remain_gem;
                    CampMgr.Instance.SetPlayerData();

                    receiver(res_upgrade_b_skill_pak);
                    break;
                case PACKET_ID.PROTOCOL_USECONSUMABLE_RES:
                    res_use_consumable_pak = purePacket.GetPacket<Res_UseConsumable>();

                    // remain_count goes to Bone for return types 307 and 350, and to the game
                    // manager's Revive for 305; other types change nothing before receiver runs.
                    if (res_use_consumable_pak.return_type == 307 || res_use_consumable_pak.return_type == 350)   // 마물퇴치
                    {
                        Player.Instance.Bone = res_use_consumable_pak.remain_count;
                    }
                    else if (res_use_consumable_pak.return_type == 305)   // 부활 보유 갯수
                    {
                        gmgr = Util.GetGameManager();
                        gmgr.Revive = res_use_consumable_pak.remain_count;
                        // This branch also sets gold, which the despair variant does not.
                        Player.Instance.Gold = res_use_consumable_pak.remain_gold;
                        Player.Instance.Gem = res_use_consumable_pak.remain_gem;
                    }

                    if (null != receiver)
                    {
                        receiver(res_use_consumable_pak);
                    }
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_USECONSUMABLE_RES:
                    // Gem and Revive are set without any return-type check.
                    res_dungeon_use_consumable_pak = purePacket.GetPacket<Res_DungeonUseConsumable>();
                    Player.Instance.Gem = res_dungeon_use_consumable_pak.remain_gem;
                    g_mgr = Util.GetGameManager();
                    g_mgr.Revive = res_dungeon_use_consumable_pak.remain_count;

                    if(null != receiver)
                    {
                        receiver(res_dungeon_use_consumable_pak);
                    }
                    break;
                #endregion
                #region 균열 응답
                case PACKET_ID.PROTOCOL_CRACK_LIST_RES:
                    res_crack_list = purePacket.GetPacket<Res_CrackList>();

                    receiver(res_crack_list);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_OPEN_RES:
                    res_crack_open = purePacket.GetPacket<Res_CrackOpen>();

                    // Gem is set and item_data applied, then camp data is refreshed.
                    Player.Instance.Gem = res_crack_open.remain_gem;
                    Player.Instance.InvenMgr.SetItem(res_crack_open.item_data);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_crack_open);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_JOIN_RES:
                    res_crack_join = purePacket.GetPacket<Res_CrackJoin>();

                    // Bone is set and camp data refreshed.
                    Player.Instance.Bone = res_crack_join.remain_bone;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_crack_join);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_SHARE_DEL_RES:
                    res_crack_del = purePacket.GetPacket<Res_CrackShareDel>();

                    receiver(res_crack_del);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_QUEST_CREATE_RES:
                    res_create_crack = purePacket.GetPacket<Res_CreateCrack>();

                    Player.Instance.Buff = res_create_crack.character_buff;

                    receiver(res_create_crack);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_QUEST_SUCCESS_RES:
                    res_success_crack = purePacket.GetPacket<Res_SuccessCrack>();

                    Player.Instance.Gold = res_success_crack.remain_gold;
                    Player.Instance.EXP = res_success_crack.remain_exp;

                    receiver(res_success_crack);
                    break;
                case PACKET_ID.PROTOCOL_CRACK_QUEST_FAIL_RES:
                    res_fail_crack = purePacket.GetPacket<Res_FailCrack>();

                    receiver(res_fail_crack);
                    break;
                case PACKET_ID.PROTOCOL_RECIPE_UNLOCK_LIST_RES:
                    res_recipe_unlocked_list = purePacket.GetPacket<Res_RecipeUnlockedList>();
                    // Stores the list that GetUnlockedRecipes tests for null, so later calls skip
                    // the request.
                    Player.Instance.unlocked_recipes = res_recipe_unlocked_list.recipe_indexes;
                    receiver(res_recipe_unlocked_list);
                    break;
                case PACKET_ID.PROTOCOL_RECIPE_UNLOCK_RES:
                    res_recipe_unlock = purePacket.GetPacket<Res_RecipeUnlock>();
                    // Adds the new index to the cached list, then sets gem.
                    Player.Instance.unlocked_recipes.Add(res_recipe_unlock.index);
                    Player.Instance.Gem = res_recipe_unlock.remain_gem;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_recipe_unlock);
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_LIST_RES:
                    res_dungeon_list = purePacket.GetPacket<Res_GetDungeonList>();
                    receiver(res_dungeon_list);
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_QUEST_CREATE_RES:
                    res_create_dungeon = purePacket.GetPacket<Res_CreateDungeon>();
                    // The buff list, gem and the used item are all updated from the dungeon start
                    // response.
                    Player.Instance.Buff = res_create_dungeon.character_buff;
                    Player.Instance.Gem = res_create_dungeon.remain_gem;
                    Player.Instance.InvenMgr.SetItem(res_create_dungeon.item_data);
                    receiver(res_create_dungeon);
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_QUEST_SUCCESS_RES:
                    res_success_dungeon = purePacket.GetPacket<Res_SuccessDungeon>();
                    // Gold, EXP and bone are overwritten.
                    Player.Instance.Gold = res_success_dungeon.remain_gold;
                    Player.Instance.EXP = res_success_dungeon.remain_exp;
                    Player.Instance.Bone = res_success_dungeon.remain_bone;
                    receiver(res_success_dungeon);
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_QUEST_FAIL_RES:
                    res_fail_dungeon = purePacket.GetPacket<Res_FailDungeon>();
                    receiver(res_fail_dungeon);
                    break;
                #endregion
                #region 전승 응답
                case PACKET_ID.PROTOCOL_BLOODMEMORY_RES:
                    res_bloodmemory = purePacket.GetPacket<Res_Bloodmemory>();
                    receiver(res_bloodmemory);
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_RANK_LIST_RES:
                    res_rank_list = purePacket.GetPacket<Res_BloodmemoryRankList>();
                    receiver(res_rank_list);
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_CREATE_RES:
                    res_create_bm = purePacket.GetPacket<Res_CreateBloodmemory>();
                    // Buffs are replaced, bone set and camp data refreshed.
                    Player.Instance.Buff = res_create_bm.character_buff;
                    Player.Instance.Bone = res_create_bm.remain_bone;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_create_bm);
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_RES:
                    res_success_bm = purePacket.GetPacket<Res_SuccessBloodmemory>();
                    // Gold is set and the remaining items added; EXP is not changed by this
                    // response.
                    Player.Instance.Gold = res_success_bm.remain_gold;
                    Player.Instance.InvenMgr.AddItems(res_success_bm.total_remain_items);
                    receiver(res_success_bm);
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_FAIL_RES:
                    res_fail_bm = purePacket.GetPacket<Res_FailBloodmemory>();
                    receiver(res_fail_bm);
                    break;
                #endregion
                #region 마을/월드맵 응답
                case PACKET_ID.PROTOCOL_MY_SHOP_INFO_RES:
                    res_shopinfo = purePacket.GetPacket<Res_MyShopInfo>();
                    receiver(res_shopinfo);
                    break;
                case PACKET_ID.PROTOCOL_CAMPZONE_RES:
                    res_campzone = purePacket.GetPacket<Res_Campzone>();
                    // Camp zone data replaces the buff list and sets the free shop timer.
                    Player.Instance.Buff = res_campzone.character_buff;
                    Player.Instance.FreeShop = res_campzone.freebuy_remind_sec;
                    receiver(res_campzone);
                    break;
                case PACKET_ID.PROTOCOL_WORLDZONE_RES:
                    res_worldzone = purePacket.GetPacket<Res_Worldzone>();
                    Player.Instance.SalvationSeasonEnd = res_worldzone.issalvationsseasonend;
                    Player.Instance.BuyEco = res_worldzone.eco_expedition;
                    // tasksMgr is initialised from the whole world zone response.
                    CampMgr.Instance.tasksMgr.Init(res_worldzone);
                    receiver(res_worldzone);
                    break;
                case PACKET_ID.PROTOCOL_EXPEDITION_END_RES:
                    res_expedition_end_pak = purePacket.GetPacket<Res_ExpeditionEnd>();
                    // get_buff may be null, which ApplyCharacterBuff ignores.
                    ApplyCharacterBuff(res_expedition_end_pak.get_buff);
                    CampMgr.Instance.tasksMgr.SetExpedition(res_expedition_end_pak.task);
                    receiver(res_expedition_end_pak);
                    break;
                case PACKET_ID.PROTOCOL_EXPEDITION_UPGRADE_RES:
                    res_expedition_upgrade_pak = purePacket.GetPacket<Res_ExpeditionUpgrade>();
                    // The task is updated before the buff here, the reverse of the expedition end
                    // case.
                    CampMgr.Instance.tasksMgr.SetExpedition(res_expedition_upgrade_pak.task);
                    ApplyCharacterBuff(res_expedition_upgrade_pak.get_buff);
                    receiver(res_expedition_upgrade_pak);
                    break;
                case PACKET_ID.PROTOCOL_ECO_BUFF_BUY_RES:
                    res_res_eco_buff_buy_pak = purePacket.GetPacket<Res_EcoBuffBuy>();
                    // Replaces the first buff of the same type, or appends the buff when none
                    // matches.
                    eco_already = false;
                    // The count is read once, and break stops after the first match.
                    for (eco_buff_count = Player.Instance.Buff.Count, eco_buff_index = 0; eco_buff_index < eco_buff_count; ++eco_buff_index)
                    {
                        if (Player.Instance.Buff[eco_buff_index].type == res_res_eco_buff_buy_pak.character_buff.type)
                        {
                            Player.Instance.Buff[eco_buff_index] = res_res_eco_buff_buy_pak.character_buff;
                            eco_already = true;
                            break;
                        }
                    }
                    if (!eco_already)
                        Player.Instance.Buff.Add(res_res_eco_buff_buy_pak.character_buff);

                    Player.Instance.Gem = res_res_eco_buff_buy_pak.remain_gem;
                    Player.Instance.BuyEco = res_res_eco_buff_buy_pak.eco_expedition;
                    receiver(res_res_eco_buff_buy_pak);
                    break;
                case PACKET_ID.PROTOCOL_TEMPLE_BUFF_AD_RES:
                    res_temple_buff_ad_pak = purePacket.GetPacket<Res_TempleBuffAD>();
                    ApplyCharacterBuff(res_temple_buff_ad_pak.character_buff);
                    CampMgr.Instance.tasksMgr.SetExpedition(res_temple_buff_ad_pak.task);
                    receiver(res_temple_buff_ad_pak);
                    break;
                case PACKET_ID.PROTOCOL_AD_REWARD_RES:
                    res_ad_reward_pak = purePacket.GetPacket<Res_AdReward>();
                    // IncreaseGem runs unconditionally here, before Gem is overwritten.
                    CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_ad_reward_pak.remain_gem);
                    Player.Instance.Gem = res_ad_reward_pak.remain_gem;
                    receiver(res_ad_reward_pak);
                    break;
                case PACKET_ID.PROTOCOL_BLACK_MARKET_LIST_RES:
                    res_market_list_pak = purePacket.GetPacket<Res_BlackMarketList>();
                    receiver(res_market_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_BLACK_MARKET_REFRESH_RES:
                    res_market_refresh_pak = purePacket.GetPacket<Res_BlackMarketRefresh>();
                    // Gem is set from remaind_gem and camp data redrawn.
                    Player.Instance.Gem = res_market_refresh_pak.remaind_gem;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_market_refresh_pak);
                    break;
                #endregion
                #region 약탈대
                case PACKET_ID.PROTOCOL_GET_PLUNDER_RES:
                    res_get_plunder_pak = purePacket.GetPacket<Res_GetPlunder>();
                    receiver(res_get_plunder_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_PLUNDER_TARGET_RES:
                    res_get_plunder_target_pak = purePacket.GetPacket<Res_GetPlunderTarget>();
                    // The search response overwrites gold and bone and then updates the expedition
                    // task.
                    Player.Instance.Gold = res_get_plunder_target_pak.remain_gold;
                    Player.Instance.Bone = res_get_plunder_target_pak.remain_bone;
                    CampMgr.Instance.tasksMgr.SetExpedition(res_get_plunder_target_pak.expedition);
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_get_plunder_target_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_CREATE_RES:
                    res_create_plunder_pak = purePacket.GetPacket<Res_PlunderCreate>();
                    // Only the first buff of type 101 receives the new remaining time; if none
                    // exists, the buffs stay as they are.
                    for (plunder_buff_count = Player.Instance.Buff.Count, plunder_buff_index = 0; plunder_buff_index < plunder_buff_count; ++plunder_buff_index)
                    {
                        if (Player.Instance.Buff[plunder_buff_index].type == 101)
                        {
                            Player.Instance.Buff[plunder_buff_index].remain_sec = res_create_plunder_pak.eco_buff_remain_sec;
                            break;
                        }
                    }
                    receiver(res_create_plunder_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_SUCCESS_RES:
                    res_success_plunder_pak = purePacket.GetPacket<Res_PlunderSuccess>();
                    // Looks up the expedition definition by index and level to decide what
                    // remain_count or get_item belongs to.
                    plunder_expedition = SystemDataMgr.Instance.ExpeditionMgr.Find(res_success_plunder_pak.expedition_index, res_success_plunder_pak.expedition_level);
                    // GOLD sets gold, BONE sets bone and ITEM adds get_item; any other type
                    // updates nothing.
                    switch (plunder_expedition.Type)
                    {
                        case BMNet.ExpeditionType.GOLD:
                            Player.Instance.Gold = res_success_plunder_pak.remain_count;
                            break;
                        case BMNet.ExpeditionType.BONE:
                            Player.Instance.Bone = res_success_plunder_pak.remain_count;
                            break;
                        case BMNet.ExpeditionType.ITEM:
                            Player.Instance.InvenMgr.AddItem(res_success_plunder_pak.get_item);
                            break;
                    }
                    receiver(res_success_plunder_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_FAIL_RES:
                    res_fail_plunder_pak = purePacket.GetPacket<Res_PlunderFail>();
                    receiver(res_fail_plunder_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_ATTACKER_END_RES:
                    res_plunder_end_pak = purePacket.GetPacket<Res_PlunderAttackerEnd>();
                    receiver(res_plunder_end_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_DEFENDER_END_RES:
                    res_plunder_reward_pak = purePacket.GetPacket<Res_PlunderDefenderEnd>();
                    // Only the expedition task is refreshed on the defender end.
                    CampMgr.Instance.tasksMgr.SetExpedition(res_plunder_reward_pak.expedition);
                    receiver(res_plunder_reward_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_TASK_INFO_RES:
                    res_plunder_info_pak = purePacket.GetPacket<Res_PlunderTaskInfo>();
                    receiver(res_plunder_info_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_SHIELD_RES:
                    res_plunder_shield_pak = purePacket.GetPacket<Res_PlunderShield>();
                    // Gem is set, the task updated and camp data refreshed.
                    Player.Instance.Gem = res_plunder_shield_pak.remain_gem;
                    CampMgr.Instance.tasksMgr.SetExpedition(res_plunder_shield_pak.expedition);
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_plunder_shield_pak);
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_MESSAGE_RES:
                    res_plunder_message_pak = purePacket.GetPacket<Res_PlunderMessage>();
                    receiver(res_plunder_message_pak);
                    break;
                case PACKET_ID.PROTOCOL_INVENTORY_SLOT_RES:
                    res_set_inventory_slot_pak = purePacket.GetPacket<Res_SetInventorySlot>();
                    // InvenIndex is set first, then SetInvenSlot is called, then gem and gold are
                    // overwritten.
                    Player.Instance.InvenMgr.InvenIndex = res_set_inventory_slot_pak.inven_index;
                    Player.Instance.InvenMgr.SetInvenSlot();
                    Player.Instance.Gem = res_set_inventory_slot_pak.remain_gem;
                    Player.Instance.Gold = res_set_inventory_slot_pak.remain_gold;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_set_inventory_slot_pak);
                    break;
                case PACKET_ID.PROTOCOL_TUTORIAL_RES:
                    res_tutorial_start_pak = purePacket.GetPacket<Res_TutorialStart>();
                    // Tutorial items go into the inventory.
                    Player.Instance.InvenMgr.AddItems(res_tutorial_start_pak.item_list);
                    receiver(res_tutorial_start_pak);
                    break;
                #endregion
                #region 제작소
                case PACKET_ID.PROTOCOL_ITEM_SELL_RES:
                    res_item_sell_pak = purePacket.GetPacket<Res_ItemSell>();

                    // Sold stacks are replaced with the server's remaining counts.
                    Player.Instance.InvenMgr.SetItems(res_item_sell_pak.remain_item);

                    receiver(res_item_sell_pak);
                    break;

                case PACKET_ID.PROTOCOL_ITEM_UPGRADE_RES:
                    res_item_selld_pak = purePacket.GetPacket<Res_ItemUpgrade>();

                    // Before remain_stone replaces inventory entries, this counts the stones used:
                    // for each returned stack found locally it adds the local count minus the
                    // remaining count. Example: 10 held and 7 remaining add 3. Stacks not found
                    // locally add nothing.
                    for (total_stone_get = res_item_selld_pak.remain_stone.Count, total_stone_count = 0; total_stone_count < total_stone_get; ++total_stone_count)
                    {
                        remain_stone = res_item_selld_pak.remain_stone[total_stone_count];
                        remain_stone_item = Player.Instance.InvenMgr.FindSubsidaryItem(remain_stone.inven_sn);
                        if (remain_stone_item != null)
                            used_stone_count += remain_stone_item.item_count - remain_stone.item_count;
                    }

                    // Only after counting are gold, the upgraded item and the stone stacks
                    // written.
                    Player.Instance.Gold = res_item_selld_pak.remain_gold;
                    Player.Instance.InvenMgr.AddItem(res_item_selld_pak.upgrade_item);
                    Player.Instance.InvenMgr.SetItems(res_item_selld_pak.remain_stone);
                    receiver(res_item_selld_pak);
                    break;

                case PACKET_ID.PROTOCOL_DISASSEMBLE_ITEM_RES:
                    res_dis_assemble_pak = purePacket.GetPacket<Res_DisAssembleItem>();

                    // Gold is set; gained items are added and removed ones applied.
                    Player.Instance.Gold = res_dis_assemble_pak.remain_gold;

                    Player.Instance.InvenMgr.AddItems(res_dis_assemble_pak.items_get);
                    Player.Instance.InvenMgr.SetItems(res_dis_assemble_pak.items_remove);

                    receiver(res_dis_assemble_pak);
                    break;

                case PACKET_ID.PROTOCOL_COMPOSE_ITEM_RES:
                    res_compose_item_pak = purePacket.GetPacket<Res_ComposeItem>();

                    Player.Instance.Gold = res_compose_item_pak.remain_gold;
                    // The main, material and sub stacks are applied before the result is added.
                    Player.Instance.InvenMgr.SetItem(res_compose_item_pak.compose_main);
                    Player.Instance.InvenMgr.SetItems(res_compose_item_pak.compose_material);
                    Player.Instance.InvenMgr.SetItems(res_compose_item_pak.compose_sub);
                    Player.Instance.InvenMgr.AddItem(res_compose_item_pak.compose_result);

                    receiver(res_compose_item_pak);
                    break;
                case PACKET_ID.PROTOCOL_BUY_SHARD_SLOT_RES:
                    res_buy_shard_pak = purePacket.GetPacket<Res_BuyShardSlot>();

                    // Gem is set and the item with its new slot added.
                    Player.Instance.Gem = res_buy_shard_pak.remain_gem;
                    Player.Instance.InvenMgr.AddItem(res_buy_shard_pak.item_info);
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_buy_shard_pak);
                    break;
                case PACKET_ID.PROTOCOL_GET_ITEM_IN_BOX_RES:
                    res_open_box_pak = purePacket.GetPacket<Res_GetIteminBox>();

                    // Gold is set, the box stack replaced and the content added.
                    Player.Instance.Gold = res_open_box_pak.remain_gold;
                    Player.Instance.InvenMgr.SetItem(res_open_box_pak.remain_item);
                    Player.Instance.InvenMgr.AddItem(res_open_box_pak.get_item);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_open_box_pak);
                    break;

                case PACKET_ID.PROTOCOL_ADD_PRESET_SLOT_RES:
                    res_add_preset_slot_pak = purePacket.GetPacket<Res_AddPresetSlot>();

                    // Only gold changes for a preset slot purchase.
                    Player.Instance.Gold = res_add_preset_slot_pak.remain_gold;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_add_preset_slot_pak);
                    break;

                case PACKET_ID.PROTOCOL_CAHNGE_ITEM_SKILL_RES:
                    res_re_forging_pak = purePacket.GetPacket<Res_ChangeItemSkill>();

                    // Gem is set and the reforged item replaced.
                    Player.Instance.Gem = res_re_forging_pak.remain_gem;
                    Player.Instance.InvenMgr.SetItem(res_re_forging_pak.item_info);

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_re_forging_pak);
                    break;

                case PACKET_ID.PROTOCOL_BONUSRESET_RES:
                    res_bonus_reset_pak = purePacket.GetPacket<Res_BounsReset>();

                    // The result item and the materials are applied before gold is set.
                    Player.Instance.InvenMgr.SetItem(res_bonus_reset_pak.bonusreset_item_result);
                    Player.Instance.InvenMgr.SetItems(res_bonus_reset_pak.bonusreset_material_result);
                    Player.Instance.Gold = res_bonus_reset_pak.remain_gold;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_bonus_reset_pak);
                    break;

                case PACKET_ID.PROTOCOL_ITEM_TRANSCENDENCE_RES:
                    res_Transcendence_pak = purePacket.GetPacket<Res_ItemTranscendence>();

                    // The result item and the materials are applied before gold is set.
                    Player.Instance.InvenMgr.SetItem(res_Transcendence_pak.item_result);
                    Player.Instance.InvenMgr.SetItems(res_Transcendence_pak.item_material);
                    Player.Instance.Gold = res_Transcendence_pak.remain_gold;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_Transcendence_pak);
                    break;
                #endregion
                #region 게임(전투) 응답
                case PACKET_ID.PROTOCOL_IN_APP_PURCHASE_RES:
                    res_in_app_purchase_pak = purePacket.GetPacket<Res_InAppPurchase>();
                    // Same order as the premium shop case: items, animations for balances that
                    // rose, then gem, gold, bone and mileage are overwritten.
                    Player.Instance.InvenMgr.AddItems(res_in_app_purchase_pak.items);
                    if (Player.Instance.Gem < res_in_app_purchase_pak.remain_gem)
                        CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_in_app_purchase_pak.remain_gem);
                    if (Player.Instance.Gold < res_in_app_purchase_pak.remain_gold)
                        CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res_in_app_purchase_pak.remain_gold);
                    if (Player.Instance.Bone < res_in_app_purchase_pak.remain_bone)
                        CampMgr.Instance.IncreaseBone(Player.Instance.Bone, res_in_app_purchase_pak.remain_bone);

                    Player.Instance.Gem = res_in_app_purchase_pak.remain_gem;
                    Player.Instance.Gold = res_in_app_purchase_pak.remain_gold;
                    Player.Instance.Bone = res_in_app_purchase_pak.remain_bone;
                    Player.Instance.Mileage = res_in_app_purchase_pak.remain_mileage;

                    CampMgr.Instance.SetPlayerData();

                    receiver(res_in_app_purchase_pak);
                    break;
                #endregion
                #region 우편 응답
                case PACKET_ID.PROTOCOL_POST_LIST_RES:
                    res_post_list_pak = purePacket.GetPacket<Res_PostList>();

                    receiver(res_post_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_POST_ATTACH_RECEIVE_RES:
                    res_post_attach_pak = purePacket.GetPacket<Res_PostAttachReceive>();

                    // Post attachments: items are added, balances that rose are animated, then
                    // balances and mileage are set. Camp data is not refreshed in this case.
                    Player.Instance.InvenMgr.AddItems(res_post_attach_pak.item_list);
                    if (Player.Instance.Gem < res_post_attach_pak.remain_gem)
                        CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_post_attach_pak.remain_gem);
                    if (Player.Instance.Gold < res_post_attach_pak.remain_gold)
                        CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res_post_attach_pak.remain_gold);
                    if (Player.Instance.Bone < res_post_attach_pak.remain_bone)
                        CampMgr.Instance.IncreaseBone(Player.Instance.Bone, res_post_attach_pak.remain_bone);

                    Player.Instance.Gem = res_post_attach_pak.remain_gem;
                    Player.Instance.Gold = res_post_attach_pak.remain_gold;
                    Player.Instance.Bone = res_post_attach_pak.remain_bone;
                    Player.Instance.Mileage = res_post_attach_pak.remain_mileage;

                    receiver(res_post_attach_pak);
                    break;
                #endregion
                #region 친구 응답
                case PACKET_ID.PROTOCOL_FRIEND_LIST_RES:
                    res_friend_list = purePacket.GetPacket<Res_FriendList>();

                    // Replaces the friends list; the achievement switch below decodes the packet
                    // again to report its count.
                    Player.Instance.Friends = res_friend_list.friends_data;

                    receiver(res_friend_list);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_RECOMMEND_LIST_RES:
                    res_friend_recommend_list_pak = purePacket.GetPacket<Res_FriendRecommendList>();

                    receiver(res_friend_recommend_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_REQUEST_LIST_RES:
                    res_friend_request_list_pak = purePacket.GetPacket<Res_FriendRequestList>();

                    receiver(res_friend_request_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_REQUEST_RES:
                    res_friend_request_pak = purePacket.GetPacket<Res_FriendRequest>();

                    receiver(res_friend_request_pak);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_ACCEPT_RES:
                    res_accept_friend = purePacket.GetPacket<Res_FriendAccept>();

                    receiver(res_accept_friend);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_DEL_RES:
                    res_friend_del = purePacket.GetPacket<Res_FriendDel>();

                    // The list after deletion replaces Player.Instance.Friends.
                    Player.Instance.Friends = res_friend_del.friends_data;

                    receiver(res_friend_del);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_INFO_RES:
                    res_other_character_pak = purePacket.GetPacket<Res_GetOtherCharacterData>();

                    receiver(res_other_character_pak);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_SEARCH_RES:
                    res_friend_search_pak = purePacket.GetPacket<Res_FriendSearch>();

                    receiver(res_friend_search_pak);
                    break;
                case PACKET_ID.PROTOCOL_FRIEND_SUMMON_RESET_RES:
                    res_reset_summon_limit_pak = purePacket.GetPacket<Res_FriendSummonReset>();
                    // The friends list and gem are replaced, then camp data is refreshed.
                    Player.Instance.Friends = res_reset_summon_limit_pak.friends_data;
                    Player.Instance.Gem = res_reset_summon_limit_pak.remain_gem;
                    CampMgr.Instance.SetPlayerData();
                    receiver(res_reset_summon_limit_pak);
                    break;
                #endregion
                #region 도감관련 응답
                case PACKET_ID.PROTOCOL_COLLECTION_LIST_RES:
                    res_collection_list_pak = purePacket.GetPacket<Res_CollectionList>();
                    receiver(res_collection_list_pak);
                    break;
                case PACKET_ID.PROTOCOL_COLLECTION_SUCCESS_RES:
                    res_collection_success_pak = purePacket.GetPacket<Res_CollectionSuccess>();
                    // Gem only ever rises here: a remain_gem at or below the current value leaves
                    // Gem unchanged.
                    if (Player.Instance.Gem < res_collection_success_pak.remain_gem)
                    {
                        CampMgr.Instance.IncreaseGem(Player.Instance.Gem, res_collection_success_pak.remain_gem);
                        Player.Instance.Gem = res_collection_success_pak.remain_gem;
                    }
                    // A buff type of 0 skips both the merge and the particle effect.
                    if (res_collection_success_pak.get_character_buff.type != 0)
                    {
                        success = false;
                        // Finds the first buff whose SkillType name contains Collect, or one with
                        // the same type, and stops there.
                        for (count = Player.Instance.Buff.Count, j = 0; j < count; ++j)
                        {
                            buff_type = ((SkillType)Player.Instance.Buff[j].type).ToString();
                            if (buff_type.Contains("Collect"))
                            {
                                // Both names have Collect removed and the rest parsed as an
                                // integer, so each must be Collect followed by digits. Example:
                                // existing Collect2 and incoming Collect3 give cur 2 and now 3,
                                // and the buff is replaced.
                                cur = Convert.ToInt32(buff_type.Replace("Collect", string.Empty));
                                now = Convert.ToInt32(((SkillType)res_collection_success_pak.get_character_buff.type).ToString().Replace("Collect", string.Empty));
                                if (cur < now)
                                {
                                    Player.Instance.Buff[j] = res_collection_success_pak.get_character_buff;
                                }
                                // A Collect buff ends the search whether or not it was replaced,
                                // so a lower incoming level is dropped.
                                success = true;
                                break;
                            }
                            else
                            {
                                // A non-Collect buff of the same type also ends the search,
                                // without replacement.
                                if (Player.Instance.Buff[j].type == res_collection_success_pak.get_character_buff.type)
                                {
                                    success = true;
                                    break;
                                }
                            }
                        }
                        // Appended only when neither a Collect buff nor a buff of the same type
                        // was found.
                        if (!success)
                            Player.Instance.Buff.Add(res_collection_success_pak.get_character_buff);

                        // The particle effect plays whenever a non-zero buff arrived, even if the
                        // merge dropped it.
                        CampMgr.Instance.PlayCollectParticle();
                    }

                    // Camp data is refreshed for every collection success.
                    CampMgr.Instance.SetPlayerData();

                    receiver(res_collection_success_pak);
                    break;
                #endregion
                // Unlisted packet ids neither update state nor call receiver.
                default:
                    break;
            }

            // Only clears the local parameter; the caller's delegate is unaffected.
            receiver = null;

            // Achievement hooks run after receiver, and only for successful responses, because
            // failures returned earlier.
            AchievementMgr mgr = Player.Instance.AchievementMgr;
            if (mgr != null)
            {
                // A second dispatch on the same id; some cases decode the packet again to read
                // counts.
                switch ((PACKET_ID)purePacket.pid)
                {
                    case PACKET_ID.PROTOCOL_LOGIN_RES:
                    case PACKET_ID.PROTOCOL_UPDATE_ACHIEVE_RES:
                    case PACKET_ID.PROTOCOL_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_SALVATION_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_SALVATION_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_CRACK_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_CRACK_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_PLUNDER_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_PLUNDER_FAIL_RES:
                    case PACKET_ID.PROTOCOL_DUNGEON_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_DUNGEON_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_DESPAIR_QUEST_SUCCESS_RES:
                    case PACKET_ID.PROTOCOL_DESPAIR_QUEST_FAIL_RES:
                    case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_FINISH_RES:
                        // Login and the game-mode results go through CheckDailyAchievement, which
                        // reads the achievement list of the matching response type.
                        CheckDailyAchievement(purePacket);
                        break;

                    case PACKET_ID.PROTOCOL_GET_ACHIEVE_REWARD_RES:
                    case PACKET_ID.PROTOCOL_PREMIUMSHOP_BUY_RES:
                    case PACKET_ID.PROTOCOL_POST_ATTACH_RECEIVE_RES:
                    case PACKET_ID.PROTOCOL_ITEM_SELL_RES:
                        // Reward, shop, post and sell responses all count as gaining goods.
                        mgr.OnGetGoods();
                        break;

                    case PACKET_ID.PROTOCOL_ITEM_UPGRADE_RES:
                        // used_stone_count was set in the upgrade case above; nothing is reported
                        // when no stones were counted.
                        if (used_stone_count > 0)
                        {
                            mgr.OnUpgradeItem(used_stone_count);
                        }
                        break;

                    case PACKET_ID.PROTOCOL_ITEM_UPGRADE_EXP_RES:
                        mgr.OnItemUpgradeExp();
                        break;

                    case PACKET_ID.PROTOCOL_COMPOSE_ITEM_RES:
                        mgr.OnComposeItem();
                        break;

                    case PACKET_ID.PROTOCOL_FRIEND_LIST_RES:
                        // The packet is decoded again to read how many friends are in the list.
                        res_friend_list = purePacket.GetPacket<Res_FriendList>();
                        mgr.OnGetFriendList(res_friend_list.friends_data.Count);
                        break;
                    case PACKET_ID.PROTOCOL_FRIEND_ACCEPT_RES:
                        res_accept_friend = purePacket.GetPacket<Res_FriendAccept>();
                        mgr.OnGetFriendList(res_accept_friend.friends_current_count);
                        break;
                    case PACKET_ID.PROTOCOL_FRIEND_DEL_RES:
                        res_friend_del = purePacket.GetPacket<Res_FriendDel>();
                        mgr.OnGetFriendList(res_friend_del.friends_current_count);
                        break;

                    case PACKET_ID.PROTOCOL_CRACK_JOIN_RES:
                        // A crack join counts toward its camp achievement.
                        mgr.AddCampAchievementCount(AchievementSubject.EVENT_ITEM_JOIN);
                        break;

                    case PACKET_ID.PROTOCOL_DISASSEMBLE_ITEM_RES:
                        mgr.AddCampAchievementCount(AchievementSubject.EVENT_DISASSEMBLE);
                        break;

                    case PACKET_ID.PROTOCOL_ITEM_ENCHANT_REG_RES:
                        mgr.AddCampAchievementCount(AchievementSubject.EVENT_ITEM_ENCHANT_REG);
                        break;
                    case PACKET_ID.PROTOCOL_ITEM_ENCHANT_DEL_RES:
                        mgr.AddCampAchievementCount(AchievementSubject.EVENT_ITEM_ENCHANT_DEL);
                        break;

                    case PACKET_ID.PROTOCOL_EXPEDITION_END_RES:
                        res_expedition_end_pak = purePacket.GetPacket<Res_ExpeditionEnd>();
                        // A buff of type above 40 counts as a buff expedition; otherwise the
                        // expedition definition decides.
                        if (res_expedition_end_pak.get_buff != null && res_expedition_end_pak.get_buff.type > 40)
                        {
                            // 버프형 기간 효율 탐험의 경우
                            mgr.AddCampAchievementCount(AchievementSubject.EVENT_EXPEDITION_BUFF);
                        }
                        else
                        {
                            // 아이템이 같이 따라오는 효율 탐험의 경우에만 업적을 갱신시켜준다
                            SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(res_expedition_end_pak.task.expedition_index, res_expedition_end_pak.task.expedition_level);
                            // An unknown index and level pair adds nothing.
                            if (data != null)
                            {
                                // Only the GOLD, BONE and ITEM types call OnExpeditionEnd.
                                switch (data.Type)
                                {
                                    case BMNet.ExpeditionType.GOLD:         // 골드형 효율 탐험
                                    case BMNet.ExpeditionType.BONE:         // 본형 효율 탐험
                                    case BMNet.ExpeditionType.ITEM:         // 아이템형 효율 탐험
                                        mgr.OnExpeditionEnd();
                                        break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        // 같은 종류의 버프가 있으면 교체하고, 없으면 추가 (225~235 구간은 하나만 유지)
        private void ApplyCharacterBuff(CharacterBuff buff)
        {
            // A null buff, as get_buff may be, is ignored.
            if (buff == null)
                return;

            bool replaced = false;
            // Types 225 to 235 form one group: a buff in that range replaces the first buff
            // already in that range. Example: holding 227 and receiving 230 replaces 227, while
            // receiving 100 only replaces an existing 100.
            bool is_ranged = buff.type >= 225 && buff.type <= 235;
            for (int i = 0, cnt = Player.Instance.Buff.Count; i < cnt; ++i)
            {
                CharacterBuff current = Player.Instance.Buff[i];
                bool same = is_ranged ? (current.type >= 225 && current.type <= 235) : current.type == buff.type;
                if (same)
                {
                    Player.Instance.Buff[i] = buff;
                    replaced = true;
                    break;
                }
            }

            // Appended only when nothing was replaced.
            if (!replaced)
                Player.Instance.Buff.Add(buff);
        }

        /// <summary>
        /// 클리어 업적이 있는 지 확인하고, 있다면 호출시켜줌
        /// </summary>
        /// <param name="purePacket"></param>
        private void CheckDailyAchievement(PurePacket purePacket)
        {
            // Collects the achievement list of the response type; ids without a case leave it
            // null, and then nothing is updated.
            List<MyAchievementData> update_datas = null;

            switch ((PACKET_ID)purePacket.pid)
            {
                case PACKET_ID.PROTOCOL_CHARACTER_CREATE_RES:
                case PACKET_ID.PROTOCOL_LOGIN_RES:
                    BMNet.Res_CharacterCreate res_create_character_pak = purePacket.GetPacket<Res_CharacterCreate>();
                    update_datas = res_create_character_pak.achievement_list;
                    break;
                case PACKET_ID.PROTOCOL_GET_MY_CHARACTER_DATA_RES:
                    BMNet.Res_GetMyCharacterData res_get_character_pak = purePacket.GetPacket<BMNet.Res_GetMyCharacterData>();
                    update_datas = res_get_character_pak.achievement_list;
                    break;
                case PACKET_ID.PROTOCOL_UPDATE_ACHIEVE_RES:
                    BMNet.Res_UpdateAchieve res_update_achievement_pak = purePacket.GetPacket<Res_UpdateAchieve>();
                    update_datas = res_update_achievement_pak.achieves;
                    break;

                case PACKET_ID.PROTOCOL_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessQuest res_success_quest_pak = purePacket.GetPacket<Res_SuccessQuest>();
                    update_datas = res_success_quest_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_QUEST_FAIL_RES:
                    BMNet.Res_FailQuest res_fail_quest_pak = purePacket.GetPacket<Res_FailQuest>();
                    update_datas = res_fail_quest_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessWorldboss res_success_worldboss_pak = purePacket.GetPacket<Res_SuccessWorldboss>();
                    update_datas = res_success_worldboss_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_FAIL_RES:
                    BMNet.Res_FailWorldboss res_fail_worldboss_pak = purePacket.GetPacket<Res_FailWorldboss>();
                    update_datas = res_fail_worldboss_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_CRACK_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessCrack res_success_crack = purePacket.GetPacket<Res_SuccessCrack>();
                    update_datas = res_success_crack.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_CRACK_QUEST_FAIL_RES:
                    BMNet.Res_FailCrack res_fail_crack = purePacket.GetPacket<Res_FailCrack>();
                    update_datas = res_fail_crack.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessBloodmemory res_success_bm = purePacket.GetPacket<Res_SuccessBloodmemory>();
                    update_datas = res_success_bm.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_FAIL_RES:
                    BMNet.Res_FailBloodmemory res_fail_bm = purePacket.GetPacket<Res_FailBloodmemory>();
                    update_datas = res_fail_bm.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessSalvation res_success_salvation = purePacket.GetPacket<Res_SuccessSalvation>();
                    update_datas = res_success_salvation.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_SALVATION_QUEST_FAIL_RES:
                    BMNet.Res_FailSalvation res_fail_salvation = purePacket.GetPacket<Res_FailSalvation>();
                    update_datas = res_fail_salvation.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_SUCCESS_RES:
                    BMNet.Res_PlunderSuccess res_success_plunder_pak = purePacket.GetPacket<Res_PlunderSuccess>();
                    update_datas = res_success_plunder_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_PLUNDER_FAIL_RES:
                    BMNet.Res_PlunderFail res_fail_plunder_pak = purePacket.GetPacket<Res_PlunderFail>();
                    update_datas = res_fail_plunder_pak.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessDungeon res_success_dungeon = purePacket.GetPacket<Res_SuccessDungeon>();
                    update_datas = res_success_dungeon.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_DUNGEON_QUEST_FAIL_RES:
                    BMNet.Res_FailDungeon res_fail_dungeon = purePacket.GetPacket<Res_FailDungeon>();
                    update_datas = res_fail_dungeon.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_QUEST_SUCCESS_RES:
                    BMNet.Res_SuccessDespair res_despair_success = purePacket.GetPacket<Res_SuccessDespair>();
                    update_datas = res_despair_success.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_DESPAIR_QUEST_FAIL_RES:
                    BMNet.Res_FailDespair res_despair_fail = purePacket.GetPacket<Res_FailDespair>();
                    update_datas = res_despair_fail.achieve_update_datas;
                    break;
                case PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_FINISH_RES:
                    BMNet.Res_GuildRaidBossFinish res_guild_raid_finish_pak = purePacket.GetPacket<Res_GuildRaidBossFinish>();
                    update_datas = res_guild_raid_finish_pak.achieve_update_datas;
                    break;
                default:
                    break;
            }

            // The list, or null, goes to the public updater.
            UpdateDailyAchievement(update_datas);
        }

        public void UpdateDailyAchievement(List<MyAchievementData> update_datas)
        {
            // Player가 없거나 업적 업데이트가 없다면 리턴
            AchievementMgr mgr = Player.Instance.AchievementMgr;
            // A null list from the caller ends the method quietly.
            if (mgr == null || update_datas == null)
                return;

            // 하나라도 매일 갱신되는 업적이 있다면 갱신한다
            for (int i = 0, cnt = update_datas.Count; i < cnt; ++i)
            {
                MyAchievementData update_data = update_datas[i];

                // 해당 데이터를 가진 도메인을 얻어온다
                List<SDataAchievement> achievements = SystemDataMgr.Instance.AchievementMgr.Find(update_data.index);
                // Only the first definition found for the index is examined; an index with no
                // definition is skipped.
                if (achievements.Count > 0)
                {
                    // The system definition supplies the Type and Subject tested below.
                    SDataAchievement achievement = achievements[0];

                    // 매일 갱신되는 업적이라면
                    if (achievement.Type == AchievementType.ONETIME)
                    {
                        // game 진행 5종 개수 갱신은 제외
                        if (achievement.Subject == AchievementSubject.GAME_PLAY) continue;

                        // An entry with Type ONETIME and a subject other than GAME_PLAY triggers
                        // the call and ends the loop, so later entries are not examined.
                        mgr.OnUpdateDailyAchievement();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each Achievement to its index, grade and current count in the same order. An empty
        /// list gives an empty list, and a null list throws.
        /// </summary>
        private List<AchievementUpdateData> GetAchievementUpdateData(List<Achievement> achievements)
        {
            List<AchievementUpdateData> update_datas = new List<AchievementUpdateData>();

            // j holds the count and count the position.
            for (int j = achievements.Count, count = 0; count < j; ++count)
            {
                Achievement achievement = achievements[count];
                AchievementUpdateData achievement_update_data = new AchievementUpdateData();
                achievement_update_data.index = achievement.Index;
                achievement_update_data.grade = achievement.Grade;
                achievement_update_data.count = achievement.GetCurCount();

                update_datas.Add(achievement_update_data);
            }

            return update_datas;
        }

        /// <summary>
        /// Returns true only for SUCCESS. Every other code returns false, after scene-specific UI
        /// when the code is a defined SERVER_ERROR.
        /// </summary>
        private bool ErrorParse(int errorCode)
        {
            // Codes not defined in SERVER_ERROR skip all UI and return false.
            if (Enum.IsDefined(typeof(SERVER_ERROR), errorCode))
            {
                switch ((SERVER_ERROR)errorCode)
                {
                    case SERVER_ERROR.SUCCESS:
                        return true;
                    // Outside the camp scene a missing-material error shows nothing.
                    case SERVER_ERROR.NO_MATERIAL:
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.EnableClose();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        break;
                    // Both end the session: the HUD is cleared, the camp fades in, and a popup's
                    // callback OnUserSessionEnd fades out and reloads Scene_Init.
                    case SERVER_ERROR.DUPLICATE_LOGIN:
                    case SERVER_ERROR.FORBIDDEN_INGAME_ACTION_STOP:
                        if (PlayerHUD.Instance != null)     PlayerHUD.Instance.ClearHUD();
                        if (CampMgr.Instance != null)       CampMgr.Instance.FadeIn();

                        Popup popup = PopupMgr.AddPopup(PopupType.ONE, OnUserSessionEnd);
                        // The popup text comes from the localisation entry named after the enum
                        // member.
                        SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                        popup.SetData(localize.Name, localize.Contents);
                        break;
                    // The three world boss errors share one handling.
                    case SERVER_ERROR.WORLDBOSS_CLOSED:
                    case SERVER_ERROR.WORLDBOSS_DEAD:
                    case SERVER_ERROR.WORLDBOSS_TIME_OVER:
                        // In camp: a toast, any open section closed, then back to the world. In
                        // game: a toast and the camp scene is loaded.
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.EnableClose();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            if (CampMgr.Instance.CurSection != null)
                            {
                                CampMgr.Instance.CloseSection();
                            }
                            CampMgr.Instance.GoToWorld();
                        }
                        else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        break;
                    // In game the player is sent back to camp; in any other scene a toast is shown
                    // through CampMgr.
                    case SERVER_ERROR.DESPAIR_SEASON_END:
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        else
                        {
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        break;
                    case SERVER_ERROR.DESPAIR_LEAGUE_CHANGED:
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            // While in game the toast is queued on the static CampMgr.toasts, then
                            // the camp scene loads.
                            CampMgr.toasts.Enqueue(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        else if (Singleton<DespairUIMgr>.Instance != null && (int)Singleton<DespairUIMgr>.Instance.GetStateView() == 0)
                        {
                            // Elsewhere the section closes only when the despair UI exists and its
                            // state view is 0.
                            CampMgr.Instance.CloseSection();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        break;
                    // In camp this only toasts; in game it also returns to camp.
                    case SERVER_ERROR.GAME_ALREADY_END:
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.EnableClose();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        break;
                    case SERVER_ERROR.TIME_OVER:                        //324
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                        {
                            CampMgr.Instance.EnableClose();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            // Clears the stored game data and response, when present, before
                            // leaving the game scene.
                            if (GameMgr.game_data != null)
                            {
                                GameMgr.game_data = null;
                                GameMgr.response = null;
                            }
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        break;
                    // In camp the section closes; in game the toast is queued and camp loads.
                    case SERVER_ERROR.EXPEDITION_CHANGED:
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.CloseSection();
                            CampMgr.Instance.EnableClose();
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            CampMgr.toasts.Enqueue(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                        }
                        break;
                    // Shown through PlayerHUD in every scene, so PlayerHUD.Instance must exist.
                    case SERVER_ERROR.INGAME_NOTICE:
                        PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        break;
                    case SERVER_ERROR.MAINTENANCE:                  //9999
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.EnableClose();
                            var desc = Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                            // Falls back to the enum name when the localized text is empty.
                            CampMgr.Instance.AddToast(!string.IsNullOrEmpty(desc) ? desc : Enum.GetName(typeof(SERVER_ERROR), errorCode));
                        }
                        else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                            PlayerHUD.Instance.ExitGame();
                        }
                        else if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                        {
                            CampMgr.Instance.EnableClose();
                            var desc = Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                            CampMgr.Instance.AddToast(!string.IsNullOrEmpty(desc) ? desc : Enum.GetName(typeof(SERVER_ERROR), errorCode));
                        }
                        else
                        {
                            // If system data is not initialised yet, the case ends without any UI.
                            if (SystemDataMgr.Instance.IsInitialized == false)
                            {
                                break;
                            }

                            popup = PopupMgr.AddPopup(PopupType.ONE);
                            if (popup != null)
                            {
                                localize = SystemDataMgr.Instance.LocalizeMgr.Find(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                                popup.SetData(localize.Name, localize.Contents);
                            }
                        }
                        break;
                    case SERVER_ERROR.APK_NEW_VERSION_FORCE:            //10
                        // Opens the store listing; the failed response is still not passed on.
                        Application.OpenURL("market://details?id=com.mivafen.ire");
                        break;
                    case SERVER_ERROR.JAIL_BROKEN_USER:                 //131
                        // An info popup with localized text; nothing else happens.
                        var info_popup = PopupMgr.AddPopup(PopupType.INFO);
                        if (info_popup != null)
                        {
                            var info_localize = SystemDataMgr.Instance.LocalizeMgr.Find(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                            info_popup.SetData(info_localize.Name, info_localize.Contents);
                        }
                        break;
                    // Any other defined code: a toast in camp, guild or game, or a popup elsewhere
                    // once system data is ready.
                    default:
                        // 나머지는 메시지 띄움
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                        {
                            CampMgr.Instance.EnableClose();
                            var desc = Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                            CampMgr.Instance.AddToast(!string.IsNullOrEmpty(desc) ? desc : Enum.GetName(typeof(SERVER_ERROR), errorCode));
                        }
                        else if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                        {
                            CampMgr.Instance.EnableClose();
                            var desc = Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                            CampMgr.Instance.AddToast(!string.IsNullOrEmpty(desc) ? desc : Enum.GetName(typeof(SERVER_ERROR), errorCode));
                        }
                        else if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                        }
                        else if (SystemDataMgr.Instance.IsInitialized)
                        {
                            popup = PopupMgr.AddPopup(PopupType.ONE);
                            if(popup != null)
                            {
                                localize = SystemDataMgr.Instance.LocalizeMgr.Find(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                                popup.SetData(localize.Name, localize.Contents);
                            }
                        }

                        // Any code of 901 or more that reaches this default case also calls
                        // InAppPurchaseMgr.SetReady.
                        if (errorCode >= 901)
                        {
                            Player.Instance.InAppPurchaseMgr.SetReady();
                        }
                        break;
                }
            }
            // Reached by every case except SUCCESS.
            return false;
        }

        /// <summary>
        /// Popup callback: fades out through CampMgr if it exists, else through PlayerHUD, and
        /// OnSessionEnd runs after the fade. With neither, nothing happens.
        /// </summary>
        private void OnUserSessionEnd(bool is_ok)
        {
            if (CampMgr.Instance != null)
            {
                StartCoroutine(CampMgr.Instance.FadeOut(0.0f, 1.0f, Color.black, OnSessionEnd));
            }
            else if (PlayerHUD.Instance != null)
            {
                // The HUD fade gets 1.0 as its first argument, where the camp fade gets 0.0.
                StartCoroutine(PlayerHUD.Instance.FadeOut(1.0f, 1.0f, Color.black, OnSessionEnd));
            }
        }

        /// <summary>
        /// Final step of the session-end chain started by DUPLICATE_LOGIN and
        /// FORBIDDEN_INGAME_ACTION_STOP.
        /// </summary>
        private void OnSessionEnd()
        {
            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Init, true);
        }
    }
}
