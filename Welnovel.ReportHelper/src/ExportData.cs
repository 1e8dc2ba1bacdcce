using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// The data of one report section for the XML and JSON export: a table per subsection with an id.
    /// </summary>
    [Serializable]
    public class ExportData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<ExportDataTable> Tables { get; set; } = new List<ExportDataTable>();

        public ExportData()
        {
        }

        public ExportData(string id)
        {
            Id = id;
        }

        public ExportData(ReportSection section) : this(section.Id)
        {
            Name = section.Name;
            if (section.SubSections == null)
                return;
            foreach (var subSection in section.SubSections.Where(s => s != null && !string.IsNullOrEmpty(s.Id)))
                Tables.Add(new ExportDataTable(subSection));
        }
    }

    [Serializable]
    public class ExportDataTable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<ExportParam> Params { get; set; } = new List<ExportParam>();

        public ExportDataTable()
        {
        }

        public ExportDataTable(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Each row gives a parameter per keyed column: the key of the column, the value of the cell and the
        /// text of the row's first cell as its name.
        /// </summary>
        public ExportDataTable(ReportSubSection subSection) : this(subSection.Id)
        {
            Name = subSection.Name;
            if (subSection.Table == null)
                return;
            // A table of names and values gives one parameter a row, keyed by AddKey; the value is the
            // row's last cell.
            if (subSection.RowKeys.Count > 0)
            {
                for (int i = 0; i < subSection.Table.Count && i < subSection.RowKeys.Count; i++)
                {
                    var cells = subSection.Table[i];
                    if (cells.Count > 0)
                        Params.Add(new ExportParam(subSection.RowKeys[i].Key, cells[cells.Count - 1].Value, subSection.RowKeys[i].Value));
                }
                return;
            }
            foreach (var row in subSection.Table)
            {
                var name = row.Count > 0 ? row[0].GetValue() : string.Empty;
                for (int i = 0; i < row.Count && i < subSection.Keys.Count; i++)
                {
                    if (string.IsNullOrEmpty(subSection.Keys[i]))
                        continue;
                    Params.Add(new ExportParam(subSection.Keys[i], row[i].Value, name));
                }
            }
        }
    }

    [Serializable]
    public class ExportParam
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public object Value { get; set; }

        public ExportParam()
        {
        }

        public ExportParam(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public ExportParam(string key, object value, string name) : this(key, value)
        {
            Name = name;
        }
    }
}
