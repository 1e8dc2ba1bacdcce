/*
 * This part of Instrument maps numeric ids to short strings, chooses a periphery plugin id for a
 * connected Device, and pauses polling while a valve rotates. InitializeUid fills PidUids
 * according to _realDeviceType, and UidToPidChar reads from that table, so it must run before any
 * lookup. GetPid and OnlyOnePluginAvailable decide first by the device's PortNumber and then by
 * its Type. GetPid also reads _startChannel for As02 units. The valve handlers switch
 * RebootableSyncHelper.PollingActive before raising ValveRotateStarted or ValveRotateStopped.
 */
using System;
using System.Collections.Generic;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.Panel.SimplePM3.SolventCalculator;
using Welnovel.UsrManagement;

namespace Welnovel.Panel.SimplePM3
{
    public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport, IInstrumentAddDeviceSupport,
        IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupport, IPeripherySupportS,
        IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport,
        ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport,
        IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport,
        IPeripheralSupport, IInstrument2, IMultipleStartSource, IMultipleStartInstrument,
        IMultipleStopSource, IGcInstrument, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport,
        IPowerSupport, IStorageSupport, IMalinaUpdater, IVolumeChaeter, ISampleVolumeProvider, ITouchScreenUpdater
    {
        /// <summary>
        /// Returns false for any serial, including null.
        /// </summary>
        public static bool IsNewSerial(string sSerial)
        {
            return false;
        }


        #region Replace

        /// <summary>
        /// Each instance has its own table. InitializeUid clears and refills it for this
        /// instance's device type.
        /// </summary>
        private readonly Dictionary<byte, string> PidUids = new Dictionary<byte, string>();

        /// <summary>
        /// Clearing first lets the method run again, for example after _realDeviceType changes,
        /// without Dictionary.Add throwing on keys already present. Both branches add the same nine
        /// pairs, and only the default branch adds key 45.
        /// </summary>
        private void InitializeUid()
        {
            PidUids.Clear();

            switch (_realDeviceType)
            {
                case DeviceType.Pm3Mini:
                    PidUids.Add(1, "31");
                    PidUids.Add(2, "32");
                    PidUids.Add(3, "33");
                    PidUids.Add(14, "34");
                    PidUids.Add(23, "35");
                    PidUids.Add(38, "36");
                    PidUids.Add(48, "37");
                    PidUids.Add(86, "38");
                    PidUids.Add(128, "39");
                    break;
                default:
                    PidUids.Add(1, "31");
                    PidUids.Add(2, "32");
                    PidUids.Add(3, "33");
                    PidUids.Add(14, "34");
                    PidUids.Add(23, "35");
                    PidUids.Add(38, "36");
                    PidUids.Add(48, "37");
                    PidUids.Add(86, "38");
                    PidUids.Add(128, "39");
                    PidUids.Add(45, "70");
                    break;
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so an id absent from the table throws KeyNotFoundException.
        /// Examples are 45 on a Pm3Mini, or 4 on any device type.
        /// </summary>
        string UidToPidChar(byte uid)
        {
            return PidUids[uid];
        }

        /// <summary>
        /// Each id is a plugin prefix plus a fixed suffix, built once per type. As3MOldId alone
        /// uses PrefixN and an underscore.
        /// </summary>
        static readonly string As3MId = PeripheryPlugin.Prefix + "AS3M";
        static readonly string As3MOldId = PeripheryPlugin.PrefixN + "_AS3M";
        static readonly string As2PId = PeripheryPlugin.Prefix + "AS2P";
        static readonly string As2MId = PeripheryPlugin.Prefix + "AS2M";
        static readonly string APouId = PeripheryPlugin.Prefix + "APOU";
        static readonly string Ag3Id = PeripheryPlugin.Prefix + "AG3";

        /// <summary>
        /// Port 3 takes priority over device type: any device on that port gets APouId. On other
        /// ports, As01 and Ag01 share Ag3Id, and As02 splits on _startChannel, with 1 giving As2MId
        /// and any other value As2PId. All other types return null, which callers must allow for.
        /// </summary>
        string GetPid(Device device)
        {
            string v;
            if (device.PortNumber == 3)
            {
                v = APouId;
            }
            else
            {
                switch (device.Type)
                {
                    case DeviceType.Pm3As01:
                    case DeviceType.Pm3Ag01:
                        return Ag3Id;
                    case DeviceType.Pm3As03:
                        return As3MId;
                    case DeviceType.Pm3As02:
                        return _startChannel == 1 ? As2MId : As2PId;
                    default:
                        return null;
                }
            }

            return v;
        }

        /// <summary>
        /// Compares the raw byte value of Type, not enum names. Value 3 gives true except on port
        /// 3, where it falls through to the switch and gets false. Values 1 and 2 give true on any
        /// port, and all other values give false.
        /// </summary>
        public bool OnlyOnePluginAvailable(Device device)
        {
            var deviceType = (byte)device.Type;

            if (deviceType == 3 && device.PortNumber != 3)
            {
                return true;
            }

            switch (deviceType)
            {
                case 1:
                case 2:
                    return true;
                default:
                    return false;
            }
        }

        #endregion


        private void OnValveRotateStarted()
        {
            // Polling is switched off before handlers run, so they see it paused for the whole
            // rotation.
            RebootableSyncHelper.PollingActive = false;
            FireOnValveRotateStarted();
        }

        private void OnValveRotateStopped()
        {
            // Polling resumes before handlers run, and this path reports isError as false.
            RebootableSyncHelper.PollingActive = true;
            FireOnValveRotateStopped(false);
        }

        /// <summary> Device type the instrument reported (Pm3Mini or another), read by InitializeUid. </summary>
        private DeviceType _realDeviceType;

        /// <summary> Start channel an As02 autosampler serves, read by GetPid. </summary>
        private int _startChannel;

        public event EventHandler ValveRotateStarted;

        /// <summary>
        /// The bool argument is the isError flag passed to FireOnValveRotateStopped.
        /// </summary>
        public event Action<object, bool> ValveRotateStopped;

        private void FireOnValveRotateStarted()
        {
            // The null-conditional call skips raising the event when no handler is attached.
            ValveRotateStarted?.Invoke(this, EventArgs.Empty);
        }

        private void FireOnValveRotateStopped(bool isError)
        {
            ValveRotateStopped?.Invoke(this, isError);
        }
    }
}
