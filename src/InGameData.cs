/*
 * Turns quest, despair and guild raid table rows into one set of fields for the in-game session,
 * with one constructor per source. Each constructor copies or fixes the rewards and limits for its
 * mode, then sets eco from the player's buff list. Fields a source doesn't set keep their
 * defaults, such as ClearReward for quests and Act for raids.
 */
using System;

namespace Ire
{
	public class InGameData
	{
		public int Index;
		public int Act;
		public int QuestLevel;
		public BMNet.QuestType QuestType;
		public int LimitTime;
		public int EXP;
		public int Gold;
		public int Soul;
		public int RecommendLevel;
		public BMNet.SkillType CorruptBuff;
		public BMNet.SkillType CompanionBuff;
		public int ClearReward;
		public bool EnableAutoFight;
		public int RevivePotion;
		public int RecoveryPotion;
		public int ReviveLimit;
		public int SubQuest1;
		public int SubQuest2;
		public int SubQuest3;
		public string Scene;
		public bool eco;

		/// <summary>
		/// For quests, Soul is forced to 0 and ClearReward keeps its default of 0.
		/// </summary>
		public InGameData(SDataQuest quest)
		{
			this.Index = quest.Index;
			this.Act = quest.Act;
			this.QuestLevel = quest.QuestLevel;
			this.QuestType = quest.QuestType;
			this.LimitTime = quest.LimitTime;
			this.EXP = quest.EXP;
			this.Gold = quest.Gold;
			this.Soul = 0;
			this.RecommendLevel = quest.RecommendLevel;
			this.CorruptBuff = quest.CorruptBuff;
			this.CompanionBuff = quest.CompanionBuff;
			this.EnableAutoFight = quest.EnableAutoFight;
			this.RevivePotion = quest.RevivePotion;
			this.RecoveryPotion = quest.RecoveryPotion;
			this.ReviveLimit = quest.ReviveLimit;
			this.SubQuest1 = quest.SubQuest1;
			this.SubQuest2 = quest.SubQuest2;
			this.SubQuest3 = quest.SubQuest3;
			this.Scene = quest.Scene;

			// Only the first buff of type 101 decides eco, because the break stops the scan.
			// Example: buffs [type 101 with 0 seconds, type 101 with 30 seconds] give eco false.
			// With no such buff, or a null list, eco stays false.
			eco = false;
			if (Player.Instance.Buff != null)
			{
				for (int i = 0; i < Player.Instance.Buff.Count; ++i)
				{
					if (Player.Instance.Buff[i].type == 101)
					{
						if (Player.Instance.Buff[i].remain_sec > 0)
						{
							eco = true;
						}
						else
						{
							eco = false;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Despair rows store their Name in Act. QuestType is fixed to DESPAIR, auto-fight is on,
		/// potions are 0, and the sub quests stay 0.
		/// </summary>
		public InGameData(SDataDespair despair)
		{
			this.Index = despair.QuestIndex;
			this.Act = despair.Name;
			this.QuestLevel = despair.QuestLevel;
			this.QuestType = BMNet.QuestType.DESPAIR;
			this.LimitTime = despair.LimitTime;
			this.EXP = despair.RewardEXP;
			this.Gold = despair.RewardGold;
			this.Soul = despair.RewardSoul;
			this.RecommendLevel = despair.RecommendLevel;
			this.CorruptBuff = despair.CorruptBuff;
			this.CompanionBuff = despair.CompanionBuff;
			this.ClearReward = despair.RewardItemIndex;
			this.EnableAutoFight = true;
			this.RevivePotion = 0;
			this.RecoveryPotion = 0;
			this.ReviveLimit = despair.ReviveLimit;
			this.Scene = despair.Scene;

			eco = false;
			if (Player.Instance.Buff != null)
			{
				for (int i = 0; i < Player.Instance.Buff.Count; ++i)
				{
					if (Player.Instance.Buff[i].type == 101)
					{
						if (Player.Instance.Buff[i].remain_sec > 0)
						{
							eco = true;
						}
						else
						{
							eco = false;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Raids carry no EXP, Gold, Soul, recommended level or revive limit. QuestLevel comes from
		/// Difficulty and LimitTime from IngameBattleTimer, while Act, CorruptBuff, ClearReward and
		/// the sub quests keep their defaults.
		/// </summary>
		public InGameData(SDataGuildRaid raid)
		{
			this.Index = raid.RaidIndex;
			this.QuestLevel = raid.Difficulty;
			this.QuestType = BMNet.QuestType.RAID;
			this.LimitTime = raid.IngameBattleTimer;
			this.EXP = 0;
			this.Gold = 0;
			this.Soul = 0;
			this.RecommendLevel = 0;
			this.CompanionBuff = raid.CompanionBuff;
			this.EnableAutoFight = true;
			this.RevivePotion = 0;
			this.RecoveryPotion = raid.RecoveryPotion;
			this.ReviveLimit = 0;
			this.Scene = raid.Scene;

			// Same eco rule as the other constructors: the first type-101 buff decides, true only
			// if its remaining seconds are above 0.
			eco = false;
			if (Player.Instance.Buff != null)
			{
				for (int i = 0; i < Player.Instance.Buff.Count; ++i)
				{
					if (Player.Instance.Buff[i].type == 101)
					{
						if (Player.Instance.Buff[i].remain_sec > 0)
						{
							eco = true;
						}
						else
						{
							eco = false;
						}
						break;
					}
				}
			}
		}
	}
}
