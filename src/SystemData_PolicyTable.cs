/*
 * Loads a two-column table from CSV text and looks rows up by index or by date. Load clears the
 * list, skips the first parsed line, and builds one Row per remaining line. Each Find_ method
 * returns the first match or null, and each FindAll_ method returns a new list, possibly empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Ire
{
  public class SystemData_PolicyTable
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
            row.Index                                   = string.IsNullOrEmpty(parse[i][0])   == false   ? Convert.ToInt32(parse[i][0])    : 0;
            // The date cell is kept as raw text and never parsed, so Find_Date matches only the
            // exact same characters.
            row.Date                                    = parse[i][1];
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
        // An index at or past the end gives null.
        if(rowList.Count <= i)
            return null;  
        return rowList[i];
    }

    public Row Find_Index(int find)
    {
        return rowList.Find(delegate (Row x) { return x.Index == find; });
    }
    public List<Row> FindAll_Index(int find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Index == find; });
    }

    public Row Find_Date(string find)
    {
        return rowList.Find(delegate (Row x) { return x.Date == find; });
    }
    public List<Row> FindAll_Date(string find) 
    {
        return rowList.FindAll(delegate (Row x) { return x.Date == find; });
    }

    public class Row
    {
        public int                          Index;
        public string                       Date;
    }
  }
}
