/*
 * Holds smart report settings as typed properties over an Extras store. Most getters read a stored
 * value with a fallback default, and most setters write the value back and pass what SetValue
 * returns to RaisePropertyChanged. Two GUI-state indexes use a separate Extras that falls back to
 * the main one. Protocol and laboratory names pass straight through to a UserInfo, and an indexer
 * exposes arbitrary string extras. Some setters clean their input first: a non-positive section
 * width, an empty file name and a folder under the reports data path are each rewritten before
 * storing.
 */
using System;
using System.Reflection;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Primitives;
using Welnovel.Chromatogram.SmartReport.Process.Properties;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using System.IO;
using System.Text;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class SmartReportSettings : NotifyPropertyChanged
    {
        #region Constructors

        public SmartReportSettings(Extras extras, UserInfo userInfo, TemplatesManager templatesManager, Extras guiSettings = null)
        {
            _extras = extras;
            _userInfo = userInfo;
            _templatesManager = templatesManager;
            // When no GUI settings store is given, GUI state is written to the main extras
            // alongside the report settings.
            _guiSettings = guiSettings ?? _extras;
        }

        #endregion

        #region Public properties

        public string ProcessId
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), "Rennodex.Chromatogram.SmartReport.Process");
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public string TemplateId
        {
            get
            {
                // Default chain: a stored TemplatePath value, then the template picked by
                // GetDefaultTemplateId. The manager lookup runs only when TemplatePath yields
                // null, but it runs on every such read, because arguments are evaluated before
                // GetValue is called.
                return _extras.GetValue(MethodBase.GetCurrentMethod(), _extras.GetValue("TemplatePath", (String)null) ?? GetDefaultTemplateId(_templatesManager));
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        /// <summary>
        /// Prefers the first master template, then the first that is neither master nor slave, then
        /// the first template of any kind. With no templates it returns an empty string.
        /// </summary>
        private string GetDefaultTemplateId(TemplatesManager manager)
        {
            var defaultTemplate = manager.Templates.FirstOrDefault(t => t.IsMaster) ??
                                  manager.Templates.FirstOrDefault(t => !t.IsMaster && !t.IsSlave) ??
                                  manager.Templates.FirstOrDefault();
            return defaultTemplate != null ? defaultTemplate.Id : string.Empty;
        }

        public ReportMode ReportMode
        {
            get
            {
                // The enum is stored as an int, so the default 0 casts to the enum's zero value.
                // The setter casts back to int to keep the stored type consistent.
                return (ReportMode)_extras.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), (int)value));
            }
        }

        public PageOrientation PageOrientation
        {
            get
            {
                return (PageOrientation)_extras.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), (int)value));
            }
        }

        /// <summary>
        /// Name constant equal to the ColumnsCount property's name, for code that refers to the
        /// property by string.
        /// </summary>
        public const string ColumnsCountPropertyName = "ColumnsCount";
        public int ColumnsCount
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }
        public string BarcodeType
        {
            get
            {
                // Defaults to the first entry in BarcodeHelper's barcode list, or to the element
                // type's default if that list is empty.
                return _extras.GetValue(MethodBase.GetCurrentMethod(), BarcodeHelper.Instance.Barcodes.FirstOrDefault());
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public double ChromatogramHeight
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), 10.0);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public bool DiagnosticsVisible
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), false);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public double ChromatogramSectionWidth
        {
            get
            {
                // NaN marks an unset width.
                return _extras.GetValue(MethodBase.GetCurrentMethod(), double.NaN);
            }
            set
            {
                // Zero and negative widths are stored as NaN, so -5 and 0 both read back as unset.
                if (value <= 0) value = double.NaN;
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public bool ChannelsOnOneChart
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), false);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public bool SaveReport
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), false);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public string ReportFolder
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), string.Empty);
            }
            set
            {
                // The name is first made valid as a directory name, then all parentheses are
                // removed.
                var p = Welnovel.Analytic31.CommonClasses.Utils.MakeDirectoryNameValid(value).Replace("(", "").Replace(")", "");
                // A rooted path counts as related to the reports root when either string contains
                // the other, ignoring case. It is then stored relative to that root. For example,
                // with root C:\Data\Reports, C:\Data\Reports\Lab1 becomes Lab1 and C:\Data becomes
                // "..". Any other path is stored as cleaned.
                if ((Path.IsPathRooted(p) && p.IndexOf(Analytic3DataPath.Reports, StringComparison.InvariantCultureIgnoreCase) > -1) ||
                    (Path.IsPathRooted(p) && Analytic3DataPath.Reports.IndexOf(p, StringComparison.InvariantCultureIgnoreCase) > -1))
                {
                    value = GetRelativePath(p, Analytic3DataPath.Reports);
                }
                else
                {
                    value = p;
                }
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }
        /// <summary>
        /// Builds a relative URI from referencePath to filePath. The result uses URI escaping and
        /// forward slashes. Both arguments must be absolute, or the Uri constructor throws.
        /// </summary>
        public static string MakeRelative(string filePath, string referencePath)
        {
            var fileUri = new Uri(filePath);
            var referenceUri = new Uri(referencePath);
            return referenceUri.MakeRelativeUri(fileUri).ToString();
        }
        /// <summary>
        /// Compares the two paths segment by segment, ignoring case, up to the first difference. It
        /// then emits one ".." for each remaining start segment, followed by the remaining
        /// destination segments.
        /// </summary>
        public static String GetRelativePath(string pFullDestinationPath, String pStartPath)
        {
            // Only the start path is made absolute and trimmed of separators; the destination is
            // split exactly as given.
            string[] l_FullStartPath = Path.GetFullPath(pStartPath).Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            string[] l_FullDestinationPath = pFullDestinationPath.Split(Path.DirectorySeparatorChar);
            int i = 0;
            for (; i < l_FullStartPath.Length; i++)
            {
                if (i < l_FullDestinationPath.Length && l_FullStartPath[i].Equals(l_FullDestinationPath[i], StringComparison.InvariantCultureIgnoreCase)) continue;
                break;
            }
            // With no common first segment, such as a different drive, the destination is returned
            // unchanged.
            if (i == 0) return pFullDestinationPath;
            var l_RelPath = new StringBuilder();
            for (int j = i; j < l_FullStartPath.Length; j++) l_RelPath.Append("..".ToString() + Path.DirectorySeparatorChar);
            for (int j = i; j < l_FullDestinationPath.Length; j++) l_RelPath.Append(l_FullDestinationPath[j].ToString() + Path.DirectorySeparatorChar);
            // Removes the trailing separator; when the two paths are equal nothing was appended,
            // so the result is an empty string.
            if (l_RelPath.Length != 0) l_RelPath.Length -= 1;
            return l_RelPath.ToString();
        }
        public string UserFileName
        {
            get
            {
                // The default file name is the report-date tag wrapped in percent signs. The
                // setter stores the same pattern for null or empty input.
                return _extras.GetValue(MethodBase.GetCurrentMethod(), "%" + SmartReportFileTags.ReportDate + "%");
            }
            set
            {
                value = string.IsNullOrEmpty(value) ? "%" + SmartReportFileTags.ReportDate + "%" : value;
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public SmartReportFormat ReportFormat
        {
            get
            {
                return (SmartReportFormat)_extras.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), (int)value));
            }
        }

        public int TabControlSelectedIndex
        {
            get
            {
                // GUI-only state is kept in _guiSettings rather than in the report extras.
                return _guiSettings.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_guiSettings.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public int DataSelectedIndex
        {
            get
            {
                return _guiSettings.GetValue(MethodBase.GetCurrentMethod(), 0);
            }
            set
            {
                RaisePropertyChanged(_guiSettings.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public bool SlaveVisible
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), false);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public bool LoadSlaves
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), true);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public string ReportName
        {
            get
            {
                return _extras.GetValue(MethodBase.GetCurrentMethod(), Resources.SmartReportSettings_ReportName);
            }
            set
            {
                RaisePropertyChanged(_extras.SetValue(MethodBase.GetCurrentMethod(), value));
            }
        }

        public string ProtocolNumber
        {
            get
            {
                // Nothing is stored in the extras here. The setters write to UserInfo and name the
                // changed property explicitly.
                return _userInfo.ProtocolNumber;
            }
            set
            {
                _userInfo.ProtocolNumber = value;
                RaisePropertyChanged("ProtocolNumber");
            }
        }

        public string LaboratoryName
        {
            get
            {
                return _userInfo.LaboratoryName;
            }
            set
            {
                _userInfo.LaboratoryName = value;
                RaisePropertyChanged("LaboratoryName");
            }
        }

        public string this[string index]
        {
            get
            {
                // Looks the entry up with a probe Extra that carries the key. What comes back for
                // an absent key is decided by Extras. The stored Value is cast to string, so a
                // value of another type throws.
                var extra = new Extra {Key = index, Value = string.Empty};
                var property = _extras[extra];
                return (string)property.Value;
            }
            set
            {
                var extraSample = new Extra { Key = index, Value = value };
                var property = _extras[extraSample];
                property.Value = value;
                // "Item[]" is the property name that WPF bindings watch for indexer changes.
                RaisePropertyChanged("Item[]");
            }
        }

        public TemplatesManager TemplatesManager { get { return _templatesManager; } }

        #endregion

        #region Overrided methods

        public override string ToString()
        {
            // Renders as TemplateId->ReportMode, which runs the TemplateId default chain when no
            // value is stored.
            return string.Format("{0}->{1}", TemplateId, ReportMode);
        }

        #endregion

        private readonly Extras _extras;
        private readonly UserInfo _userInfo;
        private readonly TemplatesManager _templatesManager;
        private readonly Extras _guiSettings;
    }
}
