/*
 * Holds report options as typed properties backed by entries in a shared Extras store, each looked
 * up through a protected Extra descriptor that carries its key, display name and default value.
 * The constructor reads every property, creates a ReportManager bound to these settings, and keeps
 * the manager's resource templates in step with the plugin's ReportTemplates collection.
 * PrepareTemplates also resets TemplatePath when it no longer names an existing file or a resource
 * template. IsNeedCollectDataGrid inspects the selected template's XML to decide whether the main
 * data alias is referenced.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.FReport.Process
{
    public class ReportSettings : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Text searched for inside template Expression attributes by CheckCollectDataNeeded.
        /// </summary>
        public const string MainReportDataAliasName = "Analytic3_";

        #endregion

        private readonly Extras _extras;
        private readonly PluginData _pluginData;

        public static bool IsFieldUsing(string key)
        {
            // Returns false for every key; the argument is not read.
            return false;
        }

        public ReportSettings(Extras extras, PluginData pluginData)
        {
            _extras = extras;
            _pluginData = pluginData;

            // Reads each public property once, so each getter's _extras.Item lookup runs at
            // construction. ReportManager is still null at this point, so IsNeedCollectDataGrid
            // takes its early false return instead of parsing a template.
            foreach (var pi in GetType().GetProperties())
            {
                pi.GetValue(this, null);
            }

            // The manager's own constructor lists file templates only; resource templates arrive
            // through PrepareTemplates below.
            ReportManager = new ReportManager(this);

            // Removing before adding keeps at most one subscription of this handler on the
            // collection.
            pluginData.ReportTemplates.CollectionChanged -= ReportTemplatesCollectionChanged;
            pluginData.ReportTemplates.CollectionChanged += ReportTemplatesCollectionChanged;

            PrepareTemplates(pluginData);
        }

        [Browsable(false)]
        [XmlIgnore]
        public Model.Chromatogram Chromatogram
        {
            // Null whenever the plugin has no package loaded.
            get { return _pluginData.Package == null ? null : _pluginData.Package.Chromatogram; }
        }

        public ReportManager ReportManager { get; private set; }


        private void ReportTemplatesCollectionChanged(
            object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the plugin's template collection, whatever its kind, rebuilds the full
            // resource template list.
            PrepareTemplates(_pluginData);
        }

        private void PrepareTemplates(PluginData pluginData)
        {
            // Without a package nothing is converted, so ReportManager keeps its previous resource
            // templates and TemplatePath is left as it is.
            if (pluginData.Package == null)
            {
                return;
            }

            // ToArray fixes the converted instances, so the Ids compared below belong to the same
            // objects handed to ReportManager.
            var resourceReportTemplates =
                pluginData.ReportTemplates.Select(t => new ResourceReportTemplate(t.Name, t.Template)).ToArray();

            // The path is kept only when it names an existing file or a resource Id. Example: a
            // stored path to a deleted .frx file with resources [A, B] becomes A's Id; with no
            // resources it becomes null.
            if (string.IsNullOrEmpty(TemplatePath)
                || (!File.Exists(TemplatePath) && resourceReportTemplates.All(rt => rt.Id != TemplatePath)))
            {
                TemplatePath = (resourceReportTemplates.Any()) ? resourceReportTemplates.First().Id : null;
            }

            // This setter makes ReportManager rebuild its whole Reports list, rescanning the
            // template folder as well.
            ReportManager.ResourceTemplates = resourceReportTemplates;
        }

        internal void StoreString(string key, string value)
        {
            // The value doubles as the descriptor's default, and Value is then assigned
            // explicitly, so the stored value is replaced even when the entry already had one.
            var extra = new Extra {Key = key, Value = value};
            (_extras.Item(extra)).Value = value;
        }

        internal string RestoreString(string key)
        {
            // An empty string is the descriptor's default; the cast requires the stored value to
            // be a string or null.
            var extra = new Extra {Key = key, Value = ""};
            return (string)_extras.Item(extra).Value;
        }

        public Extras Extras
        {
            get { return _extras; }
        }

        private bool CheckCollectDataNeeded()
        {
            // Each early return means no data alias is needed: no selected template, no manager
            // yet, no matching wrapper, or empty template bytes.
            if (TemplatePath == null || ReportManager == null)
                return false;

            ReportWrapper reportWrapper = ReportManager.GetReport(TemplatePath);
            if (reportWrapper == null)
                return false;

            byte[] templateBytes = reportWrapper.ReportTemplate.Template;
            if (templateBytes == null || templateBytes.Length == 0)
                return false;
            try
            {
                using (MemoryStream ms = new MemoryStream(templateBytes))
                using (XmlReader reader = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    // True as soon as any element has an Expression attribute containing the
                    // alias, e.g. Expression="[Analytic3_.Name]"; text, comment and other nodes
                    // are skipped.
                    return XElement.Load(reader).DescendantNodesAndSelf().Any(n =>
                        {
                            if (!(n is XElement))
                                return false;
                            var attr = ((XElement)n).Attribute("Expression");
                            if (attr == null)
                                return false;
                            return attr.Value.Contains(MainReportDataAliasName);
                        });
                }
            }
            catch
            {
                // Any failure to read or parse the template is reported as false rather than
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// Descriptor whose Key selects the stored entry and whose Value of "" is the default
        /// passed to Item.
        /// </summary>
        protected readonly Extra TemplatePathExtra = new Extra
                                                       {
                                                           Key = "TemplatePath",
                                                           Name = Properties.Resources.Template_Path_Extra_Description, Value=""
                                                       };

        public string TemplatePath
        {
            get { return (string) _extras.Item(TemplatePathExtra).Value; }
            set { _extras.Item(TemplatePathExtra).Value = value; }
        }

        protected readonly Extra ReportModeExtra = new Extra
                                            {
                                                Key = "ReportMode", 
                                                Name = Properties.Resources.Report_Mode_Extra_Description,
                                                Value = ReportMode.Preview
                                            };

        public ReportMode ReportMode
        {
            get { return (ReportMode)_extras.Item(ReportModeExtra).Value; }
            set
            {
                // Choosing Save also turns SaveReport on; other modes leave SaveReport unchanged.
                _extras.Item(ReportModeExtra).Value = value;
                if (value == ReportMode.Save)
                {
                    SaveReport = true;
                }
            }
        }

        /// <summary>
        /// Stored as an int; the getter unboxes it straight to the enum, which works while the
        /// stored value is an int.
        /// </summary>
        protected readonly Extra PageOrientationExtra = new Extra {Key = "PageOrientation", Value = 0};

        public PageOrientation PageOrientation
        {
            get { return (PageOrientation) (_extras.Item(PageOrientationExtra).Value); }
            set { _extras.Item(PageOrientationExtra).Value = (int) value; }
        }

        /// <summary>
        /// The default is the first entry of BarcodeHelper.Instance.Barcodes, or the element type's
        /// default when that list is empty.
        /// </summary>
        protected readonly Extra BarcodeTypeExtra =
            new Extra {Key = "BarcodeType", Value = BarcodeHelper.Instance.Barcodes.FirstOrDefault()};

        public string BarcodeType
        {
            get { return (string) _extras.Item(BarcodeTypeExtra).Value; }
            set { _extras.Item(BarcodeTypeExtra).Value = value; }
        }

        protected readonly Extra ChromatogramHeihtExtra = new Extra {Key = "ChromatogramHeight", Value = 10.0};

        public double ChromatogramHeight
        {
            get { return (Convert.ToDouble(_extras.Item(ChromatogramHeihtExtra).Value)); }
            set { _extras.Item(ChromatogramHeihtExtra).Value = value; }
        }

        protected readonly Extra ChromatogramSectionWidthExtra = new Extra {Key = "ChromatogramSectionWidth", Value = double.NaN};

        public double ChromatogramSectionWidth
        {
            get { return (Convert.ToDouble(_extras.Item(ChromatogramSectionWidthExtra).Value)); }
            set
            {
                // Zero and negative widths are stored as NaN, the same value as the default; NaN
                // itself fails the comparison and is stored unchanged.
                if (value <= 0.0)
                {
                    value = double.NaN;
                }

                _extras.Item(ChromatogramSectionWidthExtra).Value = value;
            }
        }

        protected readonly Extra ChannelsOnOneChartExtra = new Extra {Key = "ChannelsOnOneChart", Value = false};

        public bool ChannelsOnOneChart
        {
            // Convert.ToBoolean accepts non-bool stored values such as "True" or 1.
            get { return (Convert.ToBoolean(_extras.Item(ChannelsOnOneChartExtra).Value)); }
            set { _extras.Item(ChannelsOnOneChartExtra).Value = value; }
        }

        protected readonly Extra AskProtocolNumberExtra = new Extra
        {
            Key = "AskProtocolNumber",
            Name = Properties.Resources.ReportSettings_ProtocolNumberExtra,
            Value = false
        };

        public bool AskProtocolNumber
        {
            // Direct unboxing cast: the stored value must be a boolean.
            get { return (bool)_extras.Item(AskProtocolNumberExtra).Value; }
            set { _extras.Item(AskProtocolNumberExtra).Value = value; }
        }

        protected readonly Extra ReportFolderExtra = new Extra
        {
            Key = "ReportFolder",
            Name = Properties.Resources.ReportSettings_ReportFolderExtra,
            Value = Analytic3DataPath.Reports
        };

        public string ReportFolder
        {
            get { return (string)_extras.Item(ReportFolderExtra).Value; }
            set
            {
                _extras.Item(ReportFolderExtra).Value = value;
                // Only this setter and those of ReportComments, ReportFormat, SaveReport,
                // UserFileName and SamplingDate raise PropertyChanged.
                PropertyChanged.Raise(this, "ReportFolder");
            }
        }

        protected readonly Extra ReportCommentsExtra = new Extra
        {
            Key = "ReportComments",
            Name = Properties.Resources.ReportSettings_ReportCommentsExtra,
            Value = string.Empty
        };

        public string ReportComments
        {
            get { return (string)_extras.Item(ReportCommentsExtra).Value; }
            set
            {
                _extras.Item(ReportCommentsExtra).Value = value;
                PropertyChanged.Raise(this, "ReportComments");
            }
        }

        protected readonly Extra ReportFormatExtra = new Extra
        {
            Key = "ReportFormat",
            Name = Properties.Resources.ReportSettings_ReportFormatExtra,
            Value = ReportFormat.XLSX
        };

        public ReportFormat ReportFormat
        {
            get { return (ReportFormat)_extras.Item(ReportFormatExtra).Value; }
            set
            {
                _extras.Item(ReportFormatExtra).Value = value;
                PropertyChanged.Raise(this, "ReportFormat");
            }
        }

        protected readonly Extra SaveReportExtra = new Extra
        {
            Key = "SaveReport",
            Name = Properties.Resources.ReportSettings_SaveReportExtra,
            Value = false,
        };

        public bool SaveReport
        {
            get { return (bool)_extras.Item(SaveReportExtra).Value; }
            set
            {
                _extras.Item(SaveReportExtra).Value = value;
                PropertyChanged.Raise(this, "SaveReport");
            }
        }

        protected readonly Extra UserFileNameExtra = new Extra
        {
            Key = "UserFileName",
            Name = "UserFileName",
            Value = "%" + ReportFileTags.ReportDate + "%"
        };

        public string UserFileName
        {
            get
            {
                return (string) _extras.Item(UserFileNameExtra).Value;
            }
            set
            {
                // Null or empty input falls back to the default pattern; the enum name is
                // concatenated, giving "%ReportDate%".
                value = string.IsNullOrEmpty(value) ? "%" + ReportFileTags.ReportDate + "%" : value;
                _extras.Item(UserFileNameExtra).Value = value;
                PropertyChanged.Raise(this, "UserFileName");
            }
        }

        protected readonly Extra SamplingDatetExtra = new Extra
        {
            Key = "SamplingDate",
            Name = Properties.Resources.ReportSettings_SamplingDatetExtra,
            Value = null
        };

        public DateTime? SamplingDate
        {
            // The default is null, which casts to a null DateTime?.
            get { return (DateTime?)_extras.Item(SamplingDatetExtra).Value; }
            set
            {
                _extras.Item(SamplingDatetExtra).Value = value;
                PropertyChanged.Raise(this, "SamplingDate");
            }
        }

        public bool IsNeedCollectDataGrid
        {
            get
            {
                // Computed on every read, so each access parses the selected template's XML again.
                return CheckCollectDataNeeded();
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised through the Raise extension, so no handler needs to be attached for the setters
        /// to run.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
