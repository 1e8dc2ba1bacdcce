/*
 * Code-behind for the Valco valve editor. It holds the ValcoValveParams row collection in a
 * dependency property and handles add, delete and move commands on it. The DataGrid captured when
 * it loads tells the handlers which row is selected. Reordering removes and reinserts the row, so
 * the collection raises its change events, and then the grid's selection is set again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{

    /// <summary>
    /// Interaction logic for ValcoValveControl.xaml
    /// </summary>
    public partial class ValcoValveControl
    {
        #region Fields

        /// <summary>
        /// Defaults to null; the plugin assigns the collection when it creates the control, and the
        /// command handlers dereference it.
        /// </summary>
        public static readonly DependencyProperty ValcoValveParamsProperty =
           DependencyProperty.Register("ValcoValveParams", typeof(ValcoValveParams), typeof(ValcoValveControl), new PropertyMetadata(null));

        #endregion

        #region Constructor

        public ValcoValveControl()
        {
            InitializeComponent();
        }


        #endregion

        #region Properties

        internal ValcoValveParams ValcoValveParams
        {
            get { return (ValcoValveParams) GetValue(ValcoValveParamsProperty); }
            set { SetValue(ValcoValveParamsProperty, value); }
        }

        #endregion

        #region Command handlers

        private void OnAddParam(object sender, EventArgs e)
        {
            ValcoValveParams.AddParam();
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            // At least one row is kept: deletion is ignored when one or none remain, and the last
            // row is removed, not the selected one.
            if (ValcoValveParams.Count < 2)
                return;
            ValcoValveParams.RemoveAt(ValcoValveParams.Count - 1);
        }

       
        private void OnMoveDown(object sender, EventArgs e)
        {
            var item = GrdParams.SelectedItem as ValcoValveParam;
            if (item == null)
                return;
            var index = ValcoValveParams.IndexOf(item);
            // The last row cannot move further down, and in OnMoveUp the first row cannot move up.
            if (index >= ValcoValveParams.Count - 1)
                return;

            ValcoValveParams.Remove(item);
            ValcoValveParams.Insert(index + 1, item);
            // The row was removed and reinserted, so it is selected again to keep the moved row
            // highlighted.
            GrdParams.SelectedItem = item;
        }

        private void OnMoveUp(object sender, EventArgs e)
        {
            var item = GrdParams.SelectedItem as ValcoValveParam;
            if (item == null)
                return;
            var index = ValcoValveParams.IndexOf(item);
            if (index <= 0)
                return;

            ValcoValveParams.Remove(item);
            ValcoValveParams.Insert(index - 1, item);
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
