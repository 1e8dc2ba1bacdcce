/*
 * Hosts the extras grid, exposes the grid's CellEditEnding event as EndEditing, and strips
 * non-identifier characters from name text boxes.
 */
using System;
using System.Windows.Controls;

namespace Welnovel.Reference.Dialog.TableControls
{
    /// <summary>
    /// Interaction logic for ExtrasTable.xaml
    /// </summary>
    public partial class ExtrasTable
    {
        public ExtrasTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards subscriptions straight to Grd, so handlers receive the grid's own event
        /// arguments.
        /// </summary>
        public event EventHandler<DataGridCellEditEndingEventArgs> EndEditing
        {
            add { Grd.CellEditEnding += value; }
            remove { Grd.CellEditEnding -= value; }
        }

        /// <summary>
        /// Each pass removes every copy of one disallowed character. The Text assignment raises the
        /// event again until none remain.
        /// </summary>
        private void ExtraNameTextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            if (txtBox == null) return;

            var match = System.Text.RegularExpressions.Regex.Match(txtBox.Text, "([^a-zA-Z0-9_])");
            if (match.Success)
                txtBox.Text = txtBox.Text.Replace(match.Groups[1].Value, "");
        }
    }
}
