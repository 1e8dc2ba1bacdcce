/*
 * Keeps the maintenance counters of the connected instrument up to date. When all parameters are
 * loaded, the MaintenanceDevice for the instrument's serial number is fetched from
 * MaintenanceManager, reset and initialised. Parameter collection changes and analysis starts are
 * then forwarded to it, and it is saved on disconnect. On instruments that support an MSD, its
 * counters are linked to MSD maintenance operations on connect and unlinked on disconnect. Dispose
 * detaches each handler the constructor attached.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Maintenance;


namespace Welnovel.Panel.Profile
{
    public class Maintenance : NotifyPropertyChanged,IDisposable
    {
        private readonly IInstrument2 _instrument;
        private readonly Profile _profile;

        public Maintenance(IInstrument2 instrument, Profile profile)
        {
            _instrument = instrument;
            _profile = profile;
            instrument.ConnectedStateChanged += ConnectionStateChanged;
            instrument.AllParametersLoaded += AllParametersLoaded;
            instrument.Started += AnalysysStarted;
            instrument.Params.CollectionChanged += ParamsCollectionChaged;
            // MSD events exist only when the instrument implements IMsdSupport; Dispose repeats
            // this check to detach them.
            var msdInt = instrument as IMsdSupport;
            if(msdInt!=null)
            {
                msdInt.MsdConnected += MsdConnected;
                msdInt.MsdDisconnected += MsdDisconnected;
            }
            
        }
        private void ParamsCollectionChaged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that arrive before the first AllParametersLoaded have no device to go to and
            // are dropped.
            if (MaintenanceDevice == null)
                return;
            MaintenanceDevice.InformParamsCollectionChanger(e);
        }
        private void AnalysysStarted(object arg1, InstrumentMultiStartEventArgs e)
        {
            if (MaintenanceDevice == null)
                return;
            // The start channel is handed to PanelThreadHelper.QueueUserWorkItem, so
            // MaintenanceDevice is read when the work item runs, not when it is checked above.
            PanelThreadHelper.QueueUserWorkItem(() => MaintenanceDevice.InformAnalysisStarted(e.StartChannel));

        }
        private void ConnectionStateChanged(object sender, EventArgs e)
        {
            // Senders that are not IInstrument are ignored.
            var device = sender as IInstrument;
            if (device == null)
                return;
            // On disconnect the counters are saved and the current device is kept; it is replaced
            // once the next connection has loaded its params.
            if (!device.IsConnected && MaintenanceDevice != null)
            {
                MaintenanceManager.Instance.Save(MaintenanceDevice);
            }
        }

        /// <summary>
        /// Raised once per connection, when the instrument has reported its serial: the counters are
        /// looked up by it, so a reconnect resumes the counters of the same instrument.
        /// </summary>
        private void AllParametersLoaded(IInstrument device)
        {
            MaintenanceDevice = MaintenanceManager.Instance[device.SerialNumber, device];
            MaintenanceDevice.Reset();
            MaintenanceDevice.Init();
        }
        /// <summary>
        /// Null until the first AllParametersLoaded; setting it raises a change notification
        /// through SetProperty.
        /// </summary>
        private MaintenanceDevice _maintenanceDevice;

        public MaintenanceDevice MaintenanceDevice
        {
            get { return _maintenanceDevice; }
            set { SetProperty(ref _maintenanceDevice, value, ()=>MaintenanceDevice); }
        }
        void MsdDisconnected(IMsdSupport instrument)
        {
            UnSubscribeMsd();
        }

        void MsdConnected(IMsdSupport instrument)
        {
            SubscribeMsd(instrument);
        }


        private void SubscribeMsd(IMsdSupport msdSupport)
        {

            // The device check runs inside the invoked delegate, so it sees the device current at
            // that time rather than at the call.
            PanelThreadHelper.BeginInvoke(() =>
                {
                    if (MaintenanceDevice == null)
                        return;
                    foreach (var msdCounter in msdSupport.MsdProcessor.Counters.Counters)
                    {
                        // Operations are matched by counter id. On reconnect, existing operations
                        // are relinked, and only counters without one get a new operation.
                        var op = MaintenanceDevice.Operations.OfType<MsdMaintenanceOperation>().FirstOrDefault(
                            o => o.CounterId == msdCounter.Id);
                        if (op == null)
                            MaintenanceDevice.Operations.Add(op = new MsdMaintenanceOperation());
                        op.CounterId = msdCounter.Id;
                        op.Counter = msdCounter;

                    }
                });
        }

        private void UnSubscribeMsd()
        {
            PanelThreadHelper.BeginInvoke(() =>
                {
                    if (MaintenanceDevice == null)
                        return;
                    // Operations keep their CounterId and lose only the live counter, so the next
                    // MsdConnected relinks them. ToArray makes the loop run over a snapshot.
                    MaintenanceDevice.Operations.OfType<MsdMaintenanceOperation>().ToArray().
                        ProcessAll(o => o.Counter = null);
                });
        }
        public void Dispose()
        {
            _instrument.ConnectedStateChanged -= ConnectionStateChanged;
            _instrument.AllParametersLoaded -= AllParametersLoaded;
            _instrument.Started -= AnalysysStarted;
            _instrument.Params.CollectionChanged -= ParamsCollectionChaged;
            var msdInt = _instrument as IMsdSupport;
            if (msdInt != null)
            {
                msdInt.MsdConnected -= MsdConnected;
                msdInt.MsdDisconnected -= MsdDisconnected;
            }
        }
    }
}
