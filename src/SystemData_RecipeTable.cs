/*
 * Loads a recipe table from CSV text into a list of typed rows and answers lookups over it. Load
 * parses the text, skips the header record, and converts each later record into a Row by fixed
 * column position. Numeric cells that are empty become 0, and text cells are kept as given. GetAt
 * and the Find/FindAll pairs only read the list that the latest Load filled, so Load must be
 * called before any lookup returns data.
 */
using System;
using System.Collections.Generic;

namespace Ire
{
/// <summary>
/// Each field of Row matches one CSV column, in order: column 0 is Index and column 13 is
/// ResultType.
/// </summary>
public class SystemData_RecipeTable
{
	// Row
	public class Row
	{
		public int Index;
		public string Name;
		public int Price;
		public int UnlockPrice;
		public int MakeNeedLevel;
		public int MaterialIndex1;
		public int MaterialValue1;
		public int MaterialIndex2;
		public int MaterialValue2;
		public int MaterialIndex3;
		public int MaterialValue3;
		public int ResultIndex;
		public int ResultCount;
		public string ResultType;
	};
	
	// variables
	private bool isLoaded = false;
	/// <summary>
	/// Created once and never replaced. Load empties and refills this same instance.
	/// </summary>
	private List<Row> rowList = new List<Row>();
	
	
	// methods
	public bool IsLoaded() { return isLoaded; }
	
	/// <summary>
	/// Returns the live list, not a copy. Changes made by the caller alter the table, and a
	/// caller's reference also sees a later reload.
	/// </summary>
	public List<Row> GetRowList() { return rowList; }
	
	public void Load(string csv)
	{
		// Clearing first means a second Load replaces the rows instead of appending to them.
		rowList.Clear();
		
		var parsed = C2TPro.CsvParser.Parse(csv);
		// Record 0 is the header. A CSV with only a header gives an empty table that still counts
		// as loaded.
		for (int i = 1; i < parsed.Length; i++) // 1 means exclude header
		{
			Row row = new Row();
			{
				// Each numeric cell follows the same rule. Null or "" gives 0, and "12" gives 12.
				// Text that is not an integer, or a value outside the int range, makes
				// Convert.ToInt32 throw, and Load stops with only the earlier rows added.
				row.Index = string.IsNullOrEmpty(parsed[i][0]) ? 0 : Convert.ToInt32(parsed[i][0]);
				// Name and ResultType are copied unconverted, so an empty cell stays empty rather
				// than becoming a default.
				row.Name = parsed[i][1];
				row.Price = string.IsNullOrEmpty(parsed[i][2]) ? 0 : Convert.ToInt32(parsed[i][2]);
				row.UnlockPrice = string.IsNullOrEmpty(parsed[i][3]) ? 0 : Convert.ToInt32(parsed[i][3]);
				row.MakeNeedLevel = string.IsNullOrEmpty(parsed[i][4]) ? 0 : Convert.ToInt32(parsed[i][4]);
				row.MaterialIndex1 = string.IsNullOrEmpty(parsed[i][5]) ? 0 : Convert.ToInt32(parsed[i][5]);
				row.MaterialValue1 = string.IsNullOrEmpty(parsed[i][6]) ? 0 : Convert.ToInt32(parsed[i][6]);
				row.MaterialIndex2 = string.IsNullOrEmpty(parsed[i][7]) ? 0 : Convert.ToInt32(parsed[i][7]);
				row.MaterialValue2 = string.IsNullOrEmpty(parsed[i][8]) ? 0 : Convert.ToInt32(parsed[i][8]);
				row.MaterialIndex3 = string.IsNullOrEmpty(parsed[i][9]) ? 0 : Convert.ToInt32(parsed[i][9]);
				row.MaterialValue3 = string.IsNullOrEmpty(parsed[i][10]) ? 0 : Convert.ToInt32(parsed[i][10]);
				row.ResultIndex = string.IsNullOrEmpty(parsed[i][11]) ? 0 : Convert.ToInt32(parsed[i][11]);
				row.ResultCount = string.IsNullOrEmpty(parsed[i][12]) ? 0 : Convert.ToInt32(parsed[i][12]);
				row.ResultType = parsed[i][13];
			}
			rowList.Add(row);
		}
		
		// Set only after every record converted. If a conversion throws, this line is skipped and
		// the flag keeps its earlier value.
		isLoaded = true;
	}
	
	public int NumRows() { return rowList.Count; }
	
	/// <summary>
	/// Any i at or past Count returns null. A negative i is passed on to the list indexer, which
	/// throws ArgumentOutOfRangeException.
	/// </summary>
	public Row GetAt(int i)
	{
		if (rowList.Count <= i)
			return null;
		
		return rowList[i];
	}
	
	/// <summary>
	/// Each Find_ returns the first row in file order whose column equals the value, or null if
	/// none match. Each FindAll_ returns a new list, which is empty when nothing matches. String
	/// columns compare with ==, which is case-sensitive.
	/// </summary>
	public Row Find_Index(int find) { return rowList.Find(x => x.Index == find); }
	public List<Row> FindAll_Index(int find) { return rowList.FindAll(x => x.Index == find); }
	public Row Find_Name(string find) { return rowList.Find(x => x.Name == find); }
	public List<Row> FindAll_Name(string find) { return rowList.FindAll(x => x.Name == find); }
	public Row Find_Price(int find) { return rowList.Find(x => x.Price == find); }
	public List<Row> FindAll_Price(int find) { return rowList.FindAll(x => x.Price == find); }
	public Row Find_UnlockPrice(int find) { return rowList.Find(x => x.UnlockPrice == find); }
	public List<Row> FindAll_UnlockPrice(int find) { return rowList.FindAll(x => x.UnlockPrice == find); }
	public Row Find_MakeNeedLevel(int find) { return rowList.Find(x => x.MakeNeedLevel == find); }
	public List<Row> FindAll_MakeNeedLevel(int find) { return rowList.FindAll(x => x.MakeNeedLevel == find); }
	public Row Find_MaterialIndex1(int find) { return rowList.Find(x => x.MaterialIndex1 == find); }
	public List<Row> FindAll_MaterialIndex1(int find) { return rowList.FindAll(x => x.MaterialIndex1 == find); }
	public Row Find_MaterialValue1(int find) { return rowList.Find(x => x.MaterialValue1 == find); }
	public List<Row> FindAll_MaterialValue1(int find) { return rowList.FindAll(x => x.MaterialValue1 == find); }
	public Row Find_MaterialIndex2(int find) { return rowList.Find(x => x.MaterialIndex2 == find); }
	public List<Row> FindAll_MaterialIndex2(int find) { return rowList.FindAll(x => x.MaterialIndex2 == find); }
	public Row Find_MaterialValue2(int find) { return rowList.Find(x => x.MaterialValue2 == find); }
	public List<Row> FindAll_MaterialValue2(int find) { return rowList.FindAll(x => x.MaterialValue2 == find); }
	public Row Find_MaterialIndex3(int find) { return rowList.Find(x => x.MaterialIndex3 == find); }
	public List<Row> FindAll_MaterialIndex3(int find) { return rowList.FindAll(x => x.MaterialIndex3 == find); }
	public Row Find_MaterialValue3(int find) { return rowList.Find(x => x.MaterialValue3 == find); }
	public List<Row> FindAll_MaterialValue3(int find) { return rowList.FindAll(x => x.MaterialValue3 == find); }
	public Row Find_ResultIndex(int find) { return rowList.Find(x => x.ResultIndex == find); }
	public List<Row> FindAll_ResultIndex(int find) { return rowList.FindAll(x => x.ResultIndex == find); }
	public Row Find_ResultCount(int find) { return rowList.Find(x => x.ResultCount == find); }
	public List<Row> FindAll_ResultCount(int find) { return rowList.FindAll(x => x.ResultCount == find); }
	public Row Find_ResultType(string find) { return rowList.Find(x => x.ResultType == find); }
	public List<Row> FindAll_ResultType(string find) { return rowList.FindAll(x => x.ResultType == find); }
};
} // namespace
