/*
 * Holds a mass column and an intensity column so that both can be shown or hidden together.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols {
    public class DuplexColumn {
        public DataGridColumn Mass { get; set; }
        public DataGridColumn Intensity { get; set; }

        /// <summary>
        /// Both columns must be assigned first; otherwise the Visibility setters throw.
        /// </summary>
        public void SetVisible(bool value) {
            var vis = value ? Visibility.Visible : Visibility.Collapsed;
            Mass.Visibility      = vis;
            Intensity.Visibility = vis;
        }
    }
}
