/*
 * Edits a programmable setting as a table of sections and keeps the table and the setting's
 * Assigned value in step in both directions. Param follows the DataContext; when its Info is a
 * ProgInfo, a ProgrammableParameters collection is built from it and exposed as ProgParams for the
 * DataGrid. Each collection gets a ChangeTracker whose Changed event writes the rows back through
 * SaveToParam. An outside change of Assigned reloads the collection on the dispatcher. While the
 * editor stores rows, it detaches from the setting's PropertyChanged so that its own write does
 * not cause a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    ///   Interaction logic for NewProgParamsEditor.xaml
    /// </summary>
    public partial class NewProgParamsEditor
    {
        public NewProgParamsEditor()
        {
            InitializeComponent();
            // A Binding without a path yields the DataContext object itself, so Param follows
            // whatever setting the control is given as DataContext, and ParamChanged runs on each
            // change.
            SetBinding(ParamProperty, new Binding());
        }

        #region Param

        /// <summary>
        ///   Programmable parameter and methods are defined here.
        /// </summary>
        public Param Param
        {
            get { return (Param) GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        public static readonly DependencyProperty ParamProperty =
            DependencyProperty.Register("Param", typeof (Param), typeof (NewProgParamsEditor),
                                        new FrameworkPropertyMetadata(null, ParamChanged));

        /// <summary>
        /// Moves the PropertyChanged subscription from the old setting to the new one, so a
        /// replaced setting no longer drives this editor. A collection is built only when Info is a
        /// ProgInfo; otherwise ProgParams is cleared.
        /// </summary>
        private static void ParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as NewProgParamsEditor;
            if (that == null)
            {
                return;
            }

            var oldParam = e.OldValue as Param;
            var newParam = e.NewValue as Param;
            if (oldParam != null)
            {
                oldParam.PropertyChanged -= that.ParamPropertyChanged;
            }

            // Clearing first means a null or non-ProgInfo setting leaves no stale table; the
            // ProgParams change callback also drops the old tracker.
            that.ProgParams = null;
            if (newParam == null)
            {
                return;
            }
            // The subscription is made for any non-null setting, before the ProgInfo check, so a
            // later Assigned change still reaches ParamPropertyChanged.
            newParam.PropertyChanged += that.ParamPropertyChanged;

            if (!(newParam.Info is ProgInfo))
            {
                return;
            }

            // Param already holds newParam when this callback runs, so the table is built from the
            // new setting.
            that.ProgParams = new ProgrammableParameters(that.Param);
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the Assigned list reloads the table; other property changes are
            // ignored.
            if (e.PropertyName != "Assigned")
            {
                return;
            }

            // BeginInvoke queues the reload on this control's dispatcher and returns at once, so
            // the table is only touched on the UI thread, after the raising code has finished.
            Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      // Update reloads the existing collection in place,
                                                      // keeping its tracker and the grid's items; a new
                                                      // collection is built only when none exists.
                                                      if (ProgParams == null)
                                                      {
                                                          ProgParams = new ProgrammableParameters(Param);
                                                      }
                                                      else
                                                      {
                                                          ProgParams.Update(Param);
                                                      }
                                                  }));
        }

        public ProgrammableParameters ProgParams
        {
            get { return (ProgrammableParameters) GetValue(ProgParamsProperty); }
            set { SetValue(ProgParamsProperty, value); }
        }


        public static readonly DependencyProperty ProgParamsProperty =
            DependencyProperty.Register("ProgParams", typeof (ProgrammableParameters), typeof (NewProgParamsEditor),
                                        new FrameworkPropertyMetadata(null, ProgParamsChanged));

        /// <summary>
        /// Watches the current ProgParams collection; it is replaced for each new collection and is
        /// null while ProgParams is null.
        /// </summary>
        private ChangeTracker _paramsTracker;

        private static void ProgParamsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as NewProgParamsEditor;
            if (that == null)
            {
                return;
            }

            // Detaching the old tracker stops edits of a dropped collection from being written
            // into the setting.
            if (that._paramsTracker != null)
            {
                that._paramsTracker.Changed -= that.ParamsChanged;
                that._paramsTracker = null;
            }

            var newValue = e.NewValue as ProgrammableParameters;
            if (newValue == null)
            {
                return;
            }

            that._paramsTracker = new ChangeTracker(newValue, null, 50);
            that._paramsTracker.Changed += that.ParamsChanged;
        }

        private void ParamsChanged(object sender, EventArgs e)
        {
            // IsUpdating is true while the collection loads from Assigned, so a load is not
            // written straight back.
            if (Param == null || ProgParams.IsUpdating)
            {
                return;
            }

            try
            {
                // SaveToParam assigns Assigned; if that raises the Assigned notice, the detached
                // handler keeps it from queueing a reload of the list just written. The finally
                // block reattaches the handler even if saving throws.
                Param.PropertyChanged -= ParamPropertyChanged;
                StoreParams();
            }
            finally
            {
                Param.PropertyChanged += ParamPropertyChanged;
            }
        }

        /// <summary>
        /// Does nothing while either the setting or the table is missing.
        /// </summary>
        private void StoreParams()
        {
            if (Param == null)
            {
                return;
            }
            if (ProgParams == null)
            {
                return;
            }
            ProgParams.SaveToParam();
        }

        /// <summary>
        /// Stores the table once more when the control unloads, so the setting holds the last rows.
        /// </summary>
        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            StoreParams();
        }

        #endregion

        #region Editor Buttons

        private void OnAddParam(object sender, EventArgs e)
        {
            OnAddSection(sender, e);
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            OnDeleteSection(sender, e);
        }

        private void OnAddSection(object sender, EventArgs e)
        {
            // The tracker handler is detached during the Add, and the store is done once,
            // explicitly, in finally, so the new row is saved at once.
            _paramsTracker.Changed -= ParamsChanged;
            try
            {
                // The new row copies the last row, or a default row when the table is empty. A NaN
                // speed becomes 0, so only a row loaded without a speed keeps the blank speed
                // cell. For example, a last row with Speed NaN, Time 5 and Value 100 gives a new
                // row with Speed 0, Time 5 and Value 100.
                ProgrammableParam lastSection = ProgParams.LastOrDefault() ?? new ProgrammableParam();
                ProgParams.Add(new ProgrammableParam
                                   {
                                       Speed = double.IsNaN(lastSection.Speed) ? 0 : lastSection.Speed,
                                       Time = lastSection.Time,
                                       RunTime = lastSection.RunTime,
                                       Value = lastSection.Value,
                                       Format = Param != null ? Param.Info.Format : null
                                   });
            }
            finally
            {
                _paramsTracker.Changed += ParamsChanged;
                ParamsChanged(this, null);
            }
        }

        private void OnDeleteSection(object sender, EventArgs e)
        {
            // At least one row stays: with one row or none nothing happens; otherwise the last row
            // is removed and the change is stored as in an add.
            if (ProgParams.Count < 2)
            {
                return;
            }

            _paramsTracker.Changed -= ParamsChanged;
            try
            {
                ProgParams.RemoveAt(ProgParams.Count - 1);
            }
            finally
            {
                _paramsTracker.Changed += ParamsChanged;
                ParamsChanged(this, null);
            }
        }

        #endregion

        #region DataGrid Columns 

        private void DataGridDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // Headers and limits are bound with this control as Source, so they follow the
            // ProgParams property rather than the grid's DataContext and are re-read when a new
            // collection is assigned. The grid needs at least three columns: column 0 is speed
            // with Range2 limits, column 1 is value with Range, and column 2 is time with Range1.
            Binding binding = new Binding("ProgParams.SpeedName") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[0], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min2") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[0], DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max2") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[0], DataGridDoubleColumn.MaxProperty, binding);


            binding = new Binding("ProgParams.ValueName") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[1], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[1], DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[1], DataGridDoubleColumn.MaxProperty, binding);

            binding = new Binding("ProgParams.TimeName") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[2], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min1") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[2], DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max1") { Source = this };
            BindingOperations.SetBinding(dataGrid.Columns[2], DataGridDoubleColumn.MaxProperty, binding);
            // StringFormat is copied, not bound, so it takes the Format of the collection present
            // at this moment and is skipped when there is none.
            if (ProgParams != null)
            {
                foreach (DataGridDoubleColumn col in dataGrid.Columns.OfType<DataGridDoubleColumn>())
                {
                    col.StringFormat = ProgParams.Format;
                }
            }
        }

        #endregion

        #region Grid Tools

        private void OnMoveDown(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as ProgrammableParam;
            if (param == null)
            {
                return;
            }
            var index = ProgParams.IndexOf(param);
            // Cannot move last and first row's down
            if (index >= ProgParams.Count - 1 || index == 0)
            {
                return;
            }
            // With rows A, B, C, D and B selected (index 1), removing B gives A, C, D, and
            // inserting at 2 gives A, C, B, D; the row is then reselected.
            ProgParams.Remove(param);
            ProgParams.Insert(index + 1, param);
            GrdParams.SelectedItem = param;
        }

        private void OnMoveUp(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as ProgrammableParam;
            if (param == null)
            {
                return;
            }
            var index = ProgParams.IndexOf(param);
            // Cannot move first two rows up
            if (index <= 1)
            {
                return;
            }
            // Because index 1 is blocked as well, no row can take the first position. Moving C
            // (index 2) in A, B, C, D removes it, giving A, B, D, and inserts it at 1, giving A,
            // C, B, D.
            ProgParams.Remove(param);
            ProgParams.Insert(index - 1, param);
            GrdParams.SelectedItem = param;
        }

        #endregion

        #region Keyboard Events

        /// <summary>
        /// Set when the grid raises Loaded; the move handlers read the selected row from it.
        /// </summary>
        private DataGrid GrdParams { get; set; }

        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            GrdParams = sender as DataGrid;
        }

        #endregion
    }

    /// <summary>
    ///   Programmable parameter section item definition.
    /// </summary>
    public class ProgrammableParam : NotifyPropertyChanged
    {
        #region Local Variables

        private double _speed;
        private double _value;
        private double _time;
        private double _runTime;
        private string _format;

        #endregion


        #region Public Properties

        /// <summary>
        /// NaN marks a row with no speed of its own: SpeedDoubleColumn shows nothing for it,
        /// SaveToParam writes nothing for it, and a row added after it gets 0.
        /// </summary>
        public double Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value); }
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        public double RunTime
        {
            get { return _runTime; }
            set { SetProperty(ref _runTime, value); }
        }

        /// <summary>
        /// Set from the setting's Info.Format on rows created by loading or adding; the grid
        /// columns take their StringFormat from the collection's Format.
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }

        #endregion
    }
}
