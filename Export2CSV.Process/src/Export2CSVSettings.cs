/*
 * Exposes the export plugin's settings as typed properties over the key-based Get and Set of
 * BaseSettings. Each getter passes a fallback value to Get. The fallbacks cover the output format,
 * folder and file name, the flags for groups, points and opening the file, the peak filter, and
 * the LIMS instrument, user, password and folder strings. The peak column list is kept as one
 * string rather than as objects: PeakParamsInit builds the default list of PeakParam entries and
 * serializes it to Base64 text, and readers of PeakParamsCsv get that string form. The constructor
 * only forwards its arguments to the base class.
 */
using System;
using System.Collections.ObjectModel;
using Export2CSV.Properties;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Export2CSV
{
    public class Export2CSVSettings : BaseSettings
    {
        /// <summary>
        /// Keys are string literals that match the property names, so renaming a property does not
        /// change the key it reads and writes.
        /// </summary>
        public string PeakParamsCsv
        {
            // The fallback argument is evaluated before Get is called, so every read of this
            // property builds and serializes the whole default list, even when a stored value
            // exists.
            get { return Get("PeakParamsCsv", PeakParamsInit()); }
            set { Set("PeakParamsCsv", value); }
        }

        public ExportFormat ExportFormatCsv
        {
            get { return Get("ExportFormatCsv", ExportFormat.Csv); }
            set { Set("ExportFormatCsv", value); }
        }

        public string OutputFolderCsv
        {
            get { return Get("OutputFolderCsv", Analytic3DataPath.Reports); }
            set { Set("OutputFolderCsv", value); }
        }

        public string OutputFileCsv
        {
            // The default file name comes from resources, so it follows the resource culture in
            // effect when the property is read.
            get { return Get("OutputFileCsv", Resources.SettingsFileNameDefault); }
            set { Set("OutputFileCsv", value); }
        }

        public bool IsExportGroupsCsv
        {
            get { return Get("IsExportGroupsCsv", false); }
            set { Set("IsExportGroupsCsv", value); }
        }

        public bool IsExportPointsCsv
        {
            get { return Get("IsExportPointsCsv", false); }
            set { Set("IsExportPointsCsv", value); }
        }

        public bool IsOpenFileCsv
        {
            get { return Get("IsOpenFileCsv", true); }
            set { Set("IsOpenFileCsv", value); }
        }

        public PeakFilter PeakFilterCsv
        {
            get { return Get("PeakFilterCsv", PeakFilter.All); }
            set { Set("PeakFilterCsv", value); }
        }

        /// <summary>
        /// The four LIMS strings default to an empty string rather than null.
        /// </summary>
        public string InstrumentIdCsv
        {
            get { return Get("InstrumentIdCsv", string.Empty); }
            set { Set("InstrumentIdCsv", value); }
        }

        public string LimsUserCsv
        {
            get { return Get("LimsUserCsv", string.Empty); }
            set { Set("LimsUserCsv", value); }
        }

        public string LimsUserPasswordCsv
        {
            get { return Get("LimsUserPasswordCsv", string.Empty); }
            set { Set("LimsUserPasswordCsv", value); }
        }

        public string LimsFolderCsv
        {
            get { return Get("LimsFolderCsv", string.Empty); }
            set { Set("LimsFolderCsv", value); }
        }


        public Export2CSVSettings(string id, PluginData data, Extras settings) : base(id, data, settings)
        {
        }

        /// <summary>
        /// Builds the default column list: 25 named peak parameters in a fixed order, then ten
        /// numbered ones. Of the named ones, 8 are exported by default (Name, Group, Detector,
        /// Time, Area, Height, Concentration, Unit). Format holds a .NET numeric format string for
        /// the column; for example, F3 prints 12.3456 as 12.346. Entries without a Format leave it
        /// null.
        /// </summary>
        private static string PeakParamsInit()
        {
            var peaksIsExport = new ObservableCollection<PeakParam>
            {
                new PeakParam { Id = "Name", Name = Resources.ParamName, IsExport = true },
                new PeakParam { Id = "Group", Name = Resources.ParamGroup, IsExport = true },
                new PeakParam { Id = "Detector", Name = Resources.ParamDetector, IsExport = true},
                new PeakParam { Id = "Time", Name = Resources.ParamTime, IsExport = true, Format = "F3" },
                new PeakParam { Id = "Index", Name = Resources.ParamIndex, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Area", Name = Resources.ParamArea, IsExport = true, Format = "F3" },
                new PeakParam { Id = "AreaPercent", Name = Resources.ParamAreaPercent, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Height", Name = Resources.ParamHeight, IsExport = true, Format = "F3" },
                new PeakParam { Id = "HeightPercent", Name = Resources.ParamHeightPercent, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Function", Name = Resources.ParamFunction, IsExport = false },
                new PeakParam { Id = "Multiplier", Name = Resources.ParamMultiplier, IsExport = false },
                new PeakParam { Id = "ConcentrationStandard", Name = Resources.ParamConcentrationStandard, IsExport = false },
                new PeakParam { Id = "Concentration", Name = Resources.ParamConcentration, IsExport = true, Format = "F5" },
                new PeakParam { Id = "Unit", Name = Resources.ParamUnit, IsExport = true },
                new PeakParam { Id = "Plates", Name = Resources.ParamPlates, IsExport = false, Format = "F3" },
                new PeakParam { Id = "PlatesPerMeter", Name = Resources.ParamPlatesPerMeter, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Resolution", Name = Resources.ParamResolutuin, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Asymmetry", Name = Resources.ParamAsymmetry, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Width", Name = Resources.ParamWidth, IsExport = false, Format = "F3" },
                new PeakParam { Id = "RSD", Name = Resources.ParamRSDPercent, IsExport = false, Format = "F3" },
                new PeakParam { Id = "R2", Name = Resources.ParamR2, IsExport = false, Format = "F4" },
                new PeakParam { Id = "Accuracy", Name = Resources.ParamAccuracy, IsExport = false, Format = "F3" },
                new PeakParam { Id = "AccuracyPercent", Name = Resources.ParamAccuracyStandard, IsExport = false, Format = "F3" },
                new PeakParam { Id = "Range", Name = Resources.ParamRange, IsExport = false, Format = "F3" },
                new PeakParam { Id = "RangePercent", Name = Resources.ParamRangePercent, IsExport = false, Format = "F3" }
            };
            // The bound is inclusive, so this adds ten entries, Number0 to Number9, for 35 entries
            // in all. Resources.ParamNumber is used as a format string with the index as its {0}
            // argument.
            for (var i = 0; i <= 9; i++)
            {
                peaksIsExport.Add(new PeakParam { Id = string.Format("Number{0}", i), Name = string.Format(Resources.ParamNumber, i), IsExport = false });
            }
            // Returned as Base64 text from Serializer because PeakParamsCsv stores a string, not a
            // collection.
            return Serializer.SerializeToBase64String(peaksIsExport);
        }
    }
}
