/*
 * Hosts the Combine settings editor: it keeps the edited CombineSettings, the current settings
 * name and the list of stored settings files, and raises PropertyChanged for each so XAML bindings
 * refresh. Settings are reloaded when the DataContext changes, using the host view's opened
 * project, or when the chromatogram selector changes, using the selector's project. Each reload
 * first saves the outgoing settings, then binds the new ones to the selector and pushes them into
 * the SettingsUc child control. The combo box, the save button and the delete dialog work on the
 * .xml files in CombineHelper.SettingsDir.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.SettingsEdit.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.Combine.SettingsEdit
{
    public partial class CombineSettingsEditControl : INotifyPropertyChanged
    {
        private CombineSettings _settings;
        private CalculationSettings _selectedCalculation;
        private Parameter _selectedParameter;
        private string _settingsName;
        private string[] _storedSettings;
        private IAnalytic31View _view;
        private ISelectorChromatogram _source;
        /// <summary>
        /// Project whose settings are currently loaded; LoadSettings saves the outgoing settings
        /// under this id, or under the selector's project while this is still null.
        /// </summary>
        private string _loadedProjectId;

        public CombineSettings Settings
        {
            get { return _settings; }
            set { _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        public CalculationSettings SelectedCalculation
        {
            get { return _selectedCalculation; }
            set { _selectedCalculation = value;
                OnPropertyChanged(nameof(SelectedCalculation));
            }
        }

        public Parameter SelectedParameter
        {
            get { return _selectedParameter; }
            set { _selectedParameter = value;
                OnPropertyChanged(nameof(SelectedParameter));
            }
        }

        public string SettingsName
        {
            get { return _settingsName; }
            set { _settingsName = value;
                OnPropertyChanged(nameof(SettingsName));
            }
        }

        public string[] StoredSettings
        {
            get { return _storedSettings; }
            set { _storedSettings = value;
                OnPropertyChanged(nameof(StoredSettings));
            }
        }

        public IAnalytic31View View
        {
            get { return _view; }
            set {
                _view = value;
                OnPropertyChanged(nameof(View));
            }
        }

        public void RegisterIn(UniversalStorage storage)
        {
        }
        /// <summary>
        /// Данные для селектора хроматограм
        /// </summary>
        public ISelectorChromatogram Source => _source ?? (_source = CreateSelectorChromatogram());

        /// <summary>
        /// Создает данные для селектора входных хроматограм
        /// </summary>
        private ISelectorChromatogram CreateSelectorChromatogram() 
        {
            // Built lazily through Source, so the constructor's subscription and every later call
            // share this one selector.
            var source = BuilderSelectorChromatogram.CreateSelectorChromatogram();
            UserControlClasses.SetupChromatgramSelector(source.GetDataGrid() as DataGrid, "combine-chrom-selector", "CombineChromSelector");
            source.IsCheckingActive2 = true;
            return source;
        }

        public CombineSettingsEditControl()
        {
            InitializeComponent();
            this.DataContextChanged += CombineSettingsEditControlDataContextChanged;
            Source.Changed += selector =>
            {
                // No reload happens until a settings name exists, so nothing loads before the
                // first DataContext load. The last used name for the new project goes into
                // SettingsUc first, because LoadSettings reads the name back from SettingsUc.
                if (string.IsNullOrEmpty(SettingsName))
                {
                    return;
                }
                SettingsName = CombineHelper.GetLastUsedSettingsName(Source.ProjectId);
                SettingsUc.SettingsName = SettingsName;
                LoadSettings(Source.ProjectId);
            };
        }

        private void CombineSettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // View must already be set when the DataContext changes, since it is used here without
            // a check.
            LoadSettings(View.OpenedProjectId);
        }

        private void LoadSettings(string projectId)
        {
            File.WriteAllText(ReportEngine.TempFileHtml, "");
            var comboSettingsUc = SettingsUc;
            if (comboSettingsUc != null)
            {
                // The name shown in SettingsUc overrides this control's copy, so the save below
                // stores the outgoing settings under the name the user last saw.
                SettingsName = comboSettingsUc.SettingsName;
            }
            // This save must come before Settings is replaced from the DataContext, or the old
            // settings would be lost.
            CombineHelper.SaveSettings(Settings, _loadedProjectId ?? Source.ProjectId, SettingsName);
            var settings = DataContext as CombineSettings;
            Settings = settings;
            if (settings == null)
            {
                return;
            }
            // Only the first group is bound, so the settings need at least one group.
            Source.BindChromatograms(settings.GroupsInfo[0], "Chromatograms", "Project");
            Source.ProjectId = projectId;
            _loadedProjectId = projectId;

            var store = CombineHelper.LoadSettings(Settings, Source.ProjectId);
            Settings.Calculations = store.Calculations;
            // The stored name loses its .xml suffix, e.g. "Default.xml" becomes "Default".
            SettingsName = store.Name?.Replace(".xml", "");
            GetStoredSettings();
            settings.SettingsName = SettingsName;
            // SettingsUc is updated only when a stored name was found; its first calculation is
            // preselected, or null if there are none.
            if (comboSettingsUc != null && SettingsName != null)
            {
                comboSettingsUc.Settings = Settings;
                comboSettingsUc.SettingsName = SettingsName;
                comboSettingsUc.SelectedCalculation = Settings.Calculations.FirstOrDefault();
                comboSettingsUc.Project = Source.ProjectId;
            }
        }

        public event Action<bool> DataValidChanged;

        private void SettingsSelectorDropDownOpened(object sender, EventArgs e)
        {
            GetStoredSettings();
        }

        private void SettingsSelectorDropDownClosed(object sender, EventArgs e)
        {
            if (Settings == null)
            {
                return;
            }
            // An empty combo text leaves everything unchanged; otherwise only the calculations are
            // replaced, read from SettingsDir/<name>.xml.
            var name = ((ComboBox)sender).Text;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            var filePath = Path.Combine(CombineHelper.SettingsDir, $"{name}.xml");
            Settings.Calculations = CombineHelper.LoadCalculations(Settings, filePath);
            SettingsName = name;
            SettingsUc.Settings = Settings;
            SettingsUc.SettingsName = SettingsName;
            SettingsUc.Project = Source.ProjectId;
            SettingsUc.SelectedCalculation = SettingsUc.Settings.Calculations.FirstOrDefault();
        }

        private void SettingsSaveClick(object sender, RoutedEventArgs e)
        {
            // The name is the project id without prefix and extension, e.g. an unprefixed
            // Data\run1.prj gives run1, whereas LoadSettings saves under the full project id.
            var sourceName = Path.GetFileNameWithoutExtension(Utils.UnPrefix(Source.ProjectId));
            CombineHelper.SaveSettings(Settings, sourceName, SettingsName);
            MessageBox.Show(Properties.Resources.SettingsSaved, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void SettingsDeleteClick(object sender, RoutedEventArgs e)
        {
            // Does nothing if the settings folder does not exist, like GetStoredSettings, which
            // checks for it first.
            if (!Directory.Exists(CombineHelper.SettingsDir))
            {
                return;
            }
            var files = Directory.GetFiles(CombineHelper.SettingsDir, "*.xml");
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.DeleteSettings
            };
            var items = files.Select(Path.GetFileNameWithoutExtension);
            var listBox = new ListBox { SelectionMode = SelectionMode.Multiple, MinWidth = 180 };
            foreach (var item in items)
            {

                // The settings in use are listed but disabled, so they cannot be deleted. Unlike
                // GetStoredSettings, the Stream file is not filtered out.
                var listBoxItem = new ListBoxItem { Content = item, IsEnabled = item != SettingsName };
                listBox.Items.Add(listBoxItem);
            }
            var button = new Button { Content = Properties.Resources.DeleteSelected, Margin = new Thickness(0, 4, 0, 0) };
            button.Click += (o, args) =>
            {
                // Each selected name maps back to SettingsDir/<name>.xml; StoredSettings is not
                // refreshed here but is rebuilt when the drop-down next opens.
                foreach (ListBoxItem f in listBox.SelectedItems)
                {
                    var fileName = f.Content.ToString();
                    File.Delete(Path.Combine(CombineHelper.SettingsDir, $"{fileName}.xml"));
                }
                window.Close();
            };
            var stackPanel = new StackPanel { Margin = new Thickness(5) };
            stackPanel.Children.Add(listBox);
            stackPanel.Children.Add(button);
            window.Content = stackPanel;
            window.ShowDialog();
        }

        private void GetStoredSettings()
        {
            var dir = CombineHelper.SettingsDir;
            // With no settings folder, StoredSettings keeps its previous value.
            if (!Directory.Exists(dir))
            {
                return;
            }
            // For example A.xml, B.xml and Stream.xml give the names A and B.
            StoredSettings = Directory.GetFiles(dir, "*.xml").Select(Path.GetFileNameWithoutExtension).Where(s => s != "Stream").ToArray();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so a subscriber removed after the null check cannot
            // cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
