/*
 * Turns item-table CSV text into a list of Row objects and answers lookups on it. Load hands the
 * text to C2TPro.CsvParser.Parse, skips the first row and maps each later row's cells by fixed
 * position into Row fields. Numeric columns become ints and the rest stay strings. IsLoaded,
 * NumRows, GetAt and GetRowList expose that list, and the Find_/FindAll_ pairs scan it linearly
 * for rows where one column equals a given value. Before Load runs, the Find methods return null
 * and the FindAll methods return an empty list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SystemData_ItemTable {
	/// <summary>
	/// Becomes true at the end of the first Load that completes; no shown code sets it back to
	/// false.
	/// </summary>
	private bool isLoaded = false;

	/// <summary>
	/// Holds the rows in CSV order with the header excluded, keeping duplicates, so each Find
	/// method returns the earliest match in this order.
	/// </summary>
	private List<Row> rowList = new List<Row>();

	/// <summary>
	/// One parsed CSV line. Each field comes from a fixed column position set in Load, from Index
	/// at column 0 to Rarity at column 41, and numeric fields hold 0 when their cell was empty.
	/// </summary>
	public class Row  {
		public int			Index	;
		public string			Name	;
		public string			Category	;
		public string			Type	;
		public string			Group;
		public string			SubGroup	;
		public int			Grade	;
		public string			BuyType	;
		public int			BuyPrice	;
		public string			SellType	;
		public int			SellPrice	;
		public int			ReforgingSkillPrice;
		public int			AddShardSlotPrice;
		public int			MaxCount	;
		public int			MaxGemSocket;
		public int			UpgradeExp	;
		public int			UpgradeIndex	;
		public int			Compose	;
		public int			ComposeIndex	;
		public int			Disassemble	;
		public int			DisassemblePrice;
		public int			DisassembleFixRewardIndex;
		public int			DisassembleFixRewardAmount;
		public int			DisassembleRandomRewardIndex	;
		public int			MinSkillCount;
		public int			MaxSkillCount;
		public int			RandomSkillIndex;
		public int			MinShardSlot;
		public int			MaxShardSlot;
		public int			LimitShardSlot;
		public int			BonusReset;
		public int			TranscendenceIndex;
		public int			TranscendenceEXP;
		public int			TranscendenceGold;
		public string			Prefab	;
		public string			Texture;
		public string			Normal;
		public string			IconName	;
		public string			Localize	;
		public string			ShopBuyIndex;
		public string			DropQuestIndex;
		public string			Rarity	;


	}

	/// <summary>
	/// Starts with an empty row list and isLoaded false until Load fills them.
	/// </summary>
	public SystemData_ItemTable () : base() {
		
	}

	public bool IsLoaded () {
		return isLoaded;
	}

	/// <summary>
	/// Returns the live backing list, not a copy, so adding or removing through it changes what
	/// NumRows, GetAt and every lookup see.
	/// </summary>
	public List<Row>	GetRowList () {
		return rowList;
	}

	/// <summary>
	/// Replaces the table's contents with the rows of csv. Every data row must have at least 42
	/// cells, or the indexing below throws IndexOutOfRangeException. A non-empty numeric cell that
	/// is not an integer throws FormatException, and one outside the int range throws
	/// OverflowException.
	/// </summary>
	public	void Load (string csv) {
		// Cleared first so that a second Load replaces the rows instead of appending to them.
		rowList.Clear ();
		string[][]	s	=	C2TPro.CsvParser.Parse (csv);
		// Starts at 1 because row 0 is taken as the header; text with only a header row yields an
		// empty list but still marks the table loaded.
		for (int i=1; i<s.Length; ++i) {
			Row	row	=	new Row ();
			// Null or empty cells become 0 instead of reaching Convert.ToInt32, which throws on an
			// empty string. For example, a cell of "12" gives 12 and a blank cell gives 0.
			row.Index	=	( !string.IsNullOrEmpty (s [i][0]) ) ? Convert.ToInt32(s[i][0]) : 0;
			// String columns get no conversion or empty check; the cell text is stored as the
			// parser returned it.
			row.Name	=	s[i][1];
			row.Category	=	s[i][2];
			row.Type	=	s[i][3];
			row.Group	=	s[i][4];
			row.SubGroup	=	s[i][5];
			row.Grade	=	( !string.IsNullOrEmpty (s [i][6]) ) ? Convert.ToInt32(s[i][6]) : 0;
			row.BuyType	=	s[i][7];
			row.BuyPrice	=	( !string.IsNullOrEmpty (s [i][8]) ) ? Convert.ToInt32(s[i][8]) : 0;
			row.SellType	=	s[i][9];
			row.SellPrice	=	( !string.IsNullOrEmpty (s [i][10]) ) ? Convert.ToInt32(s[i][10]) : 0;
			row.ReforgingSkillPrice = ( !string.IsNullOrEmpty (s [i][11]) ) ? Convert.ToInt32(s[i][11]) : 0;
			row.AddShardSlotPrice = ( !string.IsNullOrEmpty (s [i][12]) ) ? Convert.ToInt32(s[i][12]) : 0;
			row.MaxCount	=	( !string.IsNullOrEmpty (s [i][13]) ) ? Convert.ToInt32(s[i][13]) : 0;
			row.MaxGemSocket = ( !string.IsNullOrEmpty (s [i][14]) ) ? Convert.ToInt32(s[i][14]) : 0;
			row.UpgradeExp	=	( !string.IsNullOrEmpty (s [i][15]) ) ? Convert.ToInt32(s[i][15]) : 0;
			row.UpgradeIndex	=	( !string.IsNullOrEmpty (s [i][16]) ) ? Convert.ToInt32(s[i][16]) : 0;
			row.Compose	=	( !string.IsNullOrEmpty (s [i][17]) ) ? Convert.ToInt32(s[i][17]) : 0;
			row.ComposeIndex	=	( !string.IsNullOrEmpty (s [i][18]) ) ? Convert.ToInt32(s[i][18]) : 0;
			row.Disassemble	=	( !string.IsNullOrEmpty (s [i][19]) ) ? Convert.ToInt32(s[i][19]) : 0;
			row.DisassemblePrice = ( !string.IsNullOrEmpty (s [i][20]) ) ? Convert.ToInt32(s[i][20]) : 0;
			row.DisassembleFixRewardIndex = ( !string.IsNullOrEmpty (s [i][21]) ) ? Convert.ToInt32(s[i][21]) : 0;
			row.DisassembleFixRewardAmount = ( !string.IsNullOrEmpty (s [i][22]) ) ? Convert.ToInt32(s[i][22]) : 0;
			row.DisassembleRandomRewardIndex	=	( !string.IsNullOrEmpty (s [i][23]) ) ? Convert.ToInt32(s[i][23]) : 0;
			row.MinSkillCount = ( !string.IsNullOrEmpty (s [i][24]) ) ? Convert.ToInt32(s[i][24]) : 0;
			row.MaxSkillCount = ( !string.IsNullOrEmpty (s [i][25]) ) ? Convert.ToInt32(s[i][25]) : 0;
			row.RandomSkillIndex = ( !string.IsNullOrEmpty (s [i][26]) ) ? Convert.ToInt32(s[i][26]) : 0;
			row.MinShardSlot = ( !string.IsNullOrEmpty (s [i][27]) ) ? Convert.ToInt32(s[i][27]) : 0;
			row.MaxShardSlot = ( !string.IsNullOrEmpty (s [i][28]) ) ? Convert.ToInt32(s[i][28]) : 0;
			row.LimitShardSlot = ( !string.IsNullOrEmpty (s [i][29]) ) ? Convert.ToInt32(s[i][29]) : 0;
			row.BonusReset = ( !string.IsNullOrEmpty (s [i][30]) ) ? Convert.ToInt32(s[i][30]) : 0;
			row.TranscendenceIndex = ( !string.IsNullOrEmpty (s [i][31]) ) ? Convert.ToInt32(s[i][31]) : 0;
			row.TranscendenceEXP = ( !string.IsNullOrEmpty (s [i][32]) ) ? Convert.ToInt32(s[i][32]) : 0;
			row.TranscendenceGold = ( !string.IsNullOrEmpty (s [i][33]) ) ? Convert.ToInt32(s[i][33]) : 0;
			// Columns 34 to 41, including ShopBuyIndex and DropQuestIndex, are all kept as
			// strings, so lookups on them compare text rather than numbers.
			row.Prefab	=	s[i][34];
			row.Texture = s[i][35];
			row.Normal = s[i][36];
			row.IconName	=	s[i][37];
			row.Localize	=	s[i][38];
			row.ShopBuyIndex = s[i][39];
			row.DropQuestIndex = s[i][40];
			row.Rarity	=	s[i][41];
			

			rowList.Add (row);
		}
		// Set only after every row is added, so a Load that throws partway leaves this flag at its
		// prior value while rowList holds only the rows parsed before the failure.
		isLoaded =	true;
	}
	/// <summary>
	/// Counts data rows only, since the header row is never added.
	/// </summary>
	public int	NumRows () {
		return rowList.Count;
	}
	/// <summary>
	/// Returns null for an index at or past the end, but a negative index passes this check and the
	/// list indexer throws ArgumentOutOfRangeException. With 3 rows, GetAt(2) returns the last row
	/// and GetAt(3) returns null.
	/// </summary>
	public Row GetAt (int i) {
		if (rowList.Count <= i)
			return null;
		return rowList[i];
	}	
			
	/// <summary>
	/// Returns the first row in load order whose Index equals find, or null if there is none. Load
	/// does not check Index for uniqueness, so FindAll_Index can return several rows.
	/// </summary>
	public Row	Find_Index(int find) {
		return rowList.Find(x => x.Index == find);
	}
	/// <summary>
	/// Every FindAll method returns a new list on each call, empty when nothing matches, so
	/// changing that list leaves the table untouched; the Row objects inside it are still shared
	/// with the table.
	/// </summary>
	public List<Row>	FindAll_Index(int find) {
		return rowList.FindAll(x => x.Index == find);
	}
	/// <summary>
	/// String lookups use ==, an ordinal and case-sensitive comparison, so "Sword" will not match
	/// "sword" or a cell with extra spaces.
	/// </summary>
	public Row	Find_Name(string find) {
		return rowList.Find(x => x.Name == find);
	}
	public List<Row>	FindAll_Name(string find) {
		return rowList.FindAll(x => x.Name == find);
	}
	public Row	Find_Category(string find) {
		return rowList.Find(x => x.Category == find);
	}
	public List<Row>	FindAll_Category(string find) {
		return rowList.FindAll(x => x.Category == find);
	}
	public Row	Find_Type(string find) {
		return rowList.Find(x => x.Type == find);
	}
	public List<Row>	FindAll_Type(string find) {
		return rowList.FindAll(x => x.Type == find);
	}
	public Row	Find_Group(string find) {
		return rowList.Find(x => x.Group == find);
	}
	public List<Row>	FindAll_Group(string find) {
		return rowList.FindAll(x => x.Group == find);
	}
	public Row	Find_SubGroup(string find) {
		return rowList.Find(x => x.SubGroup == find);
	}
	public List<Row>	FindAll_SubGroup(string find) {
		return rowList.FindAll(x => x.SubGroup == find);
	}
	/// <summary>
	/// Integer lookups with find equal to 0 also match rows whose cell was blank, because Load
	/// stores blank numeric cells as 0.
	/// </summary>
	public Row	Find_Grade(int find) {
		return rowList.Find(x => x.Grade == find);
	}
	public List<Row>	FindAll_Grade(int find) {
		return rowList.FindAll(x => x.Grade == find);
	}
	public Row	Find_BuyType(string find) {
		return rowList.Find(x => x.BuyType == find);
	}
	public List<Row>	FindAll_BuyType(string find) {
		return rowList.FindAll(x => x.BuyType == find);
	}
	public Row	Find_BuyPrice(int find) {
		return rowList.Find(x => x.BuyPrice == find);
	}
	public List<Row>	FindAll_BuyPrice(int find) {
		return rowList.FindAll(x => x.BuyPrice == find);
	}
	public Row	Find_SellType(string find) {
		return rowList.Find(x => x.SellType == find);
	}
	public List<Row>	FindAll_SellType(string find) {
		return rowList.FindAll(x => x.SellType == find);
	}
	public Row	Find_SellPrice(int find) {
		return rowList.Find(x => x.SellPrice == find);
	}
	public List<Row>	FindAll_SellPrice(int find) {
		return rowList.FindAll(x => x.SellPrice == find);
	}
	public Row Find_ReforgingSkillPrice(int find)
	{
		return rowList.Find(x => x.ReforgingSkillPrice == find);
	}
	public List<Row>	FindAll_ReforgingSkillPrice(int find) {
		return rowList.FindAll(x => x.ReforgingSkillPrice == find);
	}
	public Row Find_AddShardSlotPrice(int find)
	{
		return rowList.Find(x => x.AddShardSlotPrice == find);
	}
	public List<Row>	FindAll_AddShardSlotPrice(int find) {
		return rowList.FindAll(x => x.AddShardSlotPrice == find);
	}
	public Row	Find_MaxCount(int find) {
		return rowList.Find(x => x.MaxCount == find);
	}
	public List<Row>	FindAll_MaxCount(int find) {
		return rowList.FindAll(x => x.MaxCount == find);
	}
	public Row Find_MaxGemSocket(int find)
	{
		return rowList.Find(x => x.MaxGemSocket == find);
	}
	public List<Row>	FindAll_MaxGemSocket(int find) {
		return rowList.FindAll(x => x.MaxGemSocket == find);
	}
	/// <summary>
	/// Each call scans every row, so the cost of a lookup grows with the number of rows in the
	/// table.
	/// </summary>
	public Row	Find_UpgradeExp(int find) {
		return rowList.Find(x => x.UpgradeExp == find);
	}
	public List<Row>	FindAll_UpgradeExp(int find) {
		return rowList.FindAll(x => x.UpgradeExp == find);
	}
	public Row	Find_UpgradeIndex(int find) {
		return rowList.Find(x => x.UpgradeIndex == find);
	}
	public List<Row>	FindAll_UpgradeIndex(int find) {
		return rowList.FindAll(x => x.UpgradeIndex == find);
	}
	public Row	Find_Compose(int find) {
		return rowList.Find(x => x.Compose == find);
	}
	public List<Row>	FindAll_Compose(int find) {
		return rowList.FindAll(x => x.Compose == find);
	}
	public Row	Find_ComposeIndex(int find) {
		return rowList.Find(x => x.ComposeIndex == find);
	}
	public List<Row>	FindAll_ComposeIndex(int find) {
		return rowList.FindAll(x => x.ComposeIndex == find);
	}
	public Row	Find_Disassemble(int find) {
		return rowList.Find(x => x.Disassemble == find);
	}
	public List<Row>	FindAll_Disassemble(int find) {
		return rowList.FindAll(x => x.Disassemble == find);
	}
	public Row Find_DisassemblePrice(int find)
	{
		return rowList.Find(x => x.DisassemblePrice == find);
	}
	public List<Row>	FindAll_DisassemblePrice(int find) {
		return rowList.FindAll(x => x.DisassemblePrice == find);
	}
	public Row Find_DisassembleFixRewardIndex(int find)
	{
		return rowList.Find(x => x.DisassembleFixRewardIndex == find);
	}
	public List<Row>	FindAll_DisassembleFixRewardIndex(int find) {
		return rowList.FindAll(x => x.DisassembleFixRewardIndex == find);
	}
	public Row Find_DisassembleFixRewardAmount(int find)
	{
		return rowList.Find(x => x.DisassembleFixRewardAmount == find);
	}
	public List<Row>	FindAll_DisassembleFixRewardAmount(int find) {
		return rowList.FindAll(x => x.DisassembleFixRewardAmount == find);
	}
	public Row	Find_DisassembleRandomRewardIndex(int find) {
		return rowList.Find(x => x.DisassembleRandomRewardIndex == find);
	}
	public List<Row>	FindAll_DisassembleRandomRewardIndex(int find) {
		return rowList.FindAll(x => x.DisassembleRandomRewardIndex == find);
	}
	public Row Find_MinSkillCount(int find)
	{
		return rowList.Find(x => x.MinSkillCount == find);
	}
	public List<Row>	FindAll_MinSkillCount(int find) {
		return rowList.FindAll(x => x.MinSkillCount == find);
	}
	public Row Find_MaxSkillCount(int find)
	{
		return rowList.Find(x => x.MaxSkillCount == find);
	}
	public List<Row>	FindAll_MaxSkillCount(int find) {
		return rowList.FindAll(x => x.MaxSkillCount == find);
	}
	public Row Find_RandomSkillIndex(int find)
	{
		return rowList.Find(x => x.RandomSkillIndex == find);
	}
	public List<Row>	FindAll_RandomSkillIndex(int find) {
		return rowList.FindAll(x => x.RandomSkillIndex == find);
	}
	public Row Find_MinShardSlot(int find)
	{
		return rowList.Find(x => x.MinShardSlot == find);
	}
	public List<Row>	FindAll_MinShardSlot(int find) {
		return rowList.FindAll(x => x.MinShardSlot == find);
	}
	public Row Find_MaxShardSlot(int find)
	{
		return rowList.Find(x => x.MaxShardSlot == find);
	}
	public List<Row>	FindAll_MaxShardSlot(int find) {
		return rowList.FindAll(x => x.MaxShardSlot == find);
	}
	public Row Find_LimitShardSlot(int find)
	{
		return rowList.Find(x => x.LimitShardSlot == find);
	}
	public List<Row>	FindAll_LimitShardSlot(int find) {
		return rowList.FindAll(x => x.LimitShardSlot == find);
	}
	public Row Find_BonusReset(int find)
	{
		return rowList.Find(x => x.BonusReset == find);
	}
	public List<Row>	FindAll_BonusReset(int find) {
		return rowList.FindAll(x => x.BonusReset == find);
	}
	public Row Find_TranscendenceIndex(int find)
	{
		return rowList.Find(x => x.TranscendenceIndex == find);
	}
	public List<Row>	FindAll_TranscendenceIndex(int find) {
		return rowList.FindAll(x => x.TranscendenceIndex == find);
	}
	public Row Find_TranscendenceEXP(int find)
	{
		return rowList.Find(x => x.TranscendenceEXP == find);
	}
	public List<Row>	FindAll_TranscendenceEXP(int find) {
		return rowList.FindAll(x => x.TranscendenceEXP == find);
	}
	public Row Find_TranscendenceGold(int find)
	{
		return rowList.Find(x => x.TranscendenceGold == find);
	}
	public List<Row>	FindAll_TranscendenceGold(int find) {
		return rowList.FindAll(x => x.TranscendenceGold == find);
	}
	public Row	Find_Prefab(string find) {
		return rowList.Find(x => x.Prefab == find);
	}
	public List<Row>	FindAll_Prefab(string find) {
		return rowList.FindAll(x => x.Prefab == find);
	}
	public Row	Find_Texture(string find) {
		return rowList.Find(x => x.Texture == find);
	}
	public List<Row>	FindAll_Texture(string find) {
		return rowList.FindAll(x => x.Texture == find);
	}
	public Row	Find_Normal(string find) {
		return rowList.Find(x => x.Normal == find);
	}
	public List<Row>	FindAll_Normal(string find) {
		return rowList.FindAll(x => x.Normal == find);
	}
	public Row	Find_IconName(string find) {
		return rowList.Find(x => x.IconName == find);
	}
	public List<Row>	FindAll_IconName(string find) {
		return rowList.FindAll(x => x.IconName == find);
	}
	public Row	Find_Localize(string find) {
		return rowList.Find(x => x.Localize == find);
	}
	public List<Row>	FindAll_Localize(string find) {
		return rowList.FindAll(x => x.Localize == find);
	}
	/// <summary>
	/// ShopBuyIndex is text, so Find_ShopBuyIndex("5") matches only a cell stored exactly as "5"
	/// and not one stored as "05".
	/// </summary>
	public Row	Find_ShopBuyIndex(string find) {
		return rowList.Find(x => x.ShopBuyIndex == find);
	}
	public List<Row>	FindAll_ShopBuyIndex(string find) {
		return rowList.FindAll(x => x.ShopBuyIndex == find);
	}
	public Row	Find_DropQuestIndex(string find) {
		return rowList.Find(x => x.DropQuestIndex == find);
	}
	public List<Row>	FindAll_DropQuestIndex(string find) {
		return rowList.FindAll(x => x.DropQuestIndex == find);
	}
	/// <summary>
	/// The last lookup pair reads column 41 and, like the others, returns null or an empty list
	/// before Load has run.
	/// </summary>
	public Row	Find_Rarity(string find) {
		return rowList.Find(x => x.Rarity == find);
	}
	public List<Row>	FindAll_Rarity(string find) {
		return rowList.FindAll(x => x.Rarity == find);
	}
}
