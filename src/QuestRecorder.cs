/*
 * Records what happens in one play session, such as damage taken, corrupt damage and kills,
 * summoned companions, picked-up drops and five quest flags. It also forwards event counts to the
 * player's achievement manager. Counting for achievements is skipped when there is no game data,
 * in endless quests, or once the game process has ended. Clear empties the drop, corrupt and
 * companion collections and drops the quest flags.
 */
using System.Linq;
using BMNet;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class QuestRecorder
    {
        
		GameMgr gameMgr;
        Dictionary<int, ItemData> drop_items;
        float damage;
        Dictionary<long,float> damageByCorrupts;
        Dictionary<long, int> killedByCorrupts;
        List<long> killCorrupts;
        int reviveCount;
        int usePortionCount;
        int deathCount;
		bool[] quest;
		List<long> summonCompanions = new List<long>();
		Dictionary<long, float> allAttackDamages = new Dictionary<long, float>();

		public QuestRecorder(GameMgr gm)
        {
            this.gameMgr = gm;
            this.drop_items = new Dictionary<int, ItemData>();
            this.damageByCorrupts = new Dictionary<long, float>();
            this.killedByCorrupts = new Dictionary<long, int>();
            this.killCorrupts = new List<long>();
			this.summonCompanions = new List<long>();
			// Five quest flags, so SetQuest takes an index from 0 to 4.
			this.quest = new bool[5];
        }

        public List<ItemData> DropItems
        {
            get {
				// Builds a new list on each read, sorted by item grade from highest to lowest,
				// with two table lookups per comparison.
				var list_data = this.drop_items.Values.ToList();

				list_data.Sort((x, y) =>
				{
					SDataItem x_item_data = SystemDataMgr.Instance.ItemMgr.Find(x.item_index, false);
					SDataItem y_item_data = SystemDataMgr.Instance.ItemMgr.Find(y.item_index, false);
					return -x_item_data.Grade.CompareTo(y_item_data.Grade);
				});


				return list_data;
			}
        }

        public float Damage
        {
            get { return this.damage; }
        }

        public Dictionary<long, float> DamageByCorrupts
        {
            get { return this.damageByCorrupts; }
        }

        public Dictionary<long, int> KilledByCorrupts
        {
            get { return this.killedByCorrupts; }
        }

        public List<long> KillCorrupts
        {
            get { return this.killCorrupts; }
        }

		public List<long> SummonComapnions
		{
			get { return this.summonCompanions; }
		}

        public int ReviveCount
        {
            get { return this.reviveCount; }
            set { this.reviveCount = value; }
        }

        public int UsePortionCount
        {
            get { return this.usePortionCount; }
        }

        public int DeathCount
        {
            get { return this.deathCount; }
            set { this.deathCount = value; }
        }

        public void AddDamageByCorrupt(long sn, float damage)
        {
            // Zero or negative damage is not recorded, so a corrupt id that only ever got such
            // values never gets an entry.
            if (damage <= 0)
                return;
            if (this.damageByCorrupts.ContainsKey(sn))
                this.damageByCorrupts[sn] += damage;
            else
                this.damageByCorrupts.Add(sn, damage);
        }

        public void AddPlayerKilledByCorrupt(long sn)
        {
            if (this.killedByCorrupts.ContainsKey(sn))
                this.killedByCorrupts[sn]++;
            else
                this.killedByCorrupts.Add(sn, 1);
        }

        public void AddKillCorrupt(long sn)
        {
            // The id is stored once, but the achievement count grows on every call, including
            // repeats of the same id.
            if (!this.killCorrupts.Contains(sn))
                this.killCorrupts.Add(sn);
			AddAchievementCount(AchievementSubject.Completion_Quest_Count);
        }

		public void AddKillMonster(int index)
		{
            if (Player.Instance.AchievementMgr != null)
                Player.Instance.AchievementMgr.OnKillMonster(index);
		}

		public void AddSummonCompanion(long sn)
		{
			// Only the first summon of a given companion id is recorded and counted for
			// achievements.
			if(!this.summonCompanions.Contains(sn))
			{
                this.summonCompanions.Add(sn);
				AddAchievementCount(AchievementSubject.SummonCompanion);
			}
		}

        public void PickupDropItems(ItemData[] drop_item)
        {
            var drop_count = drop_item.Length;
            for (int i = 0; i < drop_count; i++)
            {
                var item = drop_item[i];
                // Entries with item index 0 are skipped.
                if (item.item_index == 0)
                    continue;
                ItemData rec_item = null;
                // Drops are merged by item index. The first ItemData for an index is stored as
                // passed, so later counts are added to that same object.
                if (drop_items.TryGetValue(item.item_index, out rec_item))
                {
                    rec_item.item_count += item.item_count;                    
                }
                else {
                    this.drop_items.Add(item.item_index, item);
                }
            }
        }
		public void SetQuest(int index)
		{
			if(!this.quest[index])
			{
				this.quest[index] = true;
			}
		}

		public bool[] GetQuest()
		{
			return quest;
		}

        public void OnEndPlayerDie()
        {
            this.deathCount++;
			AddAchievementCount(AchievementSubject.Completion_Die_Count);
        }

        public void OnPlayerDamage(float damage)
        {
            this.damage += damage;
        }

        public void OnPlayerRevive()
		{
			AddAchievementCount(AchievementSubject.Completion_Revive_Witout_Missing);
            this.reviveCount++;
        }

        public void OnBackAttack()
        {
			AddAchievementCount(AchievementSubject.Completion_Back_Attack);
        }

		public void OnFatalAttack()
		{
			AddAchievementCount(AchievementSubject.Completion_Weakness_KillMonster);
		}

        public void OnPartAttack()
        {
			AddAchievementCount(AchievementSubject.Completion_Legnum_Hit);
        }

        public void OnObjectBreak()
        {
			AddAchievementCount(AchievementSubject.Completion_Object_Break_Wether_One_Hit_Or_Not);
        }

        public void OnUsePortion()
        {
			AddAchievementCount(AchievementSubject.Completion_Use_Portion);
			this.usePortionCount++;
        }

        public void OnUseSkill(float cool_time)
        {
			AddAchievementCount(AchievementSubject.Completion_Use_Skill);
            // A skill with a cooldown under 10 sets quest flag 4.
            if(cool_time <10)
                SetQuest(4);
        }

        public void OnFallKill()
        {
			AddAchievementCount(AchievementSubject.Completion_Drag_and_Drop_KillMonster);
        }

        public void OnDrumKill()
        {
			AddAchievementCount(AchievementSubject.Completion_ObjectDamge_KillMonster);
        }

        public void OnOpenTresureBox()
        {
			AddAchievementCount(AchievementSubject.Witout_Missing_NPCHit);
        }

		public void OnUseSiegeWeapon()
		{
			AddAchievementCount(AchievementSubject.Completion_SiegeWeapon);
		}

        public void OnSuperCombo()
        {
			AddAchievementCount(AchievementSubject.Completion_Random_Combo);
        }


        void AddAchievementCount(AchievementSubject subject)
        {
            if (GameMgr.game_data == null)
            {
                return;
            }

            if (GameMgr.game_data.QuestType == QuestType.Endless)
            {
                return;
            }
            // Events that arrive after the game process has reached End are not counted.
            if (this.gameMgr.CurProcess == GameMgr.GameProcess.End)
            {
                return;
            }
			
			if(Player.Instance.AchievementMgr != null)
				Player.Instance.AchievementMgr.AddQuestAchievementCount(subject);
        }

		/// <summary>
		/// Sums attack damage per id, separately from damageByCorrupts and with no check on the
		/// value.
		/// </summary>
		public void AddAttackDamage(long sn, float attack_damage)
		{
			if(!this.allAttackDamages.ContainsKey(sn))
			{
                this.allAttackDamages.Add(sn, attack_damage);
			} else
			{
				this.allAttackDamages[sn] += attack_damage;
			}
		}
		public float GetAttackDamage(long sn)
		{
            if (this.allAttackDamages.ContainsKey(sn))
                return this.allAttackDamages[sn];
			return 0;
		}

		public float GetTotalAttackDamage()
		{
			float retDamage = 0f;
			var allAttackDamagesValueEnum = this.allAttackDamages.Values.GetEnumerator();
			while(allAttackDamagesValueEnum.MoveNext())
			{
				retDamage += allAttackDamagesValueEnum.Current;
			}

			return retDamage;
		}

        public void Clear()
        {
            this.drop_items.Clear();
            this.damageByCorrupts.Clear();
            this.killedByCorrupts.Clear();
            this.killCorrupts.Clear();
			this.summonCompanions.Clear();
			// The quest flags are set to null instead of reset, so GetQuest returns null after
			// Clear. Damage, the revive, potion and death counts and the attack-damage totals are
			// left as they are.
			this.quest = null;

		}
    }
}
