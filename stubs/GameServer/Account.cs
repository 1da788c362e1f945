// Stand-in for the game's server: one player's account as the server keeps it (character, currencies, inventory, quests, ...).
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Account
	{
		// What a new character starts with.
		public const int StartGold = 1000;
		public const int StartGem = 100;
		public const int StartBone = 100;

		// The device (or SNS id) that logs into this account.
		public readonly string DeviceKey;

		// The character; CharacterSn 0 while none is created. Its level follows from Exp (the client's player table).
		public long CharacterSn;
		public string CharacterName;
		public ItemType Weapon;
		public long Exp;

		public int Gold;
		public int Gem;
		public int Bone;
		public int Mileage;

		public List<InventoryData> Inventory = new List<InventoryData>();
		public int InvenIndex;
		public int PresetSlotCount;
		public long LastInvenSn;

		public List<MyQuestData> Quests = new List<MyQuestData>();
		public List<MyAchievementData> Achievements = new List<MyAchievementData>();
		public List<CharacterBuff> Buffs = new List<CharacterBuff>();
		public MyPushAgreeData Push = new MyPushAgreeData();
		// The game language the device last told (Req_OptionControl's language_type, a GameLanguage).
		public int Language;
		// The camp's buildings (mine, catacomb, refinery, temple, gate of eco): level and expedition state.
		public List<ExpeditionInfo> Expeditions = new List<ExpeditionInfo>();
		public Dictionary<int, DateTime> ExpeditionStarts = new Dictionary<int, DateTime>();
		// The dungeons the character has opened (none until one is opened).
		public List<DungeonListData> Dungeons = new List<DungeonListData>();
		// The time cracks the character opened or was shared (none until one is opened).
		public List<CrackData> Cracks = new List<CrackData>();
		// The salvation (corrupt hunt) league the character plays in (SalvationLeagueType: 1 bronze, the first).
		public byte SalvationLeague = 1;
		// The salvation's points won, the character hunted now (0: none) and those hunted this season (true: won).
		public int SalvationPoint;
		public long Hunting;
		public Dictionary<long, bool> Hunted = new Dictionary<long, bool>();
		// Plunder: the taunt the character leaves its victims (the rest is kept with the buildings).
		public byte PlunderMessage;
		// Despair: the floor reached (0: none yet) and the souls earned there.
		public int DespairFloor;
		public int DespairSoul;
		// The despair tries made since the last reset.
		public int DespairTries;
		// World bosses: the grade the character fights each at (index -> grade; a boss not fought yet is at its lowest).
		public Dictionary<int, int> WorldBossGrades = new Dictionary<int, int>();
		// ... the clears at that grade, the highest grade reached, and when the next free level-down comes.
		public Dictionary<int, int> WorldBossClears = new Dictionary<int, int>();
		public Dictionary<int, int> WorldBossTopGrades = new Dictionary<int, int>();
		public Dictionary<int, DateTime> WorldBossFreeDowns = new Dictionary<int, DateTime>();

		// The buildings with the time left of their runs, as of now.
		public List<ExpeditionInfo> RunExpeditions(DateTime now)
		{
			foreach (ExpeditionInfo info in Expeditions)
			{
				DateTime start;
				if (!ExpeditionStarts.TryGetValue(info.expedition_index, out start))
					ExpeditionStarts[info.expedition_index] = start = now;
				info.remain_sec = Math.Max(0, info.total_sec - (int)(now - start).TotalSeconds);
				DateTime shieldEnd;
				info.shield_remain_sec = ShieldEnds.TryGetValue(info.expedition_index, out shieldEnd) ? Math.Max(0, (int)(shieldEnd - now).TotalSeconds) : 0;
			}
			return Expeditions;
		}

		// The server's clock (a try may set it forward to pass a day).
		public static Func<DateTime> Clock = () => DateTime.Now;

		// Attendance days and the returning-player gift step, and the day and time of the last login.
		public int AttendCount;
		public int LeteCount;
		public DateTime LastLoginDay;
		public DateTime LastLogin;

		// The code another device gives in to log into this account (empty while none is asked for), and the
		// keys of the devices (or SNS ids) that were linked to it so.
		public string CertCode = string.Empty;
		public List<string> LinkedKeys = new List<string>();

		public Account(string deviceKey)
		{
			DeviceKey = deviceKey;
		}

		public bool HasCharacter
		{
			get { return CharacterSn != 0; }
		}

		// A new character: starting currencies, the weapon of its type equipped, all push options on, first attendance day.
		public void CreateCharacter(long sn, string name, ItemType weapon, int weaponIndex, int invenIndex, int presetSlotCount)
		{
			CharacterSn = sn;
			CharacterName = name;
			Weapon = weapon;
			Exp = 0;
			Gold = StartGold;
			Gem = StartGem;
			Bone = StartBone;
			Mileage = 0;
			InvenIndex = invenIndex;
			PresetSlotCount = presetSlotCount;
			Push = new MyPushAgreeData { push_all = true, push_night = true };
			AttendCount = 1;
			LeteCount = 1;
			LastLoginDay = Clock().Date;

			AddItem(weaponIndex, (int)weapon, 1).item_state = 1;
		}

		// Counts today's login: true the first time on a new day (the attendance goes up a day, and the gift step
		// until it is past its last day).
		public bool LoginToday()
		{
			DateTime today = Clock().Date;
			if (LastLoginDay == today)
				return false;
			LastLoginDay = today;
			AttendCount++;
			if (LeteCount <= LeteGiftDays)
				LeteCount++;
			return true;
		}

		public InventoryData AddItem(int itemIndex, int itemType, int count)
		{
			InventoryData item = new InventoryData();
			item.inven_sn = ++LastInvenSn;
			item.item_index = itemIndex;
			item.item_type = itemType;
			item.item_count = count;
			item.items_skill = new List<SkillData>();
			item.items_socket = new List<SocketData>();
			Inventory.Add(item);
			return item;
		}

		public LoginCharacterData CharacterData()
		{
			LoginCharacterData data = new LoginCharacterData();
			data.character_sn = CharacterSn;
			data.character_name = CharacterName;
			data.character_exp = Exp;
			data.character_gold = Gold;
			data.character_bone = Bone;
			data.character_gem = Gem;
			data.character_mileage = Mileage;
			data.guild_name = string.Empty;
			data.guild_emblem = 0;
			return data;
		}
	}
}
