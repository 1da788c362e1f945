/*
 * Builds an in-memory table of inventory slot rows from CSV and searches it by any column. Load
 * empties the list and skips the first parsed row. It converts the first four cells of each later
 * row to Num, SlotCount, GoldPrice and GemPrice, turning blank cells into 0. NumRows, GetAt,
 * GetRowList and the Find_/FindAll_ pairs all work on that single list, which GetRowList exposes
 * directly.
 */
using System;
using System.Collections.Generic;
using C2TPro;
using UnityEngine;

namespace Ire
{
	public class SystemData_InventorySlotTable
	{
		private bool isLoaded;

		private List<SystemData_InventorySlotTable.Row> rowList = new List<SystemData_InventorySlotTable.Row>();

		public SystemData_InventorySlotTable()
		{
		}

		public bool IsLoaded()
		{
			return this.isLoaded;
		}

		public List<SystemData_InventorySlotTable.Row> GetRowList()
		{
			return this.rowList;
		}

		public void Load(string csv)
		{
			this.rowList.Clear();
			string[][] array = CsvParser.Parse(csv);
			for (int i = 1; i < array.Length; i++)
			{
				SystemData_InventorySlotTable.Row row = new SystemData_InventorySlotTable.Row();
				// Example: a data row "3,,500,20" gives Num 3, SlotCount 0, GoldPrice 500,
				// GemPrice 20. A cell such as "abc", or one outside the int range, makes
				// Convert.ToInt32 throw and ends Load before isLoaded is set.
				row.Num = ((!string.IsNullOrEmpty(array[i][0])) ? Convert.ToInt32(array[i][0]) : 0);
				row.SlotCount = ((!string.IsNullOrEmpty(array[i][1])) ? Convert.ToInt32(array[i][1]) : 0);
				row.GoldPrice = ((!string.IsNullOrEmpty(array[i][2])) ? Convert.ToInt32(array[i][2]) : 0);
				row.GemPrice = ((!string.IsNullOrEmpty(array[i][3])) ? Convert.ToInt32(array[i][3]) : 0);
				this.rowList.Add(row);
			}
			this.isLoaded = true;
		}

		public int NumRows()
		{
			return this.rowList.Count;
		}

		public SystemData_InventorySlotTable.Row GetAt(int i)
		{
			// Returns null past the end; a negative index is not checked and throws from the List
			// indexer.
			if (this.rowList.Count <= i)
			{
				return null;
			}
			return this.rowList[i];
		}

		/// <summary>
		/// A linear search that returns the first row with that Num in load order. Later rows with
		/// the same Num are reachable only through FindAll_Num.
		/// </summary>
		public SystemData_InventorySlotTable.Row Find_Num(int find)
		{
			return this.rowList.Find((SystemData_InventorySlotTable.Row x) => x.Num == find);
		}

		public List<SystemData_InventorySlotTable.Row> FindAll_Num(int find)
		{
			return this.rowList.FindAll((SystemData_InventorySlotTable.Row x) => x.Num == find);
		}

		public SystemData_InventorySlotTable.Row Find_SlotCount(int find)
		{
			return this.rowList.Find((SystemData_InventorySlotTable.Row x) => x.SlotCount == find);
		}

		public List<SystemData_InventorySlotTable.Row> FindAll_SlotCount(int find)
		{
			return this.rowList.FindAll((SystemData_InventorySlotTable.Row x) => x.SlotCount == find);
		}

		public SystemData_InventorySlotTable.Row Find_GoldPrice(int find)
		{
			return this.rowList.Find((SystemData_InventorySlotTable.Row x) => x.GoldPrice == find);
		}

		public List<SystemData_InventorySlotTable.Row> FindAll_GoldPrice(int find)
		{
			return this.rowList.FindAll((SystemData_InventorySlotTable.Row x) => x.GoldPrice == find);
		}

		public SystemData_InventorySlotTable.Row Find_GemPrice(int find)
		{
			return this.rowList.Find((SystemData_InventorySlotTable.Row x) => x.GemPrice == find);
		}

		public List<SystemData_InventorySlotTable.Row> FindAll_GemPrice(int find)
		{
			return this.rowList.FindAll((SystemData_InventorySlotTable.Row x) => x.GemPrice == find);
		}

		public class Row
		{
			public int Num;
			public int SlotCount;
			public int GoldPrice;
			public int GemPrice;
		}
	}
}
