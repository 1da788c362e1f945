/*
 * Loads a transcendence table from CSV text into rows of six integers and answers lookups over
 * them. Load skips the header, fills each Row by column position (Index through SumExp), and turns
 * empty cells into 0. Lookups only read the list that the latest Load filled.
 */
using System;
using System.Collections.Generic;

public class SystemData_TranscendenceTable  
{
    // Row
    public class Row  
    {
		public int Index;
		public int Level;
		public int LimitItemGrade;
		public int Exp;
		public int Gem;
		public int SumExp;
	};
    
    // variables
    private bool isLoaded = false;
    /// <summary>
    /// The same list instance is reused across reloads, so references from GetRowList follow every
    /// Load.
    /// </summary>
    private List<Row> rowList = new List<Row>();
    
    
    // methods
    public bool IsLoaded() { return isLoaded; } 

    public List<Row> GetRowList() { return rowList; } 

    public void Load(string csv)  
    {
        rowList.Clear();
        
        var parsed = C2TPro.CsvParser.Parse(csv);
        // Record 0 holds the column names. Data starts at record 1.
        for (int i = 1; i < parsed.Length; i++) // 1 means exclude header  
        {
            Row row = new Row();  
            {
                // An empty cell gives 0. Non-integer text or an out-of-range value makes
                // Convert.ToInt32 throw, which leaves the rows added so far in the list and
                // isLoaded unchanged.
                row.Index = string.IsNullOrEmpty(parsed[i][0]) ? 0 : Convert.ToInt32(parsed[i][0]);
				row.Level = string.IsNullOrEmpty(parsed[i][1]) ? 0 : Convert.ToInt32(parsed[i][1]);
				row.LimitItemGrade = string.IsNullOrEmpty(parsed[i][2]) ? 0 : Convert.ToInt32(parsed[i][2]);
				row.Exp = string.IsNullOrEmpty(parsed[i][3]) ? 0 : Convert.ToInt32(parsed[i][3]);
				row.Gem = string.IsNullOrEmpty(parsed[i][4]) ? 0 : Convert.ToInt32(parsed[i][4]);
				row.SumExp = string.IsNullOrEmpty(parsed[i][5]) ? 0 : Convert.ToInt32(parsed[i][5]);
            }
            rowList.Add(row);
        }
        
        isLoaded = true;
    }
	
	public int NumRows() { return rowList.Count; }

    /// <summary>
    /// Returns null for i at or past Count. For example, with 3 rows, GetAt(3) gives null. A
    /// negative i reaches the indexer and throws.
    /// </summary>
    public Row GetAt(int i)  
    {
        if (rowList.Count <= i)
            return null;	// can't find
        
        return rowList[i];
    }
    
	/// <summary>
	/// Linear scans in file order. Find_ gives the first match or null, and FindAll_ gives a new,
	/// possibly empty, list.
	/// </summary>
	public Row Find_Index(int find) { return rowList.Find(x => x.Index == find); }
	public List<Row> FindAll_Index(int find) { return rowList.FindAll(x => x.Index == find); }
	public Row Find_Level(int find) { return rowList.Find(x => x.Level == find); }
	public List<Row> FindAll_Level(int find) { return rowList.FindAll(x => x.Level == find); }
	public Row Find_LimitItemGrade(int find) { return rowList.Find(x => x.LimitItemGrade == find); }
	public List<Row> FindAll_LimitItemGrade(int find) { return rowList.FindAll(x => x.LimitItemGrade == find); }
	public Row Find_Exp(int find) { return rowList.Find(x => x.Exp == find); }
	public List<Row> FindAll_Exp(int find) { return rowList.FindAll(x => x.Exp == find); }
	public Row Find_Gem(int find) { return rowList.Find(x => x.Gem == find); }
	public List<Row> FindAll_Gem(int find) { return rowList.FindAll(x => x.Gem == find); }
	public Row Find_SumExp(int find) { return rowList.Find(x => x.SumExp == find); }
	public List<Row> FindAll_SumExp(int find) { return rowList.FindAll(x => x.SumExp == find); }
}
