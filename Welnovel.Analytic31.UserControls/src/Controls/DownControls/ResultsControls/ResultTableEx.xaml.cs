/*
 * Switches between a per-component result table and a per-group table and exposes the active one
 * through Control for binding. IsShowGroup picks the table. Its setter swaps Control, updates the
 * toggle command's state and raises PropertyChanged. The toggle command flips the flag, and
 * ProjectStorage gets a getter and setter for it under "#ComponentsTableShowGroup". Grid settings
 * go to both tables, while column handlers come only from the component table.
 */
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
    public partial class ResultTableEx : IAnalytic31ViewControl, INotifyPropertyChanged, IAnalytic31ViewControlDataGrid
    {
        private bool _isShowGroup;
        /// <summary>
        /// The component table always keeps the "Calculation.Amplitude" column hidden.
        /// </summary>
        private readonly ResultTable _resultTable = new ResultTable().PermanentHideColumns("Calculation.Amplitude");
        private readonly ResultGroupTable _groupTable = new ResultGroupTable();
        private object _control;

        public ResultTableEx()
        {
            InitializeComponent();
            CreateCommands();
        }

        public object Control
        {
            get { return _control; }
            set { _control = value; OnPropertyChanged("Control"); }
        }

        public void Refresh()
        {
            // The cast to object gives the conditional one result type; IsShowGroup true selects
            // the group table.
            Control = !IsShowGroup ? (object)_resultTable : _groupTable;
        }

        public ResultTableEx SetDataGridProps(string value, StorageType storage)
        {
            // The two prefixes keep each table's grid settings apart for the same value, for
            // example "X" becomes "#ComponentView X" and "#GroupView X".
            _resultTable.SetDataGridProps("#ComponentView " + value, Welnovel.Analytic31.UserControls.Properties.Resources.ResultTableEx_SetDataGridProps_Результат, storage);
            _groupTable.SetDataGridProps("#GroupView " + value, storage);
            return this;
        }

        private void CreateCommands()
        {
            // Always enabled; executing toggles the flag. IsShowGroup chooses between the two icon
            // sets and the two tooltips.
            ShowCalcCurrentCalcGroup = Analytic31Command.CreateCommand(
                a => CallShowCalcCurrentCalGroup(),
                _ => true, () => IsShowGroup,
                "XIcon", "SumExIcon", "XDisabledIcon", "SumExDisabledIcon",
                Welnovel.Analytic31.UserControls.Properties.Resources.ResultTableEx_CreateCommands_Отобразить_по_группам,
                Welnovel.Analytic31.UserControls.Properties.Resources.ResultTableEx_CreateCommands_Отобразить_по_компонентам);
            btnShowCalcCurrentCalcGroup.Command = ShowCalcCurrentCalcGroup;

            // The stored value is cast straight to bool when it is read back.
            ProjectStorage.Register("#ComponentsTableShowGroup", () => IsShowGroup, a => IsShowGroup = (bool)a);
        }

        private void CallShowCalcCurrentCalGroup()
        {
            IsShowGroup = !IsShowGroup;
        }

        public bool IsShowGroup
        {
            get { return _isShowGroup; }
            // Control is swapped first, then the command is refreshed so its icon and tooltip
            // follow the new state, then listeners are notified.
            private set
            {
                _isShowGroup = value;
                Refresh();
                GuiUtils.Refresh(ShowCalcCurrentCalcGroup);
                OnPropertyChanged("IsShowGroup");
            }
        }

        public IAnalytic31Command ShowCalcCurrentCalcGroup { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void UserControlDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Every DataContext change, including to null, re-assigns Control from the current
            // flag.
            Refresh();
        }

        /// <summary>
        /// Only the component table's handlers are returned, whichever table is currently shown.
        /// </summary>
        public ColumnHandler[] GetAllColumnHandlers()
        {
            return _resultTable.GetAllColumnHandlers();
        }
    }
}
