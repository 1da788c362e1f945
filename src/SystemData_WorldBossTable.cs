/*
 * Loads a world boss table from CSV text into typed rows and answers lookups over them. Load skips
 * the header record and reads eleven columns by position. Eight numeric columns become ints, with
 * empty cells read as 0. Name, BonusDropItems and BonusDays are kept as raw strings. All
 * Find/FindAll methods scan the list filled by the latest Load, which also sets isLoaded.
 */
using System;
using System.Collections.Generic;

namespace Ire
{
public class SystemData_WorldBossTable
{
	// Row
	public class Row
	{
		public int Index;
		public int BossGrade;
		public string Name;
		public int RetryWaitingTime;
		public int LevelUpClearCount;
		public int StartPrice;
		public int LevelDownPrice;
		public int LevelupRewardGem;
		public int BossLevel;
		public string BonusDropItems;
		public string BonusDays;
	};
	
	// variables
	private bool isLoaded = false;
	/// <summary>
	/// Reused across loads. Load clears and refills it rather than making a new list.
	/// </summary>
	private List<Row> rowList = new List<Row>();
	
	
	// methods
	public bool IsLoaded() { return isLoaded; }
	
	public List<Row> GetRowList() { return rowList; }
	
	public void Load(string csv)
	{
		rowList.Clear();
		
		var parsed = C2TPro.CsvParser.Parse(csv);
		// Skips the header at record 0. A header-only CSV leaves the table empty but marked as
		// loaded.
		for (int i = 1; i < parsed.Length; i++) // 1 means exclude header
		{
			Row row = new Row();
			{
				// Column order is fixed: a row with the same columns in a different order would
				// fill the wrong fields, and a non-integer numeric cell makes Convert.ToInt32
				// throw mid-load.
				row.Index = string.IsNullOrEmpty(parsed[i][0]) ? 0 : Convert.ToInt32(parsed[i][0]);
				row.BossGrade = string.IsNullOrEmpty(parsed[i][1]) ? 0 : Convert.ToInt32(parsed[i][1]);
				row.Name = parsed[i][2];
				row.RetryWaitingTime = string.IsNullOrEmpty(parsed[i][3]) ? 0 : Convert.ToInt32(parsed[i][3]);
				row.LevelUpClearCount = string.IsNullOrEmpty(parsed[i][4]) ? 0 : Convert.ToInt32(parsed[i][4]);
				row.StartPrice = string.IsNullOrEmpty(parsed[i][5]) ? 0 : Convert.ToInt32(parsed[i][5]);
				row.LevelDownPrice = string.IsNullOrEmpty(parsed[i][6]) ? 0 : Convert.ToInt32(parsed[i][6]);
				row.LevelupRewardGem = string.IsNullOrEmpty(parsed[i][7]) ? 0 : Convert.ToInt32(parsed[i][7]);
				row.BossLevel = string.IsNullOrEmpty(parsed[i][8]) ? 0 : Convert.ToInt32(parsed[i][8]);
				// Both columns are stored unparsed. Any splitting into item indexes or days is
				// left to the caller.
				row.BonusDropItems = parsed[i][9];
				row.BonusDays = parsed[i][10];
			}
			rowList.Add(row);
		}
		
		// Reached only when every record converted. After a throw, the list keeps the partial rows
		// and the flag keeps its earlier value.
		isLoaded = true;
	}
	
	public int NumRows() { return rowList.Count; }
	
	/// <summary>
	/// i at or beyond Count gives null. A negative i throws from the list indexer.
	/// </summary>
	public Row GetAt(int i)
	{
		if (rowList.Count <= i)
			return null;
		
		return rowList[i];
	}
	
	/// <summary>
	/// Find_ returns the first row in file order that matches, or null. FindAll_ returns a new
	/// list, empty when nothing matches.
	/// </summary>
	public Row Find_Index(int find) { return rowList.Find(x => x.Index == find); }
	public List<Row> FindAll_Index(int find) { return rowList.FindAll(x => x.Index == find); }
	public Row Find_BossGrade(int find) { return rowList.Find(x => x.BossGrade == find); }
	public List<Row> FindAll_BossGrade(int find) { return rowList.FindAll(x => x.BossGrade == find); }
	/// <summary>
	/// String lookups use ==, so the match is exact and case-sensitive. A null argument matches
	/// only rows whose cell was null.
	/// </summary>
	public Row Find_Name(string find) { return rowList.Find(x => x.Name == find); }
	public List<Row> FindAll_Name(string find) { return rowList.FindAll(x => x.Name == find); }
	public Row Find_RetryWaitingTime(int find) { return rowList.Find(x => x.RetryWaitingTime == find); }
	public List<Row> FindAll_RetryWaitingTime(int find) { return rowList.FindAll(x => x.RetryWaitingTime == find); }
	public Row Find_LevelUpClearCount(int find) { return rowList.Find(x => x.LevelUpClearCount == find); }
	public List<Row> FindAll_LevelUpClearCount(int find) { return rowList.FindAll(x => x.LevelUpClearCount == find); }
	public Row Find_StartPrice(int find) { return rowList.Find(x => x.StartPrice == find); }
	public List<Row> FindAll_StartPrice(int find) { return rowList.FindAll(x => x.StartPrice == find); }
	public Row Find_LevelDownPrice(int find) { return rowList.Find(x => x.LevelDownPrice == find); }
	public List<Row> FindAll_LevelDownPrice(int find) { return rowList.FindAll(x => x.LevelDownPrice == find); }
	public Row Find_LevelupRewardGem(int find) { return rowList.Find(x => x.LevelupRewardGem == find); }
	public List<Row> FindAll_LevelupRewardGem(int find) { return rowList.FindAll(x => x.LevelupRewardGem == find); }
	public Row Find_BossLevel(int find) { return rowList.Find(x => x.BossLevel == find); }
	public List<Row> FindAll_BossLevel(int find) { return rowList.FindAll(x => x.BossLevel == find); }
	public Row Find_BonusDropItems(string find) { return rowList.Find(x => x.BonusDropItems == find); }
	public List<Row> FindAll_BonusDropItems(string find) { return rowList.FindAll(x => x.BonusDropItems == find); }
	public Row Find_BonusDays(string find) { return rowList.Find(x => x.BonusDays == find); }
	public List<Row> FindAll_BonusDays(string find) { return rowList.FindAll(x => x.BonusDays == find); }
};
} // namespace
