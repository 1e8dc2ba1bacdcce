/*
 * Code-behind for a view that edits a DataGridMSDMasterSettings object; it only loads its XAML and
 * exposes the settings for the markup to bind against.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Controls.Common;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.UserControls.SpecialControls.DataGrid
{
    /// <summary>
    /// Interaction logic for DataGridMSDMasterSettingsUI.xaml
    /// </summary>
    public partial class DataGridMSDMasterSettingsUI : UserControl
    {
        public DataGridMSDMasterSettingsUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property raises no change notification, so assign it before the view's bindings
        /// attach.
        /// </summary>
        public DataGridMSDMasterSettings Settings { get; set; }

    }
}
