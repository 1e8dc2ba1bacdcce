/*
 * Loads a special-calculation report, a list of ExportData each holding tables of parameters, and
 * resolves "data; table; param" paths to single parameters. The constructor links each table back
 * to its data and each parameter to its table. It gives every parameter its full path and reads
 * the report date from a fixed parameter. T only decides the type GetValue converts to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    public class SpecialCalcWrapper<T>
    {
        private const string PathSeparator = "; ";

        private readonly List<ExportData> _report;

        public SpecialCalcWrapper(string fileName)
        {
            try
            {

                // A missing file leaves Report null and Date default, so GetValue then returns
                // default(T).
                if (!File.Exists(fileName))
                    return;
                _report = Welnovel.Chromatogram.Model.Helpers.Serializer.DeserializeFromXml<List<ExportData>>(fileName);
                foreach (var exportData in _report)
                {
                    foreach (var exportDataTable in exportData.Tables)
                    {
                        exportDataTable.ExportData = exportData;
                        foreach (var exportParam in exportDataTable.Params)
                        {
                            // Built with the same separator GetParam splits on, so a parameter's
                            // Path can be passed back to GetValue.
                            exportParam.Path = exportData.Id + PathSeparator + exportDataTable.Id + PathSeparator + exportParam.Id;
                            exportParam.Table = exportDataTable;
                        }
                    }
                }
                var prm = GetParam(_report, "CommonInfo; CommonInfo;  MaxDate");
                if (prm != null)
                {
                    try
                    {
                        // A value that is not a boxed DateTime makes Date the current time.
                        // Without the parameter, Date stays default.
                        Date = (DateTime)prm.Value;
                    }
                    catch (Exception e)
                    {
                        Date = DateTime.Now;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        public List<ExportData> Report
        {
            get { return _report; }
        }

        /// <summary>
        /// Returns default(T) when the path resolves to nothing. A value that Convert.ChangeType
        /// cannot convert throws to the caller.
        /// </summary>
        public T GetValue(string path)
        {
            var param = GetParam(_report, path);
            if (param == null)
                return default(T);
            return (T)Convert.ChangeType(param.Value, typeof(T));
        }

        /// <summary>
        /// Example: "A; B; C" finds the first ExportData with Id A, then its first table with Id B,
        /// then that table's first parameter with Id C. Fewer than three segments, or any missing
        /// level, gives null. Ids match exactly.
        /// </summary>
        public static ExportParam GetParam(List<ExportData> source, string path)
        {
            if (source == null)
                return null;
            if (string.IsNullOrEmpty(path))
                return null;
            var pth = path.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (path.Length < 1)
                return null;
            var ed = source.FirstOrDefault(e => e.Id == pth[0]);
            if (ed == null || pth.Length < 2)
                return null;
            var tbl = ed.Tables.FirstOrDefault(t => t.Id == pth[1]);
            if (tbl == null || pth.Length < 3)
                return null;
            return tbl.Params.FirstOrDefault(p => p.Id == pth[2]);
        }

        /// <summary>
        /// Read by the provider's date guard.
        /// </summary>
        public DateTime Date { get; private set; }
    }


}
