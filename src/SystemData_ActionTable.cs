/*
 * Parses the action CSV text into an in-memory list of Row objects and answers lookups over it.
 * Load must run before any query; it replaces the list, skips the header line and turns blank
 * numeric cells into zero. Every Find_ method returns the first row, in file order, whose column
 * equals the argument, or null. Every FindAll_ method returns a new list of all such rows, which
 * is empty when none match.
 */
using System;
using System.Collections.Generic;

namespace Ire
{
    public class SystemData_ActionTable
    {
        /// <summary>
        /// Becomes true only once Load finishes every row, and no method resets it.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Shared by every query. Rows keep CSV order, so Find_ results favour earlier lines.
        /// </summary>
        private List<Row> rowList = new List<Row>();
        /// <summary>
        /// One parsed CSV line. Text columns stay as raw strings and numeric columns hold integers,
        /// so columns such as Aim and Stick arrive as whatever integer the cell holds, or 0.
        /// </summary>
        public class Row
        {
            public string Key;
            public string Name;
            public string ProjectileName;
            public string Target;
            public string Type;
            public int Angle;
            public int Distance;
            public int Speed;
            public int HoldTime;
            public int NumDot;
            public int Aim;
            public int Stick;
            public string NextAction;
            public string EffectName;
            public string AffectName;
        }
        public bool IsLoaded()
        {
            return isLoaded;
        }
        /// <summary>
        /// Returns the live list itself, so changes made by a caller show up in every later query.
        /// </summary>
        public List<Row> GetRowList()
        {
            return rowList;
        }
        public void Load(string csv)
        {
            // Clearing first makes a second Load replace the earlier rows rather than append to
            // them.
            rowList.Clear();
            string[][] rows = C2TPro.CsvParser.Parse(csv);
            // Starts at 1 because the first parsed line is the header. Each data line must have at
            // least 15 cells, indexed 0 to 14.
            for (int r = 1; r < rows.Length; ++r) {
            
                Row	row = new Row();
                row.Key = rows[r][0];
                row.Name = rows[r][1];
                row.ProjectileName = rows[r][2];
                row.Target = rows[r][3];
                row.Type = rows[r][4];
                // Null or empty cells become 0, and other text goes through Convert.ToInt32. A
                // cell "45" gives 45, while a non-integer such as "4.5" throws FormatException and
                // ends Load before isLoaded is set.
                row.Angle = string.IsNullOrEmpty(rows[r][5])?0:Convert.ToInt32(rows[r][5]);
                row.Distance = string.IsNullOrEmpty(rows[r][6])?0:Convert.ToInt32(rows[r][6]);
                row.Speed = string.IsNullOrEmpty(rows[r][7])?0:Convert.ToInt32(rows[r][7]);
                row.HoldTime = string.IsNullOrEmpty(rows[r][8])?0:Convert.ToInt32(rows[r][8]);
                row.NumDot = string.IsNullOrEmpty(rows[r][9])?0:Convert.ToInt32(rows[r][9]);
                row.Aim = string.IsNullOrEmpty(rows[r][10])?0:Convert.ToInt32(rows[r][10]);
                row.Stick = string.IsNullOrEmpty(rows[r][11])?0:Convert.ToInt32(rows[r][11]);
                row.NextAction = rows[r][12];
                row.EffectName = rows[r][13];
                row.AffectName = rows[r][14];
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
            // Only the upper bound is checked: with 3 rows, i = 3 returns null instead of
            // throwing.
            if ((rowList.Count <= i)==true) {
                return null;
            }
            return rowList[i];
        }
        /// <summary>
        /// String columns compare with ==, which is ordinal and case-sensitive, so "Slash" does not
        /// match "slash".
        /// </summary>
        public Row Find_Key(string find)
        {
            return rowList.Find(r => r.Key == find);
        }
        public List<Row> FindAll_Key(string find)
        {
            return rowList.FindAll(r => r.Key == find);
        }
        public Row Find_Name(string find)
        {
            return rowList.Find(r => r.Name == find);
        }
        public List<Row> FindAll_Name(string find)
        {
            return rowList.FindAll(r => r.Name == find);
        }
        public Row Find_ProjectileName(string find)
        {
            return rowList.Find(r => r.ProjectileName == find);
        }
        public List<Row> FindAll_ProjectileName(string find)
        {
            return rowList.FindAll(r => r.ProjectileName == find);
        }
        public Row Find_Target(string find)
        {
            return rowList.Find(r => r.Target == find);
        }
        public List<Row> FindAll_Target(string find)
        {
            return rowList.FindAll(r => r.Target == find);
        }
        public Row Find_Type(string find)
        {
            return rowList.Find(r => r.Type == find);
        }
        public List<Row> FindAll_Type(string find)
        {
            return rowList.FindAll(r => r.Type == find);
        }
        /// <summary>
        /// Integer lookups match the parsed value, so a row whose Angle cell was blank is found by
        /// 0.
        /// </summary>
        public Row Find_Angle(int find)
        {
            return rowList.Find(r => r.Angle == find);
        }
        public List<Row> FindAll_Angle(int find)
        {
            return rowList.FindAll(r => r.Angle == find);
        }
        public Row Find_Distance(int find)
        {
            return rowList.Find(r => r.Distance == find);
        }
        public List<Row> FindAll_Distance(int find)
        {
            return rowList.FindAll(r => r.Distance == find);
        }
        public Row Find_Speed(int find)
        {
            return rowList.Find(r => r.Speed == find);
        }
        public List<Row> FindAll_Speed(int find)
        {
            return rowList.FindAll(r => r.Speed == find);
        }
        public Row Find_HoldTime(int find)
        {
            return rowList.Find(r => r.HoldTime == find);
        }
        public List<Row> FindAll_HoldTime(int find)
        {
            return rowList.FindAll(r => r.HoldTime == find);
        }
        public Row Find_NumDot(int find)
        {
            return rowList.Find(r => r.NumDot == find);
        }
        public List<Row> FindAll_NumDot(int find)
        {
            return rowList.FindAll(r => r.NumDot == find);
        }
        /// <summary>
        /// Aim was parsed as an integer, so pass the integer the cell held, such as 1, rather than
        /// a bool.
        /// </summary>
        public Row Find_Aim(int find)
        {
            return rowList.Find(r => r.Aim == find);
        }
        public List<Row> FindAll_Aim(int find)
        {
            return rowList.FindAll(r => r.Aim == find);
        }
        public Row Find_Stick(int find)
        {
            return rowList.Find(r => r.Stick == find);
        }
        public List<Row> FindAll_Stick(int find)
        {
            return rowList.FindAll(r => r.Stick == find);
        }
        public Row Find_NextAction(string find)
        {
            return rowList.Find(r => r.NextAction == find);
        }
        public List<Row> FindAll_NextAction(string find)
        {
            return rowList.FindAll(r => r.NextAction == find);
        }
        public Row Find_EffectName(string find)
        {
            return rowList.Find(r => r.EffectName == find);
        }
        public List<Row> FindAll_EffectName(string find)
        {
            return rowList.FindAll(r => r.EffectName == find);
        }
        public Row Find_AffectName(string find)
        {
            return rowList.Find(r => r.AffectName == find);
        }
        public List<Row> FindAll_AffectName(string find)
        {
            return rowList.FindAll(r => r.AffectName == find);
        }
    }
}
