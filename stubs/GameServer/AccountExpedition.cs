// Stand-in for the game's server: an account's camp buildings as the server keeps them (runs, time shields, buffs).
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Account
	{
		// When each building's time shield ends (building index -> end).
		public Dictionary<int, DateTime> ShieldEnds = new Dictionary<int, DateTime>();
		// When each of the character's buffs ends (buff type -> end).
		public Dictionary<int, DateTime> BuffEnds = new Dictionary<int, DateTime>();
		// The eco buffs bought since the gate of eco last ended.
		public int EcoBuys;

		// Plunder, the attacker's side: the character (its number) whose building of each kind it plunders, the loot
		// it takes there (what the building had made when the plunder began) and, once the fight is won, when the held
		// run ends; the building fought for now (0: none), whether that fight retakes the character's own building and
		// when its time runs out.
		public Dictionary<int, long> PlunderTargets = new Dictionary<int, long>();
		public Dictionary<int, int> PlunderLoots = new Dictionary<int, int>();
		public Dictionary<int, DateTime> PlunderEnds = new Dictionary<int, DateTime>();
		public int Fighting;
		public bool Retaking;
		public DateTime FightEnds;
		// Plunder, the defender's side: who plunders each of the character's buildings, and what they take.
		public Dictionary<int, long> Invaders = new Dictionary<int, long>();
		public Dictionary<int, int> Taken = new Dictionary<int, int>();

		// The building of that index, or null.
		public ExpeditionInfo Building(int index)
		{
			return Expeditions.Find(e => e.expedition_index == index);
		}

		// A building's next run starts now, running the given seconds.
		public void StartRun(ExpeditionInfo building, int seconds, DateTime now)
		{
			ExpeditionStarts[building.expedition_index] = now;
			building.total_sec = seconds;
			building.remain_sec = seconds;
		}

		// Gives a buff for that long from now: it takes the place of the same buff (the temple's blessings, 225-235, are one).
		public CharacterBuff GiveBuff(int type, int seconds, DateTime now)
		{
			bool temple = type >= 225 && type <= 235;
			Buffs.RemoveAll(b => b.type == type || (temple && b.type >= 225 && b.type <= 235));
			foreach (int known in new List<int>(BuffEnds.Keys))
			{
				if (known == type || (temple && known >= 225 && known <= 235))
					BuffEnds.Remove(known);
			}
			CharacterBuff buff = new CharacterBuff { type = type, remain_sec = seconds };
			Buffs.Add(buff);
			BuffEnds[type] = now.AddSeconds(seconds);
			return buff;
		}

		// The character's plunder of a building of that kind is over.
		public void EndPlunder(int index)
		{
			PlunderTargets.Remove(index);
			PlunderLoots.Remove(index);
			PlunderEnds.Remove(index);
		}

		// The character's buffs with the time they have left, as of now.
		public List<CharacterBuff> CurrentBuffs(DateTime now)
		{
			foreach (CharacterBuff buff in Buffs)
			{
				DateTime end;
				if (BuffEnds.TryGetValue(buff.type, out end))
					buff.remain_sec = Math.Max(0, (int)(end - now).TotalSeconds);
			}
			return Buffs;
		}
	}
}
