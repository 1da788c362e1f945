/*
 * Holds the rows of a player table read from CSV text and answers lookups on them. Load is the
 * only writer. It empties rowList, parses the text through C2TPro.CsvParser, turns every line
 * after the first into a Row, and then sets isLoaded. Every other method only reads rowList,
 * either by position through GetAt or by scanning for an exact match on one column through a Find_
 * or FindAll_ pair. Call Load before the lookups. Until then the list is empty, so each Find_
 * returns null and each FindAll_ returns an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SystemData_PlayerTable
{
    /// <summary>
    /// Set to true at the end of a Load that finishes and never reset to false. If a later Load
    /// throws, this still reads true while rowList holds only the rows added before the failure.
    /// </summary>
    private bool                    isLoaded;

    /// <summary>
    /// Created once and reused. Load clears this same instance instead of replacing it, so a list
    /// obtained earlier from GetRowList also shows the reloaded rows.
    /// </summary>
    private List<Row>               rowList = new List<Row>();

    public bool IsLoaded()
    {
        return isLoaded;
    }

    /// <summary>
    /// Hands out the live list, not a copy, so adding or removing rows through it changes what
    /// every lookup below sees.
    /// </summary>
    public List<Row> GetRowList()
    {
        return rowList;
    }

    /// <summary>
    /// Replaces the whole table with the rows in csv, keeping them in the order they appear in the
    /// text.
    /// </summary>
    public void Load(string csv)
    {
        rowList.Clear();
        
        // Each inner array is one parsed line. Its cells are read by fixed column position, 0
        // through 20, in the same order as the Row fields.
        string[][] parse = C2TPro.CsvParser.Parse(csv);

        // Starting at 1 skips the first parsed line, so that line never becomes a Row. A text with
        // only that line leaves the table empty but still marks it loaded.
        for(int i=1; i<parse.Length; ++i)
        {
            Row row = new Row();
            // Numeric columns share one pattern: an empty cell becomes 0, and any other cell goes
            // through Convert.ToInt32, so "25" gives 25 and "" gives 0. Text that is not a whole
            // number, or is outside the int range, throws and ends Load partway, with the earlier
            // rows already added. A line with fewer than 21 cells throws at the first missing
            // index.
            row.Level                                   = string.IsNullOrEmpty(parse[i][0])   == false   ? Convert.ToInt32(parse[i][0])    : 0;
            // Both experience columns are stored as the raw cell text, not converted. An empty
            // cell stays an empty string, and lookups on these columns compare text exactly.
            row.Start_Exp                               = parse[i][1];
            row.End_Exp                                 = parse[i][2];
            row.Max_HP                                  = string.IsNullOrEmpty(parse[i][3])   == false   ? Convert.ToInt32(parse[i][3])    : 0;
            row.Max_ST                                  = string.IsNullOrEmpty(parse[i][4])   == false   ? Convert.ToInt32(parse[i][4])    : 0;
            row.Max_ST_Recover                          = string.IsNullOrEmpty(parse[i][5])   == false   ? Convert.ToInt32(parse[i][5])    : 0;
            row.StunResist                              = string.IsNullOrEmpty(parse[i][6])   == false   ? Convert.ToInt32(parse[i][6])    : 0;
            row.WeakResist                              = string.IsNullOrEmpty(parse[i][7])   == false   ? Convert.ToInt32(parse[i][7])    : 0;
            row.PoisonResist                            = string.IsNullOrEmpty(parse[i][8])   == false   ? Convert.ToInt32(parse[i][8])    : 0;
            row.ExplosionResist                         = string.IsNullOrEmpty(parse[i][9])   == false   ? Convert.ToInt32(parse[i][9])    : 0;
            row.Force                                   = string.IsNullOrEmpty(parse[i][10])  == false   ? Convert.ToInt32(parse[i][10])    : 0;
            row.Stabililty                              = string.IsNullOrEmpty(parse[i][11])  == false   ? Convert.ToInt32(parse[i][11])    : 0;
            row.DecStabililty                           = string.IsNullOrEmpty(parse[i][12])  == false   ? Convert.ToInt32(parse[i][12])    : 0;
            row.RoomMinLevel                            = string.IsNullOrEmpty(parse[i][13])  == false   ? Convert.ToInt32(parse[i][13])    : 0;
            row.RoomMaxLevel                            = string.IsNullOrEmpty(parse[i][14])  == false   ? Convert.ToInt32(parse[i][14])    : 0;
            row.QuickMinLevel                           = string.IsNullOrEmpty(parse[i][15])  == false   ? Convert.ToInt32(parse[i][15])    : 0;
            row.QuickMaxLevel                           = string.IsNullOrEmpty(parse[i][16])  == false   ? Convert.ToInt32(parse[i][16])    : 0;
            row.GuildMember_LevelupExpSupport           = string.IsNullOrEmpty(parse[i][17])  == false   ? Convert.ToInt32(parse[i][17])    : 0;
            row.GuildMember_LevelupGoldSupport          = string.IsNullOrEmpty(parse[i][18])  == false   ? Convert.ToInt32(parse[i][18])    : 0;
            row.GuildMember_LevelupContribution         = string.IsNullOrEmpty(parse[i][19])  == false   ? Convert.ToInt32(parse[i][19])    : 0;
            row.GuildMember_LevelupGuildCoin            = string.IsNullOrEmpty(parse[i][20])  == false   ? Convert.ToInt32(parse[i][20])    : 0;
            rowList.Add(row);
        }

        // Reached only when every line converted without an exception.
        isLoaded = true;
    }

    public int NumRows()
    {
        return rowList.Count;
    }

    /// <summary>
    /// Returns null for an index at or past the end instead of throwing. A negative index is not
    /// caught here and makes the List indexer throw.
    /// </summary>
    public Row GetAt(int i)
    { 
        if(rowList.Count <= i)
            return null;  
        return rowList[i];
    }

    /// <summary>
    /// Each Find_ method scans rowList from the start and returns the first Row whose column equals
    /// find, or null if none does. When values are duplicated, only the earliest row is returned.
    /// </summary>
    public Row Find_Level(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Level == find; });
    }
    /// <summary>
    /// Each FindAll_ method returns a new list of every matching Row in table order, empty rather
    /// than null when nothing matches. The Row objects themselves are shared with rowList.
    /// </summary>
    public List<Row> FindAll_Level(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Level == find; });
    }

    /// <summary>
    /// Compares with string ==, which is ordinal and case-sensitive, so "100" does not match " 100"
    /// or "0100".
    /// </summary>
    public Row Find_Start_Exp(string find)
    {
        return rowList.Find(delegate (Row x) { return x.Start_Exp == find; });
    }
    public List<Row> FindAll_Start_Exp(string find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Start_Exp == find; });
    }

    public Row Find_End_Exp(string find)
    {
        return rowList.Find(delegate (Row x) { return x.End_Exp == find; });
    }
    public List<Row> FindAll_End_Exp(string find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.End_Exp == find; });
    }

    public Row Find_Max_HP(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Max_HP == find; });
    }
    public List<Row> FindAll_Max_HP(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Max_HP == find; });
    }

    public Row Find_Max_ST(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Max_ST == find; });
    }
    public List<Row> FindAll_Max_ST(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Max_ST == find; });
    }

    public Row Find_Max_ST_Recover(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Max_ST_Recover == find; });
    }
    public List<Row> FindAll_Max_ST_Recover(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Max_ST_Recover == find; });
    }

    public Row Find_StunResist(int find)
    {
        return rowList.Find(delegate (Row x) { return x.StunResist == find; });
    }
    public List<Row> FindAll_StunResist(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.StunResist == find; });
    }

    public Row Find_WeakResist(int find)
    {
        return rowList.Find(delegate (Row x) { return x.WeakResist == find; });
    }
    public List<Row> FindAll_WeakResist(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.WeakResist == find; });
    }

    public Row Find_PoisonResist(int find)
    {
        return rowList.Find(delegate (Row x) { return x.PoisonResist == find; });
    }
    public List<Row> FindAll_PoisonResist(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.PoisonResist == find; });
    }

    public Row Find_ExplosionResist(int find)
    {
        return rowList.Find(delegate (Row x) { return x.ExplosionResist == find; });
    }
    public List<Row> FindAll_ExplosionResist(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.ExplosionResist == find; });
    }

    public Row Find_Force(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Force == find; });
    }
    public List<Row> FindAll_Force(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Force == find; });
    }

    public Row Find_Stabililty(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Stabililty == find; });
    }
    public List<Row> FindAll_Stabililty(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Stabililty == find; });
    }

    public Row Find_DecStabililty(int find)
    {
        return rowList.Find(delegate (Row x) { return x.DecStabililty == find; });
    }
    public List<Row> FindAll_DecStabililty(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.DecStabililty == find; });
    }

    public Row Find_RoomMinLevel(int find)
    {
        return rowList.Find(delegate (Row x) { return x.RoomMinLevel == find; });
    }
    public List<Row> FindAll_RoomMinLevel(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.RoomMinLevel == find; });
    }

    public Row Find_RoomMaxLevel(int find)
    {
        return rowList.Find(delegate (Row x) { return x.RoomMaxLevel == find; });
    }
    public List<Row> FindAll_RoomMaxLevel(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.RoomMaxLevel == find; });
    }

    public Row Find_QuickMinLevel(int find)
    {
        return rowList.Find(delegate (Row x) { return x.QuickMinLevel == find; });
    }
    public List<Row> FindAll_QuickMinLevel(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.QuickMinLevel == find; });
    }

    public Row Find_QuickMaxLevel(int find)
    {
        return rowList.Find(delegate (Row x) { return x.QuickMaxLevel == find; });
    }
    public List<Row> FindAll_QuickMaxLevel(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.QuickMaxLevel == find; });
    }

    public Row Find_GuildMember_LevelupExpSupport(int find)
    {
        return rowList.Find(delegate (Row x) { return x.GuildMember_LevelupExpSupport == find; });
    }
    public List<Row> FindAll_GuildMember_LevelupExpSupport(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.GuildMember_LevelupExpSupport == find; });
    }

    public Row Find_GuildMember_LevelupGoldSupport(int find)
    {
        return rowList.Find(delegate (Row x) { return x.GuildMember_LevelupGoldSupport == find; });
    }
    public List<Row> FindAll_GuildMember_LevelupGoldSupport(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.GuildMember_LevelupGoldSupport == find; });
    }

    public Row Find_GuildMember_LevelupContribution(int find)
    {
        return rowList.Find(delegate (Row x) { return x.GuildMember_LevelupContribution == find; });
    }
    public List<Row> FindAll_GuildMember_LevelupContribution(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.GuildMember_LevelupContribution == find; });
    }

    public Row Find_GuildMember_LevelupGuildCoin(int find)
    {
        return rowList.Find(delegate (Row x) { return x.GuildMember_LevelupGuildCoin == find; });
    }
    public List<Row> FindAll_GuildMember_LevelupGuildCoin(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.GuildMember_LevelupGuildCoin == find; });
    }

    /// <summary>
    /// One line of the table. Its fields are public and mutable, and their order mirrors the column
    /// positions Load reads.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Level need not be unique or sorted. Find_Level simply returns the first matching row in
        /// list order.
        /// </summary>
        public int                          Level;
        public string                       Start_Exp;
        public string                       End_Exp;
        public int                          Max_HP;
        public int                          Max_ST;
        public int                          Max_ST_Recover;
        public int                          StunResist;
        public int                          WeakResist;
        public int                          PoisonResist;
        public int                          ExplosionResist;
        public int                          Force;
        public int                          Stabililty;
        public int                          DecStabililty;
        public int                          RoomMinLevel;
        public int                          RoomMaxLevel;
        public int                          QuickMinLevel;
        public int                          QuickMaxLevel;
        public int                          GuildMember_LevelupExpSupport;
        public int                          GuildMember_LevelupGoldSupport;
        public int                          GuildMember_LevelupContribution;
        public int                          GuildMember_LevelupGuildCoin;
    }
}
