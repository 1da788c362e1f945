/*
 * Keeps a quest table parsed from CSV text as a list of Row objects, one per data line, and offers
 * lookups over it. Load has to run before the lookups find anything. It clears the list, parses
 * the text with C2TPro.CsvParser, skips the first parsed line, and copies each cell by fixed
 * column position into a Row field. It sets the loaded flag only after the last row is added. The
 * row accessors and all Find_ and FindAll_ lookups read the one rowList that Load fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class SystemData_QuestTable
{
	/// <summary>
	/// Starts false and is set only at the end of a Load that finishes; nothing shown resets it to
	/// false.
	/// </summary>
	private bool isLoaded = false;
	/// <summary>
	/// Created once and reused. Load clears it in place, so a list obtained earlier from GetRowList
	/// sees every later reload.
	/// </summary>
	private List<Row> rowList = new List<Row>();
	public SystemData_QuestTable ()
	{
	}

	public bool IsLoaded(){
		return isLoaded;
	}

	/// <summary>
	/// Returns the internal list itself, not a copy, so adding or removing items through it changes
	/// what NumRows, GetAt and the lookups see.
	/// </summary>
	public List<Row> GetRowList(){
		return rowList;
	}

	public void Load(string csv){
		// Clearing first makes a reload replace rows rather than append them. If a later row
		// throws, the list keeps only the rows added so far, and isLoaded keeps its previous
		// value.
		rowList.Clear ();
		string[][] map = C2TPro.CsvParser.Parse (csv);
		// Starting at 1 skips the first parsed line, which is treated as the header. Text with
		// only that line leaves an empty table that is still marked loaded.
		for (int i = 1; i < map.Length; i++) {
			Row row = new Row ();
			// Every int column follows this pattern. A null or empty cell becomes 0, and any other
			// text goes through Convert.ToInt32. For example, "12" becomes 12 and "" becomes 0,
			// while "1.5", "abc" or a value beyond the int range throws and stops the load.
			row.Index = !string.IsNullOrEmpty(map [i] [0]) ? Convert.ToInt32 (map [i] [0]) : 0;
			// String columns are stored exactly as parsed, with no trimming and no default for a
			// blank cell.
			row.Name = map [i] [1];
			row.QuestLevel = !string.IsNullOrEmpty(map [i] [2]) ? Convert.ToInt32 (map [i] [2]) : 0;
			row.QuestType = map [i] [3];
			row.PlayLevel = !string.IsNullOrEmpty(map [i] [4]) ? Convert.ToInt32 (map [i] [4]) : 0;
			row.PrevIndex = !string.IsNullOrEmpty(map [i] [5]) ? Convert.ToInt32 (map [i] [5]) : 0;
			row.PrevLevel = !string.IsNullOrEmpty(map [i] [6]) ? Convert.ToInt32 (map [i] [6]) : 0;
			row.LimitTime = !string.IsNullOrEmpty(map [i] [7]) ? Convert.ToInt32 (map [i] [7]) : 0;
			row.EXP = !string.IsNullOrEmpty(map [i] [8]) ? Convert.ToInt32 (map [i] [8]) : 0;
			row.Gold = !string.IsNullOrEmpty(map [i] [9]) ? Convert.ToInt32 (map [i] [9]) : 0;
			row.RewardItemTable = !string.IsNullOrEmpty(map [i] [10]) ? Convert.ToInt32 (map [i] [10]) : 0;
			row.RewardItemCount = !string.IsNullOrEmpty(map [i] [11]) ? Convert.ToInt32 (map [i] [11]) : 0;
			row.RecoveryPotion = !string.IsNullOrEmpty(map [i] [12]) ? Convert.ToInt32 (map [i] [12]) : 0;
			row.RevivePotion = !string.IsNullOrEmpty(map [i] [13]) ? Convert.ToInt32 (map [i] [13]) : 0;
			row.ReviveLimit = !string.IsNullOrEmpty(map [i] [14]) ? Convert.ToInt32 (map [i] [14]) : 0;
			row.Scene = map [i] [15];
			row.Act = !string.IsNullOrEmpty(map [i] [16]) ? Convert.ToInt32 (map [i] [16]) : 0;
			row.AddFriend = map [i] [17];
			row.Expedition = !string.IsNullOrEmpty(map [i] [18]) ? Convert.ToInt32 (map [i] [18]) : 0;
			row.EventFlow = !string.IsNullOrEmpty(map [i] [19]) ? Convert.ToInt32 (map [i] [19]) : 0;
			row.Monsters = map [i] [20];
			row.RecommendLevel = !string.IsNullOrEmpty(map [i] [21]) ? Convert.ToInt32 (map [i] [21]) : 0;
			row.RecommendAttack = map [i] [22];
			row.RecommendDefense = map [i] [23];
			row.SubQuest1 = !string.IsNullOrEmpty(map [i] [24]) ? Convert.ToInt32 (map [i] [24]) : 0;
			row.SubQuest2 = !string.IsNullOrEmpty(map [i] [25]) ? Convert.ToInt32 (map [i] [25]) : 0;
			row.SubQuest3 = !string.IsNullOrEmpty(map [i] [26]) ? Convert.ToInt32 (map [i] [26]) : 0;
			row.DropItems = map [i] [27];
			row.CorruptBuff = map [i] [28];
			row.CompanionBuff = map [i] [29];
			row.FirstClearReward = !string.IsNullOrEmpty(map [i] [30]) ? Convert.ToInt32 (map [i] [30]) : 0;
			row.EnableAutoFight = !string.IsNullOrEmpty(map [i] [31]) ? Convert.ToInt32 (map [i] [31]) : 0;
			// Column 32 is the last one read, so every data line needs at least 33 cells or the
			// array index throws. Any cells beyond that are ignored.
			row.Earn_GuildFame = !string.IsNullOrEmpty(map [i] [32]) ? Convert.ToInt32 (map [i] [32]) : 0;
			rowList.Add (row);
		}
		// Reached only when every data line converted without throwing.
		isLoaded = true;
	}

	public int NumRows(){
		return rowList.Count;
	}

	/// <summary>
	/// Returns null when i is at or past the end; for example, with 3 rows GetAt(3) gives null. A
	/// negative i is not checked here and makes the List indexer throw.
	/// </summary>
	public Row GetAt(int i){
		if (rowList.Count <= i)
			return null;
		return rowList[i];
	}

	/// <summary>
	/// Returns the first matching row in file order, or null when none matches. Load does not
	/// enforce unique Index values, so use FindAll_Index to see duplicates.
	/// </summary>
	public Row Find_Index(int find){
		return rowList.Find(x => x.Index == find);
	}
	/// <summary>
	/// Builds a new list on each call, in file order. It is empty, not null, when nothing matches.
	/// </summary>
	public List<Row> FindAll_Index(int find){
		return rowList.FindAll(x => x.Index == find);
	}
	/// <summary>
	/// Uses ordinal, case-sensitive string equality. A null argument matches only rows whose cell
	/// came back null from the parser.
	/// </summary>
	public Row Find_Name(string find){
		return rowList.Find(x => x.Name == find);
	}
	public List<Row> FindAll_Name(string find){
		return rowList.FindAll(x => x.Name == find);
	}
	public Row Find_QuestLevel(int find){
		return rowList.Find(x => x.QuestLevel == find);
	}
	public List<Row> FindAll_QuestLevel(int find){
		return rowList.FindAll(x => x.QuestLevel == find);
	}
	public Row Find_QuestType(string find){
		return rowList.Find(x => x.QuestType == find);
	}
	public List<Row> FindAll_QuestType(string find){
		return rowList.FindAll(x => x.QuestType == find);
	}
	public Row Find_PlayLevel(int find){
		return rowList.Find(x => x.PlayLevel == find);
	}
	public List<Row> FindAll_PlayLevel(int find){
		return rowList.FindAll(x => x.PlayLevel == find);
	}
	/// <summary>
	/// As with every int lookup, an argument of 0 also matches rows whose cell was blank, because
	/// Load stores blank cells as 0.
	/// </summary>
	public Row Find_PrevIndex(int find){
		return rowList.Find(x => x.PrevIndex == find);
	}
	public List<Row> FindAll_PrevIndex(int find){
		return rowList.FindAll(x => x.PrevIndex == find);
	}
	public Row Find_PrevLevel(int find){
		return rowList.Find(x => x.PrevLevel == find);
	}
	public List<Row> FindAll_PrevLevel(int find){
		return rowList.FindAll(x => x.PrevLevel == find);
	}
	public Row Find_LimitTime(int find){
		return rowList.Find(x => x.LimitTime == find);
	}
	public List<Row> FindAll_LimitTime(int find){
		return rowList.FindAll(x => x.LimitTime == find);
	}
	public Row Find_EXP(int find){
		return rowList.Find(x => x.EXP == find);
	}
	public List<Row> FindAll_EXP(int find){
		return rowList.FindAll(x => x.EXP == find);
	}
	public Row Find_Gold(int find){
		return rowList.Find(x => x.Gold == find);
	}
	public List<Row> FindAll_Gold(int find){
		return rowList.FindAll(x => x.Gold == find);
	}
	public Row Find_RewardItemTable(int find){
		return rowList.Find(x => x.RewardItemTable == find);
	}
	public List<Row> FindAll_RewardItemTable(int find){
		return rowList.FindAll(x => x.RewardItemTable == find);
	}
	public Row Find_RewardItemCount(int find){
		return rowList.Find(x => x.RewardItemCount == find);
	}
	public List<Row> FindAll_RewardItemCount(int find){
		return rowList.FindAll(x => x.RewardItemCount == find);
	}
	public Row Find_RecoveryPotion(int find){
		return rowList.Find(x => x.RecoveryPotion == find);
	}
	public List<Row> FindAll_RecoveryPotion(int find){
		return rowList.FindAll(x => x.RecoveryPotion == find);
	}
	public Row Find_RevivePotion(int find){
		return rowList.Find(x => x.RevivePotion == find);
	}
	public List<Row> FindAll_RevivePotion(int find){
		return rowList.FindAll(x => x.RevivePotion == find);
	}
	public Row Find_ReviveLimit(int find){
		return rowList.Find(x => x.ReviveLimit == find);
	}
	public List<Row> FindAll_ReviveLimit(int find){
		return rowList.FindAll(x => x.ReviveLimit == find);
	}
	public Row Find_Scene(string find){
		return rowList.Find(x => x.Scene == find);
	}
	public List<Row> FindAll_Scene(string find){
		return rowList.FindAll(x => x.Scene == find);
	}
	public Row Find_Act(int find){
		return rowList.Find(x => x.Act == find);
	}
	public List<Row> FindAll_Act(int find){
		return rowList.FindAll(x => x.Act == find);
	}
	public Row Find_AddFriend(string find){
		return rowList.Find(x => x.AddFriend == find);
	}
	public List<Row> FindAll_AddFriend(string find){
		return rowList.FindAll(x => x.AddFriend == find);
	}
	public Row Find_Expedition(int find){
		return rowList.Find(x => x.Expedition == find);
	}
	public List<Row> FindAll_Expedition(int find){
		return rowList.FindAll(x => x.Expedition == find);
	}
	public Row Find_EventFlow(int find){
		return rowList.Find(x => x.EventFlow == find);
	}
	public List<Row> FindAll_EventFlow(int find){
		return rowList.FindAll(x => x.EventFlow == find);
	}
	public Row Find_Monsters(string find){
		return rowList.Find(x => x.Monsters == find);
	}
	public List<Row> FindAll_Monsters(string find){
		return rowList.FindAll(x => x.Monsters == find);
	}
	public Row Find_RecommendLevel(int find){
		return rowList.Find(x => x.RecommendLevel == find);
	}
	public List<Row> FindAll_RecommendLevel(int find){
		return rowList.FindAll(x => x.RecommendLevel == find);
	}
	public Row Find_RecommendAttack(string find){
		return rowList.Find(x => x.RecommendAttack == find);
	}
	public List<Row> FindAll_RecommendAttack(string find){
		return rowList.FindAll(x => x.RecommendAttack == find);
	}
	public Row Find_RecommendDefense(string find){
		return rowList.Find(x => x.RecommendDefense == find);
	}
	public List<Row> FindAll_RecommendDefense(string find){
		return rowList.FindAll(x => x.RecommendDefense == find);
	}
	public Row Find_SubQuest1(int find){
		return rowList.Find(x => x.SubQuest1 == find);
	}
	public List<Row> FindAll_SubQuest1(int find){
		return rowList.FindAll(x => x.SubQuest1 == find);
	}
	public Row Find_SubQuest2(int find){
		return rowList.Find(x => x.SubQuest2 == find);
	}
	public List<Row> FindAll_SubQuest2(int find){
		return rowList.FindAll(x => x.SubQuest2 == find);
	}
	public Row Find_SubQuest3(int find){
		return rowList.Find(x => x.SubQuest3 == find);
	}
	public List<Row> FindAll_SubQuest3(int find){
		return rowList.FindAll(x => x.SubQuest3 == find);
	}
	public Row Find_DropItems(string find){
		return rowList.Find(x => x.DropItems == find);
	}
	public List<Row> FindAll_DropItems(string find){
		return rowList.FindAll(x => x.DropItems == find);
	}
	public Row Find_CorruptBuff(string find){
		return rowList.Find(x => x.CorruptBuff == find);
	}
	public List<Row> FindAll_CorruptBuff(string find){
		return rowList.FindAll(x => x.CorruptBuff == find);
	}
	public Row Find_CompanionBuff(string find){
		return rowList.Find(x => x.CompanionBuff == find);
	}
	public List<Row> FindAll_CompanionBuff(string find){
		return rowList.FindAll(x => x.CompanionBuff == find);
	}
	public Row Find_FirstClearReward(int find){
		return rowList.Find(x => x.FirstClearReward == find);
	}
	public List<Row> FindAll_FirstClearReward(int find){
		return rowList.FindAll(x => x.FirstClearReward == find);
	}
	public Row Find_EnableAutoFight(int find){
		return rowList.Find(x => x.EnableAutoFight == find);
	}
	public List<Row> FindAll_EnableAutoFight(int find){
		return rowList.FindAll(x => x.EnableAutoFight == find);
	}
	public Row Find_Earn_GuildFame(int find){
		return rowList.Find(x => x.Earn_GuildFame == find);
	}
	public List<Row> FindAll_Earn_GuildFame(int find){
		return rowList.FindAll(x => x.Earn_GuildFame == find);
	}

	/// <summary>
	/// Fields are declared in the same order as CSV columns 0 to 32 in Load. Rows returned by GetAt
	/// or the lookups are the stored instances, so changing a field changes what later lookups
	/// match.
	/// </summary>
	public class Row{
		public int Index;
		public string Name;
		public int QuestLevel;
		public string QuestType;
		public int PlayLevel;
		public int PrevIndex;
		public int PrevLevel;
		public int LimitTime;
		public int EXP;
		public int Gold;
		public int RewardItemTable;
		public int RewardItemCount;
		public int RecoveryPotion;
		public int RevivePotion;
		public int ReviveLimit;
		public string Scene;
		public int Act;
		public string AddFriend;
		public int Expedition;
		public int EventFlow;
		public string Monsters;
		public int RecommendLevel;
		public string RecommendAttack;
		public string RecommendDefense;
		public int SubQuest1;
		public int SubQuest2;
		public int SubQuest3;
		public string DropItems;
		public string CorruptBuff;
		public string CompanionBuff;
		public int FirstClearReward;
		public int EnableAutoFight;
		public int Earn_GuildFame;
	}
}
