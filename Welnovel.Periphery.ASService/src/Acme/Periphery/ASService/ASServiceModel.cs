/*
 * Runs a service session with a peripheral device. The constructor finds the communication
 * channel, hooks its DataReceived event, builds the parameter arrays for the given DagType and
 * starts a background loop. Incoming frames are dispatched on their first byte to cadr parsers,
 * and the parsed values are written into Parameters, XYZParameters or Z24Parameters, which raise
 * change notifications. Outgoing commands come from Service builders and go through Send, with
 * DagType choosing the 24 builder or the other one. Service mode is reported by the device rather
 * than set locally: an 0xF1 frame marks it on, and the background loop marks it off once a second
 * passes without one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.Connection;
using Welnovel.Panel.Peripheral.Common;
using Utils = Welnovel.Periphery.Connection.Utils;

namespace Welnovel.Periphery.ASService
{
    /// <summary>
    /// Dispose must be called to end the background loop and detach from the channel's DataReceived
    /// event.
    /// </summary>
    public class ASServiceModel : BasePropertyChanged, IDisposable
    {
        /// <summary>
        /// Set only in the constructor. Every send and receive path branches on it, so it stays
        /// fixed for the life of the model.
        /// </summary>
        DagType _dagType;
        /// <summary>
        /// Property name raised by SetDeviceServiceMode, so bindings on ServiceMode refresh when
        /// the device-reported state changes.
        /// </summary>
        internal const string ServiceModeStr = "ServiceMode";

        /// <summary>
        /// dataContext is either an ASOldCommunication used directly as the channel, or an object
        /// whose "PeripheralDevice" member leads to a device whose "Communication" member is the
        /// channel.
        /// </summary>
        public ASServiceModel(object dataContext, DagType dagType)
        {
            _dagType = dagType;
            var communication = dataContext as ASOldCommunication;
            if (communication != null)
            {
                // Channel is still null here, so this detach call returns at once. The channel is
                // hooked only after it has been assigned.
                Subscribe(Channel, false);
                Channel = (IPeripheralCommunication) dataContext;
                Subscribe(Channel, true);
            }
            else
            {
                // If either lookup yields something of the wrong type, the as casts give null,
                // Channel stays null, no handler is attached and Send drops every command.
                var peripheryDevice = Common.GetValue(dataContext, "PeripheralDevice") as IPeripheralDevice;
                Subscribe(Channel, false);
                Channel = Common.GetValue(peripheryDevice, "Communication") as IPeripheralCommunication;
                Subscribe(Channel, true);
            }

            CreateParameters(dagType);

            // _sw must be assigned before the worker starts, because bg_DoWork reads it on its
            // first pass. Starting the worker earlier would hit a null stopwatch.
            _sw = Stopwatch.StartNew();

            var bg = new BackgroundWorker();
            bg.DoWork += bg_DoWork;
            bg.RunWorkerAsync();
        }

        public DagType DagType
        {
            get { return _dagType; }
        }

        /// <summary>
        /// Builds one check parameter per member of the import-id enum that matches the DagType,
        /// plus position parameters for Dag3D or Dag24.
        /// </summary>
        private void CreateParameters(DagType dagType)
        {
            var listParam = new List<ServiceCheckParameter>();
            switch (dagType)
            {
                case DagType.Dag3D:
                    foreach (ServiceImportId t in Enum.GetValues(typeof (ServiceImportId)))
                    {
                        // The Id member is skipped, so only the remaining members get a check
                        // parameter.
                        if (t != ServiceImportId.Id)
                        {
                            listParam.Add(new ServiceCheckParameter(t));
                        }
                    }
                    break;
                case DagType.DagCassete:
                    foreach (ServiceImportCasseteId t in Enum.GetValues(typeof (ServiceImportCasseteId)))
                    {
                        if (t != ServiceImportCasseteId.Id)
                        {
                            listParam.Add(new ServiceCheckParameter(t));
                        }
                    }
                    break;
            }
            // For Dag24 neither case above matches, so Parameters is an empty array. It is never
            // null.
            Parameters = listParam.ToArray();

            // Dag3D gets XYZParameters and Dag24 gets Z24Parameters. The array that isn't built
            // stays null, which is why UpdateXYZParam tests XYZParameters for null.
            switch (dagType)
            {
                case DagType.Dag3D:
                    var xyzParam = new List<ServiceXYZParameter>();
                    foreach (PosType posType in Enum.GetValues(typeof (PosType)))
                    {
                        xyzParam.Add(new ServiceXYZParameter(posType));
                    }
                    XYZParameters = xyzParam.ToArray();
                    break;
                case DagType.Dag24:
                    var z24Param = new List<ServiceZ24Parameter>();
                    foreach (Pos24Type pos24Type in Enum.GetValues(typeof (Pos24Type)))
                    {
                        z24Param.Add(new ServiceZ24Parameter(pos24Type));
                    }
                    Z24Parameters = z24Param.ToArray();
                    break;
            }
        }

        public ServiceCheckParameter[] Parameters { get; private set; }
        public ServiceXYZParameter[] XYZParameters { get; private set; }
        public ServiceZ24Parameter[] Z24Parameters { get; private set; }

        Stopwatch _sw;
        internal IPeripheralCommunication Channel { get; private set; }
        /// <summary>
        /// Cleared by Dispose, which ends the loop in bg_DoWork within about one 100 ms sleep.
        /// </summary>
        internal bool _work = true;

        /// <summary>
        /// Acts as a watchdog. Each 0xF1 frame restarts _sw, so once more than 1000 ms pass without
        /// one, service mode is reported off. The check repeats every 100 ms, and
        /// SetDeviceServiceMode ignores repeats of the same value.
        /// </summary>
        void bg_DoWork(object sender, DoWorkEventArgs e)
        {
            while (_work)
            {
                if (_sw.ElapsedMilliseconds > 1000)
                {
                    SetDeviceServiceMode(false);
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Always detaches first, so a repeated attach never leaves the handler hooked twice. With
        /// flg false it only detaches, and a null communication does nothing.
        /// </summary>
        private void Subscribe(IPeripheralCommunication communication, bool flg)
        {
            if (communication == null)
                return;

            communication.Channel.DataReceived -= Channel_DataReceived;
            if (flg)
                communication.Channel.DataReceived += Channel_DataReceived;
        }

        #region fields

        ServiceImportCadr _importCadr = new ServiceImportCadr();
        ServiceImportCasseteCadr _importCasseteCadr = new ServiceImportCasseteCadr();
        ServiceImport24Cadr _import24Cadr = new ServiceImport24Cadr();
        /// <summary>
        /// Dag24 data collects here across calls. It is passed by reference to Utils.Copy and
        /// Utils.GetCadrs, so bytes left over from one chunk stay available to the next call.
        /// </summary>
        byte[] inBuffer = new byte[0];
        ServiceXYZCadr _xyzCadr = new ServiceXYZCadr();
        ServiceZ24Cadr _z24Cadr = new ServiceZ24Cadr();
        RealZCadr _realZCadr = new RealZCadr();
        RealZ24Cadr _realZ24Cadr = new RealZ24Cadr();
        #endregion

        public event Action OnUpdateData;

        /// <summary>
        /// Runs on whatever thread the channel raises DataReceived on. The first byte of each frame
        /// selects the handler: 0xF1 for import states, 0xF2 for stored positions and 0xF3 for the
        /// live Z reading.
        /// </summary>
        private void Channel_DataReceived(byte[] obj)
        {
            // A zero-length chunk carries no frame and is dropped.
            if (obj != null && obj.Length == 0) return;

            if (DagType == DagType.Dag24)
            {
                // Appends the new chunk at the current end of inBuffer before frames are cut out
                // of it.
                Utils.Copy(obj, ref inBuffer, inBuffer.Length, obj.Length);
                foreach (byte[] cadr in Utils.GetCadrs(ref inBuffer))
                {
                    switch (cadr[0])
                    {
                        // An import frame doubles as the heartbeat. It turns service mode on and
                        // restarts the watchdog timer.
                        case 0xF1:
                            _import24Cadr.GetDataFrom(cadr);
                            _import24Cadr.SetValuesToCollection(Parameters);
                            SetDeviceServiceMode(true);
                            _sw.Restart();
                            break;
                        case 0xF2:
                            _z24Cadr.GetDataFrom(cadr);
                            UpdateZ24Param(_z24Cadr);
                            break;
                        case 0xF3:
                            _realZ24Cadr.GetDataFrom(cadr);
                            UpdateRealZ24Param(_realZ24Cadr);
                            break;
                    }
                }
            }
            else
            {
                // Outside Dag24, each received chunk is treated as one whole frame, with no
                // buffering.
                switch (obj[0])
                {
                    case 0xF1:
                    {
                        // Cassette and 3D devices use different import frame layouts. Both write
                        // into the same Parameters array built in CreateParameters.
                        if (DagType == DagType.DagCassete)
                        {
                            _importCasseteCadr.GetDataFrom(obj);
                            _importCasseteCadr.SetValuesToCollection(Parameters);
                        }
                        else
                        {
                            _importCadr.GetDataFrom(obj);
                            _importCadr.SetValuesToCollection(Parameters);
                        }
                        SetDeviceServiceMode(true);
                        _sw.Restart();
                        break;
                    }
                    case 0xF2:
                        _xyzCadr.GetDataFrom(obj);
                        UpdateXYZParam(_xyzCadr);
                        break;
                    case 0xF3:
                        _realZCadr.GetDataFrom(obj);
                        UpdateRealZParam(_realZCadr);
                        break;
                }
            }
        }

        /// <summary>
        /// Bounds are computed from the stored Z and two byte offsets. For example, RamZ 500, MinZ
        /// 10, MaxZ 20 and ZPos 515 give the text "490≤515≤520" and RealZError false. A ZPos of 530
        /// falls outside and sets the error flag.
        /// </summary>
        private void UpdateRealZParam(RealZCadr cadr)
        {
            PosType posType = (PosType) (byte) cadr.GetValue(RealZId.Type);
            var posParam = XYZParameters.FirstOrDefault(a => a.Type == posType);
            if (posParam == null) return;

            short z = (short) cadr.GetValue(RealZId.ZPos);
            short ram = (short) cadr.GetValue(RealZId.RamZ);
            // The offsets are cast to byte, so each can move a bound by at most 255. The sums are
            // done in int so they cannot wrap a short.
            int minz = ram - (byte) cadr.GetValue(RealZId.MinZ);
            int maxz = ram + (byte) cadr.GetValue(RealZId.MaxZ);
            posParam.RealZ = String.Format("{0}≤{1}≤{2}", minz, z, maxz);
            posParam.RealZError = !Analytic31.CommonClasses.Utils.InRange(z, minz, maxz);
        }

        private void UpdateXYZParam(ServiceXYZCadr cadr)
        {
            // The position type arrives as a byte, and frames for a type not present in
            // XYZParameters are ignored.
            var posType = (PosType)(byte)cadr.GetValue(XYZId.Type);
            var posParam = XYZParameters == null ? null : XYZParameters.FirstOrDefault(a => a.Type == posType);
            if (posParam == null) return;

            posParam.RamX = (short) cadr.GetValue(XYZId.RamX);
            posParam.RamY = (short) cadr.GetValue(XYZId.RamY);
            posParam.RamZ = (short) cadr.GetValue(XYZId.RamZ);
            posParam.RamCRC = (ushort) cadr.GetValue(XYZId.RamCRC);

            posParam.EepX = (short)cadr.GetValue(XYZId.EepX);
            posParam.EepY = (short)cadr.GetValue(XYZId.EepY);
            posParam.EepZ = (short)cadr.GetValue(XYZId.EepZ);
            posParam.EepCRC = (ushort) cadr.GetValue(XYZId.EepCRC);

            // Receiving one position triggers a request for the next, so a single GetPositions
            // call walks through the whole PosType list.
            GetPositions(cadr);
        }

        /// <summary>
        /// A single Z24 frame carries the RAM and EEPROM values for all three Pos24Type positions,
        /// plus the two checksums. Positions missing from Z24Parameters are skipped.
        /// </summary>
        private void UpdateZ24Param(ServiceZ24Cadr cadr)
        {
            foreach (Pos24Type posType in Enum.GetValues(typeof(Pos24Type)))
            {
                var posParam = Z24Parameters.FirstOrDefault(a => a.Type == posType);
                if (posParam == null) continue;

                switch (posType)
                {
                    case Pos24Type.Vial1:
                        posParam.Ram = (short)cadr.GetValue(Z24Id.RamVial1);
                        posParam.Eeprom = (short) cadr.GetValue(Z24Id.EepVial1);
                        break;
                    case Pos24Type.VialSliv:
                        posParam.Ram = (short) cadr.GetValue(Z24Id.RamVialSliv);
                        posParam.Eeprom = (short) cadr.GetValue(Z24Id.EepVialSliv);
                        break;
                    case Pos24Type.Evaporator:
                        posParam.Ram = (short) cadr.GetValue(Z24Id.RamEvaporator);
                        posParam.Eeprom = (short) cadr.GetValue(Z24Id.EepEvaporator);
                        break;
                }
            }
            Ram24CRC16 = (ushort)cadr.GetValue(Z24Id.RamCRC16);
            Eep24CRC16 = (ushort)cadr.GetValue(Z24Id.EepCRC16);
        }

        /// <summary>
        /// RAM and EEPROM checksums reported by Dag24 devices. Both are set back to 0 by
        /// ResetAllValues.
        /// </summary>
        public ushort Ram24CRC16
        {
            get { return _ram24CRC16; }
            set { SetProperty(ref _ram24CRC16, value, "Ram24CRC16"); }
        }
        ushort _ram24CRC16;

        public ushort Eep24CRC16
        {
            get { return _eep24CRC16; }
            set { SetProperty(ref _eep24CRC16, value, "Eep24CRC16"); }
        }
        ushort _eep24CRC16;

        /// <summary>
        /// Same bounds calculation as UpdateRealZParam, applied to a Pos24Type entry in
        /// Z24Parameters.
        /// </summary>
        private void UpdateRealZ24Param(RealZ24Cadr cadr)
        {
            Pos24Type posType = (Pos24Type)(byte)cadr.GetValue(RealZ24Id.Type);

            var z24param = Z24Parameters.FirstOrDefault(a => a.Type == posType);
            if (z24param == null) return;

            short z = (short)cadr.GetValue(RealZ24Id.ZPos);
            short ram = (short)cadr.GetValue(RealZ24Id.RamZ);
            int minz = ram - (byte)cadr.GetValue(RealZ24Id.MinZ);
            int maxz = ram + (byte)cadr.GetValue(RealZ24Id.MaxZ);
            z24param.RealZ = String.Format("{0}≤{1}≤{2}", minz, z, maxz);
            z24param.RealZError = !Analytic31.CommonClasses.Utils.InRange(z, minz, maxz);
        }

        public void Send(Cadr cadr)
        {
            Send(cadr.WorkArray);
        }

        /// <summary>
        /// Reads Channel once into a local. With no channel, the data is silently not sent.
        /// </summary>
        public void Send(byte[] data)
        {
            IPeripheralCommunication channel = Channel;
            if (channel == null) return;

            channel.Channel.SendData(data);
        }

        /// <summary>
        /// Stops the watchdog loop first. Then it asks the device to leave service mode, which
        /// sends only if the mode is currently reported on. Last, it detaches from the channel.
        /// </summary>
        public void Dispose()
        {
            _work = false;
            ServiceMode = false;
            Subscribe(Channel, false);
        }

        private bool _serviceMode;
        /// <summary>
        /// The setter only sends the on or off command. _serviceMode changes when the device
        /// answers: an 0xF1 frame turns it on and the watchdog turns it off. Setting the current
        /// value sends nothing.
        /// </summary>
        public bool ServiceMode
        {
            get { return _serviceMode; }
            set
            {
                if (_serviceMode == value) return;
                if (value)
                {
                    // Old readings are cleared before entering service mode, so the screen shows
                    // only values from the new session.
                    ResetAllValues();
                }

                if (DagType == DagType.Dag24)
                {
                    Send(Service.TurnService24Mode(value));
                }
                else
                {
                    Send(Service.TurnServiceMode(value));
                }
            }
        }

        /// <summary>
        /// Puts every check parameter back to no history and no value, and every position back to
        /// its default marker. Dag24 also zeroes both checksums.
        /// </summary>
        private void ResetAllValues()
        {
            foreach (var param in Parameters)
            {
                param.Reset();
            }
            switch (DagType)
            {
                case DagType.Dag3D:
                    foreach (var param in XYZParameters)
                    {
                        param.Reset();
                    }
                    break;
                case DagType.Dag24:
                    foreach (var param in Z24Parameters)
                    {
                        param.Reset();
                    }
                    Eep24CRC16 = Ram24CRC16 = 0;
                    break;
            }
        }

        /// <summary>
        /// Engine and valve tests use the 24 command builder for Dag24 and the general one
        /// otherwise. The device's response, if any, arrives through Channel_DataReceived.
        /// </summary>
        public void TestEngine(EngineTest test)
        {
            if (DagType == DagType.Dag24)
            {
                Send(Service.TestEngine24(test));
            }
            else
            {
                Send(Service.TestEngine(test));
            }
        }

        public void TestClapan(ClapanTest test)
        {
            if (DagType == DagType.Dag24)
            {
                Send(Service.TurnClapan24(test));
            }
            else
            {
                Send(Service.TurnClapan(test));
            }
        }

        /// <summary>
        /// With null, the request starts at ParoVial. With a received frame, it asks for the
        /// position after the one just reported, and it stops once that value is not a PosType
        /// member. Dag24 always sends the single 24 calibration request.
        /// </summary>
        public void GetPositions(ServiceXYZCadr cadr)
        {
            var posType = PosType.ParoVial;
            if (cadr != null)
            {
                // For example, a frame with type 3 (ParoTermoVialSamling) leads to a request for 4
                // (ParoEvaporator1). A frame with type 14 (SPMEClean) gives 15, which is not
                // defined, so the chain ends.
                posType = (PosType) ((byte) cadr.GetValue(XYZId.Type) + 1);
                if (!(Enum.GetValues(typeof(PosType)).Cast<PosType>().Contains(posType)))
                {
                    return;
                }
            }
            if (DagType == DagType.Dag24)
            {
                Send(Service.GetCalibration24Pos());
            }
            else
            {
                Send(Service.GetClibrationPos(posType));
            }
        }

        /// <summary>
        /// After the reset command, it starts a fresh read of all positions from the first one.
        /// </summary>
        public void ResetPositions()
        {
            if (DagType == DagType.Dag24)
            {
                Send(Service.ResetCalibration24());
            }
            else
            {
                Send(Service.ResetCalibration());
            }
            GetPositions(null);
        }

        /// <summary>
        /// Sends without checking DagType. The caller picks the overload that fits the device.
        /// </summary>
        public void MoveCalibrationPos(PosType posType)
        {
            Send(Service.MoveCalibrationPos(posType));
        }

        public void MoveCalibrationPos(Pos24Type pos24Type)
        {
            Send(Service.MoveCalibration24Pos(pos24Type));
        }

        /// <summary>
        /// The only place _serviceMode is written. A notification is raised only when the value
        /// actually changes.
        /// </summary>
        private void SetDeviceServiceMode(bool value)
        {
            if (_serviceMode == value) return;
            _serviceMode = value;
            OnPropertyChanged(ServiceModeStr);
        }
    }
}
