/*
 * Code-behind for a maintenance view. It handles the close button on a maintenance operation row,
 * filters signal operations out of a bound list, and updates MSD counters each time the control
 * becomes visible. The close handler takes the profile from the control's DataContext and the
 * operation from the clicked button's DataContext, writes an audit entry, then removes a signal
 * operation from the device's list or resets an event operation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Maintenance;
using Welnovel.Panel.Profile;
using Welnovel.Converter.Logger;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for MaintenanceControl.xaml
    /// </summary>
    public partial class MaintenanceControl
    {
        public MaintenanceControl()
        {
            InitializeComponent();
        }

        void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            var profile = DataContext as Profile.Profile;
            if (profile == null)
            {
                return;
            }

            var maintenanceDevice = profile.Maintenance.MaintenanceDevice;
            if (maintenanceDevice == null)
            {
                return;
            }

            var button = sender as Button;
            if (button == null)
            {
                return;
            }

            var operation = button.DataContext as MaintenanceOperation;
            if (operation == null)
            {
                return;
            }
            
            // The audit entry is written before the type checks, so an operation that is neither a
            // signal nor an event operation is still audited, even though nothing else happens to
            // it.
            InstrumentAudit.Changed(Properties.Resources.ResetServiceOperation, operation.Description);

            var signalOp = operation as SignalMaintenanceOperation;
            var eventOp = operation as EventMaintenanceOperation;

            if (signalOp != null)
            {
                maintenanceDevice.Operations.Remove(signalOp);
            }

            if (eventOp != null)
            {
                eventOp.Reset();
            }
        }

        void OperationsFilter(object sender, FilterEventArgs e)
        {
            // Only non-signal operations pass, so a view using this filter lists event and other
            // operation kinds; signal operations leave the device list on close instead of being
            // reset.
            e.Accepted = !(e.Item is SignalMaintenanceOperation);
        }

        void ControlVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Acts only when the control becomes visible. If any link in the chain is missing
                // (active profile, MSD support, present MSD processor), the handler returns
                // without doing anything.
                if (Equals(false, e.NewValue))
                {
                    return;
                }

                var profile = ProfileManager.Instance.ActiveProfile;
                if (profile == null)
                {
                    return;
                }

                var msdSupport = profile.Instrument as IMsdSupport;
                if (msdSupport == null)
                {
                    return;
                }

                var msdProcessor = msdSupport.IsMsdPresent ? msdSupport.MsdProcessor : null;
                if (msdProcessor == null)
                {
                    return;
                }

                msdProcessor.UpdateCounters();
            }
            catch (Exception ex)
            {
                // Any exception from the counter update is logged with this identifier and
                // swallowed, so it cannot escape the visibility event.
                EventsLogger.Error(this, ex, "{d3fcc3fc-5618-4cf3-8937-1d75b52b13ba}");
            }
        }
    }
}
