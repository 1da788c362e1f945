/*
 * Loads preset slot rows from CSV text into an in-memory list, skipping the header row and reading
 * column 0 as Num and column 1 as GoldPrice, with empty cells becoming 0. Load clears and refills
 * the one list that GetRowList, GetAt, NumRows and the Find methods all read. It sets isLoaded
 * only after every row converts.
 */
namespace Ire {
public class SystemData_PresetSlotTable {
    public class Row {
        public int Num;
        public int GoldPrice;
    }
    private bool isLoaded;
    private System.Collections.Generic.List<Row> rowList = new System.Collections.Generic.List<Row>();
    public bool IsLoaded() {
        return isLoaded;
    }
    public System.Collections.Generic.List<Row> GetRowList() {
        return rowList;
    }
    public void Load(string csv) {
        rowList.Clear();
        string[][] data = C2TPro.CsvParser.Parse(csv);
        for (int i = 1;i < data.Length;i++) {
            Row row = new Row();
            {
                row.Num = !string.IsNullOrEmpty(data[i][0]) ? System.Convert.ToInt32(data[i][0]) : 0;
            }
            {
                row.GoldPrice = !string.IsNullOrEmpty(data[i][1]) ? System.Convert.ToInt32(data[i][1]) : 0;
            }
            rowList.Add(row);
        }
        isLoaded = true;
    }
    public int NumRows() {
        return rowList.Count;
    }
    /// <summary>
    /// Returns null at or past the end, such as index 2 of a two-row table, but does not guard
    /// negative indexes, which throw from the list indexer.
    /// </summary>
    public Row GetAt(int i) {
        if (rowList.Count <= i)
            return null;
        else
            return rowList[i];
    }
    public Row Find_Num(int find) {
        return rowList.Find((x) => { return x.Num == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Num(int find) {
        return rowList.FindAll((x) => { return x.Num == find; });
    }
    public Row Find_GoldPrice(int find) {
        return rowList.Find((x) => { return x.GoldPrice == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_GoldPrice(int find) {
        return rowList.FindAll((x) => { return x.GoldPrice == find; });
    }
}
}
