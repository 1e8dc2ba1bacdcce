/*
 * WPF control for noise settings that lists the package's detectors. Callers get it through
 * GetControl, which either reuses one lazily created shared instance or builds a new one. Setting
 * Package triggers PackageChanged, which rebuilds Detectors from the chromatogram's channels.
 * Combo boxes wired to CbModificationLoaded watch their ItemsSource so they disable themselves
 * when nothing usable is listed and select their first item otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public partial class NoiseProcessUi : INotifyPropertyChanged, ISingleEdit
    {
        /// <summary>
        /// Shared control behind the single-edit path; it is created on first access and not
        /// reassigned afterwards.
        /// </summary>
        private static NoiseProcessUi _instance;

        private static NoiseProcessUi Instance
        {
            get
            {
                return _instance ?? (_instance = new NoiseProcessUi());
            }
        }

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings",
            typeof(NoiseSettings), typeof(NoiseProcessUi), new PropertyMetadata(null));

        public static NoiseProcessUi GetControl(NoiseSettings settings, ChromatogramPackage package, bool single)
        {
            // The shared instance keeps its identity across calls and only its Settings and
            // Package are swapped. Detectors are recomputed only when the new package differs from
            // the current one.
            if (single)
            {
                Instance.Settings = settings;
                Instance.Package = package;
                return Instance;
            }
            return new NoiseProcessUi {Settings = settings, Package = package};
        }

        public static readonly DependencyProperty PackageProperty = DependencyProperty.Register("Package",
            typeof(ChromatogramPackage), typeof(NoiseProcessUi),  new FrameworkPropertyMetadata(null, PackageChanged));

        public NoiseSettings Settings
        {
            get
            {
                return (NoiseSettings) GetValue(SettingsProperty);
            }
            set
            {
                SetValue(SettingsProperty, value);
            }
        }

        /// <summary>
        /// A null new package is ignored, so Detectors keeps its previous list when Package is
        /// cleared.
        /// </summary>
        private static void PackageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = d as NoiseProcessUi;
            if (ui == null) return;
            var package = e.NewValue as ChromatogramPackage;
            if (package == null) return;
            ui.Detectors = ui.GetDetectors(package);
        }

        public ChromatogramPackage Package
        {
            get
            {
                return (ChromatogramPackage)GetValue(PackageProperty);
            }
            set
            {
                SetValue(PackageProperty, value);
            }
        }

        public static readonly DependencyProperty DetectorsProperty = DependencyProperty.Register("Detectors",
            typeof(IEnumerable<Detector>), typeof(NoiseProcessUi), new PropertyMetadata(null));

        public IEnumerable<Detector> Detectors
        {
            get
            {
                return (IEnumerable<Detector>)GetValue(DetectorsProperty);
            }

            set
            {
                SetValue(DetectorsProperty, value);
            }
        }

        /// <summary>
        /// Groups integrable, named channels by Detector.GetDetectorName, builds one Detector per
        /// group and keeps those with a non-empty Modification. The result is materialised as an
        /// array so a binding does not re-run the query.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Yes right")]
        private IEnumerable<Detector> GetDetectors(ChromatogramPackage package)
        {
            if (package == null) return null;
            var detectorNameGroups =
                package.Chromatogram.Channels.Where(ch => ch.IsIntegrable)
                    .Where(ch => !string.IsNullOrEmpty(ch.Name)).ToArray()
                    .GroupBy(cg => Detector.GetDetectorName(cg))
                    .Select(grouping => new Detector(grouping.ToArray()))
                    .Where(d => !string.IsNullOrEmpty(d.Modification));
            return detectorNameGroups.ToArray();

        }

        /// <summary>
        /// Subscribes to the combo box's ItemsSource changes and runs the check once immediately
        /// for the items it already has.
        /// </summary>
        private void CbModificationLoaded(object sender, RoutedEventArgs e)
        {
            var control = sender as ComboBox;
            if (control == null) return;
            var prop = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
            prop.AddValueChanged(control, ModificationsChanged);
            ModificationsChanged(control, null);
        }

        /// <summary>
        /// An empty list disables the box. Otherwise the box is enabled only when at least one
        /// string item is non-empty, so a list of only non-string items is disabled too. When
        /// nothing is selected, the first item is selected even if the box was just disabled.
        /// </summary>
        private void ModificationsChanged(object sender, EventArgs e)
        {
            var control = sender as ComboBox;
            if (control == null) return;
            if (control.Items.Count == 0)
            {
                control.IsEnabled = false;
                return;
            }
            control.IsEnabled = !(control.Items.OfType<string>().All(string.IsNullOrEmpty));
            if (control.SelectedIndex >= 0) return;
            control.SelectedIndex = 0;
        }

        public NoiseProcessUi()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void InstrumentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Acts on the shared instance, not on this object, so clearing a non-shared control leaves
        /// its own Settings in place.
        /// </summary>
        public void Clear()
        {
            Instance.Settings = null;
            Instance.Settings = null;
        }
    }

    public partial class NoiseSettingsControl : UserControl
    {
        public NoiseSettingsControl()
        {
            InitializeComponent();
        }
    }
}
