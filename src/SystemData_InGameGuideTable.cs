/*
 * Reads in-game guide rows from CSV into a list and offers equality lookups over it. Load clears
 * the list, skips the first parsed row, and fills each Row from five cells: Index, KR, EN and JP
 * are converted to int with blank cells as 0, and Name is copied as raw text. Every query method
 * scans the same list in load order. The loaded flag becomes true only after a whole pass
 * succeeds.
 */
using System;
using System.Collections.Generic;
using C2TPro;
using UnityEngine;

public class SystemData_InGameGuideTable
{
	private bool isLoaded;
	private List<SystemData_InGameGuideTable.Row> rowList = new List<SystemData_InGameGuideTable.Row>();

	public SystemData_InGameGuideTable()
	{
	}

	public bool IsLoaded()
	{
		return this.isLoaded;
	}

	public List<SystemData_InGameGuideTable.Row> GetRowList()
	{
		return this.rowList;
	}

	public void Load(string csv)
	{
		this.rowList.Clear();
		string[][] array = CsvParser.Parse(csv);
		for (int i = 1; i < array.Length; i++)
		{
			SystemData_InGameGuideTable.Row row = new SystemData_InGameGuideTable.Row();
			row.Index = ((!string.IsNullOrEmpty(array[i][0])) ? Convert.ToInt32(array[i][0]) : 0);
			// Name is the only text column and is stored without conversion, so a blank cell is
			// not turned into a default value the way the integer columns are.
			row.Name = array[i][1];
			row.KR = ((!string.IsNullOrEmpty(array[i][2])) ? Convert.ToInt32(array[i][2]) : 0);
			row.EN = ((!string.IsNullOrEmpty(array[i][3])) ? Convert.ToInt32(array[i][3]) : 0);
			// A row needs at least five cells. A shorter row makes the array indexing throw and
			// stops Load, leaving the rows read so far in the list.
			row.JP = ((!string.IsNullOrEmpty(array[i][4])) ? Convert.ToInt32(array[i][4]) : 0);
			this.rowList.Add(row);
		}
		this.isLoaded = true;
	}

	public int NumRows()
	{
		return this.rowList.Count;
	}

	public SystemData_InGameGuideTable.Row GetAt(int i)
	{
		if (this.rowList.Count <= i)
		{
			return null;
		}
		return this.rowList[i];
	}

	public SystemData_InGameGuideTable.Row Find_Index(int find)
	{
		return this.rowList.Find((SystemData_InGameGuideTable.Row x) => x.Index == find);
	}

	public List<SystemData_InGameGuideTable.Row> FindAll_Index(int find)
	{
		return this.rowList.FindAll((SystemData_InGameGuideTable.Row x) => x.Index == find);
	}

	/// <summary>
	/// Compares with string ==, which is ordinal and case-sensitive. Find_Name returns the first
	/// match or null, while FindAll_Name returns an empty list when nothing matches.
	/// </summary>
	public SystemData_InGameGuideTable.Row Find_Name(string find)
	{
		return this.rowList.Find((SystemData_InGameGuideTable.Row x) => x.Name == find);
	}

	public List<SystemData_InGameGuideTable.Row> FindAll_Name(string find)
	{
		return this.rowList.FindAll((SystemData_InGameGuideTable.Row x) => x.Name == find);
	}

	public SystemData_InGameGuideTable.Row Find_KR(int find)
	{
		return this.rowList.Find((SystemData_InGameGuideTable.Row x) => x.KR == find);
	}

	public List<SystemData_InGameGuideTable.Row> FindAll_KR(int find)
	{
		return this.rowList.FindAll((SystemData_InGameGuideTable.Row x) => x.KR == find);
	}

	public SystemData_InGameGuideTable.Row Find_EN(int find)
	{
		return this.rowList.Find((SystemData_InGameGuideTable.Row x) => x.EN == find);
	}

	public List<SystemData_InGameGuideTable.Row> FindAll_EN(int find)
	{
		return this.rowList.FindAll((SystemData_InGameGuideTable.Row x) => x.EN == find);
	}

	public SystemData_InGameGuideTable.Row Find_JP(int find)
	{
		return this.rowList.Find((SystemData_InGameGuideTable.Row x) => x.JP == find);
	}

	public List<SystemData_InGameGuideTable.Row> FindAll_JP(int find)
	{
		return this.rowList.FindAll((SystemData_InGameGuideTable.Row x) => x.JP == find);
	}

	public class Row
	{
		public int Index;

		public string Name;

		public int KR;

		public int EN;

		public int JP;
	}
}
