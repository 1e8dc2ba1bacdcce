/*
 * Code-behind for the on/off valve editor. The Param dependency property supplies the parameter,
 * and a fresh ValveParams collection is built from it whenever Param is set or its Assigned value
 * changes. A change tracker on the current collection calls StoreParam, so row edits are written
 * back to Param at once. StartPosition is bound two-way to the Assigned value of a named entry in
 * the DataContext's Tag, so the start position lives in a separate parameter. Command handlers
 * add, delete and reorder rows through the DataGrid captured on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    using Welnovel.Panel.Common.Helpers;
    /// <summary>
    /// Interaction logic for ValveControl.xaml
    /// </summary>
    public partial class ValveControl
    {
        #region Fields

        /// <summary>
        /// Binds two-way by default, so values set on the control flow back into the tagged
        /// parameter.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register("StartPosition", typeof(int), typeof(ValveControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ParamProperty =
            DependencyProperty.Register("Param", typeof(Param), typeof(ValveControl),
                new FrameworkPropertyMetadata(null, ParamChangedCallBack));

        /// <summary>
        /// The metadata default is one ValveParams built around an empty Param(null), used by every
        /// control until Param is set and replaces it.
        /// </summary>
        public static readonly DependencyProperty ValveParamsProperty =
           DependencyProperty.Register("ValveParams", typeof(ValveParams), typeof(ValveControl),
               new FrameworkPropertyMetadata(new ValveParams(new Param(null)), ValveParamsChangedCallBack));

        #endregion

        #region Ctor

        public ValveControl(string startPositionParamName)
        {
            InitializeComponent();

            // With the name "StartPosition" the path is "DataContext.Tag[StartPosition].Assigned".
            // It is resolved against this control, so it follows DataContext changes.
            var binding = new Binding("DataContext.Tag[" + startPositionParamName + "].Assigned")
            {
                Source = this
            };

            SetBinding(StartPositionProperty, binding);
        }

        #endregion

        #region Properties

        public int StartPosition
        {
            get { return (int) GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        public Param Param
        {
            get { return (Param) GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        private static void ParamChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as ValveControl;
            if (ctrl == null)
                return;
            var oldParam = e.OldValue as Param;
            var newParam = e.NewValue as Param;
            // The old parameter is unsubscribed and the new one is subscribed.
            if (oldParam != null)
                oldParam.PropertyChanged -= ctrl.ParamPropertyChanged;

            // Clearing Param leaves the last ValveParams in place.
            if (newParam == null)
                return;

            newParam.PropertyChanged += ctrl.ParamPropertyChanged;

            // Setting ValveParams runs ValveParamsChangedCallBack, which moves the tracker to the
            // new collection.
            ctrl.ValveParams = new ValveParams(newParam);
            
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Assigned changes rebuild the rows; other property changes are ignored.
            if (e.PropertyName != "Assigned")
                return;

            // The rebuild is queued on the control's dispatcher, so it runs on the UI thread after
            // the current notification has returned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ValveParams = new ValveParams(Param);
            }));

        }

        /// <summary>
        /// Static, so one field serves all ValveControl instances; it holds the tracker of the most
        /// recently assigned collection.
        /// </summary>
        private static ChangeTracker _valveParamsTracker;
        private static void ValveParamsChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as ValveControl;
            if (ctrl == null)
                return;

            // The handler on the previous tracker is detached before a tracker is made for the new
            // collection.
            if (_valveParamsTracker != null)
                _valveParamsTracker.Changed -= ctrl.ValveParamChanged;

            _valveParamsTracker = new ChangeTracker(e.NewValue as ValveParams);
            _valveParamsTracker.Changed += ctrl.ValveParamChanged;
        }

        private void ValveParamChanged(object sender, EventArgs e)
        {
            StoreParam();
        }

        /// <summary>
        /// Writes the rows into Param; ValveParams.ToParam skips the write when the stored values
        /// already match.
        /// </summary>
        public void StoreParam()
        {
            ValveParams.ToParam(Param);
        }

        internal ValveParams ValveParams
        {
            get { return (ValveParams) GetValue(ValveParamsProperty); }
            set { SetValue(ValveParamsProperty, value); }
        }

        #endregion

        #region Command handlers

        private void OnAddParam(object sender, EventArgs e)
        {
            ValveParams.AddParam();
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            // At least one row is kept, and DeleteParam removes the last row, not the selected
            // one.
            if (ValveParams.Count < 2)
                return;
            ValveParams.DeleteParam();
        }

        private void OnMoveDown(object sender, EventArgs e)
        {
            var item = GrdParams.SelectedItem as ValveParam;
            if (item == null)
                return;
            var index = ValveParams.IndexOf(item);
            // The last row cannot move down, and in OnMoveUp the first row cannot move up.
            if (index >= ValveParams.Count - 1)
                return;

            ValveParams.Remove(item);
            ValveParams.Insert(index + 1, item);
            // The row was removed and reinserted, so it is selected again.
            GrdParams.SelectedItem = item;
        }

        private void OnMoveUp(object sender, EventArgs e)
        {
            var item = GrdParams.SelectedItem as ValveParam;
            if (item == null)
                return;
            var index = ValveParams.IndexOf(item);
            if(index <= 0)
                return;

            ValveParams.Remove(item);
            ValveParams.Insert(index - 1, item);
            GrdParams.SelectedItem = item;
        }

        private DataGrid GrdParams { get; set; }

        /// <summary>
        /// GrdParams stays null until the grid raises Loaded, and the move handlers depend on it.
        /// </summary>
        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            GrdParams = sender as DataGrid;
        }
        
        #endregion
    }
}
