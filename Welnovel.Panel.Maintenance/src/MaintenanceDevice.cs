/*
 * Keeps one instrument's list of maintenance operations and feeds events into them. Every
 * operation added to Operations has its PropertyChanged hooked, and any change restarts a one-shot
 * one-second timer that raises CheckState, so a burst of changes yields one check. CheckState and
 * parameter updates are marshalled through the SynchronizationContext captured at construction,
 * when there is one. Init advances time-based operations, InformAnalysisStarted advances
 * start-counting ones, and InformParamsCollectionChanger adds or removes signal operations as
 * "PossSignal" parameters appear and disappear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public class MaintenanceDevice : NotifyPropertyChanged
    {
        private string _deviceSerial;
        private readonly ObservableCollection<MaintenanceOperation> _operations = new ObservableCollection<MaintenanceOperation>();
        private DateTime _lastUsedDate;
        /// <summary>
        /// Context of the constructing thread; null when that thread had none, in which case
        /// callbacks run on the calling or pool thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        private readonly Timer _stateTimer;

        public MaintenanceDevice()
        {
            // The callback-only Timer constructor leaves the timer stopped until Change is called
            // in OperationChanged.
            _stateTimer = new Timer(state => RaiseCheckState(this));
            _syncContext = SynchronizationContext.Current;
            _operations.CollectionChanged += OperationsCollectionChanged;
        }

        public void InformAnalysisStarted(int channel)
        {
            // A negative StartChannel matches every channel. The matches are copied to an array
            // before any counter is raised.
            foreach (var so in Operations.OfType<StartOperation>().Where(so => so.StartChannel == channel || so.StartChannel < 0).ToArray())
            {
                so.RaiseEvent();
            }
        }

        /// <summary>
        /// Attaches OperationChanged to added operations and detaches it from removed ones, so each
        /// operation in the list can trigger the delayed state check.
        /// </summary>
        private void OperationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = e.NewItems != null ? e.NewItems.OfType<MaintenanceOperation>() : null;
            var oldItems = e.OldItems != null ? e.OldItems.OfType<MaintenanceOperation>() : null;

            if (newItems != null)
            {
                newItems.ProcessAll(i => i.PropertyChanged += OperationChanged);
                
            }

            if (oldItems != null)
            {
                oldItems.ProcessAll(i => i.PropertyChanged -= OperationChanged);
            }


        }

        private void OperationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Due time 1000 ms with period 0 fires once. Each new change pushes the firing back
            // another second.
            _stateTimer.Change(1000,0);
        }

        public void Init()
        {
            // Counts calendar days of use, not elapsed days: if the device was last used three
            // days ago, each active operation still goes up by only one.
            if (LastUsedDate.Date < DateTime.Now.Date)
            {
                // All is used only to run RaiseEvent on each item. The filter keeps just active
                // operations, so every RaiseEvent returns true and none is skipped.
                Operations.OfType<TimeMaintenanceOperation>()
                    .Where(to => to.IsActive)
                    .All(to => to.RaiseEvent());

            }

            LastUsedDate = DateTime.Now;
            RaiseCheckState(this);
        }

        public string DeviceSerial
        {
            get { return _deviceSerial; }
            set { SetProperty(ref _deviceSerial, value, "DeviceSerial"); }
        }

        public DateTime LastUsedDate
        {
            get { return _lastUsedDate; }
            set { SetProperty(ref _lastUsedDate, value, "LastUsedDate"); }
        }

        /// <summary>
        /// Builds a device with thirteen standard operations in a fixed order, plus the HPLC
        /// syringe operation when the instrument implements ILcSupport. Each MaintenanceOperations
        /// getter returns a new instance, so devices never share operation objects.
        /// MaintenanceManager.Update matches operations by their position in this list.
        /// </summary>
        public static MaintenanceDevice CreateNew(String serial, IInstrument instrument)
        {
            var maitenanceDevice = new MaintenanceDevice
            {
                DeviceSerial = serial,
            };

            maitenanceDevice.Operations.Add(MaintenanceOperations.InletOperation1);
            maitenanceDevice.Operations.Add(MaintenanceOperations.InletOperation2);
            maitenanceDevice.Operations.Add(MaintenanceOperations.ColumnConditioningOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.LinerCleaningOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.DetectorCleaningOperaation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.InputPressureOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.GasLinesImpermeabilityOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.LinerPackingReplacementOperation1);
            maitenanceDevice.Operations.Add(MaintenanceOperations.LinerPackingReplacementOperation2);
            maitenanceDevice.Operations.Add(MaintenanceOperations.FiltersRegenerationOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.CheckupOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.MsdDiagnosticOperation);
            maitenanceDevice.Operations.Add(MaintenanceOperations.MsdQuickSetupOperation);

            if (instrument is ILcSupport) // Specific operations for HPLC
            {
                maitenanceDevice.Operations.Add(MaintenanceOperations.HplcSyringeOperation);
            }

            return maitenanceDevice;
        }


        public ObservableCollection<MaintenanceOperation> Operations
        {
            get { return _operations; }
        }

        /// <summary>
        /// Always handled asynchronously: either posted to the captured context or queued to the
        /// thread pool.
        /// </summary>
        public void InformParamsCollectionChanger(NotifyCollectionChangedEventArgs e)
        {
            if (_syncContext != null)
            {
                _syncContext.Post(AsyncParamsCollectionChanged, e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(AsyncParamsCollectionChanged, e);
            }
        }

        private void AsyncParamsCollectionChanged(object state)
        {
            var e = (NotifyCollectionChangedEventArgs) state;

            // Only parameters whose ParamId is "PossSignal" produce signal operations.
            var newParams = e.NewItems != null ? e.NewItems.OfType<Panel.Common.Param>().Where(p => p.Id.ParamId == "PossSignal") : null;
            var oldParams = e.OldItems != null ? e.OldItems.OfType<Panel.Common.Param>().Where(p => p.Id.ParamId == "PossSignal") : null;

            if (newParams != null)
            {
                foreach (var param in newParams)
                {
                    var tmpParam = param;
                    // Operations are matched by the "DeviceName-DeviceNumber" key, so one loaded
                    // from file is found again and re-bound instead of duplicated.
                    var detectorOperation = Operations.OfType<SignalMaintenanceOperation>().FirstOrDefault(so => so.ParamId == SignalMaintenanceOperation.ParamToParamId(tmpParam));
                    if (detectorOperation == null)
                    {
                        Operations.Add(detectorOperation = MaintenanceOperations.CreateDetectorOperation(param));
                        RaiseCheckState(this);
                    }

                    // Runs for both new and existing operations, because Param is not serialized
                    // and is empty after loading.
                    detectorOperation.Param = param;
                    param.PropertyChanged += MonitoringParamPropertyChanged;
                }
            }

            if (oldParams == null)
            {
                return;
            }

            foreach (var param in oldParams)
            {
                var tmpParam = param;
                var detectorOperation = Operations.OfType<SignalMaintenanceOperation>().FirstOrDefault(so => so.ParamId == SignalMaintenanceOperation.ParamToParamId(tmpParam));
                if (detectorOperation != null)
                {
                    // The operation is dropped together with its stored state when its parameter
                    // goes away.
                    Operations.Remove(detectorOperation);
                }
                
                param.PropertyChanged -= MonitoringParamPropertyChanged;
            }
        }

        private void MonitoringParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Detaches live parameters from signal operations. The operations themselves stay in the
        /// list.
        /// </summary>
        public void Reset()
        {
            foreach (var detectorOperation in Operations.OfType<SignalMaintenanceOperation>().Where(so => so.Param != null))
            {
                detectorOperation.Param.PropertyChanged -= MonitoringParamPropertyChanged;
                detectorOperation.Param = null;
            }
        }

        public event Action<MaintenanceDevice> CheckState;

        protected virtual void RaiseCheckState(MaintenanceDevice obj)
        {
            // The handler is copied once so the null check and the call use the same delegate.
            var handler = CheckState;
            if (handler == null)
            {
                return;
            }

            if (_syncContext == null)
            {
                handler(obj);
            }
            else
            {
                // Post is asynchronous, so handlers run later on the context's thread, not inside
                // the caller.
                _syncContext.Post(state => handler(obj),null);
            }
        }
    }
}
