/// <summary>
/// Holds the premium shop table in memory. Load parses CSV text and skips the header row. It turns
/// each later row into a Row by fixed column position and appends it to one shared list, then marks
/// the table loaded. NumRows, GetAt, GetRowList and every Find method read that same list, so calls
/// made before Load, or while a reload is running, see an empty or partial table. Each Find_ and
/// FindAll_ pair scans linearly for exact equality on one field: the first returns the earliest
/// match or null, and the second returns a new list of all matches.
/// </summary>
public class SystemData_PremiumShopTable {
    /// <summary>
    /// One parsed line of the CSV. Numeric fields fall back to 0 when their cell is empty, and text
    /// fields keep the cell exactly as the parser returned it.
    /// </summary>
    public class Row {
        public int Index;
        public string Name;
        public string BuyType;
        public int BuyIndex;
        public float BuyPrice;
        public string Category;
        public string SubCategory;
        public int InvenType;
        public int LimitBuyCount;
        public string RewardType;
        public int RewardAmount;
        public int DailyRewardAmount;
        public int RewardIndex;
        public string BuffType;
        public int BoxDropIndex;
        public int BoxDropCount;
        public string IconName;
        public string Promotion;
        public string Preview;
        public string DiscountType;
        public int Discount;
        /// <summary>
        /// Kept as raw text with no date parsing here, so lookups on it compare the strings
        /// exactly.
        /// </summary>
        public string SaleStartDate;
        public string SaleEndDate;
        public int FreeTimer;
        public int MustBuyIndex;
        public int StartBuyExp;
        public int EndBuyExp;
        public int Mileage;
        public int Sell;
    }
    /// <summary>
    /// Set only at the end of a Load that finishes and never cleared, so it stays true even if a
    /// later Load throws partway.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Shared backing list that Load clears and refills in place, so references obtained earlier
    /// through GetRowList see the new rows.
    /// </summary>
    private System.Collections.Generic.List<Row> rowList = new System.Collections.Generic.List<Row>();
    public bool IsLoaded() {
        return isLoaded;
    }
    /// <summary>
    /// Returns the live list, not a copy, so adding or removing through it changes what NumRows,
    /// GetAt and every Find method see.
    /// </summary>
    public System.Collections.Generic.List<Row> GetRowList() {
        return rowList;
    }
    /// <summary>
    /// Expects at least 29 columns per data row. A shorter row throws IndexOutOfRangeException, a
    /// non-numeric cell in a numeric column throws FormatException, and a value beyond the int
    /// range throws OverflowException.
    /// </summary>
    public void Load(string csv) {
        // Clearing first makes a reload replace rows instead of appending to them. If a later row
        // then fails to convert, the rows added before the failure remain in the list.
        rowList.Clear();
        string[][] data = C2TPro.CsvParser.Parse(csv);
        // Starts at 1 to skip row 0, the header. Input that yields only a header row, or no rows,
        // leaves the list empty but still sets isLoaded.
        for (int i = 1;i < data.Length;i++) {
            Row row = new Row();
            {
                // Empty or null cells become 0, so a blank Index cell and a literal "0" load
                // identically. For example, a cell "1001" gives 1001 and "" gives 0.
                row.Index = !string.IsNullOrEmpty(data[i][0]) ? System.Convert.ToInt32(data[i][0]) : 0;
            }
            {
                // Text cells are stored as-is with no trimming or emptiness check, unlike the
                // numeric columns.
                row.Name = data[i][1];
            }
            {
                row.BuyType = data[i][2];
            }
            {
                row.BuyIndex = !string.IsNullOrEmpty(data[i][3]) ? System.Convert.ToInt32(data[i][3]) : 0;
            }
            {
                // Uses the invariant culture so a cell like "4.99" parses as 4.99 whatever the
                // device locale, where a comma-decimal culture would misread it. The int columns
                // use Convert's current-culture default instead.
                row.BuyPrice = !string.IsNullOrEmpty(data[i][4]) ? System.Convert.ToSingle(data[i][4], System.Globalization.CultureInfo.InvariantCulture) : 0.0f;
            }
            {
                row.Category = data[i][5];
            }
            {
                row.SubCategory = data[i][6];
            }
            {
                row.InvenType = !string.IsNullOrEmpty(data[i][7]) ? System.Convert.ToInt32(data[i][7]) : 0;
            }
            {
                row.LimitBuyCount = !string.IsNullOrEmpty(data[i][8]) ? System.Convert.ToInt32(data[i][8]) : 0;
            }
            {
                row.RewardType = data[i][9];
            }
            {
                row.RewardAmount = !string.IsNullOrEmpty(data[i][10]) ? System.Convert.ToInt32(data[i][10]) : 0;
            }
            {
                row.DailyRewardAmount = !string.IsNullOrEmpty(data[i][11]) ? System.Convert.ToInt32(data[i][11]) : 0;
            }
            {
                row.RewardIndex = !string.IsNullOrEmpty(data[i][12]) ? System.Convert.ToInt32(data[i][12]) : 0;
            }
            {
                row.BuffType = data[i][13];
            }
            {
                row.BoxDropIndex = !string.IsNullOrEmpty(data[i][14]) ? System.Convert.ToInt32(data[i][14]) : 0;
            }
            {
                row.BoxDropCount = !string.IsNullOrEmpty(data[i][15]) ? System.Convert.ToInt32(data[i][15]) : 0;
            }
            {
                row.IconName = data[i][16];
            }
            {
                row.Promotion = data[i][17];
            }
            {
                row.Preview = data[i][18];
            }
            {
                row.DiscountType = data[i][19];
            }
            {
                row.Discount = !string.IsNullOrEmpty(data[i][20]) ? System.Convert.ToInt32(data[i][20]) : 0;
            }
            {
                row.SaleStartDate = data[i][21];
            }
            {
                row.SaleEndDate = data[i][22];
            }
            {
                row.FreeTimer = !string.IsNullOrEmpty(data[i][23]) ? System.Convert.ToInt32(data[i][23]) : 0;
            }
            {
                row.MustBuyIndex = !string.IsNullOrEmpty(data[i][24]) ? System.Convert.ToInt32(data[i][24]) : 0;
            }
            {
                row.StartBuyExp = !string.IsNullOrEmpty(data[i][25]) ? System.Convert.ToInt32(data[i][25]) : 0;
            }
            {
                row.EndBuyExp = !string.IsNullOrEmpty(data[i][26]) ? System.Convert.ToInt32(data[i][26]) : 0;
            }
            {
                row.Mileage = !string.IsNullOrEmpty(data[i][27]) ? System.Convert.ToInt32(data[i][27]) : 0;
            }
            {
                row.Sell = !string.IsNullOrEmpty(data[i][28]) ? System.Convert.ToInt32(data[i][28]) : 0;
            }
            // Rows are kept in file order, which decides which match each Find_ method returns
            // first.
            rowList.Add(row);
        }
        // Reached only when every row converted without throwing.
        isLoaded = true;
    }
    public int NumRows() {
        return rowList.Count;
    }
    /// <summary>
    /// Returns null for any index at or past the end, such as GetAt(3) on a three-row table. A
    /// negative index is not checked here and makes the list indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Row GetAt(int i) {
        if (rowList.Count <= i)
            return null;
        else
            return rowList[i];
    }
    /// <summary>
    /// Linear scan that returns the first row in file order whose Index equals find, or null.
    /// Duplicates after the first are reachable only through FindAll_Index.
    /// </summary>
    public Row Find_Index(int find) {
        return rowList.Find((x) => { return x.Index == find; });
    }
    /// <summary>
    /// Returns a new list, empty when nothing matches, so callers may reorder or shrink it freely,
    /// though the Row objects inside are the table's own.
    /// </summary>
    public System.Collections.Generic.List<Row> FindAll_Index(int find) {
        return rowList.FindAll((x) => { return x.Index == find; });
    }
    /// <summary>
    /// String lookups use ordinal, case-sensitive equality, so "Sword" does not match "sword" and
    /// surrounding spaces count.
    /// </summary>
    public Row Find_Name(string find) {
        return rowList.Find((x) => { return x.Name == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Name(string find) {
        return rowList.FindAll((x) => { return x.Name == find; });
    }
    public Row Find_BuyType(string find) {
        return rowList.Find((x) => { return x.BuyType == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BuyType(string find) {
        return rowList.FindAll((x) => { return x.BuyType == find; });
    }
    public Row Find_BuyIndex(int find) {
        return rowList.Find((x) => { return x.BuyIndex == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BuyIndex(int find) {
        return rowList.FindAll((x) => { return x.BuyIndex == find; });
    }
    /// <summary>
    /// Compares floats exactly. A value parsed from the same text as the cell matches, but a
    /// computed value such as 0.1f + 0.2f may not equal a stored 0.3.
    /// </summary>
    public Row Find_BuyPrice(float find) {
        return rowList.Find((x) => { return x.BuyPrice == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BuyPrice(float find) {
        return rowList.FindAll((x) => { return x.BuyPrice == find; });
    }
    public Row Find_Category(string find) {
        return rowList.Find((x) => { return x.Category == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Category(string find) {
        return rowList.FindAll((x) => { return x.Category == find; });
    }
    public Row Find_SubCategory(string find) {
        return rowList.Find((x) => { return x.SubCategory == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_SubCategory(string find) {
        return rowList.FindAll((x) => { return x.SubCategory == find; });
    }
    public Row Find_InvenType(int find) {
        return rowList.Find((x) => { return x.InvenType == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_InvenType(int find) {
        return rowList.FindAll((x) => { return x.InvenType == find; });
    }
    public Row Find_LimitBuyCount(int find) {
        return rowList.Find((x) => { return x.LimitBuyCount == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_LimitBuyCount(int find) {
        return rowList.FindAll((x) => { return x.LimitBuyCount == find; });
    }
    public Row Find_RewardType(string find) {
        return rowList.Find((x) => { return x.RewardType == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_RewardType(string find) {
        return rowList.FindAll((x) => { return x.RewardType == find; });
    }
    public Row Find_RewardAmount(int find) {
        return rowList.Find((x) => { return x.RewardAmount == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_RewardAmount(int find) {
        return rowList.FindAll((x) => { return x.RewardAmount == find; });
    }
    public Row Find_DailyRewardAmount(int find) {
        return rowList.Find((x) => { return x.DailyRewardAmount == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_DailyRewardAmount(int find) {
        return rowList.FindAll((x) => { return x.DailyRewardAmount == find; });
    }
    public Row Find_RewardIndex(int find) {
        return rowList.Find((x) => { return x.RewardIndex == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_RewardIndex(int find) {
        return rowList.FindAll((x) => { return x.RewardIndex == find; });
    }
    public Row Find_BuffType(string find) {
        return rowList.Find((x) => { return x.BuffType == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BuffType(string find) {
        return rowList.FindAll((x) => { return x.BuffType == find; });
    }
    public Row Find_BoxDropIndex(int find) {
        return rowList.Find((x) => { return x.BoxDropIndex == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BoxDropIndex(int find) {
        return rowList.FindAll((x) => { return x.BoxDropIndex == find; });
    }
    public Row Find_BoxDropCount(int find) {
        return rowList.Find((x) => { return x.BoxDropCount == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_BoxDropCount(int find) {
        return rowList.FindAll((x) => { return x.BoxDropCount == find; });
    }
    public Row Find_IconName(string find) {
        return rowList.Find((x) => { return x.IconName == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_IconName(string find) {
        return rowList.FindAll((x) => { return x.IconName == find; });
    }
    public Row Find_Promotion(string find) {
        return rowList.Find((x) => { return x.Promotion == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Promotion(string find) {
        return rowList.FindAll((x) => { return x.Promotion == find; });
    }
    public Row Find_Preview(string find) {
        return rowList.Find((x) => { return x.Preview == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Preview(string find) {
        return rowList.FindAll((x) => { return x.Preview == find; });
    }
    public Row Find_DiscountType(string find) {
        return rowList.Find((x) => { return x.DiscountType == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_DiscountType(string find) {
        return rowList.FindAll((x) => { return x.DiscountType == find; });
    }
    public Row Find_Discount(int find) {
        return rowList.Find((x) => { return x.Discount == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Discount(int find) {
        return rowList.FindAll((x) => { return x.Discount == find; });
    }
    /// <summary>
    /// Matches the raw date text character for character, so two differently formatted spellings of
    /// the same day are different keys.
    /// </summary>
    public Row Find_SaleStartDate(string find) {
        return rowList.Find((x) => { return x.SaleStartDate == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_SaleStartDate(string find) {
        return rowList.FindAll((x) => { return x.SaleStartDate == find; });
    }
    public Row Find_SaleEndDate(string find) {
        return rowList.Find((x) => { return x.SaleEndDate == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_SaleEndDate(string find) {
        return rowList.FindAll((x) => { return x.SaleEndDate == find; });
    }
    public Row Find_FreeTimer(int find) {
        return rowList.Find((x) => { return x.FreeTimer == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_FreeTimer(int find) {
        return rowList.FindAll((x) => { return x.FreeTimer == find; });
    }
    public Row Find_MustBuyIndex(int find) {
        return rowList.Find((x) => { return x.MustBuyIndex == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_MustBuyIndex(int find) {
        return rowList.FindAll((x) => { return x.MustBuyIndex == find; });
    }
    public Row Find_StartBuyExp(int find) {
        return rowList.Find((x) => { return x.StartBuyExp == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_StartBuyExp(int find) {
        return rowList.FindAll((x) => { return x.StartBuyExp == find; });
    }
    public Row Find_EndBuyExp(int find) {
        return rowList.Find((x) => { return x.EndBuyExp == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_EndBuyExp(int find) {
        return rowList.FindAll((x) => { return x.EndBuyExp == find; });
    }
    public Row Find_Mileage(int find) {
        return rowList.Find((x) => { return x.Mileage == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Mileage(int find) {
        return rowList.FindAll((x) => { return x.Mileage == find; });
    }
    /// <summary>
    /// Follows the same first-match rule as the other Find_ methods. Sell is the last parsed
    /// column, read from index 28.
    /// </summary>
    public Row Find_Sell(int find) {
        return rowList.Find((x) => { return x.Sell == find; });
    }
    public System.Collections.Generic.List<Row> FindAll_Sell(int find) {
        return rowList.FindAll((x) => { return x.Sell == find; });
    }
}
