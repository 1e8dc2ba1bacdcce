/*
 * Runs a single start step for an analysis on a master channel, in one of two modes taken from the
 * stage's settings. GetStages wraps the settings in one Stage, and Execute reads the work mode and
 * channel from it. In autostart mode the device asks the master to start analysis at once. In
 * waiting mode it polls the master's stage for that channel until it reaches a set value, or until
 * Stop sets the pending flag that the wait checks. Start clears that flag, so it has to run before
 * Execute after any earlier Stop.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.Autostart
{
    internal class Device : NotifyPropertyChanged, ISettingsExportSupportDevice, IManualPrelaunchDevice
    {
        public string Id => "Autostart";
        public string Name => Properties.Resources.Plugin_Name;
        public IPeripheralCommunication Communication { get; private set; }

        /// <summary>
        /// A stage that is not a Stage fails the cast and is reported as an equipment failure
        /// rather than thrown.
        /// </summary>
        public PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            try
            {
                var st = stage as Stage;
                if (st == null)
                    return new PeripheralStageExecutionResult
                    {
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };

                switch (st.Settings.InternalSettings.WorkMode)
                {
                    case WorkMode.Autostart:
                    {
                        RaiseOnMessage(Properties.Resources.Device_Execute_Старт);
                        // A false reply from the master becomes an equipment failure with a
                        // message.
                        var res = Communication.Master.StartAnalysis(st.Settings.StartChannel, this);
                        return new PeripheralStageExecutionResult
                        {
                            Result = res ? PeripheralExecutionResult.Success : PeripheralExecutionResult.EquipmentFailure,
                            Message = res ? "" : "No response to start"
                        };
                    }
                    // Only this branch sets DeviceState and IsBusy, but the finally block clears
                    // both on every path, including exceptions.
                    case WorkMode.StartWaiting:
                        DeviceState = Properties.Resources.StartWaiting;
                        IsBusy = true;
                        // The wait gets the predicate, 1000 and a stop check that reads
                        // _stopPending; a false result from WaitHelper.Wait is reported as Stopped
                        // and a true one as Success.
                        return  !WaitHelper.Wait(() =>
                        {
                            // Runs on each poll, before the popup's resource text is read.
                            PanelThreadHelper.AdjustCurrentThreadCulture();
                            // The stage is read twice per poll, so the popup appears on each poll
                            // while the master reports 4, and completion needs 9 on the second
                            // read.
                            if (Communication.Master.GetStage(st.Settings.StartChannel) == 4)
                                MessageHelper. PopupMessage(Properties.Resources.Device_Execute_Введите_пробу, Ph.P(), 0xFFFF0000u);
                            return Communication.Master.GetStage(st.Settings.StartChannel) == 9;
                        }, 1000, () => _stopPending)
                            ? new PeripheralStageExecutionResult
                            {
                                Result = PeripheralExecutionResult.Stopped
                            }
                            : new PeripheralStageExecutionResult
                            {
                                Result = PeripheralExecutionResult.Success
                            };
                    default:
                        // Only the two WorkMode values are handled; for any other value the
                        // finally block still runs after the throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
            finally
            {
                DeviceState = "";
                IsBusy = false;
            }
        }

        public string PluginId => Plugin.ID;


        public void InformEvent(GCEvents ev, int startChannel)
        {
        }

        public void Start()
        {
            // Clears a stop left over from an earlier run; without it a later StartWaiting
            // execution would see the stale flag.
            _stopPending = false;
        }

        public void Stop()
        {
            // Only the StartWaiting wait reads this flag, so an autostart execution is not
            // interrupted.
            _stopPending = true;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public event Action<IPeripheralDevice, bool, string> OnMessage;

        public IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            // A settings object of another type yields a Stage holding null.
            yield return new Stage(settings as Settings);
        }

        protected virtual void RaiseOnMessage(string message)
        {
            // Copying the delegate to a local keeps a handler removed between the check and the
            // call from causing a null reference; the bool argument is always false here.
            var handler = OnMessage;
            if (handler != null)
                handler(this, false, message);
        }

        public Device(IPeripheralCommunication communication)
        {
            Communication = communication;
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private string _deviceState;
        private bool _stopPending;

        public string DeviceState
        {
            get { return _deviceState; }
            set { SetProperty(ref _deviceState, value); }
        }

        public void Dispose()
        {
        }

        public string GetSettings()
        {
            // Returns null, and SetSettings and DataFromUI do nothing, so this device exports no
            // settings.
            return null;
        }

        public void SetSettings(string settings)
        {
        }

        public event Action<ISettingsExportSupportDevice, string> OnDataToUI;

        public void DataFromUI(string data)
        {
        }

        protected virtual void RaiseOnDataToUi(string data)
        {
            var handler = OnDataToUI;
            handler?.Invoke(this, data);
        }

        /// <summary>
        /// True only for StartWaiting; input that is not Settings, and any other mode, give false.
        /// </summary>
        public bool IsManualPrelaunch(IPeripheralSettings settings)
        {
            var st = settings as Settings;

            if (st == null)
                return false;

            switch (st.InternalSettings.WorkMode)
            {
                case WorkMode.Autostart:
                    return false;
                case WorkMode.StartWaiting:
                    return true;
                default:
                    return false;
            }
        }
    }
}
