/*
 * Edits calibration-control parameters stored in an XML file and hands the chosen file path back
 * through the Apply event. LoadSettings fills Settings from the path given to the constructor, or
 * from the one picked in the open dialog, and falls back to defaults. The grid buttons add and
 * remove peak entries in Settings. Apply writes Settings to SettingsPath, first asking for a path
 * through the save dialog when none is set, and then raises Apply with that path. Reset raises
 * Apply with an empty string instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model.Helpers;
using Microsoft.Win32;

namespace Welnovel.Analytic31.Combine.SettingsEdit.UserControls
{
    /// <summary>
    ///     Interaction logic for CalibrationControlSettings.xaml
    /// </summary>
    public partial class CalibrationControlSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Default folder for both file dialogs. It is created before saving if it does not exist.
        /// </summary>
        private const string InitDir = @"c:\ProgramData\Welnovel\Analytic31\SpecialCalcs\CalibrationControlRsdR2";
        private string _settingsPath;
        private CalibrationControlParams _settings;
        private CalibrationControlPeak _selectedPeakParam;

        /// <summary>
        /// Receives the saved settings path, or an empty string when the user resets.
        /// </summary>
        public event Action<string> Apply;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Путь к файлу настроек.
        /// </summary>
        public string SettingsPath
        {
            get { return _settingsPath; }
            set
            {
                _settingsPath = value;
                OnPropertyChanged("SettingsPath");
            }
        }

        /// <summary>
        ///     Настройки.
        /// </summary>
        public CalibrationControlParams Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        /// <summary>
        ///     Выбранный параметр.
        /// </summary>
        public CalibrationControlPeak SelectedPeakParam
        {
            get { return _selectedPeakParam; }
            set
            {
                _selectedPeakParam = value;
                OnPropertyChanged("SelectedPeakParam");
            }
        }

        public CalibrationControlSettings(string value)
        {
            InitializeComponent();

            LoadSettings(value);
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            // With no path yet, the save dialog is shown. If the user cancels it, SettingsPath
            // stays empty and nothing is written or reported.
            if (string.IsNullOrEmpty(SettingsPath))
            {
                SaveSettingsClick(sender, e);
                if (string.IsNullOrEmpty(SettingsPath)) return;
            }

            // Only the default folder is created here, not the folder that SettingsPath points
            // into.
            if (!Directory.Exists(InitDir))
            {
                Directory.CreateDirectory(InitDir);
            }

            // сохранение
            Serializer.SerializeToXml(Settings, SettingsPath);

            if (Apply != null) Apply(SettingsPath);
        }

        private void ResetClick(object sender, RoutedEventArgs e)
        {
            if (Apply != null) Apply(string.Empty);
        }

        /// <summary>
        /// SettingsPath is set before reading and is kept even when the file is missing or cannot
        /// be deserialized. In that case the defaults loaded here are later written to that same
        /// path on Apply.
        /// </summary>
        private void LoadSettings(string path)
        {
            SettingsPath = path;
            try
            {
                Settings = File.Exists(SettingsPath)
                               ? Serializer.DeserializeFromXml<CalibrationControlParams>(SettingsPath)
                               : new CalibrationControlParams();
            }
            catch
            {
                Settings = new CalibrationControlParams();
            }
        }

        private void AddComponentParam(object sender, RoutedEventArgs e)
        {
            // Creates the peak list on the first add when Settings has none.
            if (Settings.CalibrationControlPeaks == null)
            {
                Settings.CalibrationControlPeaks = new ObservableCollection<CalibrationControlPeak>();
            }
            Settings.CalibrationControlPeaks.Add(new CalibrationControlPeak());
        }

        private void DeleteComponentParam(object sender, RoutedEventArgs e)
        {
            if (SelectedPeakParam == null)
            {
                return;
            }

            var index = Settings.CalibrationControlPeaks.IndexOf(SelectedPeakParam);
            Settings.CalibrationControlPeaks.RemoveAt(index);
        }

        private void OpenSettingsClick(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog {Filter = "XML files|*.xml", InitialDirectory = InitDir};
            var result = dlg.ShowDialog();
            if (result == true)
            {
                LoadSettings(dlg.FileName);
            }
        }

        /// <summary>
        /// Unlike Apply, this writes Settings at once and makes the chosen file the current
        /// SettingsPath. Apply calls this method when no path has been set yet.
        /// </summary>
        private void SaveSettingsClick(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(InitDir))
            {
                Directory.CreateDirectory(InitDir);
            }

            var dlg = new SaveFileDialog {Filter = "XML files|*.xml", InitialDirectory = InitDir};
            var result = dlg.ShowDialog();
            if (result == true)
            {
                SettingsPath = dlg.FileName;
                Serializer.SerializeToXml(Settings, dlg.FileName);
            }
        }
    }
}
