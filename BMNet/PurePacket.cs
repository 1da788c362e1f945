/*
 * Turns any Req_ or Res_ packet class into a JSON envelope and back, and maps packet classes to
 * PACKET_ID values in both directions. Two static tables are shared by every call: types, written
 * out by hand from id to class, and ids, inverted from types once during type initialization.
 * Create reads ids to stamp the envelope, while GetPacketType reads types so a receiver can find
 * the class for a pid. The packet is held as a JsonObject between the text form and the typed
 * form, so the envelope can be read before anyone knows its class. One static options object
 * drives writing and reading, which keeps both ends on the same rules.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace BMNet
{
	// The envelope of every request and answer: the packet id and the packet, as JSON
	// {"pid":1003,"packet":{...}}. The client posts Create(req).Serialize() and reads
	// Deserialize(answer).GetPacket<Res_X>(); the server does the same the other way round.
	public class PurePacket
	{
		/// <summary>
		/// Written under the JSON key pid; holds the PACKET_ID cast to int, so the wire carries the
		/// enum's numeric value, and GetPacketType casts it back. Field names become keys, so
		/// renaming this field changes what the other side must read.
		/// </summary>
		public int pid;
		/// <summary>
		/// Kept as untyped JSON so Deserialize can read any envelope before the reader knows which
		/// class to bind; GetPacket does that binding later. It is null when the key is absent or
		/// is JSON null, which GetPacket turns into default(T).
		/// </summary>
		public JsonObject packet;

		// Public fields are the packets' members; enums go as numbers.
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		/// <summary>
		/// Builds an envelope from a packet instance and converts the packet to JSON at once, so
		/// later changes to the instance do not reach the envelope. Example: Create(new Req_Login {
		/// device_type = 1 }) yields pid = (int)PACKET_ID.PROTOCOL_LOGIN_REQ and a packet holding
		/// device_type 1, with android_uid, sns_sn and sns_user_name written as null, because the
		/// options do not skip null fields.
		/// </summary>
		public static PurePacket Create(object packet)
		{
			// Filled only by TryGetValue and read only after that lookup succeeds.
			PACKET_ID id;
			// The lookup uses the exact runtime type, so a subclass of a packet class, a base
			// class such as ResponseBase, or any object not listed in types is rejected with an
			// ArgumentException naming the type. Null is tested first, which keeps GetType from
			// throwing a NullReferenceException instead.
			if (packet == null || !ids.TryGetValue(packet.GetType(), out id))
				throw new ArgumentException("not a packet: " + (packet == null ? "null" : packet.GetType().Name));

			// Each call makes a fresh envelope; Create keeps no state between calls.
			PurePacket pure = new PurePacket();
			// The enum-to-int cast keeps the raw value. For Res_FailDespair, which types lists
			// under two ids, this is whichever id MakeIds kept.
			pure.pid = (int)id;
			// Serializing with packet.GetType() rather than object makes the runtime class's
			// fields appear instead of an empty object. AsObject requires the result to be a JSON
			// object, which a class instance produces; any other JSON shape would throw
			// InvalidOperationException here.
			pure.packet = JsonSerializer.SerializeToNode(packet, packet.GetType(), options).AsObject();
			// The returned envelope owns its JSON tree, so it can be serialized several times and
			// gives the same text each time.
			return pure;
		}

		/// <summary>
		/// Writes the whole envelope as compact JSON text, with the packet object nested inline
		/// under its key; the JsonObject is written as it stands, without passing back through any
		/// packet class.
		/// </summary>
		public string Serialize()
		{
			// The shared options fix the format for both sides. Without IncludeFields,
			// System.Text.Json writes only properties, so pid, packet and every packet member
			// would vanish and every packet would come out as an empty object.
			// AllowNamedFloatingPointLiterals lets float fields such as remaind_sec or
			// play_time_sec carry NaN or Infinity as the strings "NaN" and "Infinity" rather than
			// throwing. The options lock after their first use, so any new setting has to go into
			// their initializer.
			return JsonSerializer.Serialize(this, options);
		}

		/// <summary>
		/// Parses envelope text back into pid and packet. Key matching ignores case, so "PID" or
		/// "Packet" also bind, and unknown keys are skipped. Malformed JSON throws JsonException,
		/// and the literal text null returns null, so a caller gets either an exception or a result
		/// that may be null.
		/// </summary>
		public static PurePacket Deserialize(string json)
		{
			// Missing keys leave pid at 0 and packet at null; nothing here checks that pid is one
			// of the ids in types.
			return JsonSerializer.Deserialize<PurePacket>(json, options);
		}

		// The packet read as T (any packet class, or ResponseBase for the error code alone).
		public T GetPacket<T>()
		{
			// A missing or null packet gives default(T), which is null for packet classes, so
			// callers must check the result before reading its fields.
			if (packet == null)
				return default(T);
			// Binds the stored JSON to T without looking at pid, so the caller must pick the class
			// that matches. A wrong class does not fail: it reads only the keys whose names match
			// its fields and leaves the rest at their defaults, though a matching key with an
			// incompatible value throws JsonException. Example: reading a Res_Login envelope as
			// Res_ItemChange finds no inven_sn key, so inven_sn stays 0.
			return packet.Deserialize<T>(options);
		}

		// The packet class of an id (null for an id that carries no packet).
		public static Type GetPacketType(int pid)
		{
			// The conditional returns the found type or null, so no exception escapes for an
			// unknown id.
			Type type;
			// The int is cast to PACKET_ID unchecked, so any int is accepted, and a value not
			// listed in types, including one outside the enum, falls to the null branch. Both
			// PROTOCOL_DESPAIR_QUEST_FAIL_RES and PROTOCOL_DESPAIR_FAIL_RES give Res_FailDespair.
			return types.TryGetValue((PACKET_ID)pid, out type) ? type : null;
		}

		/// <summary>
		/// The only id-to-class table. Adding a packet means adding its pair here, since Create
		/// (through ids) and GetPacketType read nothing else. The collection initializer calls Add,
		/// so listing an id twice throws during type initialization, and from then on every use of
		/// the class's static tables or options throws TypeInitializationException. Listing one
		/// class under two ids is allowed, as Res_FailDespair shows.
		/// </summary>
		static readonly Dictionary<PACKET_ID, Type> types = new Dictionary<PACKET_ID, Type>
		{
			{ PACKET_ID.PROTOCOL_CHECK_VERSION_REQ, typeof(Req_CheckVersion) },
			{ PACKET_ID.PROTOCOL_CHECK_VERSION_RES, typeof(Res_CheckVersion) },
			{ PACKET_ID.PROTOCOL_LOGIN_REQ, typeof(Req_Login) },
			{ PACKET_ID.PROTOCOL_LOGIN_RES, typeof(Res_Login) },
			{ PACKET_ID.PROTOCOL_UPDATE_REGISTRATION_ID_REQ, typeof(Req_UpdateRegistrationId) },
			{ PACKET_ID.PROTOCOL_UPDATE_REGISTRATION_ID_RES, typeof(Res_UpdateRegistrationId) },
			{ PACKET_ID.PROTOCOL_CHARACTER_CREATE_REQ, typeof(Req_CharacterCreate) },
			{ PACKET_ID.PROTOCOL_CHARACTER_CREATE_RES, typeof(Res_CharacterCreate) },
			{ PACKET_ID.PROTOCOL_GET_MY_CHARACTER_DATA_REQ, typeof(Req_GetMyCharacterData) },
			{ PACKET_ID.PROTOCOL_GET_MY_CHARACTER_DATA_RES, typeof(Res_GetMyCharacterData) },
			{ PACKET_ID.PROTOCOL_GET_INVENTORY_DATAS_REQ, typeof(Req_GetInventoryData) },
			{ PACKET_ID.PROTOCOL_GET_INVENTORY_DATAS_RES, typeof(Res_GetInventoryData) },
			{ PACKET_ID.PROTOCOL_ITEM_MATERIAL_BUY_REQ, typeof(Req_ItemMaterialBuy) },
			{ PACKET_ID.PROTOCOL_ITEM_MATERIAL_BUY_RES, typeof(Res_ItemMaterialBuy) },
			{ PACKET_ID.PROTOCOL_IN_APP_PURCHASE_REQ, typeof(Req_InAppPurchase) },
			{ PACKET_ID.PROTOCOL_IN_APP_PURCHASE_RES, typeof(Res_InAppPurchase) },
			{ PACKET_ID.PROTOCOL_PREMIUMSHOP_BUY_REQ, typeof(Req_PremiumShopBuyItem) },
			{ PACKET_ID.PROTOCOL_PREMIUMSHOP_BUY_RES, typeof(Res_PremiumShopBuyItem) },
			{ PACKET_ID.PROTOCOL_ITEM_CHANGE_REQ, typeof(Req_ItemChange) },
			{ PACKET_ID.PROTOCOL_ITEM_CHANGE_RES, typeof(Res_ItemChange) },
			{ PACKET_ID.PROTOCOL_ITEM_LOCK_REQ, typeof(Req_ItemLock) },
			{ PACKET_ID.PROTOCOL_ITEM_LOCK_RES, typeof(Res_ItemLock) },
			{ PACKET_ID.PROTOCOL_GET_MY_QUEST_LIST_REQ, typeof(Req_GetMyQuestList) },
			{ PACKET_ID.PROTOCOL_GET_MY_QUEST_LIST_RES, typeof(Res_GetMyQuestList) },
			{ PACKET_ID.PROTOCOL_DUNGEON_LIST_REQ, typeof(Req_GetDungeonList) },
			{ PACKET_ID.PROTOCOL_DUNGEON_LIST_RES, typeof(Res_GetDungeonList) },
			{ PACKET_ID.PROTOCOL_ITEM_SELL_REQ, typeof(Req_ItemSell) },
			{ PACKET_ID.PROTOCOL_ITEM_SELL_RES, typeof(Res_ItemSell) },
			{ PACKET_ID.PROTOCOL_ITEM_UPGRADE_REQ, typeof(Req_ItemUpgrade) },
			{ PACKET_ID.PROTOCOL_ITEM_UPGRADE_RES, typeof(Res_ItemUpgrade) },
			{ PACKET_ID.PROTOCOL_ITEM_TRANSCENDENCE_REQ, typeof(Req_ItemTranscendence) },
			{ PACKET_ID.PROTOCOL_ITEM_TRANSCENDENCE_RES, typeof(Res_ItemTranscendence) },
			{ PACKET_ID.PROTOCOL_ITEM_UPGRADE_EXP_REQ, typeof(Req_ItemUpgradeExp) },
			{ PACKET_ID.PROTOCOL_ITEM_UPGRADE_EXP_RES, typeof(Res_ItemUpgradeExp) },
			{ PACKET_ID.PROTOCOL_ITEM_ENCHANT_REG_REQ, typeof(Req_ItemEnchantReg) },
			{ PACKET_ID.PROTOCOL_ITEM_ENCHANT_REG_RES, typeof(Res_ItemEnchantReg) },
			{ PACKET_ID.PROTOCOL_ITEM_ENCHANT_DEL_REQ, typeof(Req_ItemEnchantDel) },
			{ PACKET_ID.PROTOCOL_ITEM_ENCHANT_DEL_RES, typeof(Res_ItemEnchantDel) },
			{ PACKET_ID.PROTOCOL_DISASSEMBLE_ITEM_REQ, typeof(Req_DisAssembleItem) },
			{ PACKET_ID.PROTOCOL_DISASSEMBLE_ITEM_RES, typeof(Res_DisAssembleItem) },
			{ PACKET_ID.PROTOCOL_COMPOSE_ITEM_REQ, typeof(Req_ComposeItem) },
			{ PACKET_ID.PROTOCOL_COMPOSE_ITEM_RES, typeof(Res_ComposeItem) },
			{ PACKET_ID.PROTOCOL_CAHNGE_ITEM_SKILL_REQ, typeof(Req_ChangeItemSkill) },
			{ PACKET_ID.PROTOCOL_CAHNGE_ITEM_SKILL_RES, typeof(Res_ChangeItemSkill) },
			{ PACKET_ID.PROTOCOL_BUY_SHARD_SLOT_REQ, typeof(Req_BuyShardSlot) },
			{ PACKET_ID.PROTOCOL_BUY_SHARD_SLOT_RES, typeof(Res_BuyShardSlot) },
			{ PACKET_ID.PROTOCOL_BUY_LIMIT_SLOT_REQ, typeof(Req_BuyLimitShardSlot) },
			{ PACKET_ID.PROTOCOL_BUY_LIMIT_SLOT_RES, typeof(Res_BuyLimitShardSlot) },
			{ PACKET_ID.PROTOCOL_GET_ITEM_IN_BOX_REQ, typeof(Req_GetIteminBox) },
			{ PACKET_ID.PROTOCOL_GET_ITEM_IN_BOX_RES, typeof(Res_GetIteminBox) },
			{ PACKET_ID.PROTOCOL_ADD_PRESET_SLOT_REQ, typeof(Req_AddPresetSlot) },
			{ PACKET_ID.PROTOCOL_ADD_PRESET_SLOT_RES, typeof(Res_AddPresetSlot) },
			{ PACKET_ID.PROTOCOL_BONUSRESET_REQ, typeof(Req_BounsReset) },
			{ PACKET_ID.PROTOCOL_BONUSRESET_RES, typeof(Res_BounsReset) },
			{ PACKET_ID.PROTOCOL_BONUS_PASSIVE_UPGRADE_REQ, typeof(Req_BonusPassiveUpgrade) },
			{ PACKET_ID.PROTOCOL_BONUS_PASSIVE_UPGRADE_RES, typeof(Res_BonusPassiveUpgrade) },
			{ PACKET_ID.PROTOCOL_UPDATE_ACHIEVE_REQ, typeof(Req_UpdateAchieve) },
			{ PACKET_ID.PROTOCOL_UPDATE_ACHIEVE_RES, typeof(Res_UpdateAchieve) },
			{ PACKET_ID.PROTOCOL_GET_ACHIEVE_REWARD_REQ, typeof(Req_GetAchieveReward) },
			{ PACKET_ID.PROTOCOL_GET_ACHIEVE_REWARD_RES, typeof(Res_GetAchieveReward) },
			{ PACKET_ID.PROTOCOL_GET_ACHIEVE_LIST_REQ, typeof(Req_GetAchieveList) },
			{ PACKET_ID.PROTOCOL_GET_ACHIEVE_LIST_RES, typeof(Res_GetAchieveList) },
			{ PACKET_ID.PROTOCOL_COLLECTION_LIST_REQ, typeof(Req_CollectionList) },
			{ PACKET_ID.PROTOCOL_COLLECTION_LIST_RES, typeof(Res_CollectionList) },
			{ PACKET_ID.PROTOCOL_COLLECTION_SUCCESS_REQ, typeof(Req_CollectionSuccess) },
			{ PACKET_ID.PROTOCOL_COLLECTION_SUCCESS_RES, typeof(Res_CollectionSuccess) },
			{ PACKET_ID.PROTOCOL_DISPAIR_LIST_REQ, typeof(Req_GetDespairList) },
			{ PACKET_ID.PROTOCOL_DISPAIR_LIST_RES, typeof(Res_GetDespairList) },
			{ PACKET_ID.PROTOCOL_DESPAIR_RANK_LIST_REQ, typeof(Req_DespairRankList) },
			{ PACKET_ID.PROTOCOL_DESPAIR_RANK_LIST_RES, typeof(Res_DespairRankList) },
			{ PACKET_ID.PROTOCOL_RESET_DESPAIR_REQ, typeof(Req_ResetDespair) },
			{ PACKET_ID.PROTOCOL_RESET_DESPAIR_RES, typeof(Res_ResetDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_CREATE_REQ, typeof(Req_CreateDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_CREATE_RES, typeof(Res_CreateDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_SUCCESS_REQ, typeof(Req_SuccessDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_SUCCESS_RES, typeof(Res_SuccessDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_FAIL_REQ, typeof(Req_FailDespair) },
			{ PACKET_ID.PROTOCOL_DESPAIR_QUEST_FAIL_RES, typeof(Res_FailDespair) },
			{ PACKET_ID.PROTOCOL_ARENA_DATA_REQ, typeof(Req_ArenaData) },
			{ PACKET_ID.PROTOCOL_ARENA_DATA_RES, typeof(Res_ArenaData) },
			{ PACKET_ID.PROTOCOL_ARENA_END_REQ, typeof(Req_ArenaEnd) },
			{ PACKET_ID.PROTOCOL_ARENA_END_RES, typeof(Res_ArenaEnd) },
			{ PACKET_ID.PROTOCOL_SALVATION_LIST_REQ, typeof(Req_GetSalvationList) },
			{ PACKET_ID.PROTOCOL_SALVATION_LIST_RES, typeof(Res_GetSalvationList) },
			{ PACKET_ID.PROTOCOL_SALVATION_RANK_LIST_REQ, typeof(Req_SalvationRankList) },
			{ PACKET_ID.PROTOCOL_SALVATION_RANK_LIST_RES, typeof(Res_SalvationRankList) },
			{ PACKET_ID.PROTOCOL_QUEST_CREATE_REQ, typeof(Req_CreateQuest) },
			{ PACKET_ID.PROTOCOL_QUEST_CREATE_RES, typeof(Res_CreateQuest) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_CREATE_REQ, typeof(Req_CreateDungeon) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_CREATE_RES, typeof(Res_CreateDungeon) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_CREATE_REQ, typeof(Req_CreateSalvation) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_CREATE_RES, typeof(Res_CreateSalvation) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_CREATE_REQ, typeof(Req_CreateWorldboss) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_CREATE_RES, typeof(Res_CreateWorldboss) },
			{ PACKET_ID.PROTOCOL_QUEST_SUCCESS_REQ, typeof(Req_SuccessQuest) },
			{ PACKET_ID.PROTOCOL_QUEST_SUCCESS_RES, typeof(Res_SuccessQuest) },
			{ PACKET_ID.PROTOCOL_QUEST_FAIL_REQ, typeof(Req_FailQuest) },
			{ PACKET_ID.PROTOCOL_QUEST_FAIL_RES, typeof(Res_FailQuest) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_SUCCESS_REQ, typeof(Req_SuccessDungeon) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_SUCCESS_RES, typeof(Res_SuccessDungeon) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_FAIL_REQ, typeof(Req_FailDungeon) },
			{ PACKET_ID.PROTOCOL_DUNGEON_QUEST_FAIL_RES, typeof(Res_FailDungeon) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_SUCCESS_REQ, typeof(Req_SuccessSalvation) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_SUCCESS_RES, typeof(Res_SuccessSalvation) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_FAIL_REQ, typeof(Req_FailSalvation) },
			{ PACKET_ID.PROTOCOL_SALVATION_QUEST_FAIL_RES, typeof(Res_FailSalvation) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_SUCCESS_REQ, typeof(Req_SuccessWorldboss) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_SUCCESS_RES, typeof(Res_SuccessWorldboss) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_FAIL_REQ, typeof(Req_FailWorldboss) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_QUEST_FAIL_RES, typeof(Res_FailWorldboss) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_LEVELDOWN_REQ, typeof(Req_WorldbossLevelDown) },
			{ PACKET_ID.PROTOCOL_WORLDBOSS_LEVELDOWN_RES, typeof(Res_WorldbossLevelDown) },
			{ PACKET_ID.PROTOCOL_USECONSUMABLE_REQ, typeof(Req_UseConsumable) },
			{ PACKET_ID.PROTOCOL_USECONSUMABLE_RES, typeof(Res_UseConsumable) },
			{ PACKET_ID.PROTOCOL_DESPAIR_USECONSUMABLE_REQ, typeof(Req_DespairUseConsumable) },
			{ PACKET_ID.PROTOCOL_DESPAIR_USECONSUMABLE_RES, typeof(Res_DespairUseConsumable) },
			{ PACKET_ID.PROTOCOL_DUNGEON_USECONSUMABLE_REQ, typeof(Req_DungeonUseConsumable) },
			{ PACKET_ID.PROTOCOL_DUNGEON_USECONSUMABLE_RES, typeof(Res_DungeonUseConsumable) },
			{ PACKET_ID.PROTOCOL_FRIEND_LIST_REQ, typeof(Req_FriendList) },
			{ PACKET_ID.PROTOCOL_FRIEND_LIST_RES, typeof(Res_FriendList) },
			{ PACKET_ID.PROTOCOL_FRIEND_RECOMMEND_LIST_REQ, typeof(Req_FriendRecommendList) },
			{ PACKET_ID.PROTOCOL_FRIEND_RECOMMEND_LIST_RES, typeof(Res_FriendRecommendList) },
			{ PACKET_ID.PROTOCOL_FRIEND_REQUEST_LIST_REQ, typeof(Req_FriendRequestList) },
			{ PACKET_ID.PROTOCOL_FRIEND_REQUEST_LIST_RES, typeof(Res_FriendRequestList) },
			{ PACKET_ID.PROTOCOL_FRIEND_REQUEST_REQ, typeof(Req_FriendRequest) },
			{ PACKET_ID.PROTOCOL_FRIEND_REQUEST_RES, typeof(Res_FriendRequest) },
			{ PACKET_ID.PROTOCOL_FRIEND_ACCEPT_REQ, typeof(Req_FriendAccept) },
			{ PACKET_ID.PROTOCOL_FRIEND_ACCEPT_RES, typeof(Res_FriendAccept) },
			{ PACKET_ID.PROTOCOL_FRIEND_SEARCH_REQ, typeof(Req_FriendSearch) },
			{ PACKET_ID.PROTOCOL_FRIEND_SEARCH_RES, typeof(Res_FriendSearch) },
			{ PACKET_ID.PROTOCOL_FRIEND_INFO_REQ, typeof(Req_GetOtherCharacterData) },
			{ PACKET_ID.PROTOCOL_FRIEND_INFO_RES, typeof(Res_GetOtherCharacterData) },
			{ PACKET_ID.PROTOCOL_FRIEND_DEL_REQ, typeof(Req_FriendDel) },
			{ PACKET_ID.PROTOCOL_FRIEND_DEL_RES, typeof(Res_FriendDel) },
			{ PACKET_ID.PROTOCOL_POST_LIST_REQ, typeof(Req_PostList) },
			{ PACKET_ID.PROTOCOL_POST_LIST_RES, typeof(Res_PostList) },
			{ PACKET_ID.PROTOCOL_POST_ATTACH_RECEIVE_REQ, typeof(Req_PostAttachReceive) },
			{ PACKET_ID.PROTOCOL_POST_ATTACH_RECEIVE_RES, typeof(Res_PostAttachReceive) },
			{ PACKET_ID.PROTOCOL_DEVICE_CERT_CODE_REQ, typeof(Req_DeviceCertCode) },
			{ PACKET_ID.PROTOCOL_DEVICE_CERT_CODE_RES, typeof(Res_DeviceCertCode) },
			{ PACKET_ID.PROTOCOL_ADD_DEVICE_REQ, typeof(Req_AddDevice) },
			{ PACKET_ID.PROTOCOL_ADD_DEVICE_RES, typeof(Res_AddDevice) },
			{ PACKET_ID.PROTOCOL_CRACK_LIST_REQ, typeof(Req_CrackList) },
			{ PACKET_ID.PROTOCOL_CRACK_LIST_RES, typeof(Res_CrackList) },
			{ PACKET_ID.PROTOCOL_CRACK_OPEN_REQ, typeof(Req_CrackOpen) },
			{ PACKET_ID.PROTOCOL_CRACK_OPEN_RES, typeof(Res_CrackOpen) },
			{ PACKET_ID.PROTOCOL_CRACK_JOIN_REQ, typeof(Req_CrackJoin) },
			{ PACKET_ID.PROTOCOL_CRACK_JOIN_RES, typeof(Res_CrackJoin) },
			{ PACKET_ID.PROTOCOL_CRACK_SHARE_DEL_REQ, typeof(Req_CrackShareDel) },
			{ PACKET_ID.PROTOCOL_CRACK_SHARE_DEL_RES, typeof(Res_CrackShareDel) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_CREATE_REQ, typeof(Req_CreateCrack) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_CREATE_RES, typeof(Res_CreateCrack) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_SUCCESS_REQ, typeof(Req_SuccessCrack) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_SUCCESS_RES, typeof(Res_SuccessCrack) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_FAIL_REQ, typeof(Req_FailCrack) },
			{ PACKET_ID.PROTOCOL_CRACK_QUEST_FAIL_RES, typeof(Res_FailCrack) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_CREATE_REQ, typeof(Req_CreateBloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_CREATE_RES, typeof(Res_CreateBloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_REQ, typeof(Req_SuccessBloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_RES, typeof(Res_SuccessBloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_FAIL_REQ, typeof(Req_FailBloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_QUEST_FAIL_RES, typeof(Res_FailBloodmemory) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_FINISH_REQ, typeof(Req_GuildRaidBossFinish) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_FINISH_RES, typeof(Res_GuildRaidBossFinish) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_REQ, typeof(Req_Bloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_RES, typeof(Res_Bloodmemory) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_RANK_LIST_REQ, typeof(Req_BloodmemoryRankList) },
			{ PACKET_ID.PROTOCOL_BLOODMEMORY_RANK_LIST_RES, typeof(Res_BloodmemoryRankList) },
			{ PACKET_ID.PROTOCOL_RECIPE_UNLOCK_LIST_REQ, typeof(Req_RecipeUnlockedList) },
			{ PACKET_ID.PROTOCOL_RECIPE_UNLOCK_LIST_RES, typeof(Res_RecipeUnlockedList) },
			{ PACKET_ID.PROTOCOL_RECIPE_UNLOCK_REQ, typeof(Req_RecipeUnlock) },
			{ PACKET_ID.PROTOCOL_RECIPE_UNLOCK_RES, typeof(Res_RecipeUnlock) },
			{ PACKET_ID.PROTOCOL_MY_SHOP_INFO_REQ, typeof(Req_MyShopInfo) },
			{ PACKET_ID.PROTOCOL_MY_SHOP_INFO_RES, typeof(Res_MyShopInfo) },
			{ PACKET_ID.PROTOCOL_CAMPZONE_REQ, typeof(Req_Campzone) },
			{ PACKET_ID.PROTOCOL_CAMPZONE_RES, typeof(Res_Campzone) },
			{ PACKET_ID.PROTOCOL_WORLDZONE_REQ, typeof(Req_Worldzone) },
			{ PACKET_ID.PROTOCOL_WORLDZONE_RES, typeof(Res_Worldzone) },
			{ PACKET_ID.PROTOCOL_EXPEDITION_END_REQ, typeof(Req_ExpeditionEnd) },
			{ PACKET_ID.PROTOCOL_EXPEDITION_END_RES, typeof(Res_ExpeditionEnd) },
			{ PACKET_ID.PROTOCOL_EXPEDITION_UPGRADE_REQ, typeof(Req_ExpeditionUpgrade) },
			{ PACKET_ID.PROTOCOL_EXPEDITION_UPGRADE_RES, typeof(Res_ExpeditionUpgrade) },
			{ PACKET_ID.PROTOCOL_ECO_BUFF_BUY_REQ, typeof(Req_EcoBuffBuy) },
			{ PACKET_ID.PROTOCOL_ECO_BUFF_BUY_RES, typeof(Res_EcoBuffBuy) },
			{ PACKET_ID.PROTOCOL_TEMPLE_BUFF_AD_REQ, typeof(Req_TempleBuffAD) },
			{ PACKET_ID.PROTOCOL_TEMPLE_BUFF_AD_RES, typeof(Res_TempleBuffAD) },
			{ PACKET_ID.PROTOCOL_AD_REWARD_REQ, typeof(Req_AdReward) },
			{ PACKET_ID.PROTOCOL_AD_REWARD_RES, typeof(Res_AdReward) },
			{ PACKET_ID.PROTOCOL_GET_WORLDBOSS_REQ, typeof(Req_GetWorldboss) },
			{ PACKET_ID.PROTOCOL_GET_WORLDBOSS_RES, typeof(Res_GetWorldboss) },
			{ PACKET_ID.PROTOCOL_BLACK_MARKET_LIST_REQ, typeof(Req_BlackMarketList) },
			{ PACKET_ID.PROTOCOL_BLACK_MARKET_LIST_RES, typeof(Res_BlackMarketList) },
			{ PACKET_ID.PROTOCOL_BLACK_MARKET_REFRESH_REQ, typeof(Req_BlackMarketRefresh) },
			{ PACKET_ID.PROTOCOL_BLACK_MARKET_REFRESH_RES, typeof(Res_BlackMarketRefresh) },
			{ PACKET_ID.PROTOCOL_GET_PLUNDER_REQ, typeof(Req_GetPlunder) },
			{ PACKET_ID.PROTOCOL_GET_PLUNDER_RES, typeof(Res_GetPlunder) },
			{ PACKET_ID.PROTOCOL_GET_PLUNDER_TARGET_REQ, typeof(Req_GetPlunderTarget) },
			{ PACKET_ID.PROTOCOL_GET_PLUNDER_TARGET_RES, typeof(Res_GetPlunderTarget) },
			{ PACKET_ID.PROTOCOL_PLUNDER_CREATE_REQ, typeof(Req_PlunderCreate) },
			{ PACKET_ID.PROTOCOL_PLUNDER_CREATE_RES, typeof(Res_PlunderCreate) },
			{ PACKET_ID.PROTOCOL_PLUNDER_SUCCESS_REQ, typeof(Req_PlunderSuccess) },
			{ PACKET_ID.PROTOCOL_PLUNDER_SUCCESS_RES, typeof(Res_PlunderSuccess) },
			{ PACKET_ID.PROTOCOL_PLUNDER_FAIL_REQ, typeof(Req_PlunderFail) },
			{ PACKET_ID.PROTOCOL_PLUNDER_FAIL_RES, typeof(Res_PlunderFail) },
			{ PACKET_ID.PROTOCOL_PLUNDER_ATTACKER_END_REQ, typeof(Req_PlunderAttackerEnd) },
			{ PACKET_ID.PROTOCOL_PLUNDER_ATTACKER_END_RES, typeof(Res_PlunderAttackerEnd) },
			{ PACKET_ID.PROTOCOL_PLUNDER_DEFENDER_END_REQ, typeof(Req_PlunderDefenderEnd) },
			{ PACKET_ID.PROTOCOL_PLUNDER_DEFENDER_END_RES, typeof(Res_PlunderDefenderEnd) },
			{ PACKET_ID.PROTOCOL_PLUNDER_TASK_INFO_REQ, typeof(Req_PlunderTaskInfo) },
			{ PACKET_ID.PROTOCOL_PLUNDER_TASK_INFO_RES, typeof(Res_PlunderTaskInfo) },
			{ PACKET_ID.PROTOCOL_PLUNDER_SHIELD_REQ, typeof(Req_PlunderShield) },
			{ PACKET_ID.PROTOCOL_PLUNDER_SHIELD_RES, typeof(Res_PlunderShield) },
			{ PACKET_ID.PROTOCOL_FRIEND_SUMMON_RESET_REQ, typeof(Req_FriendSummonReset) },
			{ PACKET_ID.PROTOCOL_FRIEND_SUMMON_RESET_RES, typeof(Res_FriendSummonReset) },
			{ PACKET_ID.PROTOCOL_PLUNDER_MESSAGE_REQ, typeof(Req_PlunderMessage) },
			{ PACKET_ID.PROTOCOL_PLUNDER_MESSAGE_RES, typeof(Res_PlunderMessage) },
			{ PACKET_ID.PROTOCOL_INVENTORY_SLOT_REQ, typeof(Req_SetInventorySlot) },
			{ PACKET_ID.PROTOCOL_INVENTORY_SLOT_RES, typeof(Res_SetInventorySlot) },
			{ PACKET_ID.PROTOCOL_TUTORIAL_REQ, typeof(Req_TutorialStart) },
			{ PACKET_ID.PROTOCOL_TUTORIAL_RES, typeof(Res_TutorialStart) },
			{ PACKET_ID.PROTOCOL_OPTION_CONTROL_REQ, typeof(Req_OptionControl) },
			{ PACKET_ID.PROTOCOL_OPTION_CONTROL_RES, typeof(Res_OptionControl) },
			{ PACKET_ID.PROTOCOL_GUILD_INFO_REQ, typeof(Req_GuildInfo) },
			{ PACKET_ID.PROTOCOL_GUILD_INFO_RES, typeof(Res_GuildInfo) },
			{ PACKET_ID.PROTOCOL_GUILD_LIST_REQ, typeof(Req_GuildList) },
			{ PACKET_ID.PROTOCOL_GUILD_LIST_RES, typeof(Res_GuildList) },
			{ PACKET_ID.PROTOCOL_GUILD_SEARCH_REQ, typeof(Req_GuildSearch) },
			{ PACKET_ID.PROTOCOL_GUILD_SEARCH_RES, typeof(Res_GuildSearch) },
			{ PACKET_ID.PROTOCOL_GUILD_JOIN_REQ, typeof(Req_GuildJoin) },
			{ PACKET_ID.PROTOCOL_GUILD_JOIN_RES, typeof(Res_GuildJoin) },
			{ PACKET_ID.PROTOCOL_GUILD_CREATE_REQ, typeof(Req_GuildCreate) },
			{ PACKET_ID.PROTOCOL_GUILD_CREATE_RES, typeof(Res_GuildCreate) },
			{ PACKET_ID.PROTOCOL_GUILD_MEMBER_LIST_REQ, typeof(Req_GuildMemberList) },
			{ PACKET_ID.PROTOCOL_GUILD_MEMBER_LIST_RES, typeof(Res_GuildMemberList) },
			{ PACKET_ID.PROTOCOL_OTHER_GUILD_MEMBER_LIST_REQ, typeof(Req_OtherGuildMemberList) },
			{ PACKET_ID.PROTOCOL_OTHER_GUILD_MEMBER_LIST_RES, typeof(Res_OtherGuildMemberList) },
			{ PACKET_ID.PROTOCOL_GUILD_JOINSTATUS_REQ, typeof(Req_GuildJoinStauts) },
			{ PACKET_ID.PROTOCOL_GUILD_JOINSTATUS_RES, typeof(Res_GuildJoinStauts) },
			{ PACKET_ID.PROTOCOL_GUILD_EXTENDMEMBER_REQ, typeof(Req_GuildExtendMember) },
			{ PACKET_ID.PROTOCOL_GUILD_EXTENDMEMBER_RES, typeof(Res_GuildExtendMember) },
			{ PACKET_ID.PROTOCOL_GUILD_JOIN_LIST_REQ, typeof(Req_GuildJoinList) },
			{ PACKET_ID.PROTOCOL_GUILD_JOIN_LIST_RES, typeof(Res_GuildJoinList) },
			{ PACKET_ID.PROTOCOL_GUILD_PERMISSION_REQ, typeof(Req_GuildPermission) },
			{ PACKET_ID.PROTOCOL_GUILD_PERMISSION_RES, typeof(Res_GuildPermission) },
			{ PACKET_ID.PROTOCOL_GUILD_QUIT_REQ, typeof(Req_GuildQuit) },
			{ PACKET_ID.PROTOCOL_GUILD_QUIT_RES, typeof(Res_GuildQuit) },
			{ PACKET_ID.PROTOCOL_GUILD_ATTEND_REQ, typeof(Req_GuildAttend) },
			{ PACKET_ID.PROTOCOL_GUILD_ATTEND_RES, typeof(Res_GuildAttend) },
			{ PACKET_ID.PROTOCOL_GUILD_LEVEL_REWARD_REQ, typeof(Req_GuildLevelReward) },
			{ PACKET_ID.PROTOCOL_GUILD_LEVEL_REWARD_RES, typeof(Res_GuildLevelReward) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_LIST_REQ, typeof(Req_GuildRankList) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_LIST_RES, typeof(Res_GuildRankList) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_REWARD_LIST_REQ, typeof(Req_GuildRankRewardList) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_REWARD_LIST_RES, typeof(Res_GuildRankRewardList) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_GET_REWARD_REQ, typeof(Req_GuildRankGetReward) },
			{ PACKET_ID.PROTOCOL_GUILD_RANK_GET_REWARD_RES, typeof(Res_GuildRankGetReward) },
			{ PACKET_ID.PROTOCOL_GUILD_COIN_GIVE_REQ, typeof(Req_GuildCoinGive) },
			{ PACKET_ID.PROTOCOL_GUILD_COIN_GIVE_RES, typeof(Res_GuildCoinGive) },
			{ PACKET_ID.PROTOCOL_GUILD_NOTICE_REQ, typeof(Req_GuildNotice) },
			{ PACKET_ID.PROTOCOL_GUILD_NOTICE_RES, typeof(Res_GuildNotice) },
			{ PACKET_ID.PROTOCOL_GUILD_GRADE_REQ, typeof(Req_GuildGrade) },
			{ PACKET_ID.PROTOCOL_GUILD_GRADE_RES, typeof(Res_GuildGrade) },
			{ PACKET_ID.PROTOCOL_GUILD_DELETE_REQ, typeof(Req_GuildDelete) },
			{ PACKET_ID.PROTOCOL_GUILD_DELETE_RES, typeof(Res_GuildDelete) },
			{ PACKET_ID.PROTOCOL_GUILD_POST_GET_REQ, typeof(Req_GuildPostGet) },
			{ PACKET_ID.PROTOCOL_GUILD_POST_GET_RES, typeof(Res_GuildPostGet) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_INFO_REQ, typeof(Req_GuildRaidInfo) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_INFO_RES, typeof(Res_GuildRaidInfo) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_SPAWN_REQ, typeof(Req_GuildRaidBossSpwan) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_SPAWN_RES, typeof(Res_GuildRaidBossSpwan) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_MEMBER_LIST_REQ, typeof(Req_GuildRaidMemberList) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_MEMBER_LIST_RES, typeof(Res_GuildRaidMemberList) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_REWARD_REQ, typeof(Req_GuildRaidReward) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_REWARD_RES, typeof(Res_GuildRaidReward) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_END_REQ, typeof(Req_GuildRaidBossEnd) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_END_RES, typeof(Res_GuildRaidBossEnd) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_START_REQ, typeof(Req_GuildRaidBossCreate) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_START_RES, typeof(Res_GuildRaidBossCreate) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_CONTRIBUTION_REQ, typeof(Req_GuildRaidMemberContribution) },
			{ PACKET_ID.PROTOCOL_GUILD_RAIDBOSS_CONTRIBUTION_RES, typeof(Res_GuildRaidMemberContribution) },
			{ PACKET_ID.PROTOCOL_CHARACTERNAME_CHANGE_REQ, typeof(Req_CharacternameChange) },
			{ PACKET_ID.PROTOCOL_CHARACTERNAME_CHANGE_RES, typeof(Res_CharacternameChange) },
			{ PACKET_ID.PROTOCOL_MACRO_CHECK_FAIL_REQ, typeof(Req_MacroCheckFail) },
			{ PACKET_ID.PROTOCOL_MACRO_CHECK_FAIL_RES, typeof(Res_MacroCheckFail) },
			{ PACKET_ID.PROTOCOL_DESPAIR_FAIL_RES, typeof(Res_FailDespair) }
		};

		/// <summary>
		/// Must stay below types: static field initializers run in text order, so MakeIds reads
		/// types only after it is filled. Moved above, MakeIds would find types null and type
		/// initialization would fail.
		/// </summary>
		static readonly Dictionary<Type, PACKET_ID> ids = MakeIds();

		/// <summary>
		/// Inverts types into a class-to-id map for Create. A class that appears under several ids
		/// keeps only the first pair enumerated, so Res_FailDespair, listed under
		/// PROTOCOL_DESPAIR_QUEST_FAIL_RES and later under PROTOCOL_DESPAIR_FAIL_RES, is sent with
		/// whichever one the enumeration reaches first. With a dictionary that has only had
		/// additions, that is in practice the earlier entry, and Create never emits the other id.
		/// </summary>
		static Dictionary<Type, PACKET_ID> MakeIds()
		{
			// Holds at most one entry per distinct class in types.
			Dictionary<Type, PACKET_ID> result = new Dictionary<Type, PACKET_ID>();
			// Each pair of types is visited once; the order matters only for a class listed more
			// than once.
			foreach (KeyValuePair<PACKET_ID, Type> pair in types)
			{
				// Skipping a class already seen, instead of calling Add every time, avoids the
				// ArgumentException that a second Add for Res_FailDespair would throw, which would
				// otherwise fail type initialization.
				if (!result.ContainsKey(pair.Value))
					result.Add(pair.Value, pair.Key);
			}
			// Only Create reads this map, and nothing in the class adds to it after this point.
			return result;
		}
	}
}
