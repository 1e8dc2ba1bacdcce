/*
 * Fills a combo box with queue names from the instrument's MSD when the box loads and each time
 * its dropdown opens. UpdateTunes walks from the scheduler task in DataContext to its parent
 * manager's instrument and its MSD processor, and returns without changes if a link is missing or
 * has another type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Msd.AutoTune;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Msd.Communication;


namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.MsdSetup
{
    /// <summary>
    /// Interaction logic for MsdSetupSettingsControl.xaml
    /// </summary>
    public partial class MsdSetupSettingsControl
    {
        public MsdSetupSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshing at each dropdown opening, not only at load, rebuilds the list from the MSD's
        /// current contents.
        /// </summary>
        private void AutoTunesOpening(object sender, System.EventArgs eventArgs)
        {
           this.UpdateTunes(sender as ComboBox);
        }
        
        private void AutoTunesLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateTunes(sender as ComboBox);
        }

        private void UpdateTunes(ComboBox comboBox)
        {
            if (comboBox == null)
            {
                return;
            }

            var task = this.DataContext as Model.SchedulerTask;
            if (task == null)
            {
                return;
            }

            var manager = task.GetParent<Model.SchedulerManager>();

            var msdSupport = manager.Instrument as IMsdSupport;
            if (msdSupport == null || msdSupport.MsdProcessor == null)
            {
                return;
            }
            var msd = msdSupport.MsdProcessor.Msd as Welnovel.Msd.Communication.Msd;
            if (msd == null)
            {
                return;
            }

            // Only the Value of each entry from QueueStorage.GetNames becomes an item, and the
            // list is replaced rather than merged on each call.
            comboBox.ItemsSource = QueueStorage.GetNames(msd).Select(kv => kv.Value).ToArray();
        }
    }
}
