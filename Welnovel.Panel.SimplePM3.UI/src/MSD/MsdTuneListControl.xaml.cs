/*
 * Shows, in a list box, the names of tunes stored for the connected instrument's Msd controller.
 * When the list box loads, UpdateTunes walks from the bound parameter to its owner, then to the
 * owner's MsdProcessor and its Msd. It fills the list from the values returned by
 * QueueStorage.GetNames.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Communication;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;


namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.MSD
{
    /// <summary>
    /// Interaction logic for MsdTuneListControl.xaml
    /// </summary>
    public partial class MsdTuneListControl : UserControl, IExtEdit, IPluginMetadata
    {
        private static string ID = "ED_TuneName";

        public MsdTuneListControl()
        {
            InitializeComponent();
        }

        #region Implementation of IExtEdit
        public string Id
        {
            get { return ID; }
        }

        public object GetEditor(Param contextParam, string version)
        {
            return new MsdTuneListControl { DataContext = contextParam };
        }

        public void StoreParam(object editor, Param param)
        {
        }

        /// <summary>
        /// Shows the assigned value only when it is a string; any other value gives null.
        /// </summary>
        public string GetVisualValue(Param param)
        {
            return param.Assigned as string;
        }
        #endregion

        /// <summary>
        /// Returns without touching ItemsSource when any link in the chain is missing or when the
        /// controller is not a Msd.Communication.Msd.
        /// </summary>
        private void UpdateTunes(ListBox comboBox)
        {
            if (comboBox == null) return;
            var param = DataContext as Param;
            if (param == null) return;
            var hmd = param.Owner as IMsdSupport;
            if (hmd == null || hmd.MsdProcessor == null) return;
            var ctrl = hmd.MsdProcessor.Msd as Msd.Communication.Msd;
            if (ctrl == null) return;

            comboBox.ItemsSource =
                QueueStorage.GetNames(ctrl).Select(kv => kv.Value).ToArray();

        }

        /// <summary>
        /// Tunes are fetched on each Loaded event, not on selection changes.
        /// </summary>
        private void LbLoaded(object sender, RoutedEventArgs e)
        {
            UpdateTunes(sender as ListBox);
        }

        private void LbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
