/*
 * Edits an ordered list of GcbParam rows shown in a DataGrid. Its handlers append a row, remove
 * the last row, and move the selected row one step up or down. The grid reference is captured only
 * when the grid's Loaded event fires, so the move handlers need that event to have run and
 * GcbParams to be set.
 */
using Welnovel.Panel.Common;
using System;
using Welnovel.Panel.UI.ExtControls.Common;
using System.Windows;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;
using System.Windows.Controls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Логика взаимодействия для GcbIsoBar.xaml
    /// </summary>
    public partial class GcbIsoBar : UserControl
    {
        public static readonly DependencyProperty GcbParamsProperty = DependencyProperty.Register("GcbParams", typeof(GcbParams), typeof(GcbIsoBar),
         new PropertyMetadata(null));

        public GcbIsoBar()
        {
            InitializeComponent();
        }

        public GcbParams GcbParams
        {
            get { return (GcbParams)GetValue(GcbParamsProperty); }
            set { SetValue(GcbParamsProperty, value); }
        }

        private void OnAddParam(object sender, EventArgs e)
        {
            GcbParams.Add(new GcbParam());
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            // Keeps at least one row: removal is refused when one row or none remain. It always
            // removes the last row, not the selected one.
            if (GcbParams.Count < 2)
            {
                return;
            }

            GcbParams.RemoveAt(GcbParams.Count - 1);
        }

        private void OnMoveDown(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as GcbParam;
            if (param == null) return;
            var currentIndex = GcbParams.IndexOf(param);
            // The last row cannot move further down; with 3 rows, index 2 stops here.
            if (currentIndex >= GcbParams.Count - 1)
                return;

            // Removing the row shifts later rows up, so inserting at currentIndex + 1 places it
            // just after its former lower neighbour. Setting SelectedItem again puts the selection
            // back on the moved row.
            GcbParams.Remove(param);
            GcbParams.Insert(currentIndex + 1, param);
            GrdParams.SelectedItem = param;
        }

        private void OnMoveUp(object sender, EventArgs e)
        {
            var param = GrdParams.SelectedItem as GcbParam;
            if (param == null) return;
            var currentIndex = GcbParams.IndexOf(param);
            if (currentIndex <= 0)
                return;

            GcbParams.Remove(param);
            GcbParams.Insert(currentIndex - 1, param);
            GrdParams.SelectedItem = param;
        }

        private DataGrid GrdParams { get; set; }

        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            GrdParams = sender as DataGrid;
        }
    }
}
