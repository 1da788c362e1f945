/*
 * Loads guild rank reward rows from CSV and answers lookups on them. Load clears the list and
 * skips the first parsed row. It turns the first four cells of each later row into MinRank,
 * MaxRank, RewardGuildCoin and RewardGem, using 0 for blank cells and Convert.ToInt32 for other
 * text. The loaded flag is set only after every row succeeds. GetAt, NumRows, GetRowList and the
 * Find_/FindAll_ pairs all read that one list, and GetRowList returns it without copying.
 */
using System;
using System.Collections.Generic;
using C2TPro;
using UnityEngine;

public class SystemData_GuildRankTable
{
	private bool isLoaded;
	private List<SystemData_GuildRankTable.Row> rowList = new List<SystemData_GuildRankTable.Row>();

	public SystemData_GuildRankTable()
	{
	}

	public bool IsLoaded()
	{
		return this.isLoaded;
	}

	public List<SystemData_GuildRankTable.Row> GetRowList()
	{
		return this.rowList;
	}

	public void Load(string csv)
	{
		this.rowList.Clear();
		string[][] array = CsvParser.Parse(csv);
		// Index 0 is skipped, so only rows from the second parsed row onward become data.
		for (int i = 1; i < array.Length; i++)
		{
			SystemData_GuildRankTable.Row row = new SystemData_GuildRankTable.Row();
			row.MinRank = ((!string.IsNullOrEmpty(array[i][0])) ? Convert.ToInt32(array[i][0]) : 0);
			row.MaxRank = ((!string.IsNullOrEmpty(array[i][1])) ? Convert.ToInt32(array[i][1]) : 0);
			row.RewardGuildCoin = ((!string.IsNullOrEmpty(array[i][2])) ? Convert.ToInt32(array[i][2]) : 0);
			row.RewardGem = ((!string.IsNullOrEmpty(array[i][3])) ? Convert.ToInt32(array[i][3]) : 0);
			this.rowList.Add(row);
		}
		this.isLoaded = true;
	}

	public int NumRows()
	{
		return this.rowList.Count;
	}

	public SystemData_GuildRankTable.Row GetAt(int i)
	{
		// An index equal to or above the count yields null; a negative index reaches the List
		// indexer and throws.
		if (this.rowList.Count <= i)
		{
			return null;
		}
		return this.rowList[i];
	}

	/// <summary>
	/// Matches MinRank exactly, not as a range. With rows spanning 1–10 and 11–50, Find_MinRank(5)
	/// returns null, and only Find_MinRank(1) or Find_MinRank(11) finds a row. No method here finds
	/// the row whose range contains a given rank.
	/// </summary>
	public SystemData_GuildRankTable.Row Find_MinRank(int find)
	{
		return this.rowList.Find((SystemData_GuildRankTable.Row x) => x.MinRank == find);
	}

	public List<SystemData_GuildRankTable.Row> FindAll_MinRank(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRankTable.Row x) => x.MinRank == find);
	}

	public SystemData_GuildRankTable.Row Find_MaxRank(int find)
	{
		return this.rowList.Find((SystemData_GuildRankTable.Row x) => x.MaxRank == find);
	}

	public List<SystemData_GuildRankTable.Row> FindAll_MaxRank(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRankTable.Row x) => x.MaxRank == find);
	}

	public SystemData_GuildRankTable.Row Find_RewardGuildCoin(int find)
	{
		return this.rowList.Find((SystemData_GuildRankTable.Row x) => x.RewardGuildCoin == find);
	}

	public List<SystemData_GuildRankTable.Row> FindAll_RewardGuildCoin(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRankTable.Row x) => x.RewardGuildCoin == find);
	}

	public SystemData_GuildRankTable.Row Find_RewardGem(int find)
	{
		return this.rowList.Find((SystemData_GuildRankTable.Row x) => x.RewardGem == find);
	}

	public List<SystemData_GuildRankTable.Row> FindAll_RewardGem(int find)
	{
		return this.rowList.FindAll((SystemData_GuildRankTable.Row x) => x.RewardGem == find);
	}

	public class Row
	{
		public int MinRank;

		public int MaxRank;

		public int RewardGuildCoin;

		public int RewardGem;
	}
}
