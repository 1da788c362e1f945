/*
 * Turns CSV text into an in-memory list of guild raid rows and answers lookups on it. Load clears
 * the list, walks the rows returned by CsvParser.Parse from the second row onward, converts the 19
 * cells of each into a Row, and then sets the loaded flag. Every other method reads the same
 * rowList: NumRows and GetAt index it, GetRowList hands it out directly, and each Find_/FindAll_
 * pair scans it for rows whose named column equals the argument. Lookups made before Load see an
 * empty list.
 */
using System;
using System.Collections.Generic;
using C2TPro;
using UnityEngine;

public class SystemData_GuildRaidTable
{
	/// <summary>
	/// Set only at the end of Load and never reset, so it reports that some Load call has
	/// completed, not what the list currently holds.
	/// </summary>
	private bool isLoaded;
	/// <summary>
	/// Holds rows in CSV order. It is created once and never reassigned, so anyone holding it from
	/// GetRowList sees Load's Clear and the new rows.
	/// </summary>
	private List<SystemData_GuildRaidTable.Row> rowList = new List<SystemData_GuildRaidTable.Row>();

	public SystemData_GuildRaidTable()
	{
	}

	public bool IsLoaded()
	{
		return this.isLoaded;
	}

	/// <summary>
	/// Returns the table's own list rather than a copy, so a caller's additions or removals change
	/// what NumRows, GetAt and the Find methods see.
	/// </summary>
	public List<SystemData_GuildRaidTable.Row> GetRowList()
	{
		return this.rowList;
	}

	public void Load(string csv)
	{
		// Emptying first makes a repeated Load replace the rows instead of appending a second set.
		this.rowList.Clear();
		string[][] array = CsvParser.Parse(csv);
		// Starts at 1, so the first parsed row never becomes a Row; a CSV holding only that row
		// leaves the list empty.
		for (int i = 1; i < array.Length; i++)
		{
			SystemData_GuildRaidTable.Row row = new SystemData_GuildRaidTable.Row();
			// Integer columns follow one rule: a null or empty cell becomes 0, and anything else
			// goes through Convert.ToInt32, which throws FormatException on non-numeric text and
			// OverflowException outside the int range. Example: a data row beginning "7,,3" yields
			// RaidIndex 7, SummonPrice 0, Difficulty 3. A row with fewer than 19 cells makes the
			// indexing throw.
			row.RaidIndex = ((!string.IsNullOrEmpty(array[i][0])) ? Convert.ToInt32(array[i][0]) : 0);
			row.SummonPrice = ((!string.IsNullOrEmpty(array[i][1])) ? Convert.ToInt32(array[i][1]) : 0);
			row.Difficulty = ((!string.IsNullOrEmpty(array[i][2])) ? Convert.ToInt32(array[i][2]) : 0);
			row.IngameBattleTimer = ((!string.IsNullOrEmpty(array[i][3])) ? Convert.ToInt32(array[i][3]) : 0);
			row.RecoveryPotion = ((!string.IsNullOrEmpty(array[i][4])) ? Convert.ToInt32(array[i][4]) : 0);
			row.BattleEndTimer = ((!string.IsNullOrEmpty(array[i][5])) ? Convert.ToInt32(array[i][5]) : 0);
			row.RaidEndTimer = ((!string.IsNullOrEmpty(array[i][6])) ? Convert.ToInt32(array[i][6]) : 0);
			row.ResummonTimer = ((!string.IsNullOrEmpty(array[i][7])) ? Convert.ToInt32(array[i][7]) : 0);
			row.LimitBattleCount = ((!string.IsNullOrEmpty(array[i][8])) ? Convert.ToInt32(array[i][8]) : 0);
			row.LimitHelpChance = ((!string.IsNullOrEmpty(array[i][9])) ? Convert.ToInt32(array[i][9]) : 0);
			row.TotalHealthPoint = ((!string.IsNullOrEmpty(array[i][10])) ? Convert.ToInt32(array[i][10]) : 0);
			row.MaxContribution = ((!string.IsNullOrEmpty(array[i][11])) ? Convert.ToInt32(array[i][11]) : 0);
			row.RewardIndex = ((!string.IsNullOrEmpty(array[i][12])) ? Convert.ToInt32(array[i][12]) : 0);
			// String columns 13 to 17 are copied unconverted, so a blank cell keeps whatever
			// CsvParser returned for it instead of getting a default like the integer columns.
			row.DropItems = array[i][13];
			row.BossEquipments = array[i][14];
			row.CompanionBuff = array[i][15];
			row.Scene = array[i][16];
			row.BossImage = array[i][17];
			// The last column, index 18, is read as an integer again after the string block, using
			// the same rule that a blank cell means 0.
			row.EnableAutoFight = ((!string.IsNullOrEmpty(array[i][18])) ? Convert.ToInt32(array[i][18]) : 0);
			this.rowList.Add(row);
		}
		// Reached only when every row has parsed, because any conversion or indexing exception
		// leaves the method before this line.
		this.isLoaded = true;
	}

	public int NumRows()
	{
		return this.rowList.Count;
	}

	/// <summary>
	/// Returns null for an index at or past the end. A negative index is not caught here, and the
	/// List indexer throws ArgumentOutOfRangeException.
	/// </summary>
	public SystemData_GuildRaidTable.Row GetAt(int i)
	{
		if (this.rowList.Count <= i)
		{
			return null;
		}
		return this.rowList[i];
	}

	/// <summary>
	/// Each Find_ method returns the first row in load order whose field equals the argument, or
	/// null when none does. Because blank integer cells load as 0, Find_RaidIndex(0) also matches
	/// rows whose RaidIndex cell was empty.
	/// </summary>
	public SystemData_GuildRaidTable.Row Find_RaidIndex(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.RaidIndex == find);
	}

	/// <summary>
	/// Each FindAll_ method returns a new list of every matching row in load order. It is empty
	/// rather than null when nothing matches, and the Row objects in it are the same ones held in
	/// rowList.
	/// </summary>
	public List<SystemData_GuildRaidTable.Row> FindAll_RaidIndex(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.RaidIndex == find);
	}

	public SystemData_GuildRaidTable.Row Find_SummonPrice(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.SummonPrice == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_SummonPrice(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.SummonPrice == find);
	}

	public SystemData_GuildRaidTable.Row Find_Difficulty(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.Difficulty == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_Difficulty(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.Difficulty == find);
	}

	public SystemData_GuildRaidTable.Row Find_IngameBattleTimer(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.IngameBattleTimer == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_IngameBattleTimer(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.IngameBattleTimer == find);
	}

	public SystemData_GuildRaidTable.Row Find_RecoveryPotion(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.RecoveryPotion == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_RecoveryPotion(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.RecoveryPotion == find);
	}

	public SystemData_GuildRaidTable.Row Find_BattleEndTimer(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.BattleEndTimer == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_BattleEndTimer(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.BattleEndTimer == find);
	}

	public SystemData_GuildRaidTable.Row Find_RaidEndTimer(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.RaidEndTimer == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_RaidEndTimer(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.RaidEndTimer == find);
	}

	public SystemData_GuildRaidTable.Row Find_ResummonTimer(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.ResummonTimer == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_ResummonTimer(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.ResummonTimer == find);
	}

	public SystemData_GuildRaidTable.Row Find_LimitBattleCount(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.LimitBattleCount == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_LimitBattleCount(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.LimitBattleCount == find);
	}

	public SystemData_GuildRaidTable.Row Find_LimitHelpChance(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.LimitHelpChance == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_LimitHelpChance(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.LimitHelpChance == find);
	}

	public SystemData_GuildRaidTable.Row Find_TotalHealthPoint(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.TotalHealthPoint == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_TotalHealthPoint(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.TotalHealthPoint == find);
	}

	public SystemData_GuildRaidTable.Row Find_MaxContribution(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.MaxContribution == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_MaxContribution(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.MaxContribution == find);
	}

	public SystemData_GuildRaidTable.Row Find_RewardIndex(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.RewardIndex == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_RewardIndex(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.RewardIndex == find);
	}

	/// <summary>
	/// String lookups use ==, which is ordinal and case-sensitive, so text must match exactly;
	/// passing null matches only rows whose field is null.
	/// </summary>
	public SystemData_GuildRaidTable.Row Find_DropItems(string find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.DropItems == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_DropItems(string find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.DropItems == find);
	}

	public SystemData_GuildRaidTable.Row Find_BossEquipments(string find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.BossEquipments == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_BossEquipments(string find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.BossEquipments == find);
	}

	public SystemData_GuildRaidTable.Row Find_CompanionBuff(string find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.CompanionBuff == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_CompanionBuff(string find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.CompanionBuff == find);
	}

	public SystemData_GuildRaidTable.Row Find_Scene(string find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.Scene == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_Scene(string find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.Scene == find);
	}

	public SystemData_GuildRaidTable.Row Find_BossImage(string find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.BossImage == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_BossImage(string find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.BossImage == find);
	}

	/// <summary>
	/// Example: with rows whose EnableAutoFight values are 1, 0 and 1, Find_EnableAutoFight(1)
	/// returns the first row, and FindAll_EnableAutoFight(1) returns the first and third.
	/// </summary>
	public SystemData_GuildRaidTable.Row Find_EnableAutoFight(int find)
	{
		return this.rowList.Find((SystemData_GuildRaidTable.Row x) => x.EnableAutoFight == find);
	}

	public List<SystemData_GuildRaidTable.Row> FindAll_EnableAutoFight(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRaidTable.Row x) => x.EnableAutoFight == find);
	}

	/// <summary>
	/// One data record. Its fields map to CSV columns 0 to 18 in declaration order, and its integer
	/// fields hold 0 for blank cells.
	/// </summary>
	public class Row
	{
		public int RaidIndex;

		public int SummonPrice;

		public int Difficulty;

		public int IngameBattleTimer;

		public int RecoveryPotion;

		public int BattleEndTimer;

		public int RaidEndTimer;

		public int ResummonTimer;

		public int LimitBattleCount;

		public int LimitHelpChance;

		public int TotalHealthPoint;

		public int MaxContribution;

		public int RewardIndex;

		public string DropItems;

		public string BossEquipments;

		public string CompanionBuff;

		public string Scene;

		public string BossImage;

		public int EnableAutoFight;
	}
}
