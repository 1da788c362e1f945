/*
 * Keeps the logged-in player's state in a lazily created singleton: currencies, experience and
 * level, guild, daily counters, friends, quests, buffs and their managers. The experience setter
 * derives the level from the player table and raises a one-time level-up flag. Several flags are
 * read-once and reset to false when their getter is read. Init fills the state from login data and
 * must run after the system data tables are loaded, since setting EXP looks up the player table.
 */
using BMNet;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ire
{
	public class Player
	{
		/// <summary>
		/// Created on first access to Instance and never replaced afterwards.
		/// </summary>
		static Player m_Instance;

		string name = string.Empty;
		int gem;
		int gold;
		int bone;
		int mileage;
		long exp;
		string guild = string.Empty;
		int emblem;
		int level;
		bool levelup;

		// 카페 보험 가입
		bool viewCafe;
		// 첫 로그인(보험 유도)
		bool firstLogin;
		// 사망
		bool playerDie = false;

		// 플레이스토어 평가 팝업 처리
		bool requestReview;

		// 출석 체크
		int attendance;
		// 레테의 선물(보충 혜택)
		int letegift;
		// 광고보고 젬 받 기
		int adsForGem;
		// 프리샵 (전사배틀)
		int freeShop;

		bool salvationseasonend;

		InventoryMgr inventoryMgr = new InventoryMgr();
		// 인앱처리 매니저(요청해서 아이템 지급받은것에 대한 처리 클래스.).
		InAppPurchaseMgr inAppPurchaseMgr = new InAppPurchaseMgr();

		//정제 레시피 목록
		public List<int> unlocked_recipes;
		// 푸시 연동 여부
		MyPushAgreeData pushAgree;


		public List<FriendsData> friends;
		List<MyQuestData> quests;
		AchievementMgr achievementMgr = null;
		List<CharacterBuff> buff;
		int buyEco = 0;

		public Player()
		{
		}


		public static Player Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new Player();
				return m_Instance;
			}
		}

		public int Gem
		{
			get { return gem; }
			set
			{
				// Negative values are ignored, leaving the previous amount; Gold, Bone and Mileage
				// follow the same rule.
				if (value < 0)
					return;

				try
				{
					gem = value;
				}
				catch (OverflowException e)
				{
				}
			}
		}

		public int Gold
		{
			get { return gold; }
			set
			{
				if (value < 0)
					return;

				try
				{
					gold = value;
				}
				catch (OverflowException e)
				{
				}
			}
		}

		public int Bone
		{
			get { return bone; }
			set
			{
				if (value < 0)
					return;

				try
				{
					bone = value;
				}
				catch (OverflowException e)
				{
				}
			}
		}

		public int Mileage
		{
			get { return mileage; }
			set
			{
				if (value < 0)
					return;

				try
				{
					mileage = value;
				}
				catch (OverflowException e)
				{
				}
			}

		}

		public long EXP
		{
			get { return exp; }
			// Level is not stored from outside; it is looked up from the player table for the new
			// exp and compared with the previous level.
			set
			{
				exp = value;
				int nowLevel = GetPlayerData().Level;
				if (nowLevel > level)
				{
					// At the listed milestone levels an analytics event named after the new level
					// is recorded; other levels only set the level-up flag.
					switch (nowLevel)
					{
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 10:
						case 20:
						case 30:
						case 40:
						case 50:
						case 60:
							var tuneEvent = new TuneSDK.TuneEvent("playerlevel " + nowLevel);
							TuneSDK.Tune.MeasureEvent(tuneEvent);
							break;
					}
					// Stays set until IsLevelUp is read.
					levelup = true;
				}

				level = nowLevel;
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool IsGuild
		{
			get { return !string.IsNullOrEmpty(Guild); }
		}

		public string Guild
		{
			get { return guild; }
			set { guild = value; }
		}

		public int Emblem
		{
			get { return emblem; }
			set { emblem = value; }
		}

		public float NormalizedEXP
		{
			get
			{
				var playerDate = GetPlayerData();
				// Progress within the current level; with Start_Exp 100, End_Exp 199 and 150 exp
				// it gives 50 / 100 = 0.5.
				return ((float)(EXP - playerDate.Start_Exp)) / ((float)((playerDate.End_Exp + 1) - playerDate.Start_Exp));
			}
		}

		public int Level
		{
			get { return level; }
		}

		public bool IsLevelUp
		{
			get
			{
				// Read-once: returns the pending level-up and clears it, so a second read returns
				// false. PlayerDie and RequestReview behave the same way.
				bool ret = levelup;
				levelup = false;
				return ret;
			}
		}

		public bool IsViewCafe
		{
			get { return viewCafe; }
			set { viewCafe = value; }
		}

		public bool FirstLogin
		{
			get { return firstLogin; }
			set { firstLogin = value; }
		}

		public bool PlayerDie
		{
			get
			{
				var retBool = playerDie;
				playerDie = false;
				return retBool;
			}
			set
			{
				playerDie = value;
			}
		}

		public bool RequestReview
		{
			get
			{
				var retRequestReview = requestReview;
				requestReview = false;
				return retRequestReview;
			}
			set
			{
				requestReview = value;
			}
		}

		public int Attendance
		{
			get { return attendance; }
			set { attendance = value; }
		}

		public int Letegift
		{
			get { return letegift; }
			set { letegift = value; }
		}

		public int AdsForGem
		{
			get { return adsForGem; }
			set { adsForGem = value; }
		}

		public int FreeShop
		{
			get { return freeShop; }
			set { freeShop = value; }
		}

		public bool IsAttendance
		{
			get
			{
				return attendance != 0 ? true : false;
			}
		}

		public bool IsLeteGift
		{
			get
			{
				// Stays true until letegift goes above 7.
				return letegift > 7 ? false : true;
			}
		}

		public bool CanAdsForGem
		{
			// True while fewer than 5 ads have been watched for gems.
			get { return adsForGem < 5 ? true : false; }
		}

		public bool SalvationSeasonEnd
		{
			get { return salvationseasonend; }
			set { salvationseasonend = value; }
		}

		public bool IsUnlockedRecipe(int index)
		{
			if (this.unlocked_recipes == null)
				return false;
			return this.unlocked_recipes.Contains(index);
		}

		public MyPushAgreeData PushAgree
		{
			get { return pushAgree; }
			set { pushAgree = value; }
		}


		public List<FriendsData> Friends
		{
			get { return friends; }
			set
			{
				// Sorts the passed list in place, first by exp from highest down, then by login
				// state with logged-out friends (false) first, and turns both dates to local time.
				value.Sort((on, om) =>
				{
					return -on.character_exp.CompareTo(om.character_exp);
				});
				value.Sort((on, om) =>
				{
					return on.isLogin.CompareTo(om.isLogin);
				});

				var count = value.Count;
				for (int i = 0; i < count; i++)
				{
					var value_data = value[i];
					value_data.summon_date = value_data.summon_date.ToLocalTime();
					value_data.last_login_date = value_data.last_login_date.ToLocalTime();
				}

				this.friends = value;
			}
		}

		public InventoryMgr InvenMgr
		{
			get { return inventoryMgr; }
		}

		public List<MyQuestData> Quests
		{
			get { return quests; }
		}

		public AchievementMgr AchievementMgr
		{
			get
			{
				return achievementMgr;
			}
		}

		public InAppPurchaseMgr InAppPurchaseMgr
		{
			get
			{
				return inAppPurchaseMgr;
			}
		}

		public List<CharacterBuff> Buff
		{
			get { return buff; }
			set
			{
				if(value == null)
				{
					// A null buff list is stored as an empty list, so later reads through Buff do
					// not return null.
					this.buff = new List<CharacterBuff>();
				} else
				{
					this.buff = value;
				}
			}
		}

		public int BuyEco
		{
			get { return buyEco; }
			set { buyEco = value; }
		}


		// 플레이어 정보 초기화.
		public void Init(LoginCharacterData info, List<MyAchievementData> myachievements_info, string store_key)
		{
			Gold = info.character_gold;
			Bone = info.character_bone;
			Gem = info.character_gem;
			Mileage = info.character_mileage;
			// EXP is set through its setter so level is derived; levelup is cleared right after,
			// so loading a character does not count as a level-up.
			EXP = info.character_exp;
			this.levelup = false;
			name = info.character_name;
			guild = info.guild_name;
			emblem = info.guild_emblem;
			inventoryMgr.InitInventory();
			// The achievement manager is created only once GameCore is initialized; otherwise it
			// keeps its previous value, which may be null.
			if (GameCore.IsInitialized)
			{
                achievementMgr = new AchievementMgr();
                achievementMgr.Init(myachievements_info);
			}
			if (inAppPurchaseMgr != null)
				this.inAppPurchaseMgr.Init(store_key);
		}

		public void NewGame()
		{
		}

		public void EndGame()
		{
		}

		// 능력치
		public SDataPlayer GetPlayerData()
		{
			// Looks up the player table row by the raw exp field; level, HP and other base stats
			// come from that row.
			return SystemDataMgr.Instance.PlayerMgr.FindByExp(exp);
		}

		public void GetAbility(out Ability ability)
		{
			// The result is a pooled Ability from AbilityCalculator built from the equipped items;
			// passing it back to RefundAbilityVariable lets it be reused.
			ability = AbilityCalculator.GetAbility(InvenMgr.GetEquippedItems());
		}

		public MyQuestData GetQuestRank(int index)
		{
			var quests_count = quests.Count;
			for (int i = 0; i < quests_count; i++)
			{
				MyQuestData data = quests[i];
				if (data.quest_index == index)
					return data;
			}
			return null;
		}

		public void AddGold(int add)
		{
			int oldGold = gold;
			try
			{
				// Writes the field directly, so the non-negative check of Gold does not apply; if
				// the sum overflows, gold keeps its old value.
				oldGold = checked(oldGold + add);
			}
			catch (OverflowException e)
			{
			}
			gold = oldGold;
		}
		public void AddExp(long add)
		{
			long oldExp = EXP;
			try
			{
				oldExp = checked(oldExp + add);
			}
			catch (OverflowException e)
			{
			}
			// Goes through the EXP setter so level-up detection runs; an overflowing sum keeps the
			// previous exp.
			EXP = oldExp;
		}

		public void ClearQuests()
		{
            // The list is emptied before the field is set to null, so any other holder of the same
            // list also sees it empty.
            if (quests != null)
            {
                quests.Clear();
            }
            quests = null;
		}

		public void ClearFriends()
		{
            if (friends != null)
            {
                friends.Clear();
            }
            friends = null;
		}

		public void SetQuests(List<MyQuestData> quests)
		{
			this.quests = quests;
		}
	}
}
