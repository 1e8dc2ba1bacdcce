/*
 * Adds to the instrument valve listing and rotation, touch-screen update and reboot, a stored-data
 * channel, mode checks and a set of command parameters. Most operations build a Param addressed by
 * device id, device number and parameter id, wrap it in a ParamBundle with a ParamType, and pass
 * it to WriteParams. CreateValves fills the shared _valves list from Params, RemoveValves empties
 * it, and both raise the "Valves" notification that GetValves readers rely on. GetData pairs a
 * command write with a wait on a per-parameter event from _paramEvents, so it blocks its caller
 * for up to three seconds. Touch-screen updates run on queued work items, and the GC update and
 * reboot require a ClientTcp connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.Updater;
using Welnovel.RouteHelper;
using System.Collections.ObjectModel;
using Welnovel.Converter.Logger;
using Welnovel.UsrManagement;


namespace Welnovel.Panel.SimplePM3
{
    public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport, IMsdSupport,
        IInstrumentAddDeviceSupport, IPeripherySupport, IPeripheryPluginMasterInstrument, ILcSupport,
        IPeripheralSupport, IInstrument2, IMultipleStartInstrument, IGcInstrument,
        IFirmwareUploadSupport, ITrialSupport, ITransferDataSupport, IValveRotateSupport, IRebootSupport,
        IPassportPermition, IEnvironmentSupport, ISendParamSupport, IStartUpBlowingSupport, IRemoveConfigSupport,
        ISuperReadySupport, IInstrumentSaveConfigSupport, IPowerSupport, IStorageSupport, IMalinaUpdater,
        IVolumeChaeter,
        ISampleVolumeProvider, ITouchScreenUpdater,
        IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupportS, IChromatographInfo,
        ICommandProcessor, IMultipleStartSource, IMultipleStopSource
    {
        #region Fields

            /// <summary>
            /// The setter stores the serial only after passing it through CorrectSerial, so the
            /// getter returns the corrected form, not the raw input.
            /// </summary>
            private void SetSerialNumber ( string s ) { SerialNumber = CorrectSerial ( s ); }
        private string GetSerialNumber () { return SerialNumber; }
        /// <summary>
        /// Builds a PeripheryStartChannel bound to this instrument and hands it back typed as the
        /// VirtualStartChannel base.
        /// </summary>
        private Welnovel.Panel.SimplePM3.Helpers.VirtualStartChannel CreateStartChannel () { return new Welnovel.Panel.SimplePM3.Helpers.PeripheryStartChannel ( this ); }
        private static readonly Param MsdModeParam = new Param("MSD", 1, "Mode", new ParamInfos(), null);
        /// <summary>
        /// These command parameters share device "N", number 1 and a zero Measured value, and
        /// differ only by parameter id. Being static readonly, each object is shared by every
        /// Instrument instance.
        /// </summary>
        private static readonly Param SaveConfigParam = new Param("N", 1, "SC", new ParamInfos(), null) {Measured = 0};
        private static readonly Param SaveSettingsParam = new Param("N", 1, "SS", new ParamInfos(), null) {Measured = 0};
        private static readonly Param SaveExpertParam = new Param("N", 1, "SA", new ParamInfos(), null) {Measured = 0};
        private static readonly Param SaveModeParam = new Param("N", 1, "SM", new ParamInfos(), null) {Measured = 0};
        private static readonly Param LoadModeParam = new Param("N", 1, "LM", new ParamInfos(), null) {Measured = 0};
        private static readonly Param DeleteModeParam = new Param("N", 1, "DM", new ParamInfos(), null) {Measured = 0};
        private static readonly Param CoolingParam = new Param("N", 1, "GC", new ParamInfos(), null) {Measured = 0};
        private static readonly Param IgnitionParam = new Param("N", 1, "MB", new ParamInfos(), null) {Measured = 0};
        private static readonly Param PurgeParam = new Param("N", 1, "Purge", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StopPurgeParam = new Param("N", 1, "StopPurge", new ParamInfos(), null) {Measured = 0};
        private static readonly Param PurgeDetectorParam = new Param("N", 1, "PurgeDetector", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StopPurgeDetectorParam = new Param("N", 1, "StopPurgeDetector", new ParamInfos(), null) {Measured = 0};
        private static readonly Param DiagnosticParam = new Param("N", 1, "Diagnostic", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StartSequenceParam = new Param("N", 1, "StartSequence", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StopSequenceParam = new Param("N", 1, "StopSequence", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StandByParam = new Param("N", 1, "StandBy", new ParamInfos(), null) {Measured = 0};
        private static readonly Param StopParam = new Param("N", 1, "Stop", new ParamInfos(), null) {Measured = 0};
        private static readonly Param CentralFirmwareParam = new Param("N", 1, "SPRG", new ParamInfos(), null) {Measured = 0};
        private static readonly Param CentralFileFirmwareParam = new Param("N", 1, "SPC", new ParamInfos(), null) { Measured = 0 };
        private static readonly Param CentralFirmwareFromFileParam = new Param("N", 1, "PRGST", new ParamInfos(), null) { Measured = 0 };
        private static readonly Param CentralFirmwareFinishParam = new Param("N", 1, "PRGFN", new ParamInfos(), null) { Measured = 0 };
        private static readonly Param PeripheryFirmwareParam = new Param("N", 1, "EDProg", new ParamInfos(), null) {Measured = 0};
        /// <summary>
        /// Unlike its neighbours, this one starts with Assigned set to zero rather than Measured.
        /// </summary>
        private static readonly Param MainUserParam = new Param("N", 1, "MainUser", new ParamInfos(), null) {Assigned = 0};
        /// <summary>
        /// The GUID is formatted as 32 hex digits with no hyphens and is made once, when the type
        /// is initialised, so all instances in the process share the same hash.
        /// </summary>
        private static readonly Param UserHashParam = new Param("C", 1, "UserHash", new ParamInfos(), null) { Measured = Guid.NewGuid().ToString("N") };
        /// <summary>
        /// Begin and finish markers are wrapped once as Command bundles so they can be sent without
        /// rebuilding.
        /// </summary>
        private static readonly ParamBundle MethodBeginParam = new ParamBundle(new Param("N", 1, "BRM", new ParamInfos(), null) {Measured = 0},
            ParamType.Command);

        private static readonly ParamBundle MethodFinishParam = new ParamBundle(new Param("N", 1, "FRM", new ParamInfos(), null) {Measured = 0},
            ParamType.Command);

        /// <summary>
        /// One Start bundle per start channel of device "H", numbers 1 to 4, each sent as
        /// UncachedFlashChange.
        /// </summary>
        private static readonly ParamBundle[] StartParams = new ParamBundle[]
        {
            new ParamBundle(new Param("H", 1, "Start", new ParamInfos(), null), ParamType.UncachedFlashChange),
            new ParamBundle(new Param("H", 2, "Start", new ParamInfos(), null), ParamType.UncachedFlashChange),
            new ParamBundle(new Param("H", 3, "Start", new ParamInfos(), null), ParamType.UncachedFlashChange),
            new ParamBundle(new Param("H", 4, "Start", new ParamInfos(), null), ParamType.UncachedFlashChange)
        };

        private static readonly string[] FirmwareExts = new string[] {".pm3"};

        /// <summary>
        /// A shared empty array, so callers that need "no samples" need not allocate one each time.
        /// </summary>
        private static readonly double[] NoSamples = new double[0];

        /// <summary>
        /// Property names for change notification; CurrentDate passes its constant to SetProperty.
        /// </summary>
        public static string IsFakeConnectedPropertyName = "IsFakeConnected";

        public static string CurrentDatePropertyName = "CurrentDate";

        /// <summary>
        /// Only the device id and number of the given param are used; its value is ignored. The
        /// command always carries Measured = 1 on parameter "Rotate" of the same device. Nothing is
        /// sent while _valves is null.
        /// </summary>
        public void Rotate(Param param)
        {
            if (_valves == null) return;

            var valueParam = param;
            WriteParams(new ParamBundle[]
            {new ParamBundle(new Param(valueParam.Id.DeviceId,valueParam.Id.DeviceNumber,"Rotate",ParamInfos,this) { Measured = 1},ParamType.Command)});
        }

        /// <summary>
        /// Lists one entry per valve device. Params is copied with ToArray before filtering, device
        /// ids "RV" and "V" are kept, and ValveParamComparer collapses every param of the same
        /// device into the first one met. Example: RV1.Pos, RV1.Rotate, V2.X, V1.Y gives RV1.Pos,
        /// V1.Y, V2.X.
        /// </summary>
        private void CreateValves()
        {
            // Clearing first stops repeated calls from stacking duplicates.
            _valves.Clear();

            var vvv = Params.ToArray().Where(p => p.Id.DeviceId == "RV" || p.Id.DeviceId == "V").Distinct(new ValveParamComparer())
                .OrderBy(p=>p.Id.DeviceId)
                .ThenBy(p=>p.Id.DeviceNumber);
            _valves.AddRange(vvv);
            // Raised after the list is refilled so listeners read the finished list.
            RaisePropertyChanged(new[] {"Valves"});
        }

        private void RemoveValves()
        {
            _valves.Clear();

            RaisePropertyChanged(new[] {"Valves"});
        }

        /// <summary>
        /// The getter runs once per send and its int is cast straight to ParamType, so it must
        /// return a defined ParamType value.
        /// </summary>
        public void SendParam(Param param, Func<int> paramTypeGetter)
        {
            WriteParams(new ParamBundle[] { new ParamBundle(param, (ParamType)paramTypeGetter()) });
        }

      
        
        /// <summary>
        /// True when Version begins with any of the four prefixes; a null Version gives false and
        /// no prefix test is made.
        /// </summary>
        private bool IsPm31
        {
            get
            {
                return Version != null &&
                       (Version.StartsWith("PM31") || Version.StartsWith("TDA") || Version.StartsWith(FLRDeviceId) ||
                        Version.StartsWith("SCD"));
            }
        }

        /// <summary>
        /// Lock writes 1 and Unlock writes 0 to the passport-permit parameter of the given start
        /// channel, as DataVolam.
        /// </summary>
        public void Lock(int startChannel)
        {
            WriteParams(
                new ParamBundle[]
                {
                    new ParamBundle(new Param("H", startChannel, PassportPermitParamId, new ParamInfos(), null) {Assigned = 1},
                        ParamType.DataVolam)
                });
        }

        public void Unlock(int startChannel)
        {
            WriteParams(
                new ParamBundle[]
                {
                    new ParamBundle(new Param("H", startChannel, PassportPermitParamId, new ParamInfos(), null) {Assigned = 0},
                        ParamType.DataVolam)
                });
        }


        /// <summary>
        /// Sends a single RBT command on device N1; nothing here waits for the instrument to come
        /// back.
        /// </summary>
        public void Reboot()
        {
            WriteParams(
                new ParamBundle[]
                {
                    new ParamBundle(new Param("N", 1, "RBT", ParamInfos, null),ParamType.Command)
                });
        }

        /// <summary>
        /// The event is copied to a local first, so a subscriber leaving between the null check and
        /// the call cannot make the call fail; the other Raise methods use the same pattern.
        /// </summary>
        protected virtual void RaiseMsdConnected(IMsdSupport obj)
        {
            var handler = MsdConnected;
            if (handler != null) handler(obj);
        }

        protected virtual void RaiseMsdDisconnected(IMsdSupport obj)
        {
            var handler = MsdDisconnected;
            if (handler != null) handler(obj);
        }

        public bool FindMode { get; set; }

        public ObservableCollection<IPeripheralUnit> PeripheryUnits
        {
            get { return _peripheryUnits; }
        }

        protected virtual void RaiseTrialPeriodExpired(TimeSpan arg2)
        {
            var handler = TrialPeriodExpired;
            if (handler != null) handler(this, arg2);
        }

        public event Action<Instrument, Param, LocalizableString> OnMessage;

        protected virtual void RaiseOnMessage(Param param, LocalizableString message)
        {
            var handler = OnMessage;
            if (handler != null) handler(this, param, message);
        }

        /// <summary>
        /// The removal command is written before the reboot request, so the instrument receives the
        /// two in that order.
        /// </summary>
        public void RemoveConfig()
        {
            var p1 = new Param("N", 1, "RemoveConfig", new ParamInfos(),this) {Measured = 0};
            WriteParams(new ParamBundle[] { new ParamBundle(p1, ParamType.Command) });
            Reboot();
        }

        /// <summary>
        /// Both the instrument connection and the GC connection must be up.
        /// </summary>
        public bool CanRemove
        {
            get { return IsConnected && IsGCConnected; }
        }

        /// <summary>
        /// Only val == 1 is written; any other value sends nothing and leaves the instrument as it
        /// was.
        /// </summary>
        public void SetSuperReady(int startChannel, int val)
        {
            if (val == 1)
            {
                WriteParams(
                    new ParamBundle[]
                    {
                        new ParamBundle(new Param("H", startChannel, "SuperReady", ParamInfos, this) {Assigned = val},
                            ParamType.DataVolam)
                    });
            }
        }

        /// <summary>
        /// Only the presence of the H{channel} IB parameter is tested; its value is not read.
        /// </summary>
        public bool IsBlowingExpected(int startChannel)
        {
            return Params["H", startChannel, "IB"] != null;
        }

        protected virtual void RaiseOnShutDown()
        {
            var handler = OnShutDown;
            if (handler != null) handler(this);
        }

        protected virtual void RaiseStartChannelsCountChanged()
        {
            Action<IMultipleStopSource> handler = StartChannelsCountChanged;
            if (handler != null) handler(this);
        }

       
        /// <summary>
        /// Holds an alarm text together with the arguments meant to be formatted into it.
        /// </summary>
        private class AlarmMessage
        {
            public string Message { get; set; }
            public object[] Parameters { get; set; }
            public AlarmMessage(string message, params object[] parameters)
            {
                Message = message;
                Parameters = parameters;
            }
        }

        /// <summary>
        /// When N1 MSX exists, data is assigned only to the cached local param and no write is
        /// issued here.
        /// </summary>
        public void SetData(string data)
        {
            const string paramName = "MSX";
            var param = Params["N", 1, paramName];

            // When MSX is missing, three DataVolam writes go out in order: MSX with the data,
            // SCSave with the data, then SCGet with Measured "Get". The debug log then records
            // that the data could not be saved and the method returns.
            if (param == null)
            {
                WriteParams(new ParamBundle[]
                {
                    new ParamBundle(new Param("N", 1, paramName, ParamInfos, null) { Assigned = data}, ParamType.DataVolam)
                });


                WriteParams(new ParamBundle[]
                {
                    new ParamBundle(new Param("N", 1, "SCSave", ParamInfos, null) { Assigned = data}, ParamType.DataVolam)
                });

                WriteParams(new ParamBundle[]
                {
                    new ParamBundle(new Param("N", 1, "SCGet", ParamInfos, null) { Measured = "Get"}, ParamType.DataVolam)
                });


                EventsLogger.Debug(this, "Не удаётся сохранить данные. Параметр данных отсутствует.");
                return;
            }

            param.Assigned = data;
        }


        /// <summary>
        /// Sends SCGet as a command, then waits on the N1 MSX event and reads MSX from Params. It
        /// returns null on timeout or when MSX is absent, and also when Assigned is not a string.
        /// </summary>
        public string GetData()
        { 
            const string paramName = "MSX";

            WriteParams(new ParamBundle[]
            {
                new ParamBundle(new Param("N", 1, "SCGet", ParamInfos, null) {Measured = 0}, ParamType.Command)
            });

            // Reuses an existing wait handle for N1 MSX or registers a new one, so repeated calls
            // share a single handle.
            var waiter = _paramEvents["N", 1, paramName] ?? _paramEvents.AddNew("N", 1, paramName);

            // Waits at most 3000 ms; on timeout the stored value is not read at all.
            if (!waiter.WaitOne(3000))
            {
                
                EventsLogger.Debug(this, "GetData Невыполнен, закончился период ожидания.");
                return null;
            }

            var param = Params["N", 1, paramName];

            if (param == null)
            {
                EventsLogger.Debug(this, "Не удаётся загрузить данные. Параметр данных отсутствует.");
                return null;
            }

            return param.Assigned as string;
        }

        public event Action<IStorageSupport, string> DataChanged;

        protected virtual void RaiseDataChanged(string data)
        {
            var handler = DataChanged;
            if (handler != null) handler(this, data);
        }
        /// <summary>
        /// SetProperty receives the shared property-name constant, so listeners see "CurrentDate"
        /// as the changed property.
        /// </summary>
        public DateTime? CurrentDate 
        {
            get { return _currentDate; }
            set { SetProperty(ref _currentDate, value, CurrentDatePropertyName); }
        }

        public event Action<Param> ParamReceived;

        protected virtual void RaiseParamReceived(Param obj)
        {
            var handler = ParamReceived;
            if (handler != null) handler(obj);
        }


        #endregion

        /// <summary>
        /// Always reports true.
        /// </summary>
        public bool IsMalinaExists
        {
            get { return true; }
        }

        /// <summary>
        /// All work runs on a queued work item, so the call returns at once and failures show up
        /// only as popups or logs from that item.
        /// </summary>
        public void UpdateGcTouch()
        {


            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                var tcpConnection = _connection as ClientTcp;

                if (tcpConnection == null)
                {
                    MessageHelper.PopupMessage("Only Tcp connection supported.", Ph.P(), 0xFFFF0000);
                    return;
                }

                // Params may be null here; then ip is null and the fixed fallback address is used.
                var ip = Params?["C", 1, "IPAddr"];

                var pcIp = ip?.GetValue<string>(p => p.Assigned) ?? "192.168.55.99";



                // The instrument's own TCP address is the target, with the chosen PC address and
                // port 2010.
                TouchScreenUpdater.UpdateTouch(
                    tcpConnection.Ip.ToString(),
                    pcIp, 2010);



                // After the update, the IPAddr values are copied, element 0 is set to the address
                // used, and the array is written back as DataVolam. Example: values {a, b} with
                // address x become {x, b}.
                if (ip != null)
                {
                    var values = ip.GetValues<string>(p => p.Assigned).ToArray();
                    values[0] = pcIp;
                    SendParam(new Param(ip) { Assigned = values }, () => (int) ParamType.DataVolam);
                }
            });



        }

        /// <summary>
        /// Targets the MSD connection address with a fixed PC address and port 5300; the instrument
        /// connection type is not checked here.
        /// </summary>
        public void UpdateMsdTouch()
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {

                var pcIp = "192.168.55.3";

                TouchScreenUpdater.UpdateTouch(
                    MsdProcessor.ConnectionAddress,
                    pcIp, 5300);
            });



        }

        /// <summary>
        /// Runs synchronously. It returns false after a popup when the connection is not TCP, and
        /// true once TouchScreenUpdater.Reboot returns without throwing.
        /// </summary>
        public bool RebootTouch()
        {
            var tcpConnection = _connection as ClientTcp;

            if (tcpConnection == null)
            {
                MessageHelper.PopupMessage("Only Tcp connection supported.", Ph.P(), 0xFFFF0000);
                return false;
            }

            TouchScreenUpdater.Reboot(tcpConnection.Ip.ToString());


            return true;
        }

        /// <summary>
        /// Delegates to ModeHelper, supplying CustomCheckCompare as the per-parameter comparison
        /// override.
        /// </summary>
        public string CheckMode(ModeType modeType, string xml, int startChannel)
        {
            return ModeHelper.CheckMode(this, modeType, xml, startChannel, CustomCheckCompare);
        }

        #region Перегрузка

        public event Action<IInstrument, string> TroubleHappened;
        /// <summary>
        /// Returns true for the H analysis-time parameter and for P GCAIsoPress or GCBIsoBar. Every
        /// other parameter gets null, and ModeHelper decides what true and null mean. Only param1's
        /// id is examined.
        /// </summary>
        private bool? CustomCheckCompare(Param param1, Param param2)
        {
            if (param1.Id.DeviceId == "H" && param1.Id.ParamId == AnalysisTimeParamId)
            {
                return true;
            }

            if (param1.Id.DeviceId == "P")
            {
                if (param1.Id.ParamId == "GCAIsoPress" || param1.Id.ParamId == "GCBIsoBar")
                {
                    return true;
                }
            }

            return null;
        }
        #endregion

        #region SetVolume

        /// <summary>
        /// The volume goes to C1 VolumeCheat as UncachedFlashChange, built with the _paramInfos
        /// field.
        /// </summary>
        public void SetVolume(double volume)
        {
            WriteParams(new ParamBundle[]
            {
                new ParamBundle(new Param("C",1,"VolumeCheat",_paramInfos,null) { Assigned = volume},ParamType.UncachedFlashChange)
            });
        }

        #endregion
        #region SetRTLPressure

        /// <summary>
        /// Loads the parameters from the method XML, checks that the port's inlet and related
        /// settings exist, and returns null after a log line if any is missing. Otherwise it
        /// replaces the instrument's Params with the loaded set and returns the regenerated method
        /// XML.
        /// </summary>
        public string SetRTLPressure(string existingMethodXml, int portNumber, double pressure)
        {
            EventsLogger.Debug(this, "SetRTLPRessure+");
            try
            {
                var p = LoadModeParams(existingMethodXml);

                // InPort values are matched one below portNumber: portNumber 2 finds the J device
                // whose InPort is assigned 1.
                var inletIn = p.FirstOrDefault(i=>i.Id.DeviceId=="J" && i.Id.ParamId=="InPort" && i.GetValue<int>(param=>param.Assigned)+1==portNumber);

                if (inletIn == null)
                {
                    EventsLogger.Debug(this, $"Параметр J{portNumber}InPort не найден. Params.Count = {p.Count}");
                    return null;
                }

                // GCAMode, ColumnLength and ColumnDiametr are looked up on that J device's number,
                // not on portNumber.
                var gcaMode = p["J", inletIn.Id.DeviceNumber, "GCAMode"];
               if (gcaMode == null)
                {
                    EventsLogger.Debug(this, $"Параметр J{portNumber}GCAMode не найден. Params.Count = {p.Count}");
                    return null;
                }

                var asdff = gcaMode.GetValue<int>(param => param.Assigned);

                var columnLenght = p["J", inletIn.Id.DeviceNumber, "ColumnLength"];
                if (columnLenght == null)
                {
                    EventsLogger.Debug(this, $"Параметр J{portNumber}ColumnLength не найден. Params.Count = {p.Count}");
                    return null;
                }

                var fff = columnLenght.GetValue<double>(param => param.Assigned);

                var columnDiametr = p["J", inletIn.Id.DeviceNumber, "ColumnDiametr"];
                if (columnDiametr == null)
                {
                    EventsLogger.Debug(this, $"Параметр J{portNumber}ColumnDiametr не найден. Params.Count = {p.Count}");
                    return null;
                }

                var dddd = columnDiametr.GetValue<double>(param => param.Assigned);

                // GasType is looked up on device P at portNumber itself, and the oven isotherm at
                // O1.
                var gasType = p["P", portNumber, "GasType"];
                if (gasType == null)
                {
                    EventsLogger.Debug(this, $"Параметр P{portNumber}GasType не найден. Params.Count = {p.Count}");
                    return null;
                }
            
                var sdfd = gasType.GetValue<double>(param => param.Assigned);
                

                var isoTherm = p["O", 1, "THRIsoTherm"];

                if (isoTherm == null)
                {
                    EventsLogger.Debug(this, $"Параметр O1THRIsoTherm не найден. Params.Count = {p.Count}");
                    return null;
                }

                var dgfg = isoTherm.GetValue<double>(param => param.Assigned);
                


                // Params is cleared and refilled with the loaded set, so the live parameter set
                // changes before GetModeXml builds its output.
                Params.Clear();

                foreach (var param in p)
                {
                    Params.Add(param);
                }


                return GetModeXml(ModeType.Method);
            }

            finally
            {
                // The exit line is logged on every path, including null returns and exceptions.
                EventsLogger.Debug(this, "SetRTLPRessure-");
            }

        }
        #endregion

        /// <summary>
        /// Returns the _crioVolumeEx field as the sample volume.
        /// </summary>
        public double GetSampleVolume()
        {
            return _crioVolumeEx;
        }

        /// <summary>
        /// Only the GC touch screen is updated; the MSD one is left alone.
        /// </summary>
        public void UpdateTouchScreen()
        {
            UpdateGcTouch();
        }


        /// <summary>
        /// Two params are equal when their device id and device number match, whatever their
        /// parameter id, so all params of one valve count as one.
        /// </summary>
        private class ValveParamComparer : IEqualityComparer<Param>
        {
            public bool Equals(Param x, Param y)
            {
               return x.Id.DeviceId == y.Id.DeviceId && x.Id.DeviceNumber == y.Id.DeviceNumber;
            }


            /// <summary>
            /// A constant hash stays consistent with Equals, since equal params always share it. It
            /// puts every param in one bucket, so Distinct compares each pair through Equals.
            /// </summary>
            public int GetHashCode(Param param)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns _valves itself rather than a copy, so callers see later CreateValves and
        /// RemoveValves changes.
        /// </summary>
        public IEnumerable<Param> GetValves()
        {
            return _valves;
        }
    }
}
