/*
 * Edits the sampler mode held in Settings and offers two plugin commands that save it to a file
 * and read it back. Saving writes Settings.Mode as XML to the chosen path, stores that path and
 * the file name up to its first dot in the mode, then re-reads the file into each analysis whose
 * mode name matches. Opening pre-fills the dialog with the last saved path, deserializes the
 * chosen file and replaces Settings.Mode only if reading succeeds. Both dialogs are created once
 * and reused, so their settings carry over from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using LiquidAutosampler.Properties;
using Microsoft.Win32;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Interaction logic for Mode.xaml
    /// </summary>
    public partial class Mode : IPluginControl, ISettingsPluginControl
    {
        private static readonly string ControlName = Properties.Resources.ModeEditorName;
        private readonly SaveFileDialog _saveFileDialog;
        /// <summary>
        /// Full path of the last successful save from this control; it stays empty until then, and
        /// OpenMode uses it to pre-fill the open dialog.
        /// </summary>
        private string _saveDirectory = "";
        private readonly OpenFileDialog _openFileDialog;

        public Mode()
        {
            InitializeComponent();

            _saveFileDialog = new SaveFileDialog();
            _openFileDialog = new OpenFileDialog();
            // Must run after both dialogs exist, since it sets their properties.
            FileDialogConfigurator();

            // Both commands can always execute; the same icon brush is used for the enabled and
            // disabled states, and it is null if the resource is not found.
            SaveModeCommand = new PluginCommand(
                Properties.Resources.SaveMode,
                SaveModeExecuted,
                SaveModeCanExecute,
                Properties.Resources.SaveMode)
            {
                Icon = TryFindResource("SaveRegimeIcon") as Brush,
                DisabledIcon = TryFindResource("SaveRegimeIcon") as Brush,
            };
            ReadModeCommand = new PluginCommand(
                Properties.Resources.ReadMode,
                OpenModeExecuted,
                OpenModeCanExecute,
                Properties.Resources.ReadMode)
            {
                Icon = TryFindResource("OpenRegimeIcon") as Brush,
                DisabledIcon = TryFindResource("OpenRegimeIcon") as Brush,
            };
        }
        
        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return SaveModeCommand;
                yield return ReadModeCommand;
                yield break;
            }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            get { return string.Format("{0} [{1}]", ControlName, SamplerPlugin.PluginName); }
        }

        public Brush TitleForeground
        {
            get
            {
                return Brushes.Black;
            }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// SaveModeCommand.
        /// </summary>
        public PluginCommand SaveModeCommand { get; private set; }

        private void SaveModeExecuted(object obj)
        {
            SaveMode();
        }

        private bool SaveModeCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// ReadModeCommand.
        /// </summary>
        public PluginCommand ReadModeCommand { get; set; }

        private void OpenModeExecuted(object obj)
        {
            OpenMode();
        }

        private bool OpenModeCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Dependency property for <see cref="Settings"/>.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(Settings), typeof(Mode), new PropertyMetadata(default(Settings)));

        /// <summary>
        /// Settings of plugin.
        /// </summary>
        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }
        
        /// <summary>
        /// Dependency property for <see cref="Master"/>.
        /// </summary>
        public static readonly DependencyProperty MasterProperty =
            DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Mode), new PropertyMetadata(default(IPeripheryPluginMaster)));

        /// <summary>
        /// Interface for interaction with master application.
        /// </summary>
        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        /// <summary>
        /// Dependency property for <see cref="SamplerWork"/>.
        /// </summary>
        public static readonly DependencyProperty SamplerWorkProperty =
            DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Mode));

        /// <summary>
        /// Controlling the work of the sampler in manual mode.
        /// </summary>
        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }

        /// <summary>
        /// Configuration of standard save and open file dialogs.
        /// </summary>
        private void FileDialogConfigurator()
        {
            // The save dialog starts with the mode resource as its file name; the open dialog gets
            // no file name here, because OpenMode sets one on each call.
            _saveFileDialog.FileName = Properties.Resources.Mode;
            _saveFileDialog.DefaultExt = Properties.Resources.DefaultFileExtension;
            _saveFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
            _saveFileDialog.Title = Properties.Resources.SavingMethod;

            _openFileDialog.DefaultExt = Properties.Resources.DefaultFileExtension;
            _openFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
            _openFileDialog.Title = Properties.Resources.OpeningMethod;
        }

        private void SaveMode()
        {
            bool? result = _saveFileDialog.ShowDialog();
            // Cancelling or closing the dialog returns false or null, and nothing is saved.
            if (result != true) return;

            // Holds the full file path chosen in the dialog.
            _saveDirectory = _saveFileDialog.FileName;

            Settings.Mode.MethodPath = _saveDirectory;
            var safeFileName = _saveFileDialog.SafeFileName;
            // The name is cut at the first dot of the bare file name, so "run.v2.xml" gives "run".
            Settings.Mode.MethodName = safeFileName.Substring(0, safeFileName.IndexOf(".", StringComparison.Ordinal));

            // Path and name are stored in the mode before serializing, so the written XML already
            // contains them.
            File.WriteAllText(_saveDirectory, SerializerHelper.ToXmlString(Settings.Mode));
            // Runs after the write so that the analyses read back exactly what was saved.
            ReloadMode(Settings.Mode.MethodName, Settings.Mode.MethodPath);
        }

        /// <summary>
        /// Reloading the saved mode into the analyses that use it.
        /// </summary>
        /// <param name="modeName">Name mode.</param>
        /// <param name="modePath">Path mode.</param>
        private void ReloadMode(string modeName, string modePath)
        {
            // Each matching analysis gets its own object deserialized from the file, so the
            // analyses do not share one Mode instance; analyses with other names keep their mode,
            // and nothing changes if the file no longer exists.
            foreach (var analysis in Settings.Analyses)
            {
                if (analysis.AnalysisModeName != modeName || !File.Exists(modePath))
                    continue;

                analysis.AnalysisMode = SerializerHelper.FromXmlString<LiquidAutosampler.Mode>(File.ReadAllText(modePath));
            }
        }

        private void OpenMode()
        {
            // Pre-fills the last saved path, or clears the name when nothing has been saved yet.
            _openFileDialog.FileName = _saveDirectory != string.Empty ? _saveDirectory : string.Empty;
            bool? result = _openFileDialog.ShowDialog();
            if (result != true) return;
            LiquidAutosampler.Mode mode;
            // Read or parse errors are shown in a message box and leave Settings.Mode unchanged.
            try
            {
                mode = SerializerHelper.FromXmlString<LiquidAutosampler.Mode>(File.ReadAllText(_openFileDialog.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.OpeningMethod, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Only the current mode is replaced; unlike saving, the analyses are not updated.
            Settings.Mode = mode;
        }
    }

}
