/*
 * WPF editor for a list of valve times held in a Param. It shows a SimpleValveParams collection in
 * a data grid, lets the user add or drop entries at the end within MinParams and MaxParams, and
 * moves the selected entry up or down. Setting ValveParams hooks a change tracker whose Changed
 * event calls StoreParam, which copies the times back into Param, so Param has to be in place
 * before the collection changes. The grid is captured when it loads, and the move handlers read
 * its selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for SimpleValveControl.xaml
    /// </summary>
    public partial class SimpleValveControl
    {
        public static readonly DependencyProperty ParamProperty =
            DependencyProperty.Register("Param", typeof(Param), typeof(SimpleValveControl),
                new PropertyMetadata(default(Param)));

        public Param Param
        {
            get { return (Param)GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        /// <summary>
        /// The default SimpleValveParams is created once and shared by every control that keeps the
        /// default; the callback runs each time a new value is set.
        /// </summary>
        public static readonly DependencyProperty ValveParamsProperty =
            DependencyProperty.Register("ValveParams", typeof(SimpleValveParams), typeof(SimpleValveControl),
                new FrameworkPropertyMetadata(new SimpleValveParams(new Param(null, 0, null, (ParamInfo)null, null)),
                    ValveParamsChangedCallBack));

        /// <summary>
        /// Static, so all controls share one tracker, and each ValveParams change on any control
        /// replaces it.
        /// </summary>
        private static ChangeTracker _valveParamsTracker;

        /// <summary>
        /// Senders other than SimpleValveControl are ignored; otherwise this control's handler is
        /// unhooked from the previous tracker, and a tracker over the new value routes its Changed
        /// event to ValveParamChanged.
        /// </summary>
        private static void ValveParamsChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SimpleValveControl;
            if (control == null)
                return;
            if (_valveParamsTracker != null)
                _valveParamsTracker.Changed -= control.ValveParamChanged;
            _valveParamsTracker = new ChangeTracker(e.NewValue as ValveParams, null, null, 50);
            _valveParamsTracker.Changed += control.ValveParamChanged;
        }

        /// <summary>
        /// Any change the tracker reports rewrites Param from the current list.
        /// </summary>
        private void ValveParamChanged(object sender, EventArgs e)
        {
            StoreParam();
        }

        public int MaxParams
        {
            get { return (int)GetValue(MaxParamsProperty); }
            set { SetValue(MaxParamsProperty, value); }
        }

        /// <summary>
        /// Both limits default to 4; the plugin's GetEditor overwrites them with its own counts.
        /// </summary>
        public static readonly DependencyProperty MaxParamsProperty =
            DependencyProperty.Register("MaxParams", typeof(int), typeof(SimpleValveControl),
                new PropertyMetadata(4));

        public int MinParams
        {
            get { return (int)GetValue(MinParamsProperty); }
            set { SetValue(MinParamsProperty, value); }
        }

        public static readonly DependencyProperty MinParamsProperty =
            DependencyProperty.Register("MinParams", typeof(int), typeof(SimpleValveControl),
                new PropertyMetadata(4));

        public SimpleValveControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces Param.Assigned with the times in list order; Param must not be null here.
        /// </summary>
        public void StoreParam()
        {
            ValveParams.ToParam(Param);
        }

        public SimpleValveParams ValveParams
        {
            get { return (SimpleValveParams)GetValue(ValveParamsProperty); }
            set { SetValue(ValveParamsProperty, value); }
        }

        /// <summary>
        /// Appends an entry with Time 0 and no Format unless the list is already at MaxParams; any
        /// exception from the add is swallowed, so the click simply does nothing.
        /// </summary>
        private void OnAddParam(object sender, EventArgs e)
        {
            if (ValveParams.Count >= MaxParams)
                return;
            try
            {
                ValveParams.Add(new SimpleValveParam());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the last entry only while Count exceeds MinParams; with MinParams 1 and one
        /// entry nothing is removed.
        /// </summary>
        private void OnDeleteParam(object sender, EventArgs e)
        {
            if (ValveParams.Count <= MinParams)
                return;
            try
            {
                ValveParams.RemoveAt(ValveParams.Count - 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the selected entry one place down by removing and reinserting it. The index is
        /// read before removal, so inserting at index + 1 puts it after its former neighbour: an
        /// entry at 2 in a list of 5 is removed, and reinserting at 3 in the 4-long list leaves it
        /// at 3. The last entry stays put.
        /// </summary>
        private void OnMoveDown(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as SimpleValveParam;
            if (param == null)
                return;
            int index = ValveParams.IndexOf(param);
            if (index >= ValveParams.Count - 1)
                return;
            ValveParams.Remove(param);
            ValveParams.Insert(index + 1, param);
            // Reselects the moved entry, since removing it drops the grid's selection.
            GrdParams.SelectedItem = param;
        }

        /// <summary>
        /// Mirror of OnMoveDown: the first entry stays put, and any other is reinserted at index -
        /// 1.
        /// </summary>
        private void OnMoveUp(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as SimpleValveParam;
            if (param == null)
                return;
            int index = ValveParams.IndexOf(param);
            if (index <= 0)
                return;
            ValveParams.Remove(param);
            ValveParams.Insert(index - 1, param);
            GrdParams.SelectedItem = param;
        }

        /// <summary>
        /// Null until DataGridLoaded runs; both move handlers read its SelectedItem.
        /// </summary>
        private DataGrid GrdParams { get; set; }

        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            GrdParams = sender as DataGrid;
        }
    }
}
