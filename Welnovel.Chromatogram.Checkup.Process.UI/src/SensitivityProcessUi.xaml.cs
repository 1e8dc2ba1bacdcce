/*
 * Control for sensitivity settings with two chromatogram selectors: one limited to baseline
 * chromatograms and one for chromatograms used in the calculation. GetControl resolves the
 * chromatogram file and its project path, and fills Settings before Package because the Package
 * setter may replace the baseline with the latest one when LoadLatestBaseLine is set. The
 * calculation selection lives in Settings.ChromatogramsForCalc as one NUL-separated string. It is
 * written when a chromatogram is checked and read back when the selector becomes visible.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public partial class SensitivityProcessUi : INotifyPropertyChanged
    {
        #region Filtration

        #region Fields

        /// <summary>
        /// Purpose text for calibration chromatograms, produced by the enum's type converter so it
        /// compares directly with a chromatogram's Purpose string.
        /// </summary>
        private readonly string _calibrationPurpose;
        private SensitivitySettings _settings;
        private string _projectPath;
        private ChromatogramPackage _package;
        /// <summary>
        /// Purpose text for baseline chromatograms, used by both selector filters.
        /// </summary>
        private readonly string _filterPurpose;
        private string _chromatogramPath;

        #endregion

        #region Ctors

        public static SensitivityProcessUi GetControl(PluginData data, Extras extras)
        {
            var chromatogramPath = ChromatogramFileNameHelper.GetChromatogramFileName(data.Package.Chromatogram);
            var projectPath = ProjectManager.GetProjectPath(chromatogramPath);
            // Object initializer assignments run in order. Settings must come before Package,
            // since the Package setter reads Settings and would throw on null.
            return new SensitivityProcessUi
            {
                Settings = new SensitivitySettings(extras, data.Package.Chromatogram),
                Package = data.Package,
                ProjectPath = projectPath,
                ChromatogramPath = chromatogramPath
            };
        }

        private SensitivityProcessUi()
        {
            _filterPurpose = TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline);
            _calibrationPurpose = TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Calibration);
            InitializeComponent();
        }

        #endregion

        #region Properties

        public SensitivitySettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        public string ProjectPath
        {
            get
            {
                return _projectPath;
            }
            private set
            {
                _projectPath = value;
                PropertyChanged.Raise(this, "ProjectPath");
            }
        }

        public string ChromatogramPath
        {
            get
            {
                return _chromatogramPath;
            }
            set
            {
                _chromatogramPath = value;
                PropertyChanged.Raise(this, "ChromatogramPath");
            }
        }

        private ChromatogramPackage Package
        {
            get
            {
                return _package;
            }
            set
            {
                // With LoadLatestBaseLine set, every new package overwrites any chosen baseline
                // with the latest one BaseLineHelper finds for it.
                if (Settings.LoadLatestBaseLine)
                {
                    Settings.BaseLineChromatogram = BaseLineHelper.GetLatestBaseLine(value);
                }
                _package = value;
            }
        }

        #endregion

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// The latest baseline is fetched after a dispatcher turn, and the selector is updated
        /// again once it has been fetched.
        /// </summary>
        private void LastCheckBoxOnChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            if (checkBox.IsChecked.GetValueOrDefault())
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    Settings.BaseLineChromatogram = BaseLineHelper.GetLatestBaseLine(Package);
                    ChromatogramsSelector.SelectChromatogramsByPath(new[] { Settings.BaseLineChromatogram });
                }));
            }
            // This runs on both check and uncheck, selecting the current baseline right away; on
            // check, the queued action selects again later.
            ChromatogramsSelector.SelectChromatogramsByPath(new[] { Settings.BaseLineChromatogram });
        }

        private void SelectorFilter(object sender, ChromatogramsFilterEventArgs e)
        {
            e.Accepted = !e.Chromatogram.IsMethod && e.Chromatogram.Purpose == _filterPurpose;
        }

        private void CalcSelectorFilter(object sender, ChromatogramsFilterEventArgs e)
        {
            // Method chromatograms and baselines are always excluded, and calibration
            // chromatograms pass only while CalcCalibrationChromatograms is set.
            e.Accepted = !e.Chromatogram.IsMethod && e.Chromatogram.Purpose != _filterPurpose && (e.Chromatogram.Purpose != _calibrationPurpose || Settings.CalcCalibrationChromatograms);
        }

        private void CalcCalibrationChecked(object sender, RoutedEventArgs e)
        {
            // Refreshing re-runs CalcSelectorFilter so the changed calibration setting takes
            // effect.
            CalcChromatogramsSelector.Refresh(false);
        }

        private void ChromatogramChecked(object sender, EventArgs e)
        {
            // NUL separates the paths because a file path cannot contain it. For example, a.chr
            // and b.chr become a.chr, NUL, b.chr, and SelectorVisibleChanged splits on the same
            // character.
            Settings.ChromatogramsForCalc =
                string.Join(((char)0).ToString(CultureInfo.InvariantCulture), CalcChromatogramsSelector.CheckedChromatograms);
        }

        private void SelectorVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Deferred so the checks are restored after the visibility change is processed, and
            // only when the selector becomes visible. A null setting clears the checks, and an
            // empty string yields a single empty path.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                var selector = sender as ChromatogramsSelector;
                if (selector == null) return;
                if (!(bool)e.NewValue) return;
                selector.CheckedChromatograms = Settings.ChromatogramsForCalc == null ? null : Settings.ChromatogramsForCalc.Split((char)0);
            }));
        }
    }
}
