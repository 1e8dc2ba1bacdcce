/*
 * Lists the RAC data sources and lets the user view and edit the text of the selected one. Picking
 * a source loads its file text. Assigning RacText saves it back to the selected source. The Add,
 * Remove, Refresh and ShowFolder commands change the files in RACDataStorage. Save, add, remove
 * and refresh do not reload anything here: they raise NeedRefresh, and the host is expected to
 * call DoRefresh in return.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.RAC.Process.UI.Properties;

namespace Welnovel.Analytic31.RAC.Process.UI
{
    /// <summary>
    /// Interaction logic for RacEditor.xaml
    /// </summary>
    public partial class RacEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the text of the file of the selected source.
        /// </summary>
        private string _racText;
        private RACDataSource[] _racDataSources;

        public RacEditor()
        {
            InitializeComponent();
            this.CreateCommands();
        }

        /// <summary>
        /// Sets the text and notifies bindings without saving, so loading a file never writes it
        /// back.
        /// </summary>
        private void SetRacText(string value)
        {
            _racText = value;
            OnPropertyChanged("RacText");
        }

        public string RacText 
        {
            get { return this._racText; }
            // Every assignment through the property, such as one made by a binding, saves at once
            // and asks the host to refresh.
            set
            {
                this.SetRacText(value);
                this.Save();
            }
        }

        #region Save

        private void Save()
        {
            string raccontents = this.RacText;
            var racds = this.lstBox.SelectedItem as RACDataSource;
            // With nothing selected, the text is kept in memory only and nothing is saved or
            // refreshed.
            if (racds == null)
                return;

            racds.Save(raccontents);
            OnNeedRefresh();
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public void DoRefresh()
        {
            // The selected index is read before the list is replaced and applied again afterward,
            // so the same position stays selected.
            int oldindex = this.lstBox.SelectedIndex;
            this.RACDataSources = RACDataStorage.Instance.RACDataSources;
            RestoreIndex(oldindex);
        }

        private void RestoreIndex(int index)
        {
            // Clamps the index to the list; with 3 sources, -1 becomes 0 and 5 becomes 2. With an
            // empty list, Min(0, -1) gives -1, which clears the selection.
            int argIndex = Math.Max(0, index);
            argIndex = Math.Min(argIndex, this.RACDataSources.Length - 1);
            this.lstBox.SelectedIndex = argIndex;
        }

        public RACDataSource[] RACDataSources
        {
            get { return _racDataSources; }
            set
            {
                this._racDataSources = value;
                this.OnPropertyChanged("RACDataSources");
            }
        }

        private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var racds = this.lstBox.SelectedItem as RACDataSource;
            if (racds == null)
            {
                this.SetRacText(string.Empty);
                return;
            }

            // SetRacText is used rather than the property, so showing a file does not save it.
            this.SetRacText(RACData.ParseFileText(racds.FileName));
        }

        #region Commands

        private void CreateCommands()
        {
            Add = Analytic31Command.CreateCommand(
                _ => this.AddExecuted(),
                _ => true,
                "PlusBtnIcon",
                "PlusBtnDisabledIcon",
                Properties.Resources.RacEditor_CreateCommands_Добавить_набор_данных,
                Analytic31CommandType.Button);
            Remove = Analytic31Command.CreateCommand(
                _ => this.RemoveExecuted(),
                _ => this.RemoveCanExecute(),
                "MinusBtnIcon",
                "MinusBtnDisabledIcon",
                Properties.Resources.RacEditor_CreateCommands_Удалить_набор_данных,
                Analytic31CommandType.Button);
            Refresh = Analytic31Command.CreateCommand(
                _ => this.RefreshExecuted(),
                _ => true,
                "RefreshIcon",
                Properties.Resources.RacEditor_CreateCommands_Обновить,
                null,
                Analytic31CommandType.Button);
            ShowFolder = Analytic31Command.CreateCommand(
                _ => this.ShowFolderExecuted(),
                _ => true,
                "OpenIcon",
                "DisabledOpenIcon",
                Properties.Resources.RacEditor_CreateCommands_Показать_папку,
                Analytic31CommandType.Button);
        }

        /// <summary>
        /// Raised after save, add, remove and refresh, so the host can reload storage and this
        /// list.
        /// </summary>
        public event Action NeedRefresh;
        private void OnNeedRefresh()
        {
            var handler = NeedRefresh;
            if (handler != null) 
                handler();
        }

        public IAnalytic31Command Add { get; private set; }
        private void AddExecuted()
        {
            var racds = this.lstBox.SelectedItem as RACDataSource;
            // With nothing selected, the first source is copied; this needs storage to hold at
            // least one source.
            if (racds == null)
                racds = RACDataStorage.Instance.RACDataSources.First();

            // The new source gets the localized default name and a copy of the chosen source's
            // text.
            RACDataStorage.Instance.Create(Properties.Resources.RacEditor_AddExecuted_Набор_условий, RACData.ParseFileText(racds.FileName));
            OnNeedRefresh();
        }

        public IAnalytic31Command Remove { get; private set; }
        private bool RemoveCanExecute()
        {
            var racds = this.lstBox.SelectedItem as RACDataSource;
            // Only a selected, non-permanent source can be removed.
            if (racds == null)
                return false;
            return !racds.IsPermanent;
        }
        private void RemoveExecuted()
        {
            // The checks are repeated because the command can run without a fresh CanExecute
            // query.
            var racds = this.lstBox.SelectedItem as RACDataSource;
            if (racds == null)
                return;
            if (racds.IsPermanent)
                return;
            // The file is deleted inside an impersonation scope that is disposed afterward; a
            // failed delete is logged and not rethrown.
            using (Utils.TryImpersonate())
            {
                try
                {
                    System.IO.File.Delete(racds.FileName);
                }
                catch (Exception e)
                {
                    StaticLog.Log(e, false);
                }
            }
            // A refresh is requested whether or not the delete succeeded.
            OnNeedRefresh();
        }

        public IAnalytic31Command Refresh { get; private set; }
        private void RefreshExecuted()
        {
            OnNeedRefresh();
        }

        public IAnalytic31Command ShowFolder { get; private set; }
        private void ShowFolderExecuted()
        {
            // CheckRACPaths is called before RACPaths is opened in the file browser.
            RACDataStorage.CheckRACPaths();
            Utils.ShowFile(RACDataStorage.RACPaths);
        }
        
        #endregion
    }
}
