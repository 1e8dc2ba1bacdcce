/*
 * Loads the list of reports from a file with the shared Serializer and links each table and
 * parameter back to its owner. It also gives every parameter a Path made of the report, table and
 * parameter Ids. GetValue resolves such a path and converts the stored value to T.
 */
using System.Collections.Generic;
using System.IO;
using Welnovel.Panel.Common.Primitives.Helpers;
using System;
using System.Linq;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    public class SpecialCalcWrapper<T>
    {
        /// <summary>
        /// Paths look like "R1; T2; Temp Max". If an Id contains this separator, the split puts its
        /// pieces into separate segments.
        /// </summary>
        const string PathSeparator = "; ";

        public SpecialCalcWrapper(string fileName)
        {
            try
            {
                // A missing file, or any exception during loading, leaves or gets caught with no
                // error reported. If deserialization fails, _report stays null and every lookup
                // returns default(T), e.g. 0 for double. A failure while linking leaves the list
                // partly linked.
                if (!File.Exists(fileName))
                    return;
                _report = Serializer.DeserializeFromFile<List<ExportData>>(fileName);

                foreach (var exportData in _report)
                {
                    foreach (var table in exportData.Tables)
                    {
                        table.ExportData = exportData;
                        foreach (var param in table.Params)
                        {
                            param.Path = exportData.Id + PathSeparator + table.Id + PathSeparator + param.Id;
                            param.Table = table;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        readonly List<ExportData> _report;

        public List<ExportData> Report => _report;

        public T GetValue(string path)
        {
            var param = GetParam(_report, path);
            if (param == null)
                return default(T);

            // Convert.ChangeType throws when the stored value cannot convert to T, and nothing in
            // this method catches it. Strings are parsed with the current culture, so "12.5" may
            // fail where the decimal separator is a comma.
            var value = Convert.ChangeType(param.Value, typeof(T));
            return (T)value;
        }

        /// <summary>
        /// Takes the first match at each of the three levels and returns null if any level is
        /// missing. Empty segments are dropped, and any segments past the third are ignored, so
        /// "R1; T2; P; x" resolves like "R1; T2; P".
        /// </summary>
        public static ExportParam GetParam(List<ExportData> source, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var pth = path.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (pth.Length < 1 || source == null)
                return null;
            var exportData = source.FirstOrDefault(e => e.Id == pth[0]);
            if (exportData == null || pth.Length < 2)
                return null;
            var exportDataTable = exportData.Tables.FirstOrDefault(t => t.Id == pth[1]);
            if (exportDataTable == null || pth.Length < 3)
                return null;
            return exportDataTable.Params.FirstOrDefault(p => p.Id == pth[2]);
        }

        public DateTime Date { get; private set; }
    }
}
