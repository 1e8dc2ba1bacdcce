/*
 * Runs the analysis sequence editor as a plugin control, offering Add and Delete commands to the
 * host and a button that loads a saved method file into the selected analysis. Settings, Master
 * and SamplerWork come in through dependency properties and stay null until something assigns
 * them. The grid's selected row index is used directly as an index into Settings.Analyses, so the
 * grid rows and that list must share one order.
 */
#region using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using LiquidAutosampler.Helpers;

using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui.UserControls;

using Microsoft.Win32;
using System.IO;
using ObjectToXmlSerializer = PassivePeripheryCommon.ObjectToStringSerializer;
#endregion

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Interaction logic for Sequence.xaml
    /// </summary>
    public partial class Sequence : INotifyPropertyChanged, IPluginControl, ISettingsPluginControl
    {
        #region Fields
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(Settings), typeof(Sequence), new PropertyMetadata(null));

        public static readonly DependencyProperty MasterProperty =
            DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Sequence), new PropertyMetadata(null));

        public static readonly DependencyProperty SamplerWorkProperty =
            DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Sequence), new PropertyMetadata(null));


        /// <summary>
        /// This is read once when the type is first used, so Title keeps the text of the culture
        /// that was active at that moment.
        /// </summary>
        private static readonly string ControlName = Properties.Resources.AnalysesEditorName;
        private string _modeName;
        private readonly OpenFileDialog _openFileDialog;
        #endregion

        #region Properties
        public string ModeName
        {
            get { return _modeName; }
            // PropertyChanged is raised on every set, even when the value has not changed.
            set
            {
                _modeName = value;
                OnPropertyChanged("ModeName");
            }
        }
        #endregion

        #region Constructors

        public Sequence()
        {
            // This runs before the commands are built so that resources declared in the XAML can
            // be found by TryFindResource; a missing key leaves the icon null through the as cast.
            InitializeComponent();

            this.AddCommand = new PluginCommand(
                Properties.Resources.SequenceAddAnalysis,
                AddCommandExecuted,
                AddCommandCanExecute,
                Properties.Resources.SequenceAddAnalysis) {Icon = (this.TryFindResource("SequenceAddIcon")) as Brush, DisabledIcon = (this.TryFindResource("SequenceAddDisabledIcon")) as Brush};

            this.DeleteCommand = new PluginCommand(
                Properties.Resources.SequenceDeleteAnalysis,
                DeleteCommandExecuted,
                DeleteCommandCanExecute,
                Properties.Resources.SequenceDeleteAnalysis) {Icon = (this.TryFindResource("SequenceDeleteIcon")) as Brush, DisabledIcon = (this.TryFindResource("SequenceDeleteDisabledIcon")) as Brush };
            _openFileDialog = new OpenFileDialog();
            OpenDialogConfigurator();


        }

        private void OpenDialogConfigurator()
        {
            _openFileDialog.DefaultExt = Properties.Resources.DefaultFileExtension;
            _openFileDialog.Filter = Properties.Resources.FilterFilesByExtension;
            _openFileDialog.Title = Properties.Resources.OpeningMethod;
        }
        #endregion

        #region Methods

        private void AddCommandExecuted(object obj)
        {
            // The new analysis is created before the mode copy below, which targets the selected
            // row, or the first analysis when nothing is selected, rather than the new entry.
            var newAnalysis = this.Settings.Analyses.AddNewAnalysis();
            if (EdSequence.SequenceDataGrid.SelectedCells.Count != 0)
            {
                var index = EdSequence.SequenceDataGrid.Items.IndexOf(EdSequence.SequenceDataGrid.SelectedCells[0].Item);
                // Only a row still labelled with the CurrentMethod resource text receives the
                // current Settings.Mode; rows holding a method loaded from a file keep it.
                if (this.Settings.Analyses[index].AnalysisModeName == Properties.Resources.CurrentMethod)
                {
                    this.Settings.Analyses[index].AnalysisMode = this.Settings.Mode;
                }
            }
            else
            {
                this.Settings.Analyses[0].AnalysisMode = this.Settings.Mode;
            }
            EdSequence.SelectedItem = newAnalysis;
            
        }

        private bool AddCommandCanExecute(object obj)
        {
            return this.Settings != null;
        }

        private void DeleteCommandExecuted(object obj)
        {
            this.Settings.Analyses.Remove(EdSequence.SelectedItem as Analysis);
            // After removal the selection falls back to the first remaining analysis, or to null
            // when the list is empty, which disables Delete.
            EdSequence.SelectedItem = this.Settings.Analyses.FirstOrDefault();
        }

        private bool DeleteCommandCanExecute(object obj)
        {
            // The && chain stops before the Status reads when nothing is selected. An analysis
            // that is sampling or in analysis cannot be deleted, and a selection that is not an
            // Analysis throws on the cast.
            return EdSequence.SelectedItem != null
                && this.Settings != null
                && ((Analysis)EdSequence.SelectedItem).Status != AnalysisStatus.Analysis
                && ((Analysis)EdSequence.SelectedItem).Status != AnalysisStatus.Sampling;
        }
        #endregion

        #region IPluginControl Members

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return this.AddCommand;
                yield return this.DeleteCommand;
            }
        }

        public PluginCommand AddCommand { get; private set; }

        public PluginCommand DeleteCommand { get; private set; }

        #endregion

        #region IControlViewModel Members

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            get { return ControlName; }
        }

        public Brush TitleForeground
        {
            get { return Brushes.Black; }
        }

        public bool IsActive { get; set; }

        #endregion
        #region ISettingsPluginControl Members

        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }

        #endregion



        private void ChooseModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, so both cancel (false) and null skip loading.
            if (_openFileDialog.ShowDialog() == true)
            {
                // The whole file is read and deserialized into a Mode. The analysis at the row of
                // the first selected cell then takes that mode and its MethodName, and with that
                // name AddCommand no longer overwrites its mode with Settings.Mode.
                LiquidAutosampler.Mode mode = ObjectToXmlSerializer.FromXmlString<LiquidAutosampler.Mode>(File.ReadAllText(_openFileDialog.FileName));
                var index = EdSequence.SequenceDataGrid.Items.IndexOf(EdSequence.SequenceDataGrid.SelectedCells[0].Item);
                this.Settings.Analyses[index].AnalysisMode = mode;
                // Master must also implement IPeripheryPluginMasterManager for the step that
                // follows, where the loaded mode's SampleVolume becomes the volume of the master's
                // new sample info.
                this.Settings.Analyses[index].AnalysisModeName = mode.MethodName;
                ((IPeripheryPluginMasterManager)Master).NewSampleInfo().SampleVolume = mode.SampleVolume;

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe on
            // another thread cannot leave a null handler between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }       
    }
}
