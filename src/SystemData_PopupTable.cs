/*
 * Loads popup timing rows from CSV text and looks them up by type or by one of three float values.
 * Load empties the list, skips the first parsed line, and adds one Row per later line before
 * setting isLoaded. Lookups scan the list in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Ire
{
  public class SystemData_PopupTable
  {
    private bool                    isLoaded;

    private List<Row>               rowList = new List<Row>();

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
        rowList.Clear();
        
        string[][] parse = C2TPro.CsvParser.Parse(csv);

        for(int i=1; i<parse.Length; ++i)
        {
            Row row = new Row();
            // Type stays as the cell text, so Find_Type is an exact, case-sensitive string match
            // rather than a PopupType comparison.
            row.Type                                    = parse[i][0];
            // Parsing with the invariant culture always reads a dot as the decimal separator, so
            // "0.5" gives 0.5f even where the local format uses a comma. An empty cell gives 0,
            // and any other non-numeric text throws, which stops Load.
            row.Delay                                   = string.IsNullOrEmpty(parse[i][1])   == false   ? Convert.ToSingle(parse[i][1], System.Globalization.CultureInfo.InvariantCulture)    : 0;
            row.Duration                                = string.IsNullOrEmpty(parse[i][2])   == false   ? Convert.ToSingle(parse[i][2], System.Globalization.CultureInfo.InvariantCulture)    : 0;
            row.Fade                                    = string.IsNullOrEmpty(parse[i][3])   == false   ? Convert.ToSingle(parse[i][3], System.Globalization.CultureInfo.InvariantCulture)    : 0;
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
        if(rowList.Count <= i)
            return null;  
        return rowList[i];
    }

    public Row Find_Type(string find)
    {
        return rowList.Find(delegate (Row x) { return x.Type == find; });
    }
    public List<Row> FindAll_Type(string find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Type == find; });
    }

    /// <summary>
    /// Matches by exact float equality, so the argument must be the same float the cell parsed to,
    /// for example 0.5f for "0.5".
    /// </summary>
    public Row Find_Delay(float find)
    {
        return rowList.Find(delegate (Row x) { return x.Delay == find; });
    }
    public List<Row> FindAll_Delay(float find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Delay == find; });
    }

    public Row Find_Duration(float find)
    {
        return rowList.Find(delegate (Row x) { return x.Duration == find; });
    }
    public List<Row> FindAll_Duration(float find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Duration == find; });
    }

    public Row Find_Fade(float find)
    {
        return rowList.Find(delegate (Row x) { return x.Fade == find; });
    }
    public List<Row> FindAll_Fade(float find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Fade == find; });
    }

    public class Row
    {
        public string                       Type;
        public float                        Delay;
        public float                        Duration;
        public float                        Fade;
    }
  }
}
