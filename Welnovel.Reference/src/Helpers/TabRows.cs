/*
 * Holds separator-delimited text as observable rows of strings, with a header row of column names.
 * Each row that is inserted or replaced is padded with nulls up to the column-name count.
 * Assigning ColNames re-pads all existing rows through SetItem, so no row is narrower than the
 * header. The reading constructor sets the separator, takes the first line as ColNames when header
 * is true and then adds each remaining line; Serialize writes the same layout back, leaving out
 * the header when every name is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Welnovel.Reference.Helpers
{

  [Serializable]
  public class TabRow : ObservableCollection<string>
  {
    internal void IncCount(int count)
    {
      while (Count < count)
      {
        Add(null);
      }
    }

    public TabRow(IEnumerable<string> collection) : base(collection)
    {
    }

    public TabRow()
    {
    }
  }

  [Serializable]
  public class TabRows : ObservableCollection<TabRow>
  {
    internal const string SeparatorProp = "Separator";
    internal const string ColNamesProp = "ColNames";

    private char _separator = '\t';
    public char Separator
    {
      get { return _separator; }
      set
      {
        _separator = value;
        OnPropertyChanged(new PropertyChangedEventArgs(SeparatorProp));
      }
    }
    
    private TabRow _colNames;
    public TabRow ColNames
    {
      get { return _colNames; }
      set
      {
        // A null value builds an all-null header as wide as the widest row, e.g. rows of 2 and 4
        // cells give 4 null names; with no rows it is empty.
        _colNames = value ?? new TabRow(Enumerable.Repeat((string)null, this.Any() ? this.Max(item => item.Count) : 0));
        OnPropertyChanged(new PropertyChangedEventArgs(ColNamesProp));

        // Update all rows
        for (var i=0; i < Count; i++)
        {
          // Reassigning each row in place runs SetItem, which pads it to the new header width;
          // rows are never shortened.
          SetItem(i, this[i]);
        }     
      }
    }

  
    protected override void SetItem(int index, TabRow item)
    {
      // ColNames must already be set here, which both constructors ensure before any row is added.
      item.IncCount(ColNames.Count);
      base.SetItem(index, item);
    }

    protected override void InsertItem(int index, TabRow item)
    {
      item.IncCount(ColNames.Count);
      base.InsertItem(index, item);
    }

    public int Col(string name)
    {
      return ColNames.IndexOf(name);
    }

    public int Row(string value, int col = 0)
    {
      for (var i = 0; i < Count; i++)
      {
        // Throws if row i is shorter than col; a null value matches null cells.
        if (this[i][col] == value) return i;
      }
      return -1;
    }

    public string this[int row, int col]
    {
      // Negative indices, such as the -1 returned by Col or Row on a miss, yield null instead of
      // throwing.
      get { return row < 0 || col < 0 ? null : this[row][col]; }
    }
    
    public void Serialize(System.IO.TextWriter writer) 
    {
      var separator = Separator.ToString(CultureInfo.InvariantCulture);
      if (ColNames.Any(item => !String.IsNullOrEmpty(item)))
      {
        writer.WriteLine(string.Join(separator, ColNames));
      }

      foreach (var line in this)
      {
        writer.WriteLine(string.Join(separator, line));
      }
      writer.Flush();
    }

    /// <summary>
    /// Reads a tabreader stream 
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="separator">Character that is used to separator different columns</param>
    /// <param name="header">Indicates that the first line contains column names</param>
    public TabRows(System.IO.TextReader reader, char separator = '\t', bool header = true)
      : this()
    {
      Separator = separator;
      string line;
      if (header && ((line = reader.ReadLine()) != null))
      {
        ColNames = new TabRow(line.Split(separator));
      }

      while ((line = reader.ReadLine()) != null)
      {
        Add(new TabRow(line.Split(separator)));
      }
      if (!header)
      {
        // Without a header, ColNames is built only after all rows are read, so it matches the
        // widest row and pads every shorter row to that width.
        ColNames = null;
      }
    }

    public TabRows()
    {
      ColNames = null;
    }
  }
}
