/*
 * Code-behind for the editor of new checkup settings, whose DataContext is a NewCheckupSettings. A
 * DataContext change merges the common settings and the detector settings into SettingsItems for
 * the grid. Command handlers add and delete detector rows, open the reference editor and clear
 * base lines. Chromatogram selectors keep their checked paths in DetectorSettings as one joined
 * string, and when a selector becomes visible again the string is split back. GetControl either
 * refills a shared instance or builds a new control.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Welnovel.Chromatogram.Checkup.Process.UI.Helpers;
    using Welnovel.Chromatogram.Checkup.Process.UI.Properties;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Reference.Dialog;

    /// <summary>
    /// Interaction logic for NewCheckupProcess.xaml
    /// </summary>
    public partial class NewCheckupProcess : ISingleEdit
    {
        /// <summary>
        /// Created on first access and then reused. GetControl with single set and Clear both act
        /// on this one object.
        /// </summary>
        public static NewCheckupProcess Instance
        {
            get { return _instance ?? (_instance = new NewCheckupProcess()); }
        }

        public static readonly DependencyProperty ProjectPathProperty =
            DependencyProperty.Register("ProjectPath", typeof(string), typeof(NewCheckupProcess), new PropertyMetadata(null));

        public string ProjectPath
        {
            get { return (string)GetValue(ProjectPathProperty); }
            set { SetValue(ProjectPathProperty, value); }
        }

        public static readonly DependencyProperty ChromatogramPathProperty =
            DependencyProperty.Register("ChromatogramPath", typeof(string), typeof(NewCheckupProcess), new PropertyMetadata(null));

        public string ChromatogramPath
        {
            get { return (string)GetValue(ChromatogramPathProperty); }
            set { SetValue(ChromatogramPathProperty, value); }
        }

        public static readonly DependencyProperty SettingsItemsProperty =
            DependencyProperty.Register("SettingsItems", typeof(System.Collections.ObjectModel.ObservableCollection<ISettingsItem>), typeof(NewCheckupProcess), new PropertyMetadata(null));

        public System.Collections.ObjectModel.ObservableCollection<ISettingsItem> SettingsItems
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<ISettingsItem>)GetValue(SettingsItemsProperty); }
            set { SetValue(SettingsItemsProperty, value); }
        }

        private NewCheckupProcess()
        {
            // Attached before InitializeComponent, so every DataContext change from then on,
            // including one made while the XAML loads, rebuilds SettingsItems.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including the null set by Clear, leaves the previous
            // SettingsItems in place.
            var newSettings = DataContext as NewCheckupSettings;
            if (newSettings == null)
            {
                return;
            }

            // The common settings go first as a single item, followed by the detector settings, so
            // the common row comes before all detector rows.
            SettingsItems = new CompositeCollection<ISettingsItem>(
                new ISettingsItem[]{newSettings.CommonSettings},
                newSettings.DetectorsSettings);
        }

        private void CommandAddDetectorCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandAddDetectorExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var settings = DataContext as NewCheckupSettings;
            if (settings == null)
            {
                return;
            }

            var channels = settings.Chromatogram.Channels.Where(ch => ch.IsIntegrable).ToArray();

            // Takes the first integrable channel that no detector setting is named after yet. When
            // all are taken, it reuses the last channel. For example, with channels A and B and a
            // setting named A it picks B; with both used it picks B again.
            var channel = channels.FirstOrDefault(ch => settings.DetectorsSettings.All(s => !string.Equals(s.Name, ch.Name))) ?? channels.LastOrDefault();
            // With no integrable channels at all, the default detector name from resources is
            // used.
            var name = (channel == null) ? Welnovel.Chromatogram.Checkup.Process.UI.Properties.Resources.Detector : channel.Name;

            var newDetector = new DetectorSettings { Name = name };
            settings.DetectorsSettings.Add(newDetector);
            
            // The added row becomes selected, so the delete command applies to it straight away.
            GrdSettings.SelectedItem = newDetector;
        }

        private void CommandDeleteDetectorCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Deleting is enabled only for detector rows, so the common settings row can never be
            // removed this way.
            e.CanExecute = GrdSettings.SelectedItem is DetectorSettings;
        }

        private void CommandDeleteDetectorExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var detector = GrdSettings.SelectedItem as DetectorSettings;
            if (detector == null)
            {
                return;
            }

            var settings = DataContext as NewCheckupSettings;
            if (settings == null)
            {
                return;
            }

            settings.DetectorsSettings.Remove(detector);
        }

        private void CommandEditReferenceExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // The command is raised from inside a row, so the DetectorSettings is taken from the
            // DataContext of the element that raised it, not from the grid selection.
            var settings = element.DataContext as DetectorSettings;
            if (settings == null)
            {
                return;
            }

            // The editor gets the reference loaded by the row's name and the row's leading
            // component. It also gets a callback that tells whether that name is an embedded
            // reference.
            EditorDialog.OpenDialog(
                Reference.Load(settings.ReferenceName),
                Welnovel.Chromatogram.Checkup.Process.Properties.Resources.Checkup,
                Welnovel.Chromatogram.Checkup.Process.Properties.Resources.Reference_EmbeddedReferenceNames,
                Application.Current.MainWindow,
                settings.LeadingComponent,
                () => Reference.IsEmbedded(settings.ReferenceName));
        }

        private void CommandRemoveBaseLineExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var settings = element.DataContext as DetectorSettings;
            if (settings == null)
            {
                return;
            }

            settings.BaseLineChromatogram = null;
        }

        private NewCheckupSettings Settings
        {
            get { return DataContext as NewCheckupSettings; }
        }

        private void SelectorFilter(object sender, Welnovel.Converter.Common.CommonControls.ChromatogramsFilterEventArgs e)
        {
            // Hides method chromatograms and those whose Purpose equals the Baseline converter
            // string, which is the reverse of BaseLineSelectorFilter.
            e.Accepted = !e.Chromatogram.IsMethod && e.Chromatogram.Purpose != System.ComponentModel.TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline);
        }

        private void ChromatogramChecked(object sender, EventArgs e)
        {
            var cs = sender as Welnovel.Converter.Common.CommonControls.ChromatogramsSelector;
            if (cs == null)
            {
                return;
            }

            var ds = cs.DataContext as DetectorSettings;
            if (ds == null)
            {
                return;
            }

            // The checked paths are joined with a single separator character.
            // SelectorVisibleChanged splits on the same character to restore them, so the two must
            // stay the same.
            ds.ChromatogramsForCalc = string.Join(new string('Х', 1), cs.CheckedChromatograms);
        }

        private void SignalChangeChromatogramChecked(object sender, EventArgs e)
        {
            var cs = sender as Welnovel.Converter.Common.CommonControls.ChromatogramsSelector;
            if (cs == null)
            {
                return;
            }

            var ds = cs.DataContext as DetectorSettings;
            if (ds == null)
            {
                return;
            }

            ds.ChromatogramsForSignalChangeCalc = string.Join(new string('Х', 1), cs.CheckedChromatograms);
        }

        private void SelectorVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued on the dispatcher, so the restore runs after this change notification has
            // been handled, not inside it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var cs = sender as Welnovel.Converter.Common.CommonControls.ChromatogramsSelector;
                // false.Equals matches only a boxed false, so hiding the selector skips the
                // restore while a null or non-bool value goes on.
                if (cs == null || false.Equals(e.NewValue))
                {
                    return;
                }

                // A non-bool new value only switches the selector to Hidden and back to Visible,
                // and returns without restoring any selection.
                if (!(e.NewValue is bool))
                {
                    cs.Visibility = Visibility.Hidden;
                    cs.Visibility = Visibility.Visible;
                    return;
                }

                var ds = cs.DataContext as DetectorSettings;
                if (ds == null)
                {
                    return;
                }

                // An empty stored string gives no checked paths instead of one empty path, and
                // SelectChromatogramsByPath runs only when at least one path exists.
                cs.CheckedChromatograms = string.IsNullOrEmpty(ds.ChromatogramsForCalc) ? new string[0] : ds.ChromatogramsForCalc.Split('Х');

                if (cs.CheckedChromatograms.Any())
                {
                    cs.SelectChromatogramsByPath(cs.CheckedChromatograms.ToArray());
                }
            }));
        }

        private void SignalChangeSelectorVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This does the same restore as SelectorVisibleChanged for the signal-change list, but
            // without the Hidden/Visible toggle for non-bool values.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var cs = sender as Welnovel.Converter.Common.CommonControls.ChromatogramsSelector;
                if (cs == null || false.Equals(e.NewValue))
                {
                    return;
                }

                var ds = cs.DataContext as DetectorSettings;
                if (ds == null)
                {
                    return;
                }

                cs.CheckedChromatograms = string.IsNullOrEmpty(ds.ChromatogramsForSignalChangeCalc) ? new string[0] : ds.ChromatogramsForSignalChangeCalc.Split('Х');

                if (cs.CheckedChromatograms.Any())
                {
                    cs.SelectChromatogramsByPath(cs.CheckedChromatograms.ToArray());
                }
            }));
        }

        private void BaseLineSelectorFilter(object sender, Welnovel.Converter.Common.CommonControls.ChromatogramsFilterEventArgs e)
        {
            // Accepts only chromatograms whose Purpose string equals the Baseline value as given
            // by the enum's type converter.
            e.Accepted = string.Equals(e.Chromatogram.Purpose, System.ComponentModel.TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline));
        }

        private static NewCheckupProcess _instance;

        /// <summary>
        /// Loads the control
        /// </summary>
        /// <param name="extras">extras</param>
        /// <param name="chromatogram">chromatogram</param>
        /// <returns>new control</returns>
        public static NewCheckupProcess GetControl(Extras extras, Chromatogram chromatogram, bool single)
        {
            // The settings are built from extras and chromatogram before either branch.
            // DataContext is set before the paths, so SettingsItems is already rebuilt when they
            // change.
            var settings = new NewCheckupSettings(extras, chromatogram);

            if (single)
            {
                // The shared instance takes on the new settings and paths, replacing whatever it
                // showed before.
                Instance.DataContext = settings;
                Instance.ProjectPath = settings.ProjectPath;
                Instance.ChromatogramPath = settings.ChromatogramPath;
                return Instance;
            }

            // Without single, each call builds a separate control that does not share state with
            // Instance.
            return new NewCheckupProcess
            {
                DataContext = settings,
                ProjectPath = settings.ProjectPath,
                ChromatogramPath = settings.ChromatogramPath
            };
        }

        public void Clear()
        {
            // Always resets the shared Instance, creating it if needed, whichever control Clear is
            // called on.
            Instance.DataContext = null;
            Instance.ProjectPath = null;
            Instance.ChromatogramPath = null;
        }

        private void BaseLineVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var cs = sender as Welnovel.Converter.Common.CommonControls.ChromatogramsSelector;
            if (cs == null)
            {
                return;
            }

            // Only a boxed false skips. True, null or any other value makes the selector refresh
            // with false.
            if (e.NewValue is bool && !((bool)e.NewValue))
            {
                return;
            }
            
            cs.Refresh(false);
        }
    }
}
