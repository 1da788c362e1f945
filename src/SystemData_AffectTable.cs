/*
 * Turns the affect CSV text into a list of Row objects and offers one pair of lookups per column.
 * Load replaces the list, skips the header line and converts seventeen numeric columns to
 * integers, with blank cells becoming zero. Find_ methods return the first matching row in file
 * order or null. FindAll_ methods return a new list of every match, which is empty when none
 * match. Queries made before Load see an empty list.
 */
using System;
using System.Collections.Generic;

namespace Ire
{
    public class SystemData_AffectTable
    {
        /// <summary>
        /// Set true only at the end of a Load that parsed every row. A Load that throws partway
        /// leaves it unchanged, while the list holds the rows read so far.
        /// </summary>
        private bool isLoaded = false;
        private List<Row> rowList = new List<Row>();
        /// <summary>
        /// Flags such as Fatal, Defensible and Parryable are kept as integers here, as are HoldTime
        /// and OptimalDistance, so the table keeps whole-number values only.
        /// </summary>
        public class Row
        {
            public string Name;
            public string Type;
            public string DestructionType;
            public int Fatal;
            public int AttackRate;
            public int ElementRate;
            public int AbnormalRate;
            public int DefenseRate;
            public int NormalAttackLevel;
            public int GuardAttackLevel;
            public int Force;
            public int HitAniStep;
            public int PoisonRate;
            public int WeakRate;
            public int ExplosionRate;
            public int Defensible;
            public int Parryable;
            public int HoldTime;
            public int NumDot;
            public int OptimalDistance;
            public string EffectName;
            public string EffectDummyName;
        }
        public bool IsLoaded()
        {
            return isLoaded;
        }
        /// <summary>
        /// Hands out the list field itself rather than a copy, so caller edits change what later
        /// Find_ calls see.
        /// </summary>
        public List<Row> GetRowList()
        {
            return rowList;
        }
        public void Load(string csv)
        {
            // Without this clear, calling Load twice would keep the first file's rows ahead of the
            // second's, and Find_ would return the older rows.
            rowList.Clear();
            string[][] rows = C2TPro.CsvParser.Parse(csv);
            // Row 0 is the header. Each later line needs at least 22 cells, indexes 0 to 21, or
            // the array indexing throws.
            for (int r = 1; r < rows.Length; ++r) {
            
                Row	row = new Row();
                row.Name = rows[r][0];
                row.Type = rows[r][1];
                row.DestructionType = rows[r][2];
                // Each numeric cell maps null or empty to 0 and passes anything else to
                // Convert.ToInt32: "1" gives 1, while "0.5" throws FormatException.
                row.Fatal = string.IsNullOrEmpty(rows[r][3])?0:Convert.ToInt32(rows[r][3]);
                row.AttackRate = string.IsNullOrEmpty(rows[r][4])?0:Convert.ToInt32(rows[r][4]);
                row.ElementRate = string.IsNullOrEmpty(rows[r][5])?0:Convert.ToInt32(rows[r][5]);
                row.AbnormalRate = string.IsNullOrEmpty(rows[r][6])?0:Convert.ToInt32(rows[r][6]);
                row.DefenseRate = string.IsNullOrEmpty(rows[r][7])?0:Convert.ToInt32(rows[r][7]);
                row.NormalAttackLevel = string.IsNullOrEmpty(rows[r][8])?0:Convert.ToInt32(rows[r][8]);
                row.GuardAttackLevel = string.IsNullOrEmpty(rows[r][9])?0:Convert.ToInt32(rows[r][9]);
                row.Force = string.IsNullOrEmpty(rows[r][10])?0:Convert.ToInt32(rows[r][10]);
                row.HitAniStep = string.IsNullOrEmpty(rows[r][11])?0:Convert.ToInt32(rows[r][11]);
                row.PoisonRate = string.IsNullOrEmpty(rows[r][12])?0:Convert.ToInt32(rows[r][12]);
                row.WeakRate = string.IsNullOrEmpty(rows[r][13])?0:Convert.ToInt32(rows[r][13]);
                row.ExplosionRate = string.IsNullOrEmpty(rows[r][14])?0:Convert.ToInt32(rows[r][14]);
                row.Defensible = string.IsNullOrEmpty(rows[r][15])?0:Convert.ToInt32(rows[r][15]);
                row.Parryable = string.IsNullOrEmpty(rows[r][16])?0:Convert.ToInt32(rows[r][16]);
                // HoldTime and OptimalDistance are read as whole numbers, so a cell such as "1.5"
                // throws rather than rounding.
                row.HoldTime = string.IsNullOrEmpty(rows[r][17])?0:Convert.ToInt32(rows[r][17]);
                row.NumDot = string.IsNullOrEmpty(rows[r][18])?0:Convert.ToInt32(rows[r][18]);
                row.OptimalDistance = string.IsNullOrEmpty(rows[r][19])?0:Convert.ToInt32(rows[r][19]);
                // The last two columns are copied as raw text, so a blank cell stays whatever
                // string the parser produced.
                row.EffectName = rows[r][20];
                row.EffectDummyName = rows[r][21];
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
            // Indexes at or past Count give null; for example, with 5 rows GetAt(5) is null. The
            // list indexer handles anything smaller.
            if ((rowList.Count <= i)==true) {
                return null;
            }
            return rowList[i];
        }
        /// <summary>
        /// Name lookups use ordinal, case-sensitive string equality. If two rows share a Name,
        /// Find_Name returns the earlier one and FindAll_Name returns both in file order.
        /// </summary>
        public Row Find_Name(string find)
        {
            return rowList.Find(r => r.Name == find);
        }
        public List<Row> FindAll_Name(string find)
        {
            return rowList.FindAll(r => r.Name == find);
        }
        public Row Find_Type(string find)
        {
            return rowList.Find(r => r.Type == find);
        }
        public List<Row> FindAll_Type(string find)
        {
            return rowList.FindAll(r => r.Type == find);
        }
        public Row Find_DestructionType(string find)
        {
            return rowList.Find(r => r.DestructionType == find);
        }
        public List<Row> FindAll_DestructionType(string find)
        {
            return rowList.FindAll(r => r.DestructionType == find);
        }
        /// <summary>
        /// Fatal is stored as an integer, so search with the value the cell held. Rows with a blank
        /// Fatal cell match 0.
        /// </summary>
        public Row Find_Fatal(int find)
        {
            return rowList.Find(r => r.Fatal == find);
        }
        public List<Row> FindAll_Fatal(int find)
        {
            return rowList.FindAll(r => r.Fatal == find);
        }
        public Row Find_AttackRate(int find)
        {
            return rowList.Find(r => r.AttackRate == find);
        }
        public List<Row> FindAll_AttackRate(int find)
        {
            return rowList.FindAll(r => r.AttackRate == find);
        }
        public Row Find_ElementRate(int find)
        {
            return rowList.Find(r => r.ElementRate == find);
        }
        public List<Row> FindAll_ElementRate(int find)
        {
            return rowList.FindAll(r => r.ElementRate == find);
        }
        public Row Find_AbnormalRate(int find)
        {
            return rowList.Find(r => r.AbnormalRate == find);
        }
        public List<Row> FindAll_AbnormalRate(int find)
        {
            return rowList.FindAll(r => r.AbnormalRate == find);
        }
        public Row Find_DefenseRate(int find)
        {
            return rowList.Find(r => r.DefenseRate == find);
        }
        public List<Row> FindAll_DefenseRate(int find)
        {
            return rowList.FindAll(r => r.DefenseRate == find);
        }
        public Row Find_NormalAttackLevel(int find)
        {
            return rowList.Find(r => r.NormalAttackLevel == find);
        }
        public List<Row> FindAll_NormalAttackLevel(int find)
        {
            return rowList.FindAll(r => r.NormalAttackLevel == find);
        }
        public Row Find_GuardAttackLevel(int find)
        {
            return rowList.Find(r => r.GuardAttackLevel == find);
        }
        public List<Row> FindAll_GuardAttackLevel(int find)
        {
            return rowList.FindAll(r => r.GuardAttackLevel == find);
        }
        public Row Find_Force(int find)
        {
            return rowList.Find(r => r.Force == find);
        }
        public List<Row> FindAll_Force(int find)
        {
            return rowList.FindAll(r => r.Force == find);
        }
        public Row Find_HitAniStep(int find)
        {
            return rowList.Find(r => r.HitAniStep == find);
        }
        public List<Row> FindAll_HitAniStep(int find)
        {
            return rowList.FindAll(r => r.HitAniStep == find);
        }
        public Row Find_PoisonRate(int find)
        {
            return rowList.Find(r => r.PoisonRate == find);
        }
        public List<Row> FindAll_PoisonRate(int find)
        {
            return rowList.FindAll(r => r.PoisonRate == find);
        }
        public Row Find_WeakRate(int find)
        {
            return rowList.Find(r => r.WeakRate == find);
        }
        public List<Row> FindAll_WeakRate(int find)
        {
            return rowList.FindAll(r => r.WeakRate == find);
        }
        public Row Find_ExplosionRate(int find)
        {
            return rowList.Find(r => r.ExplosionRate == find);
        }
        public List<Row> FindAll_ExplosionRate(int find)
        {
            return rowList.FindAll(r => r.ExplosionRate == find);
        }
        /// <summary>
        /// Defensible and Parryable lookups work the same way: a blank cell was stored as 0, so
        /// Find_Defensible(0) also returns rows that left it empty.
        /// </summary>
        public Row Find_Defensible(int find)
        {
            return rowList.Find(r => r.Defensible == find);
        }
        public List<Row> FindAll_Defensible(int find)
        {
            return rowList.FindAll(r => r.Defensible == find);
        }
        public Row Find_Parryable(int find)
        {
            return rowList.Find(r => r.Parryable == find);
        }
        public List<Row> FindAll_Parryable(int find)
        {
            return rowList.FindAll(r => r.Parryable == find);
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
        /// OptimalDistance holds only whole numbers from Load, so the argument is compared exactly
        /// against those integers.
        /// </summary>
        public Row Find_OptimalDistance(int find)
        {
            return rowList.Find(r => r.OptimalDistance == find);
        }
        public List<Row> FindAll_OptimalDistance(int find)
        {
            return rowList.FindAll(r => r.OptimalDistance == find);
        }
        /// <summary>
        /// EffectName lookups compare the raw cell text, so a row with a blank effect cell matches
        /// whatever blank string the parser returned.
        /// </summary>
        public Row Find_EffectName(string find)
        {
            return rowList.Find(r => r.EffectName == find);
        }
        public List<Row> FindAll_EffectName(string find)
        {
            return rowList.FindAll(r => r.EffectName == find);
        }
        /// <summary>
        /// EffectDummyName compares as text, and a null argument matches only rows whose cell came
        /// back null from the parser.
        /// </summary>
        public Row Find_EffectDummyName(string find)
        {
            return rowList.Find(r => r.EffectDummyName == find);
        }
        public List<Row> FindAll_EffectDummyName(string find)
        {
            return rowList.FindAll(r => r.EffectDummyName == find);
        }
    }
}
