/*
 * Hosts a chromatogram picker for a project file and reports the user's choice through the
 * Selected event. The constructor sets the project path and selection mode, keeps the purpose
 * filter and passes the preselected paths to the Selector control. SelectorExternalFilter then
 * decides, one chromatogram at a time, whether each is listed. The Select button turns the picked
 * chromatograms into ChromatogramIdEx records sorted by number. Cancel, or a selector with no
 * chromatogram list, raises Selected with null, so subscribers must treat null as a cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.SettingsEdit.UserControls
{
    /// <summary>
    ///     Interaction logic for AdditionalChromatogramsSelector.xaml
    /// </summary>
    public partial class AdditionalChromatogramsSelector : INotifyPropertyChanged
    {
        private string _projectPath;
        private DataGridSelectionMode _selectionMode;
        /// <summary>
        /// Set once in the constructor and read on every filter call. It decides whether
        /// chromatograms are matched by purpose or by calculation type.
        /// </summary>
        private readonly ChromatogramSelectorFilter _filter;

        /// <summary>
        /// Raised with the chosen records, or with null when the user cancels or the selector has
        /// no chromatogram list.
        /// </summary>
        public event Action<ChromatogramIdEx[]> Selected;
        public event PropertyChangedEventHandler PropertyChanged;

        [Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Путь к файлу проекта.
        /// </summary>
        public string ProjectPath
        {
            get { return _projectPath; }
            set
            {
                _projectPath = value;
                OnPropertyChanged("ProjectPath");
            }
        }

        /// <summary>
        ///     Режим выбора (одиночный/множественный).
        /// </summary>
        public DataGridSelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                _selectionMode = value;
                OnPropertyChanged("SelectionMode");
            }
        }

        /// <summary>
        /// InitializeComponent must run first so that the Selector element exists before the
        /// preselected paths in chroms are handed to it.
        /// </summary>
        public AdditionalChromatogramsSelector(string path, DataGridSelectionMode selectionMode,
            ChromatogramSelectorFilter filter, string[] chroms)
        {
            InitializeComponent();

            ProjectPath = path;
            SelectionMode = selectionMode;
            _filter = filter;
            Selector.SelectChromatogramsByPath(chroms);
        }

        private void CancelSelectionClick(object sender, RoutedEventArgs e)
        {
            if (Selected != null) Selected(null);
        }

        private void SelectChromatogramsClick(object sender, RoutedEventArgs e)
        {
            if (Selector.Chromatograms != null)
            {
                // Sorts by Number, converts it to int and keeps only the file name part of each
                // path. For example, c:\data\run5.chr becomes run5.chr, and the folder is dropped.
                var result =
                    Selector.Chromatograms.OrderBy(c => c.Number)
                            .Select(
                                c => new ChromatogramIdEx { Number = Convert.ToInt32(c.Number.Value), File = Path.GetFileName(c.Path) })
                            .ToArray();

                if (Selected != null) Selected(result);
            }
            else
            {
                if (Selected != null) Selected(null);
            }
        }

        private void SelectorExternalFilter(object sender, Converter.Common.CommonControls.ChromatogramsFilterEventArgs e)
        {
            var purpose = e.Chromatogram.Purpose;
            var isPurpose = true;
            var structure = (e.Chromatogram != null) && (e.Chromatogram.CalcType != null)
                                ? e.Chromatogram.CalcType.Id
                                : string.Empty;

            // Each purpose case replaces the value to match with the string that the
            // ChromatogramPurpose type converter gives for that enum value, so the comparison
            // below is string against string. The SimulatedDistillationStandard case switches to
            // matching the calculation type Id instead.
            switch (_filter)
            {
                case ChromatogramSelectorFilter.Calibration:
                    purpose =
                        TypeDescriptor.GetConverter(typeof (ChromatogramPurpose))
                                      .ConvertToString(ChromatogramPurpose.Calibration);
                    break;
                case ChromatogramSelectorFilter.Control:
                    purpose =
                        TypeDescriptor.GetConverter(typeof (ChromatogramPurpose))
                                      .ConvertToString(ChromatogramPurpose.Control);
                    break;
                case ChromatogramSelectorFilter.Standard:
                    purpose =
                        TypeDescriptor.GetConverter(typeof (ChromatogramPurpose))
                                      .ConvertToString(ChromatogramPurpose.ReferenceMixture);
                    break;
                case ChromatogramSelectorFilter.CalibrationControl:
                    purpose =
                        TypeDescriptor.GetConverter(typeof (ChromatogramPurpose))
                                      .ConvertToString(ChromatogramPurpose.CalibrationControl);
                    break;
                case ChromatogramSelectorFilter.SimulatedDistillationStandard:
                    isPurpose = false;
                    structure = "SimDisStandard";
                    break;
            }

            // Example: with the Calibration filter, only chromatograms whose Purpose equals the
            // converted Calibration string pass. With SimulatedDistillationStandard, a
            // chromatogram without a CalcType compares an empty string with SimDisStandard and is
            // rejected. For a filter value that has no case, purpose still holds the
            // chromatogram's own Purpose, so it is compared with itself and accepted.
            e.Accepted = isPurpose
                             ? string.Equals(e.Chromatogram.Purpose, purpose)
                             : string.Equals((e.Chromatogram != null) && (e.Chromatogram.CalcType != null)
                                                 ? e.Chromatogram.CalcType.Id
                                                 : string.Empty, structure);
        }
    }
}
