/*
 * Holds the HTML export plugin's settings as properties that go through the base Get and Set by
 * string key, with each getter supplying its own default. Defaults include the peak-parameter
 * table built and serialized by PeakParamsInit, template and output paths, flags for which report
 * sections to include, the peak filter mode, chart image size and LIMS fields. Construction runs
 * the base constructor first, then reads TemplateHtml and hands it to SaveTemplate. SaveTemplate
 * writes the embedded template to that path only when no file is there yet, and retries under
 * SecureUser.TryImpersonate if the first attempt throws.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Export2HTML
{
    /// <summary>
    /// Every property here follows one pattern: the getter calls Get with a key equal to the
    /// property name and a default, and the setter calls Set with that same key.
    /// </summary>
    public class Export2HTMLSettings : BaseSettings
    {

        #region Свойства

        #region Html

        /// <summary>
        ///     Сериализованный <see cref="System.Collections.ObjectModel.ObservableCollection{T}" /> в строке, содержащий параметры <see cref="PeakParam" />
        ///     для экспорта в html-файл.
        /// </summary>
        public string PeakParamsHtml
        {
            // The default argument is evaluated on every read, before Get runs. So each access to
            // PeakParamsHtml rebuilds and re-serializes the full 35-entry parameter list, whatever
            // Get then returns.
            get { return Get("PeakParamsHtml", PeakParamsInit()); }
            // The key must stay identical to the one in the getter, or reads and writes would go
            // to different keys.
            set { Set("PeakParamsHtml", value); }
        }

        /// <summary>
        ///     Полный путь к шаблону, в котором содержится разметка вывода, в формате html.
        /// </summary>
        public string TemplateHtml
        {
            // Path.Combine joins the Templates base path with a relative part that uses a
            // backslash separator; for a base of C:\Data\Templates the default is
            // C:\Data\Templates\Export2HTML\Template.html. The constructor reads this value to
            // decide where SaveTemplate writes the file.
            get { return Get("TemplateHtml", Path.Combine(Analytic3DataPath.Templates, "Export2HTML\\Template.html")); }
            set { Set("TemplateHtml", value); }
        }

        /// <summary>
        ///     Полный путь к папке, в которой будет сохраняться html-файл, передаваемый системе ЛИМС.
        /// </summary>
        public string OutputFolderHtml
        {
            // Defaults to the Reports path from the same data-path helper that supplies the
            // template location.
            get { return Get("OutputFolderHtml", Analytic3DataPath.Reports); }
            set { Set("OutputFolderHtml", value); }
        }

        /// <summary>
        ///     Вложенные папки, в котоыре будет сохраняться отчет.
        /// </summary>
        public string OutputSubFolderHtml
        {
            // The default comes from a localized resource string, so it can differ with the
            // resource culture in effect.
            get { return Get("OutputSubFolderHtml", Properties.Resources.SettingsSubFolderDefault); }
            set { Set("OutputSubFolderHtml", value); }
        }

        /// <summary>
        ///     Указывает, следует ли включать информацию о пробе в отчет.
        /// </summary>
        public bool IsSampleInfoHtml
        {
            // Sample information is on by default, while the instrument method, groups and
            // chromatogram points flags below default to off.
            get { return Get("IsSampleInfoHtml", true); }
            set { Set("IsSampleInfoHtml", value); }
        }

        /// <summary>
        ///     Указывает, следует ли включать информацию о методе в отчет.
        /// </summary>
        public bool IsInstrumentMethodHtml
        {
            get { return Get("IsInstrumentMethodHtml", false); }
            set { Set("IsInstrumentMethodHtml", value); }
        }

        /// <summary>
        ///     Указывает, включать ли информацию о группах.
        /// </summary>
        public bool IsExportGroupsHtml
        {
            get { return Get("IsExportGroupsHtml", false); }
            set { Set("IsExportGroupsHtml", value); }
        }

        /// <summary>
        ///     Указывает, следует ли включать точки хроматограммы в отчет.
        /// </summary>
        public bool IsExportPointsHtml
        {
            get { return Get("IsExportPointsHtml", false); }
            set { Set("IsExportPointsHtml", value); }
        }

        /// <summary>
        ///     Указывает, следует ли включать открытие сгенерированного отчёта.
        /// </summary>
        public bool IsOpenFileHtml
        {
            get { return Get("IsOpenFileHtml", true); }
            set { Set("IsOpenFileHtml", value); }
        }

        /// <summary>
        ///     Режим фильтрации пиков.
        /// </summary>
        public PeakFilter PeakFilterHtml
        {
            // All is the first PeakFilter member and the default; ResourceEnumConverter, attached
            // to PeakFilter, supplies the display text for each mode.
            get { return Get("PeakFilterHtml", PeakFilter.All); }
            set { Set("PeakFilterHtml", value); }
        }

        /// <summary>
        ///     Ширина изображений графиков в html-файле.
        /// </summary>
        public int ImageWidthHtml
        {
            // The default chart size is 640 by 320, a 2:1 width-to-height ratio. The two values
            // are stored independently, so changing one does not adjust the other.
            get { return Get("ImageWidthHtml", 640); }
            set { Set("ImageWidthHtml", value); }
        }

        /// <summary>
        ///     Высота изображений графиков в html-файле.
        /// </summary>
        public int ImageHeightHtml
        {
            get { return Get("ImageHeightHtml", 320); }
            set { Set("ImageHeightHtml", value); }
        }

        /// <summary>
        ///     Название хроматографа для LIMS.
        /// </summary>
        public string InstrumentIdHtml
        {
            // The LIMS identity, user, password and folder all pass an empty string rather than
            // null as the default, so the fallback handed to Get is never null.
            get { return Get("InstrumentIdHtml", string.Empty); }
            set { Set("InstrumentIdHtml", value); }
        }

        /// <summary>
        ///     LIMS User.
        /// </summary>
        public string LimsUserHtml
        {
            get { return Get("LimsUserHtml", string.Empty); }
            set { Set("LimsUserHtml", value); }
        }

        /// <summary>
        ///     LIMS Password.
        /// </summary>
        public string LimsUserPasswordHtml
        {
            get { return Get("LimsUserPasswordHtml", string.Empty); }
            set { Set("LimsUserPasswordHtml", value); }
        }

        /// <summary>
        ///     Папка для LIMS.
        /// </summary>
        public string LimsFolderHtml
        {
            get { return Get("LimsFolderHtml", string.Empty); }
            set { Set("LimsFolderHtml", value); }
        }

        #endregion

        #endregion

        #region Конструктор

        /// <summary>
        /// C# runs the base constructor first, so TemplateHtml is read only after the base has
        /// received the id, plugin data and extras. The path handed to SaveTemplate is whatever the
        /// getter returns at that point.
        /// </summary>
        public Export2HTMLSettings(string id, PluginData data, Extras settings) : base(id, data, settings)
        {
            // Creating settings can therefore write a file to disk, but only when the template
            // file is missing; an existing template, including one a user has edited, is left
            // untouched.
            SaveTemplate(TemplateHtml);
        }
        #endregion

        #region Методы

        /// <summary>
        /// Builds the default peak-parameter table: 25 named parameters followed by Number0 through
        /// Number9, 35 entries in all. Eight of them start exported: Name, Group, Detector, Time,
        /// Area, Height, Concentration and Unit.
        /// </summary>
        private static string PeakParamsInit()
        {
            // Entries without a Format keep it null. Numeric entries use .NET fixed-point format
            // strings, where F3 renders 12.34567 as 12.346; Concentration uses F5 and R2 uses F4
            // for more decimals.
            var peakParams = new System.Collections.ObjectModel.ObservableCollection<PeakParam>
                                 {
                                     new PeakParam
                                         {
                                             // Id is a fixed string, while Name is read from
                                             // localized resources, so only Id stays the same
                                             // across cultures.
                                             Id = "Name",
                                             Name = Properties.Resources.ParamName,
                                             IsExport = true
                                         },
                                     new PeakParam
                                         {
                                             Id = "Group",
                                             Name = Properties.Resources.ParamGroup,
                                             IsExport = true
                                         },
                                     new PeakParam
                                         {
                                             Id = "Detector",
                                             Name = Properties.Resources.ParamDetector,
                                             IsExport = true
                                         },
                                     new PeakParam
                                         {
                                             Id = "Time",
                                             Name = Properties.Resources.ParamTime,
                                             IsExport = true,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Index",
                                             Name = Properties.Resources.ParamIndex,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Area",
                                             Name = Properties.Resources.ParamArea,
                                             IsExport = true,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "AreaPercent",
                                             Name = Properties.Resources.ParamAreaPercent,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Height",
                                             Name = Properties.Resources.ParamHeight,
                                             IsExport = true,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "HeightPercent",
                                             Name = Properties.Resources.ParamHeightPercent,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Function",
                                             Name = Properties.Resources.ParamFunction,
                                             IsExport = false
                                         },
                                     new PeakParam
                                         {
                                             Id = "Multiplier",
                                             Name = Properties.Resources.ParamMultiplier,
                                             IsExport = false
                                         },
                                     new PeakParam
                                         {
                                             Id = "ConcentrationStandard",
                                             Name = Properties.Resources.ParamConcentrationStandard,
                                             IsExport = false
                                         },
                                     new PeakParam
                                         {
                                             Id = "Concentration",
                                             Name = Properties.Resources.ParamConcentration,
                                             IsExport = true,
                                             Format = "F5"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Unit",
                                             Name = Properties.Resources.ParamUnit,
                                             IsExport = true
                                         },
                                     new PeakParam
                                         {
                                             Id = "Plates",
                                             Name = Properties.Resources.ParamPlates,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "PlatesPerMeter",
                                             Name = Properties.Resources.ParamPlatesPerMeter,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Resolution",
                                             Name = Properties.Resources.ParamResolutuin,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Asymmetry",
                                             Name = Properties.Resources.ParamAsymmetry,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Width",
                                             Name = Properties.Resources.ParamWidth,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "RSD",
                                             Name = Properties.Resources.ParamRSDPercent,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "R2",
                                             Name = Properties.Resources.ParamR2,
                                             IsExport = false,
                                             Format = "F4"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Accuracy",
                                             Name = Properties.Resources.ParamAccuracy,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "AccuracyPercent",
                                             Name = Properties.Resources.ParamAccuracyStandard,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "Range",
                                             Name = Properties.Resources.ParamRange,
                                             IsExport = false,
                                             Format = "F3"
                                         },
                                     new PeakParam
                                         {
                                             Id = "RangePercent",
                                             Name = Properties.Resources.ParamRangePercent,
                                             IsExport = false,
                                             Format = "F3"
                                         }
                                 };

            // The bound is inclusive, so the loop adds ten entries, Number0 to Number9. The
            // ParamNumber resource is used as a format string with i as its argument.
            for (var i = 0; i <= 9; i++)
                peakParams.Add(new PeakParam
                                   {
                                       Id = string.Format("Number{0}", i),
                                       Name = string.Format(Properties.Resources.ParamNumber, i),
                                       IsExport = false
                                   });

            // The collection is returned in the serialized string form that PeakParamsHtml stores,
            // not as objects.
            return Serializer.SerializeToBase64String(peakParams);
        }

        /// <summary>
        /// Writes the embedded Template resource to fileTemplate when no file exists there,
        /// creating the parent folder first. It does not throw out of the method: both attempts are
        /// wrapped in catch blocks, and the second one swallows everything.
        /// </summary>
        private static void SaveTemplate(string fileTemplate)
        {
            // An empty path gives nothing to write to, and an existing file is kept as is, so this
            // method never overwrites a template.
            if (string.IsNullOrEmpty(fileTemplate)
                || File.Exists(fileTemplate))
                    return;

            // Path.GetDirectoryName returns null for a root path such as C:\, leaving no folder to
            // create, so the method stops there.
            var directoryTemplate = Path.GetDirectoryName(fileTemplate);
            if (directoryTemplate == null)
                return;

            // Read once before the try, so both attempts write the same text.
            var template = Properties.Resources.Template;
            try
            {
                // The parent folder is created before the write because File.WriteAllText does not
                // create missing directories.
                if (!Directory.Exists(directoryTemplate))
                    Directory.CreateDirectory(directoryTemplate);
                // WriteAllText would replace an existing file, but this point is reached only
                // after the check above found no file at this path.
                File.WriteAllText(fileTemplate, template);
            }
            catch{
                // Any failure of the first attempt, such as lacking permission to create the
                // folder or file, leads to one retry of the same steps. The retry runs inside the
                // scope returned by SecureUser.TryImpersonate, which the using block disposes when
                // done.
                try {
                    using (SecureUser.TryImpersonate()) {
                        // The folder check is repeated because the first attempt may have failed
                        // either before or after creating the folder.
                        if (!Directory.Exists(directoryTemplate))
                            Directory.CreateDirectory(directoryTemplate);
                        // If this write also fails, the empty catch drops the error and the
                        // constructor finishes without a template file at that path.
                        File.WriteAllText(fileTemplate, template);
                    }
                } catch {}
            }
        }

        #endregion
    }
}
