/*
 * Edits a flat list of doubles stored in a Param's Assigned value as a grid of segment rows, and
 * writes edits back to it. The editor's Param is bound to the DataContext's Param. When it holds a
 * ProgInfo, a ProgrammableParameters collection splits Assigned into rows of value, time and
 * speed, and a ChangeTracker on that collection saves each edit back through SaveToParam. An
 * outside change to Assigned reloads the rows on the dispatcher. During a reload, IsUpdating is
 * set and saves are skipped. During a save, the Param listener is detached, so neither path
 * triggers the other. Helper converters, a speed column and a template selector let the grid show
 * a row's NaN speed as an empty cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// Interaction logic for NewProgParamsEditor.xaml
    /// </summary>
    public partial class NewProgParamsEditor : UserControl
    {
        public NewProgParamsEditor()
        {
            InitializeComponent();
            // A binding with no Source resolves against the DataContext, so Param follows whatever
            // object the control is placed on.
            SetBinding(ParamProperty, new Binding("Param"));
        }

        public Param Param
        {
            get { return (Param)GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        public static readonly DependencyProperty ParamProperty =
            DependencyProperty.Register("Param", typeof(Param), typeof(NewProgParamsEditor), new FrameworkPropertyMetadata(null, ParamChanged));

        /// <summary>
        /// Moves the Assigned listener from the old Param to the new one and rebuilds ProgParams,
        /// which in turn replaces the change tracker in ProgParamsChanged.
        /// </summary>
        private static void ParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NewProgParamsEditor editor = d as NewProgParamsEditor;
            if (editor == null)
            {
                return;
            }

            Param old = e.OldValue as Param;
            Param param = e.NewValue as Param;

            if (old != null)
            {
                // Without this, edits to a Param the editor no longer shows would still reload
                // this editor's rows.
                old.PropertyChanged -= editor.ParamPropertyChanged;
            }

            // Clearing first runs ProgParamsChanged with null, which detaches the previous tracker
            // even when no new collection is built.
            editor.ProgParams = null;
            if (param == null)
            {
                return;
            }

            param.PropertyChanged += editor.ParamPropertyChanged;

            // Only a ProgInfo describes a segmented list. For any other Param ProgParams stays
            // cleared.
            if (!(param.Info is ProgInfo))
            {
                return;
            }

            editor.ProgParams = new ProgrammableParameters(editor.Param);
        }

        /// <summary>
        /// Reacts only to Assigned, the one property LoadFromParam reads values from. Other
        /// property changes leave the rows alone.
        /// </summary>
        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Assigned")
            {
                return;
            }

            // The reload runs later on the dispatcher and reads Param at that moment, so it uses
            // the Param current when it runs, not the sender.
            Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      if (ProgParams == null)
                                                      {
                                                          ProgParams = new ProgrammableParameters(Param);
                                                          return;
                                                      }

                                                      // Update reuses existing row objects by index and
                                                      // trims extra rows, so the grid keeps its items
                                                      // instead of getting a new collection.
                                                      ProgParams.Update(Param);
                                                  }));
        }

        public ProgrammableParameters ProgParams
        {
            get { return (ProgrammableParameters)GetValue(ProgParamsProperty); }
            set { SetValue(ProgParamsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ProgParams.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ProgParamsProperty =
            DependencyProperty.Register("ProgParams", typeof(ProgrammableParameters), typeof(NewProgParamsEditor),
            new FrameworkPropertyMetadata(null, ProgParamsChanged));

        private ChangeTracker _paramsTracker;

        /// <summary>
        /// Keeps at most one tracker attached: the previous one is unsubscribed and dropped before
        /// a tracker is created for the new collection.
        /// </summary>
        private static void ProgParamsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NewProgParamsEditor editor = d as NewProgParamsEditor;
            if (editor == null)
            {
                return;
            }


            if (editor._paramsTracker != null)
            {
                editor._paramsTracker.Changed -= editor.ParamsChanged;
                editor._paramsTracker = null;
            }


            ProgrammableParameters params1 = e.NewValue as ProgrammableParameters;
            if (params1 == null)
            {
                return;
            }

            editor._paramsTracker = new ChangeTracker(params1, null, 50);
            editor._paramsTracker.Changed += editor.ParamsChanged;
        }

        /// <summary>
        /// Called by the tracker for row edits, and directly after adding or deleting a section, so
        /// the whole list is written back once.
        /// </summary>
        private void ParamsChanged(object sender, EventArgs e, string arg3)
        {
            // While LoadFromParam fills rows, IsUpdating is true, which stops a load from being
            // saved straight back into Assigned.
            if (Param == null || ProgParams.IsUpdating)
            {
                return;
            }

            try
            {
                // SaveToParam replaces Assigned. Detaching first keeps that write from queuing a
                // reload of the rows that were just saved, and the finally block restores the
                // listener even if saving throws.
                Param.PropertyChanged -= ParamPropertyChanged;
                StoreParams();
            }
            finally
            {
                Param.PropertyChanged += ParamPropertyChanged;
            }
        }

        /// <summary>
        /// Saves only when both a Param and a row collection exist. Otherwise there is nothing to
        /// write or nowhere to write it.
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
        /// Writes the current rows back when the control leaves the tree, so edits are stored even
        /// if no tracker event has fired.
        /// </summary>
        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            StoreParams();
        }

        private void OnAddParam(object sender, EventArgs e)
        {
            OnAddSection(sender, e);
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            OnDeleteSection(sender, e);
        }

        /// <summary>
        /// Appends a row that copies the last row's values. The tracker is detached during the add,
        /// so the add is saved by the one explicit ParamsChanged call at the end.
        /// </summary>
        private void OnAddSection(object sender, EventArgs e)
        {
            _paramsTracker.Changed -= ParamsChanged;

            try
            {
                ProgrammableParam last = ProgParams.LastOrDefault() ?? (new ProgrammableParam());
                // The first row's speed is NaN when the first speed is removed; a copy of it gets
                // 0 so the new row has a real speed. With no rows, the defaults of a new
                // ProgrammableParam are used.
                ProgParams.Add(new ProgrammableParam
                                   {
                                       Speed = double.IsNaN(last.Speed) ? 0 : last.Speed,
                                       Time = last.Time,
                                       RunTime = last.RunTime,
                                       Value = last.Value,
                                       Format = Param == null ? null : Param.Info.Format
                                   });
            }
            finally
            {
                _paramsTracker.Changed += ParamsChanged;
                ParamsChanged(this, null, null);
            }
        }

        /// <summary>
        /// Removes only the last row, and only while at least two rows exist, so the list never
        /// becomes empty this way.
        /// </summary>
        private void OnDeleteSection(object sender, EventArgs e)
        {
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
                ParamsChanged(this, null, null);
            }
        }

        private void DataGridDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            }

            // Column 0 is bound to speed with Min2/Max2, column 1 to value with Min/Max, and
            // column 2 to time with Min1/Max1, matching how LoadNames fills these from Range2,
            // Range and Range1.
            Binding binding = new Binding("ProgParams.SpeedName") { Source = this };
            BindingOperations.SetBinding(grid.Columns[0], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min2") { Source = this };
            BindingOperations.SetBinding(grid.Columns[0], Controls.Common.DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max2") { Source = this };
            BindingOperations.SetBinding(grid.Columns[0], Controls.Common.DataGridDoubleColumn.MaxProperty, binding);
            binding = new Binding("ProgParams.ValueName") { Source = this };
            BindingOperations.SetBinding(grid.Columns[1], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min") { Source = this };
            BindingOperations.SetBinding(grid.Columns[1], Controls.Common.DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max") { Source = this };
            BindingOperations.SetBinding(grid.Columns[1], Controls.Common.DataGridDoubleColumn.MaxProperty, binding);
            binding = new Binding("ProgParams.TimeName") { Source = this };
            BindingOperations.SetBinding(grid.Columns[2], DataGridColumn.HeaderProperty, binding);
            binding = new Binding("ProgParams.Min1") { Source = this };
            BindingOperations.SetBinding(grid.Columns[2], Controls.Common.DataGridDoubleColumn.MinProperty, binding);
            binding = new Binding("ProgParams.Max1") { Source = this };
            BindingOperations.SetBinding(grid.Columns[2], Controls.Common.DataGridDoubleColumn.MaxProperty, binding);

            if (ProgParams == null)
            {
                return;
            }

            // Format comes from the Param info and is applied to every double column. It is
            // skipped when no collection exists yet.
            foreach (Controls.Common.DataGridDoubleColumn column in grid.Columns.OfType<Controls.Common.DataGridDoubleColumn>())
            {
                column.StringFormat = ProgParams.Format;
            }
        }

        /// <summary>
        /// 向下移动选中的参数
        /// </summary>
        private void OnMoveDown(object sender, EventArgs e)
        {
            ProgrammableParam param = GrdParams.SelectedItem as ProgrammableParam;
            if (param == null)
            {
                return;
            }

            int index = ProgParams.IndexOf(param);
            // The first row stays in place: it cannot move down, and the last row has nowhere to
            // go. With rows 0 to 3, only rows 1 and 2 move down.
            if (index >= ProgParams.Count - 1 || index == 0)
            {
                return;
            }

            ProgParams.Remove(param);
            ProgParams.Insert(index + 1, param);
            GrdParams.SelectedItem = param;
        }

        /// <summary>
        /// 向上移动选中的参数
        /// </summary>
        private void OnMoveUp(object sender, EventArgs e)
        {
            ProgrammableParam param = GrdParams.SelectedItem as ProgrammableParam;
            if (param == null)
            {
                return;
            }

            int index = ProgParams.IndexOf(param);
            // Index 0 cannot move, and index 1 would move into the first slot, so only rows from
            // index 2 move up. With rows 0 to 3, index 2 goes to 1.
            if (index <= 1)
            {
                return;
            }

            ProgParams.Remove(param);
            ProgParams.Insert(index - 1, param);
            GrdParams.SelectedItem = param;
        }

        /// <summary>
        /// Set by DataGridLoaded. The move handlers read the selected row from it.
        /// </summary>
        private DataGrid GrdParams { get; set; }

        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            GrdParams = sender as DataGrid;
        }
    }

    /// <summary>
    /// One segment row. SaveToParam writes Speed, Value and Time, while RunTime is only copied
    /// between rows when a section is added.
    /// </summary>
    public class ProgrammableParam : NotifyPropertyChanged
    {
        private double _speed;

        public double Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, "Speed"); }
        }

        private double _value;

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, "Value"); }
        }

        private double _time;

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, "Time"); }
        }

        private double _runTime;

        public double RunTime
        {
            get { return _runTime; }
            set { SetProperty(ref _runTime, value, "RunTime"); }
        }

        private string _format;

        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value, "Format"); }
        }
    }

    /// <summary>
    /// Rows parsed from a Param's Assigned list, in records whose width is the number of names in
    /// the ProgInfo, plus the names, ranges and format the grid binds to.
    /// </summary>
    public class ProgrammableParameters : ObservableCollection<ProgrammableParam>
    {
        private Param _param;
        /// <summary>
        /// Chosen once per instance from the Param id. Update does not recompute it when another
        /// Param is passed in.
        /// </summary>
        private readonly bool _isFirstSpeedRemoveEnabled;

        public ProgrammableParameters(Param param)
        {
            _isFirstSpeedRemoveEnabled = IsFirstSpeedRemoveEnabled(param);
            _param = param;
            LoadFromParam(_param);
        }

        //第一取速值去除原因： （1）第一段数据不具有可编辑性（2）取速值为上一段编辑，而不是上一段执行的取速
        //取速命令对模块产生作用通常为取速值不为0。第一条取速命令几乎不对模块的温度压力产生作用。
        //用于移除第一段编辑中不存在的取速值。
        private static readonly string[] _firstSpeedRemoveExcludes = new[] { "DES_IsoTherm" };
        /// <summary>
        /// Builds the key as DeviceId_ParamId. The first-speed layout is used unless that key is in
        /// the exclude list.
        /// </summary>
        private static bool IsFirstSpeedRemoveEnabled(Param param)
        {
            string peripheralParam = string.Format("{0}_{1}", param.Id.DeviceId, param.Id.ParamId);
            //当不存在时返回true，因为默认只有一个排除项，存在时应返回false
            return !_firstSpeedRemoveExcludes.Contains(peripheralParam);
        }

        /// <summary>
        /// 重置参数，用于数据外部变动后的同步
        /// </summary>
        /// <param name="param"></param>
        public void Update(Param param)
        {
            // Loads from the given Param in place. Later saves also go to this Param.
            _param = param;
            LoadFromParam(_param);
        }

        public string SpeedName { get; private set; }

        public string ValueName { get; private set; }

        public string TimeName { get; private set; }

        public string Format { get; private set; }

        /// <summary>
        /// Min and Max bound the value column, Min1 and Max1 the time column, and Min2 and Max2 the
        /// speed column.
        /// </summary>
        public double Min { get; set; }

        public double Max { get; set; }

        public double Min2 { get; set; }

        public double Max2 { get; set; }

        public double Min1 { get; set; }

        public double Max1 { get; set; }

        /// <summary>
        /// True only while LoadFromParam runs. NewProgParamsEditor checks it so that a load does
        /// not trigger a save.
        /// </summary>
        public bool IsUpdating { get; set; }

        /// <summary>
        /// 从配置中加载名称，范围等重要信息
        /// </summary>
        private int LoadNames(ProgInfo progInfo)
        {
            // A missing range means no limit, so the bounds become the full double range.
            Min = progInfo.Range == null ? double.MinValue : progInfo.Range.Minimum;
            Max = progInfo.Range == null ? double.MaxValue : progInfo.Range.Maximum;
            Min1 = progInfo.Range1 == null ? double.MinValue : progInfo.Range1.Minimum;
            Max1 = progInfo.Range1 == null ? double.MaxValue : progInfo.Range1.Maximum;
            Min2 = progInfo.Range2 == null ? double.MinValue : progInfo.Range2.Minimum;
            Max2 = progInfo.Range2 == null ? double.MaxValue : progInfo.Range2.Maximum;

            // The name at position 0 labels the value, position 1 the time, and position 2 the
            // speed. Any further names are ignored here.
            for (int i = 0; i < progInfo.Names.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        ValueName = progInfo.Names[i];
                        break;
                    case 1:
                        TimeName = progInfo.Names[i];
                        break;
                    case 2:
                        SpeedName = progInfo.Names[i];
                        break;
                }
            }

            // The name count is the record width LoadFromParam uses to split the flat list.
            return progInfo.Names.Count;
        }

        private void LoadFromParam(Param param)
        {
            IsUpdating = true;
            try
            {
                if (param == null || param.Info == null)
                {
                    return;
                }

                ProgInfo info = param.Info as ProgInfo;
                if (info == null)
                {
                    return;
                }

                int count = LoadNames(info);

                Format = param.Info.Format;
                Range range = info.Range;
                Min = range == null ? double.MinValue : range.Minimum;
                Max = range == null ? double.MaxValue : range.Maximum;


                // If Assigned is not a sequence, the method returns before the trim below, so the
                // existing rows stay as they were.
                IEnumerable enumerable = param.Assigned as IEnumerable;
                if (enumerable == null)
                {
                    return;
                }

                // Only boxed doubles are kept, so elements of any other type are dropped before
                // positions are counted.
                double[] values = enumerable.OfType<double>().ToArray();
                ProgrammableParam parameter = new ProgrammableParam();

                // In the first-speed layout with count 3, the list V0,T0,S1,V1,T1 yields row 0
                // (V0,T0, speed NaN) and row 1 (V1,T1,S1), where S1 is read from the slot just
                // before V1.
                for (int i = 0; i < values.Length; i++)
                {
                    switch (i % count)
                    {
                        case 0:
                            // Row index is the record number. For i=3 and count 3, that is row 1,
                            // and an existing row at that index is reused rather than replaced.
                            int index = i / count;
                            if (index >= Count)
                            {
                                parameter = new ProgrammableParam { Format = info.Format };
                                Add(parameter);
                            }
                            else
                            {
                                parameter = this[index];
                            }

                            parameter.Value = values[i];
                            if (_isFirstSpeedRemoveEnabled)
                            {
                                //当前速值取上一条速值，第一条速值为NaN
                                parameter.Speed = i == 0 ? double.NaN : values[i - 1];
                            }
                            break;
                        case 1:
                            parameter.Time = values[i];
                            break;
                        case 2:
                            //不是第一条取速值时，取当前取速值
                            if (!_isFirstSpeedRemoveEnabled)
                                parameter.Speed = values[i];
                            break;
                    }
                }

                // Trims segments left over from an earlier, longer list so that reloading replaces
                // the rows rather than appending. With 6 values and count 3 this keeps at most 2
                // rows.
                while (Count > (values.Length + count - 1) / count)
                {
                    RemoveAt(Count - 1);
                }
            }
            finally
            {
                IsUpdating = false;
            }
        }

        /// <summary>
        /// Flattens the rows in the same layout LoadFromParam reads. Rows with speed NaN (the first
        /// row in the first-speed layout) get no speed entry. In the first-speed layout, rows
        /// (V0,T0,NaN) and (V1,T1,S1) give V0,T0,S1,V1,T1.
        /// </summary>
        public void SaveToParam()
        {
            List<double> values = new List<double>();

            foreach (ProgrammableParam parameter in this)
            {
                //当前速值为下一条速值，不存在时最后一条速值为NaN
                if (_isFirstSpeedRemoveEnabled && !double.IsNaN(parameter.Speed))
                {
                    values.Add(parameter.Speed);
                }
                values.Add(parameter.Value);
                values.Add(parameter.Time);
                if (!_isFirstSpeedRemoveEnabled && !double.IsNaN(parameter.Speed))
                {
                    values.Add(parameter.Speed);
                }
            }

            // A new list replaces Assigned. ParamsChanged detaches its Assigned listener around
            // this call so that any change notice does not reload the rows.
            _param.Assigned = values;
        }
    }

    class NanToBoolConverter : ConverterBase<NanToBoolConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a double counts as true. Only a NaN double gives false.
            return !(value is double) || !double.IsNaN((double)value);
        }
    }

    class NanToVisibilityConverter : ConverterBase<NanToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed only for a NaN double. Every other value, including null, is visible.
            return !(value is double) || !double.IsNaN((double)value) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Rows whose speed is NaN get an empty element for both display and editing, so that cell
    /// shows nothing and cannot be edited.
    /// </summary>
    class SpeedDoubleColumn : Controls.Common.DataGridDoubleColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            ProgrammableParam param = dataItem as ProgrammableParam;
            if (param != null && double.IsNaN(param.Speed))
            {
                return new FrameworkElement();
            }

            return base.GenerateEditingElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            ProgrammableParam param = dataItem as ProgrammableParam;
            if (param != null && double.IsNaN(param.Speed))
            {
                return new FrameworkElement();
            }

            return base.GenerateElement(cell, dataItem);
        }
    }

    class GraphSelector : DataTemplateSelector
    {
        public DataTemplate TemperatureTemplate { get; set; }

        /// <summary>
        /// Every Param gets the temperature template. Any other item returns null, so no template
        /// is chosen for it.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is Param))
            {
                return null;
            }

            return TemperatureTemplate;
        }
    }
}
