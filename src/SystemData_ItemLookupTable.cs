/*
 * Parses CSV text into a list of Row objects, one per line after the header, and answers lookups
 * by scanning that list in file order. Load fills the list and sets the loaded flag. Every Find_
 * method returns the first matching row or null, and every FindAll_ method returns a new list of
 * all matches, which may be empty. GetRowList returns the stored list object itself, so changes a
 * caller makes to it affect later lookups.
 */
using System.Collections.Generic;

namespace Ire
{
	public class SystemData_ItemLookupTable
	{
		/// <summary>
		/// Becomes true only at the end of a Load that finished without throwing.
		/// </summary>
		private bool isLoaded = false;
        private List<Row> rowList = new List<Row>();

        public SystemData_ItemLookupTable() { }

		public bool IsLoaded()
		{
			return isLoaded;
		}

		public List<Row> GetRowList()
		{
			return rowList;
		}

		public void Load(string csv)
		{
			// Clearing first means a second Load replaces the earlier rows instead of adding to
			// them.
			rowList.Clear();
			string[][] grid = C2TPro.CsvParser.Parse(csv);

			// Starts at 1 to skip the header line. Columns are read by position, not by header
			// name, so each data line needs at least 13 cells in this order.
			for (int i = 1; i < grid.Length; i++)
			{
				Row row = new Row();
				// An empty cell becomes 0, and any other text goes through Convert.ToInt32, so
				// "12" gives 12 and a non-numeric cell throws. The same rule applies to every int
				// column below.
				row.Index = (grid[i][0] != "") ? System.Convert.ToInt32(grid[i][0]) : 0;
				row.Name = grid[i][1];
				row.ElementType = grid[i][2];
				row.AbnormalType = grid[i][3];
				row.BonusAttackPower = (grid[i][4] != "") ? System.Convert.ToInt32(grid[i][4]) : 0;
				row.BonusElementPower = (grid[i][5] != "") ? System.Convert.ToInt32(grid[i][5]) : 0;
				row.BonusAbnormalPower = (grid[i][6] != "") ? System.Convert.ToInt32(grid[i][6]) : 0;
				row.SkillType1 = grid[i][7];
				row.SkillValue1 = (grid[i][8] != "") ? System.Convert.ToInt32(grid[i][8]) : 0;
				row.SkillType2 = grid[i][9];
				row.SkillValue2 = (grid[i][10] != "") ? System.Convert.ToInt32(grid[i][10]) : 0;
				row.SkillType3 = grid[i][11];
				row.SkillValue3 = (grid[i][12] != "") ? System.Convert.ToInt32(grid[i][12]) : 0;
				rowList.Add(row);
			}
			isLoaded = true;
		}

		public int NumRows()
		{
			return rowList.Count;
		}

		public Row GetAt(int i)
		{
			// With 3 rows, GetAt(3) returns null instead of throwing.
			if (rowList.Count <= i) return null;
			return rowList[i];
		}

		/// <summary>
		/// Index values are not checked for uniqueness, so this returns the earliest row in file
		/// order, and FindAll_Index returns any duplicates.
		/// </summary>
		public Row Find_Index(int find)
		{
			return rowList.Find(x => x.Index == find);
		}

		public List<Row> FindAll_Index(int find)
		{
			return rowList.FindAll(x => x.Index == find);
		}
		/// <summary>
		/// String fields use ==, which is an exact, case-sensitive match, so "Fire" does not find
		/// "fire".
		/// </summary>
		public Row Find_Name(string find)
		{
			return rowList.Find(x => x.Name == find);
		}

		public List<Row> FindAll_Name(string find)
		{
			return rowList.FindAll(x => x.Name == find);
		}
		public Row Find_ElementType(string find)
		{
			return rowList.Find(x => x.ElementType == find);
		}

		public List<Row> FindAll_ElementType(string find)
		{
			return rowList.FindAll(x => x.ElementType == find);
		}
		public Row Find_AbnormalType(string find)
		{
			return rowList.Find(x => x.AbnormalType == find);
		}

		public List<Row> FindAll_AbnormalType(string find)
		{
			return rowList.FindAll(x => x.AbnormalType == find);
		}
		public Row Find_BonusAttackPower(int find)
		{
			return rowList.Find(x => x.BonusAttackPower == find);
		}

		public List<Row> FindAll_BonusAttackPower(int find)
		{
			return rowList.FindAll(x => x.BonusAttackPower == find);
		}
		public Row Find_BonusElementPower(int find)
		{
			return rowList.Find(x => x.BonusElementPower == find);
		}

		public List<Row> FindAll_BonusElementPower(int find)
		{
			return rowList.FindAll(x => x.BonusElementPower == find);
		}
		public Row Find_BonusAbnormalPower(int find)
		{
			return rowList.Find(x => x.BonusAbnormalPower == find);
		}

		public List<Row> FindAll_BonusAbnormalPower(int find)
		{
			return rowList.FindAll(x => x.BonusAbnormalPower == find);
		}
		public Row Find_SkillType1(string find)
		{
			return rowList.Find(x => x.SkillType1 == find);
		}

		public List<Row> FindAll_SkillType1(string find)
		{
			return rowList.FindAll(x => x.SkillType1 == find);
		}
		public Row Find_SkillValue1(int find)
		{
			return rowList.Find(x => x.SkillValue1 == find);
		}

		public List<Row> FindAll_SkillValue1(int find)
		{
			return rowList.FindAll(x => x.SkillValue1 == find);
		}
		public Row Find_SkillType2(string find)
		{
			return rowList.Find(x => x.SkillType2 == find);
		}

		public List<Row> FindAll_SkillType2(string find)
		{
			return rowList.FindAll(x => x.SkillType2 == find);
		}
		public Row Find_SkillValue2(int find)
		{
			return rowList.Find(x => x.SkillValue2 == find);
		}

		public List<Row> FindAll_SkillValue2(int find)
		{
			return rowList.FindAll(x => x.SkillValue2 == find);
		}
		public Row Find_SkillType3(string find)
		{
			return rowList.Find(x => x.SkillType3 == find);
		}

		public List<Row> FindAll_SkillType3(string find)
		{
			return rowList.FindAll(x => x.SkillType3 == find);
		}
		public Row Find_SkillValue3(int find)
		{
			return rowList.Find(x => x.SkillValue3 == find);
		}

		public List<Row> FindAll_SkillValue3(int find)
		{
			return rowList.FindAll(x => x.SkillValue3 == find);
		}


		/// <summary>
		/// Holds one CSV line as plain public fields, in the same order as the columns Load reads.
		/// </summary>
		public class Row
		{
			//====データ====
			public int Index;
			public string Name;
			public string ElementType;
			public string AbnormalType;
			public int BonusAttackPower;
			public int BonusElementPower;
			public int BonusAbnormalPower;
			public string SkillType1;
			public int SkillValue1;
			public string SkillType2;
			public int SkillValue2;
			public string SkillType3;
			public int SkillValue3;
		}
	}
}
