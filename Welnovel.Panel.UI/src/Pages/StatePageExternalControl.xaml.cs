/*
 * Code-behind for the state page's external control, whose menu items act on the active
 * instrument: rotating a named valve, running an MSD auto-tune queue and loading column
 * configurations. Each handler takes the active profile's instrument from ProfileManager and casts
 * it to the capability interface it needs, returning without action when that capability is
 * absent. The MSD menu fills its auto-tune entries when it opens, and the auto-tune click reads
 * the chosen entry back from the clicked item's DataContext.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.Msd.AutoTune;
    using Welnovel.Msd.Communication;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Profile;
    using Welnovel.Panel.UI.Helpers;
    using ColumnConfigurator = Welnovel.Panel.ColumnUtils.ColumnConfigurator;

    partial class StatePageExternalControl
    {
        public StatePageExternalControl()
        {
            InitializeComponent();
        }

        private void RotateClick(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            if (item == null)
                return;
            var valve = item.DataContext as string;
            if (string.IsNullOrEmpty(valve))
                return;
            var rotate = ProfileManager.Instance.ActiveProfile.Instrument as IValveRotateSupport;
            if (rotate == null)
                return;
            // The valve name is mapped to its index in the instrument's Valves list, so a name
            // third in the list rotates valve 2; unknown names do nothing.
            var valveNumber = rotate.Valves.ToList().IndexOf(valve);
            if (valveNumber < 0)
                return;
            rotate.Rotate(valveNumber);
        }

        private void MsdAutoTuneClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null)
                return;
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;
            var ms = profile.Instrument as IMsdSupport;
            if (ms == null)
                return;
            var msd = ms.MsdProcessor.Msd as Msd;
            if (msd == null)
                return;

            // The diagnostics control is titled with the clicked item's header before the queue
            // starts.
            MsdDiagnosticsHelper.Control.Header = mi.Header as string;

            // The item's DataContext is expected to be a string pair whose Key names the stored
            // queue; anything else gives a default pair with a null key.
            var queueItem = (mi.DataContext as System.Collections.Generic.KeyValuePair<string, string>?).GetValueOrDefault();
            var queue = QueueStorage.LoadAsQueueItems(queueItem.Key);
            // Errors stop the queue rather than being skipped, and the queue runs asynchronously
            // against the tune looked up by that name.
            QueueExecutor.Instance.IsSkipErrors = false;
            QueueExecutor.Instance.RunAsync(queue, new QueueState(msd, msd.Tunes["<E+>", true], true));
        }

        private void MsMenuOpening(object sender, RoutedEventArgs routedEventArgs)
        {
            // Cleared first, so entries from a previous opening are not shown when no MSD is
            // available.
            MiAutoTune.ItemsSource = null;
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;
            var ms = profile.Instrument as IMsdSupport;
            if (ms == null)
                return;
            var msd = ms.MsdProcessor.Msd as Msd;
            if (msd == null)
                return;
            MiAutoTune.ItemsSource = QueueStorage.GetNames(msd);
        }

        private void CommandLoadColumnConfigCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled only when there is an active profile with an instrument.
            e.CanExecute = ProfileManager.Instance.ActiveProfile?.Instrument!=null;
        }

        private void ColumnLoadColumnConfigExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ColumnConfigurator.Instance.LoadColumnConfigs(ProfileManager.Instance.ActiveProfile.Instrument);
        }
    }
}
