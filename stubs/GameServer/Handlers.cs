// Stand-in for the game's server: answers each Req_* with its Res_*, one handler per request, from the accounts it keeps.
using System;
using System.Collections.Generic;
using System.Text.Json;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The answer to a request the server can't serve: the client shows it (a popup, or a toast in the camp).
		const SERVER_ERROR CannotServe = SERVER_ERROR.MAINTENANCE;
		// The blood memory season state the client reads as "no season open" (its ExpeditionMgr.State.Pass).
		const int NoBloodMemorySeason = 3;

		delegate ResponseBase Handler(Session session, PurePacket request);

		readonly Dictionary<Type, Handler> table = new Dictionary<Type, Handler>();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly GameData data;
		readonly string fileUrl;
		long lastCharacterSn;

		// Where the accounts are kept between runs (null: in memory only).
		readonly string stateFile;

		// The accounts (and a refusal's packet) as JSON: their public fields.
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public Handlers(GameData data, string fileUrl, string stateFile = null)
		{
			this.data = data;
			this.fileUrl = fileUrl;
			this.stateFile = stateFile;
			if (stateFile != null && System.IO.File.Exists(stateFile))
			{
				foreach (KeyValuePair<string, Account> pair in JsonSerializer.Deserialize<Dictionary<string, Account>>(System.IO.File.ReadAllText(stateFile), options))
				{
					accounts[pair.Key] = pair.Value;
					lastCharacterSn = Math.Max(lastCharacterSn, pair.Value.CharacterSn);
				}
				LinkDevices();
			}

			Add<Req_CheckVersion>(CheckVersion);
			Add<Req_Login>(Login);
			Add<Req_CharacterCreate>(CharacterCreate);
			Add<Req_GetMyCharacterData>(GetMyCharacterData);
			Add<Req_GetInventoryData>(GetInventoryData);
			Add<Req_Campzone>(Campzone);
			Add<Req_Worldzone>(Worldzone);
			Add<Req_GetMyQuestList>(GetMyQuestList);
			Add<Req_DeviceCertCode>(DeviceCertCode);
			Add<Req_AddDevice>(AddDevice);
			Add<Req_OptionControl>(OptionControl);
			Add<Req_CharacternameChange>(CharacternameChange);
			Add<Req_PostList>(PostList);
			Add<Req_PostAttachReceive>(PostAttachReceive);
			Add<Req_UpdateAchieve>(UpdateAchieve);
			Add<Req_GetAchieveReward>(GetAchieveReward);
			Add<Req_CollectionList>(CollectionList);
			Add<Req_CollectionSuccess>(CollectionSuccess);
			Add<Req_ItemChange>(ItemChange);
			Add<Req_ItemLock>(ItemLock);
			Add<Req_ItemSell>(ItemSell);
			Add<Req_DisAssembleItem>(DisAssembleItem);
			Add<Req_ItemUpgradeExp>(ItemUpgradeExp);
			Add<Req_SetInventorySlot>(SetInventorySlot);
			Add<Req_MyShopInfo>(MyShopInfo);
			Add<Req_PremiumShopBuyItem>(PremiumShopBuyItem);
			Add<Req_InAppPurchase>(InAppPurchase);
			Add<Req_BlackMarketList>(BlackMarketList);
			Add<Req_BlackMarketRefresh>(BlackMarketRefresh);
			Add<Req_GetDungeonList>(GetDungeonList);
			Add<Req_CrackList>(CrackList);
			Add<Req_GetSalvationList>(GetSalvationList);
			Add<Req_GetPlunder>(GetPlunder);
			Add<Req_GetDespairList>(GetDespairList);
			Add<Req_GetWorldboss>(GetWorldboss);
			Add<Req_ItemUpgrade>(ItemUpgrade);
			Add<Req_ItemEnchantReg>(ItemEnchantReg);
			Add<Req_ItemEnchantDel>(ItemEnchantDel);
			Add<Req_BuyShardSlot>(BuyShardSlot);
			Add<Req_BuyLimitShardSlot>(BuyLimitShardSlot);
			Add<Req_RecipeUnlockedList>(RecipeUnlockedList);
			Add<Req_RecipeUnlock>(RecipeUnlock);
			Add<Req_ComposeItem>(ComposeItem);
			Add<Req_ItemMaterialBuy>(ItemMaterialBuy);
			Add<Req_ChangeItemSkill>(ChangeItemSkill);
			Add<Req_BounsReset>(BounsReset);
			Add<Req_BonusPassiveUpgrade>(BonusPassiveUpgrade);
			Add<Req_ItemTranscendence>(ItemTranscendence);
			Add<Req_ArenaData>(ArenaData);
			Add<Req_ArenaEnd>(ArenaEnd);
			Add<Req_FriendList>(FriendList);
			Add<Req_FriendRecommendList>(FriendRecommendList);
			Add<Req_FriendSearch>(FriendSearch);
			Add<Req_FriendRequest>(FriendRequest);
			Add<Req_FriendRequestList>(FriendRequestList);
			Add<Req_FriendAccept>(FriendAccept);
			Add<Req_FriendDel>(FriendDel);
			Add<Req_GetOtherCharacterData>(GetOtherCharacterData);
			Add<Req_FriendSummonReset>(FriendSummonReset);
			Add<Req_GuildInfo>(GuildInfo);
			Add<Req_GuildList>(GuildList);
			Add<Req_GuildSearch>(GuildSearch);
			Add<Req_OtherGuildMemberList>(OtherGuildMemberList);
			Add<Req_GuildMemberList>(GuildMemberList);
			Add<Req_GuildCreate>(GuildCreate);
			Add<Req_GuildJoin>(GuildJoin);
			Add<Req_GuildJoinList>(GuildJoinList);
			Add<Req_GuildJoinStauts>(GuildJoinStauts);
			Add<Req_GuildPermission>(GuildPermission);
			Add<Req_GuildNotice>(GuildNotice);
			Add<Req_GuildExtendMember>(GuildExtendMember);
			Add<Req_GuildAttend>(GuildAttend);
			Add<Req_GuildCoinGive>(GuildCoinGive);
			Add<Req_GuildLevelReward>(GuildLevelReward);
			Add<Req_GuildRankList>(GuildRankList);
			Add<Req_GuildRankRewardList>(GuildRankRewardList);
			Add<Req_GuildRankGetReward>(GuildRankGetReward);
			Add<Req_GuildPostGet>(GuildPostGet);
			Add<Req_GuildGrade>(GuildGrade);
			Add<Req_GuildQuit>(GuildQuit);
			Add<Req_GuildDelete>(GuildDelete);
			Add<Req_GuildRaidInfo>(GuildRaidInfo);
			Add<Req_GuildRaidBossSpwan>(GuildRaidBossSpwan);
			Add<Req_GuildRaidMemberList>(GuildRaidMemberList);
			Add<Req_GuildRaidMemberContribution>(GuildRaidMemberContribution);
			Add<Req_GuildRaidReward>(GuildRaidReward);
			Add<Req_GuildRaidBossEnd>(GuildRaidBossEnd);
			Add<Req_ExpeditionEnd>(ExpeditionEnd);
			Add<Req_ExpeditionUpgrade>(ExpeditionUpgrade);
			Add<Req_PlunderShield>(PlunderShield);
			Add<Req_TempleBuffAD>(TempleBuffAD);
			Add<Req_EcoBuffBuy>(EcoBuffBuy);
			Add<Req_GetPlunderTarget>(GetPlunderTarget);
			Add<Req_PlunderCreate>(PlunderCreate);
			Add<Req_PlunderSuccess>(PlunderSuccess);
			Add<Req_PlunderFail>(PlunderFail);
			Add<Req_PlunderAttackerEnd>(PlunderAttackerEnd);
			Add<Req_PlunderDefenderEnd>(PlunderDefenderEnd);
			Add<Req_PlunderTaskInfo>(PlunderTaskInfo);
			Add<Req_PlunderMessage>(PlunderMessage);
			Add<Req_CreateQuest>(CreateQuest);
			Add<Req_SuccessQuest>(SuccessQuest);
			Add<Req_FailQuest>(FailQuest);
			Add<Req_UseConsumable>(UseConsumable);
			Add<Req_CreateDungeon>(CreateDungeon);
			Add<Req_SuccessDungeon>(SuccessDungeon);
			Add<Req_FailDungeon>(FailDungeon);
			Add<Req_DungeonUseConsumable>(DungeonUseConsumable);
			Add<Req_CreateCrack>(CreateCrack);
			Add<Req_SuccessCrack>(SuccessCrack);
			Add<Req_FailCrack>(FailCrack);
			Add<Req_CreateWorldboss>(CreateWorldboss);
			Add<Req_GetIteminBox>(GetIteminBox);
			Add<Req_WorldbossLevelDown>(WorldbossLevelDown);
			Add<Req_SuccessWorldboss>(SuccessWorldboss);
			Add<Req_FailWorldboss>(FailWorldboss);
			Add<Req_CreateDespair>(CreateDespair);
			Add<Req_DespairRankList>(DespairRankList);
			Add<Req_ResetDespair>(ResetDespair);
			Add<Req_SuccessDespair>(SuccessDespair);
			Add<Req_FailDespair>(FailDespair);
			Add<Req_DespairUseConsumable>(DespairUseConsumable);
			Add<Req_CrackOpen>(CrackOpen);
			Add<Req_CrackJoin>(CrackJoin);
			Add<Req_CrackShareDel>(CrackShareDel);
			Add<Req_GuildRaidBossCreate>(GuildRaidBossCreate);
			Add<Req_GuildRaidBossFinish>(GuildRaidBossFinish);
			Add<Req_CreateSalvation>(CreateSalvation);
			Add<Req_SalvationRankList>(SalvationRankList);
			Add<Req_Bloodmemory>(Bloodmemory);
			Add<Req_BloodmemoryRankList>(BloodmemoryRankList);
			Add<Req_CreateBloodmemory>(CreateBloodmemory);
			Add<Req_SuccessBloodmemory>(SuccessBloodmemory);
			Add<Req_FailBloodmemory>(FailBloodmemory);
			Add<Req_SuccessSalvation>(SuccessSalvation);
			Add<Req_FailSalvation>(FailSalvation);
		}

		void Add<TReq>(Func<Session, TReq, ResponseBase> handler)
		{
			table[typeof(TReq)] = (session, request) => handler(session, request.GetPacket<TReq>());
		}

		// The answer packet to a request packet.
		public PurePacket Answer(Session session, PurePacket request)
		{
			Type type = PurePacket.GetPacketType(request.pid);
			Handler handler;
			ResponseBase response = type != null && table.TryGetValue(type, out handler) ? handler(session, request) : Refuse();
			if (stateFile != null)
			{
				System.IO.File.WriteAllText(stateFile, JsonSerializer.Serialize(accounts, options));
				ChatMembers();
			}

			if (response.GetType() != typeof(ResponseBase))
				return PurePacket.Create(response);

			// A refusal carries the error code alone, under the answer's id.
			PurePacket refusal = new PurePacket();
			refusal.pid = request.pid + 1;
			refusal.packet = JsonSerializer.SerializeToNode(response, options).AsObject();
			return refusal;
		}

		static ResponseBase Refuse()
		{
			return new ResponseBase { error_code = (int)CannotServe };
		}

		// The account with a character that the session logged into, or null.
		static Account Character(Session session)
		{
			return session.Account != null && session.Account.HasCharacter ? session.Account : null;
		}

		ResponseBase CheckVersion(Session session, Req_CheckVersion req)
		{
			Res_CheckVersion res = new Res_CheckVersion();
			res.file_url = fileUrl;
			res.isag = false;
			res.udid = string.Empty;
			return res;
		}

		ResponseBase Login(Session session, Req_Login req)
		{
			string key = req.sns_type != (byte)SnsType.OWN && !string.IsNullOrEmpty(req.sns_sn) ? "sns:" + req.sns_sn : "device:" + req.android_uid;
			Account account = ByKey(key);
			if (account == null)
			{
				account = new Account(key);
				accounts.Add(key, account);
			}
			session.Account = account;
			account.LastLogin = Account.Clock();
			online.Add(account.DeviceKey);

			Res_Login res = new Res_Login();
			res.character_sn = account.CharacterSn;
			return res;
		}

		ResponseBase CharacterCreate(Session session, Req_CharacterCreate req)
		{
			Account account = session.Account;
			ItemType weapon = (ItemType)req.weapon_item_type;
			if (account == null || account.HasCharacter)
				return Refuse();

			account.CreateCharacter(++lastCharacterSn, req.character_name, weapon, data.StartingWeapon(weapon),
				data.FirstSlot("SystemData_InventorySlot", 1), Math.Max(1, data.FirstSlot("SystemData_PresetSlot", 1)));
			SendDayMails(account);

			Res_CharacterCreate res = new Res_CharacterCreate();
			res.character_data = account.CharacterData();
			res.achievement_list = AchievementList(account);
			res.strore_key = string.Empty;
			return res;
		}

		ResponseBase GetMyCharacterData(Session session, Req_GetMyCharacterData req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetMyCharacterData res = new Res_GetMyCharacterData();
			res.is_today_first_login = FirstLoginOfDay(account);
			res.character_data = account.CharacterData();
			res.character_data.guild_name = GuildName(account);
			res.character_data.guild_emblem = GuildEmblem(account);
			res.achievement_list = AchievementList(account);
			res.strore_key = string.Empty;
			res.push_data = account.Push;
			res.ad_count = 0;
			res.attend_count = account.AttendCount;
			res.lete_count = account.LeteCount;
			return res;
		}

		ResponseBase GetInventoryData(Session session, Req_GetInventoryData req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetInventoryData res = new Res_GetInventoryData();
			res.inven_data = account.Inventory;
			res.presetslot_count = account.PresetSlotCount;
			res.inven_index = account.InvenIndex;
			return res;
		}

		ResponseBase Campzone(Session session, Req_Campzone req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_Campzone res = new Res_Campzone();
			res.character_buff = account.CurrentBuffs(Account.Clock());
			res.freebuy_remind_sec = 0;
			return res;
		}

		ResponseBase Worldzone(Session session, Req_Worldzone req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_Worldzone res = new Res_Worldzone();
			res.issalvationsseasonend = false;
			res.eco_expedition = account.EcoBuys;
			// The character's buildings (their first runs start with the first look at the world), with the time their
			// runs have left; every world boss is up until the day ends; the week's blood memory season runs to the week's end;
			// no bloody day runs.
			if (account.Expeditions.Count == 0)
				account.Expeditions = data.FirstExpeditions();
			EndLeftFights(Account.Clock());
			res.expedition_list = account.RunExpeditions(Account.Clock());
			res.worldboss_list = new List<WorldBossDataRow>();
			foreach (int boss in data.WorldBosses().Keys)
				res.worldboss_list.Add(new WorldBossDataRow { index = boss, remain_sec = (int)(DateTime.Now.Date.AddDays(1) - DateTime.Now).TotalSeconds });
			res.bm_index = BloodMemorySeason();
			res.bm_status = res.bm_index == 0 ? NoBloodMemorySeason : BloodMemorySeasonRunning;
			res.bm_remain_sec = res.bm_index == 0 ? 0 : SecondsToWeekEnd(DateTime.Now);
			res.bloodyday_remain_sec = 0;
			return res;
		}

		ResponseBase GetMyQuestList(Session session, Req_GetMyQuestList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetMyQuestList res = new Res_GetMyQuestList();
			res.quest_info = account.Quests;
			return res;
		}
	}
}
