/*
 * Polls a measuring device once a second through a Modbus master built on a passive device
 * channel. Each reply is a fixed 104-byte block of input registers, decoded into notifying
 * properties, and the raw error word is split into per-bit flags. Init wires the channel events
 * and creates the master and FlatParams. The first Connected event starts one background loop,
 * which keeps running until Dispose unsubscribes, clears the run flag and queues removal of the
 * params from the instrument. Each flag is exposed twice: as a WarningParameter property and as a
 * read-only MeasuredParameter mirror.
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel
{
    /// <summary>
    /// The lifecycle runs in this order: Init, then a Connected event on the channel, then polling
    /// on a worker thread, then Dispose. Init must run before any other member, because Dispose and
    /// the event handlers use _channel without a null check. Every measured property is assigned
    /// from the poll thread, so PropertyChanged listeners are called on that thread.
    /// </summary>
    internal class VympelDeviceNew : NotifyPropertyChanged, IPassiveDevice, IDisposable
    {
        /// <summary>
        /// The channel is set by Init and used three times: for event subscriptions, as the
        /// transport handed to the Modbus master, and for its Instrument, which FlatParams
        /// registers against and Dispose later clears.
        /// </summary>
        private IPassiveDeviceChannel _channel;
        /// <summary>
        /// The master is created once in Init over _channel. It is reused by every poll without
        /// being recreated on reconnect.
        /// </summary>
        private SimplyModBus _master;
        /// <summary>
        /// FlatParams is built from this object and the channel's instrument. Dispose enumerates it
        /// and removes each entry from the instrument.
        /// </summary>
        private FlatParams<byte> _flatParams;
        /// <summary>
        /// This is the run flag for the poll loop. ChannelConnected sets it and Dispose clears it.
        /// ChannelDisconnected leaves it unchanged, so polling continues through a disconnect.
        /// </summary>
        private bool _isActual;
        /// <summary>
        /// This holds the poll thread. ChannelConnected reads it to avoid starting a second loop
        /// while this one is alive.
        /// </summary>
        private Thread _workThread;

        #region Системное время
        /// <summary>
        /// Listeners can match PropertyChanged names against these public constants instead of
        /// string literals. The setters of the measured properties call RaisePropertyChanged on
        /// every assignment without comparing with the old value, so each poll notifies for every
        /// field.
        /// </summary>
        public const string SystemTimePropertyName = "SystemTime";
        private uint _systemTime;
        [MeasuredParameter]
        public uint SystemTime
        {
            get { return _systemTime; }
            // The raw counter from the device is decoded as a UInt32 at byte offset 1 of the
            // reply. ProcessRequests then derives SystemTimeStr from this value.
            set
            {
                _systemTime = value;

                RaisePropertyChanged(SystemTimePropertyName);
            }
        }

        #endregion

        #region Системное время

        /// <summary>
        /// This property holds the text form of SystemTime. It is recomputed on every poll straight
        /// after SystemTime is assigned, so the two always come from the same reply.
        /// </summary>
        public const string SystemTimeStrPropertyName = "SystemTimeStr";
        private string _systemTimeStr;
        [MeasuredParameter]
        public string SystemTimeStr
        {
            get { return _systemTimeStr; }
            set
            {
                _systemTimeStr = value;
                RaisePropertyChanged(SystemTimeStrPropertyName);
            }
        }



        #endregion

        #region Состояние устройства

        /// <summary>
        /// Status is decoded from offsets 5 to 8 of the reply and published as the raw UInt32, with
        /// no interpretation in this class.
        /// </summary>
        public const string StatusPropertyName = "Status";
        private uint _status;
        [MeasuredParameter]
        public uint Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(StatusPropertyName);
            }
        }

        #endregion

        #region Ошибки устройства

        /// <summary>
        /// Errors is the raw error and warning word, decoded from offsets 9 to 12. Its setter also
        /// fans the word out into the individual flag properties below.
        /// </summary>
        public const string ErrorsPropertyName = "Errors";
        private uint _errors;
        [MeasuredParameter]
        public uint Errors
        {
            get { return _errors; }
            set
            {
                // The raw value is stored and announced before CalcErrors runs. A listener on
                // Errors therefore sees the new word while the flag properties still hold the
                // previous poll's values.
                _errors = value;
                RaisePropertyChanged(ErrorsPropertyName);

                CalcErrors(value);
            }
        }

        /// <summary>
        /// Every mapped flag is recomputed from the whole word on each call, so a bit the device
        /// clears also clears its flag. Bits 4 to 7, the masks 16 to 128, are not read by this
        /// method.
        /// </summary>
        private void CalcErrors(uint error)
        {
            // These four masks feed the four named flags, whose setters notify directly through
            // RaisePropertyChanged.
            DeviceError_IwLimit = IsError(error, Bits._1);
            DeviceError_IcLimi = IsError(error, Bits._2);
            DeviceError_IoFault = IsError(error, Bits._4);
            DeviceError_FrFaul = IsError(error, Bits._8);


            // Masks Bits._256 to Bits._32768 fill DeviceError_1_ to DeviceError_8_ in ascending
            // order. Those setters go through SetProperty.
            DeviceError_1_ = IsError(error, Bits._256);
            DeviceError_2_ = IsError(error, Bits._512);
            DeviceError_3_ = IsError(error, Bits._1024);
            DeviceError_4_ = IsError(error, Bits._2048);
            DeviceError_5_ = IsError(error, Bits._4096);
            DeviceError_6_ = IsError(error, Bits._8192);
            DeviceError_7_ = IsError(error, Bits._16384);
            DeviceError_8_ = IsError(error, Bits._32768);

            // Masks Bits._65536 to Bits._2147483648 fill DeviceWarning_1_ to DeviceWarning_16_, so
            // the upper half of the word holds only warnings.
            DeviceWarning_1_ = IsError(error, Bits._65536);
            DeviceWarning_2_ = IsError(error, Bits._131072);
            DeviceWarning_3_ = IsError(error, Bits._262144);
            DeviceWarning_4_ = IsError(error, Bits._524288);
            DeviceWarning_5_ = IsError(error, Bits._1048576);
            DeviceWarning_6_ = IsError(error, Bits._2097152);
            DeviceWarning_7_ = IsError(error, Bits._4194304);
            DeviceWarning_8_ = IsError(error, Bits._8388608);
            DeviceWarning_9_ = IsError(error, Bits._16777216);
            DeviceWarning_10_ = IsError(error, Bits._33554432);
            DeviceWarning_11_ = IsError(error, Bits._67108864);
            DeviceWarning_12_ = IsError(error, Bits._134217728);
            DeviceWarning_13_ = IsError(error, Bits._268435456);
            DeviceWarning_14_ = IsError(error, Bits._536870912);
            DeviceWarning_15_ = IsError(error, Bits._1073741824);
            DeviceWarning_16_ = IsError(error, Bits._2147483648);
        }

        /// <summary>
        /// The test passes only when every bit of the mask is also set in error, so a mask with
        /// several bits needs all of them. For example, with error 10 (binary 1010), mask 8 gives
        /// 10 &amp; 8 = 8, so the result is true; mask 4 gives 0, so the result is false.
        /// </summary>
        private bool IsError(uint error, Bits bit)
        {
            return ((error & (uint)bit) == (uint)bit);
        }
        #endregion

        #region Состояние процесса измерения, контроля и автоматики

        /// <summary>
        /// State is decoded from offsets 13 to 16 and published as the raw UInt32.
        /// </summary>
        public const string StatePropertyName = "State";
        private uint _state;
        [MeasuredParameter]
        public uint State
        {
            get { return _state; }
            set
            {
                _state = value;

                RaisePropertyChanged(StatePropertyName);
            }
        }

        #endregion

        #region Время получения последнего результата измерения Mode1DataData
        /// <summary>
        /// The Mode1 group starts here. The timestamp is at offsets 17 to 20, and the seven floats
        /// after it fill offsets 21 to 48 in the order of these regions.
        /// </summary>
        public const string Mode1DataTimeStampPropertyName = "Mode1DataTimeStamp";
        private uint _mode1DataTimeStamp;
        [MeasuredParameter]
        public uint Mode1DataTimeStamp
        {
            get { return _mode1DataTimeStamp; }
            set
            {
                _mode1DataTimeStamp = value;

                RaisePropertyChanged(Mode1DataTimeStampPropertyName);
            }
        }
        #endregion

        #region Ток пробоотборника, полученный при последнем измерении Mode1DataData
        /// <summary>
        /// This is the first float of the Mode1 group, at offsets 21 to 24. The next Mode1 value
        /// begins 4 bytes later, and each one after that follows 4 bytes on.
        /// </summary>
        public const string Mode1DataI_mesPropertyName = "Mode1DataI_mes";
        private float _mode1DataIMes;
        [MeasuredParameter]
        public float Mode1DataI_mes
        {
            get { return _mode1DataIMes; }
            set
            {
                _mode1DataIMes = value;

                RaisePropertyChanged(Mode1DataI_mesPropertyName);
            }
        }
        #endregion

        #region Давление, полученное при последнем измерении Mode1DataData

        public const string Mode1DataPPropertyName = "Mode1DataP";
        private float _mode1DataP;
        [MeasuredParameter]
        public float Mode1DataP
        {
            get { return _mode1DataP; }
            set
            {
                _mode1DataP = value;

                RaisePropertyChanged(Mode1DataPPropertyName);
            }
        }
        #endregion

        #region Температура, полученная при последнем измерении Mode1DataData

        public const string Mode1DataTPropertyName = "Mode1DataT";
        private float _mode1DataT;
        [MeasuredParameter]
        public float Mode1DataT
        {
            get { return _mode1DataT; }
            set
            {
                _mode1DataT = value;

                RaisePropertyChanged(Mode1DataTPropertyName);
            }
        }
        #endregion

        #region Объёмная доля водяного пара, полученная при последнем измерении Mode1DataData

        public const string Mode1DataVfmPropertyName = "Mode1DataVfm";
        private float _mode1DataVfm;
        [MeasuredParameter]
        public float Mode1DataVfm
        {
            get { return _mode1DataVfm; }
            set
            {
                _mode1DataVfm = value;

                RaisePropertyChanged(Mode1DataVfmPropertyName);
            }
        }
        #endregion

        #region Массовая концентрация водяного пара при н. у., полученная при последнем измерении Mode1DataData

        public const string Mode1DataMcPropertyName = "Mode1DataMc";

        private float _mode1DataMc;
        [MeasuredParameter]
        public float Mode1DataMc
        {
            get { return _mode1DataMc; }
            set
            {
                _mode1DataMc = value;

                RaisePropertyChanged(Mode1DataMcPropertyName);
            }
        }
        #endregion

        #region Точка росы/инея (боковая ветвь), полученная при последнем измерении Mode1DataData

        /// <summary>
        /// This value is read from offsets 41 to 44. Mode1DataTdpWc follows at 45 to 48, which ends
        /// the Mode1 group.
        /// </summary>
        public const string Mode1DataTdpBcPropertyName = "Mode1DataTdpBc";
        private float _Mode1DataTdpBc;
        [MeasuredParameter]
        public float Mode1DataTdpBc
        {
            get { return _Mode1DataTdpBc; }
            set
            {
                _Mode1DataTdpBc = value;

                RaisePropertyChanged(Mode1DataTdpBcPropertyName);
            }
        }
        #endregion

        #region Точка росы/инея (проточная ветвь), полученная при последнем измерении Mode1DataData

        public const string Mode1DataTdpWcPropertyName = "Mode1DataTdpWc";
        private float _Mode1DataTdpWc;
        [MeasuredParameter]
        public float Mode1DataTdpWc
        {
            get { return _Mode1DataTdpWc; }
            set
            {
                _Mode1DataTdpWc = value;

                RaisePropertyChanged(Mode1DataTdpWcPropertyName);
            }
        }
        #endregion

        #region Время получения последнего результата измерения Mode2DataData

        /// <summary>
        /// The Mode2 group occupies offsets 49 to 60: this timestamp, then Mode2DataVfm and
        /// Mode2DataVfmStDev as floats.
        /// </summary>
        public const string Mode2DataTimeStampPropertyName = "Mode2DataTimeStamp";
        private uint _mode2DataTimeStamp;
        [MeasuredParameter]
        public uint Mode2DataTimeStamp
        {
            get { return _mode2DataTimeStamp; }
            set
            {
                _mode2DataTimeStamp = value;

                RaisePropertyChanged(Mode2DataTimeStampPropertyName);
            }
        }

        #endregion

        #region Объёмная доля водяного пара, измеренная по дифференциальному методу, использованная для коррекции аддитивной ошибки датчика при последнем измерении Mode2DataData

        public const string Mode2DataVfmPropertyName = "Mode2DataVfm";
        private float _mode2DataVfm;
        [MeasuredParameter]
        public float Mode2DataVfm
        {
            get { return _mode2DataVfm; }
            set
            {
                _mode2DataVfm = value;

                RaisePropertyChanged(Mode2DataVfmPropertyName);
            }
        }

        #endregion

        #region Оценка СКО объёмной доли водяного пара, измеренной по дифференциальному методу при последнем измерении Mode2DataData

        public const string Mode2DataVfmStDevPropertyName = "Mode2DataVfmStDev";
        private float _mode2DataVfmStDev;
        [MeasuredParameter]
        public float Mode2DataVfmStDev
        {
            get { return _mode2DataVfmStDev; }
            set
            {
                _mode2DataVfmStDev = value;

                RaisePropertyChanged(Mode2DataVfmStDevPropertyName);
            }
        }
        #endregion

        #region Напряжение инструментальных каналов

        /// <summary>
        /// The Instant group starts at offset 65, after 4 skipped bytes at 61 to 64. Nine
        /// consecutive floats, from InstantDataU through ICellZero, fill offsets 65 to 100.
        /// </summary>
        public const string InstantDataUPropertyName = "InstantDataU";
        private float _instantDataU;
        [MeasuredParameter]
        public float InstantDataU
        {
            get { return _instantDataU; }
            set
            {
                _instantDataU = value;

                RaisePropertyChanged(InstantDataUPropertyName);
            }
        }
        #endregion

        #region Значения тока влажной ветви

        public const string InstantDataIwPropertyName = "InstantDataIw";
        private float _instantDataIw;
        [MeasuredParameter]
        public float InstantDataIw
        {
            get { return _instantDataIw; }
            set
            {
                _instantDataIw = value;
                RaisePropertyChanged(InstantDataIwPropertyName);
            }
        }
        #endregion

        #region Значения тока сухой ветви

        public const string InstantDataIcPropertyName = "InstantDataIc";
        private float _instantDataIc;
        [MeasuredParameter]
        public float InstantDataIc
        {
            get { return _instantDataIc; }
            set
            {
                _instantDataIc = value;

                RaisePropertyChanged(InstantDataIcPropertyName);
            }
        }
        #endregion

        #region Давление

        public const string InstantDataPPropertyName = "InstantDataP";
        private float _instantDataP;
        [MeasuredParameter]
        public float InstantDataP
        {
            get { return _instantDataP; }
            set
            {
                _instantDataP = value;

                RaisePropertyChanged(InstantDataPPropertyName);
            }
        }
        #endregion

        #region Температура

        public const string InstantDataTPropertyName = "InstantDataT";
        private float _instantDataT;
        [MeasuredParameter]
        public float InstantDataT
        {
            get { return _instantDataT; }
            set
            {
                _instantDataT = value;

                RaisePropertyChanged(InstantDataTPropertyName);
            }
        }
        #endregion

        #region расчетное значение точки росы

        public const string InstantDataQPropertyName = "InstantDataQ";
        private float _instantDataQ;
        [MeasuredParameter]
        public float InstantDataQ
        {
            get { return _instantDataQ; }
            set
            {
                _instantDataQ = value;

                RaisePropertyChanged(InstantDataQPropertyName);
            }
        }
        #endregion

        #region Объемная доля паров воды

        public const string InstantDataVfmPropertyName = "InstantDataVfm";
        private float _instantDataVfm;
        [MeasuredParameter]
        public float InstantDataVfm
        {
            get { return _instantDataVfm; }
            set
            {
                _instantDataVfm = value;

                RaisePropertyChanged(InstantDataVfmPropertyName);
            }
        }
        #endregion

        #region расчетное значение стартового тока

        /// <summary>
        /// This value is read from offsets 93 to 96, directly after InstantDataVfm.
        /// </summary>
        public const string IStartUpPropertyName = "IStartUp";
        private float _iStartUp;
        [MeasuredParameter]
        public float IStartUp
        {
            get { return _iStartUp; }
            set
            {
                _iStartUp = value;

                RaisePropertyChanged(IStartUpPropertyName);
            }
        }
        #endregion

        #region расчетное значение тока элемента пельтье при 0 влажности

        /// <summary>
        /// This value is read from offsets 97 to 100, the last float before CellState.
        /// </summary>
        public const string ICellZeroPropertyName = "ICellZero";
        private float _iCellZero;
        [MeasuredParameter]
        public float ICellZero
        {
            get { return _iCellZero; }
            set
            {
                _iCellZero = value;

                RaisePropertyChanged(ICellZeroPropertyName);
            }
        }

        #endregion

        #region Состояние элемента пельтье

        public const string CellStatePropertyName = "CellState";
        /// <summary>
        /// The property is declared as float, but the poll decodes its 4 bytes as a UInt32. The
        /// integer is converted implicitly to float when it is assigned.
        /// </summary>
        private float _cellState;
        [MeasuredParameter]
        public float CellState
        {
            get { return _cellState; }
            set
            {
                _cellState = value;

                RaisePropertyChanged(CellStatePropertyName);
            }
        }
        #endregion

        #region Bad I_w limit
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._1 mask on each Errors assignment.
        /// </summary>
        public const string DeviceError_IwLimitPropertyName = "DeviceError_IwLimit";
        private bool _deviceErrorIwLimit;
        [WarningParameter]
        public bool DeviceError_IwLimit
        {
            get { return _deviceErrorIwLimit; }
            set
            {
                _deviceErrorIwLimit = value;
                // Two names are raised, so bindings on the IsDeviceError_IwLimit mirror also
                // refresh. That mirror has no backing field and no setter of its own to raise it.
                RaisePropertyChanged(DeviceError_IwLimitPropertyName, "IsDeviceError_IwLimit");
            }
        }
        /// <summary>
        /// This read-only mirror returns the same value as the flag. It exists so the bit is also
        /// published under the MeasuredParameter attribute, while the flag carries
        /// WarningParameter.
        /// </summary>
        [MeasuredParameter]
        public bool IsDeviceError_IwLimit
        {
            get { return DeviceError_IwLimit; }
        }
        #endregion

        #region
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._2 mask, and it raises its own name and its
        /// Is mirror together.
        /// </summary>
        public const string DeviceError_IcLimiPropertyName = "DeviceError_IcLimi";
        private bool _deviceErrorIcLimi;
        [WarningParameter]
        public bool DeviceError_IcLimi
        {
            get { return _deviceErrorIcLimi; }
            set
            {
                _deviceErrorIcLimi = value;
                RaisePropertyChanged(DeviceError_IcLimiPropertyName, "IsDeviceError_IcLimi");
            }
        }
        [MeasuredParameter]
        public bool IsDeviceError_IcLimi
        {
            get { return DeviceError_IcLimi; }
        }
        #endregion

        #region IoFault bad 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._4 mask.
        /// </summary>
        public const string DeviceError_IoFaultPropertyName = "DeviceError_IoFault";
        private bool _deviceErrorIoFault;
        [WarningParameter]
        public bool DeviceError_IoFault
        {
            get { return _deviceErrorIoFault; }
            set
            {
                _deviceErrorIoFault = value;
                RaisePropertyChanged(DeviceError_IoFaultPropertyName, "IsDeviceError_IoFault");
            }
        }
        [MeasuredParameter]
        public bool IsDeviceError_IoFault
        {
            get { return DeviceError_IoFault; }
        }
        #endregion

        #region FrFaul bad number
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._8 mask. It is the last of the four flags
        /// taken from the low bits of the error word.
        /// </summary>
        public const string DeviceError_FrFaulPropertyName = "DeviceError_FrFaul";
        private bool _deviceErrorFrFaul;
        [WarningParameter]
        public bool DeviceError_FrFaul
        {
            get { return _deviceErrorFrFaul; }
            set
            {
                _deviceErrorFrFaul = value;
                RaisePropertyChanged(DeviceError_FrFaulPropertyName, "IsDeviceError_FrFaul");
            }
        }
        [MeasuredParameter]
        public bool IsDeviceError_FrFaul
        {
            get { return DeviceError_FrFaul; }
        }
        #endregion

        #region Напряжение сети вне пределов

        /// <summary>
        /// This flag is set by CalcErrors from the Bits._256 mask. It is the first of the eight
        /// flags in the second byte of the error word.
        /// </summary>
        public const string DeviceError_1PropertyName = "DeviceError_1_";
        private bool _deviceError1;
        [WarningParameter]
        public bool DeviceError_1_
        {
            get { return _deviceError1; }
            // SetProperty receives both the flag name and its mirror name, so the mirror's
            // bindings are notified through the same call that stores the value.
            set { SetProperty(ref _deviceError1, value, DeviceError_1PropertyName, "IsDeviceError_1_"); }
        }

        /// <summary>
        /// Like every Is property, this one has no field. It always reflects the flag above at the
        /// moment it is read.
        /// </summary>
        [MeasuredParameter]
        public bool IsDeviceError_1_
        {
            get { return DeviceError_1_; }
        }
        #endregion
        #region Температура вне пределов
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._512 mask.
        /// </summary>
        public const string DeviceError_2PropertyName = "DeviceError_2_";
        private bool _deviceError2;
        [WarningParameter]
        public bool DeviceError_2_
        {
            get { return _deviceError2; }
            set { SetProperty(ref _deviceError2, value, DeviceError_2PropertyName, "IsDeviceError_2_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_2_
        {
            get { return DeviceError_2_; }
        }
        #endregion
        #region Давление вне пределов
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._1024 mask.
        /// </summary>
        public const string DeviceError_3PropertyName = "DeviceError_3_";
        private bool _deviceError3;
        [WarningParameter]
        public bool DeviceError_3_
        {
            get { return _deviceError3; }
            set { SetProperty(ref _deviceError3, value, DeviceError_3PropertyName, "IsDeviceError_3_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_3_
        {
            get { return DeviceError_3_; }
        }
        #endregion
        #region Температура пробоотборника вне пределов
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._2048 mask.
        /// </summary>
        public const string DeviceError_4PropertyName = "DeviceError_4_";
        private bool _deviceError4;
        [WarningParameter]
        public bool DeviceError_4_
        {
            get { return _deviceError4; }
            set { SetProperty(ref _deviceError4, value, DeviceError_4PropertyName, "IsDeviceError_4_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_4_
        {
            get { return DeviceError_4_; }
        }
        #endregion
        #region Датчик системного времени отказал
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._4096 mask.
        /// </summary>
        public const string DeviceError_5PropertyName = "DeviceError_5_";
        private bool _deviceError5;
        [WarningParameter]
        public bool DeviceError_5_
        {
            get { return _deviceError5; }
            set { SetProperty(ref _deviceError5, value, DeviceError_5PropertyName, "IsDeviceError_5_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_5_
        {
            get { return DeviceError_5_; }
        }
        #endregion

        #region
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._8192 mask.
        /// </summary>
        public const string DeviceError_6PropertyName = "DeviceError_6_";
        private bool _deviceError6;
        [WarningParameter]
        public bool DeviceError_6_
        {
            get { return _deviceError6; }
            set { SetProperty(ref _deviceError6, value, DeviceError_6PropertyName, "IsDeviceError_6_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_6_
        {
            get { return DeviceError_6_; }
        }
        #endregion

        #region
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._16384 mask.
        /// </summary>
        public const string DeviceError_7PropertyName = "DeviceError_7_";
        private bool _deviceError7;
        [WarningParameter]
        public bool DeviceError_7_
        {
            get { return _deviceError7; }
            set { SetProperty(ref _deviceError7, value, DeviceError_7PropertyName, "IsDeviceError_7_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_7_
        {
            get { return DeviceError_7_; }
        }
        #endregion

        #region Неверная подпись чипа
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._32768 mask, the highest bit of the
        /// DeviceError group.
        /// </summary>
        public const string DeviceError_8PropertyName = "DeviceError_8_";
        private bool _deviceError8;
        [WarningParameter]
        public bool DeviceError_8_
        {
            get { return _deviceError8; }
            set { SetProperty(ref _deviceError8, value, DeviceError_8PropertyName, "IsDeviceError_8_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceError_8_
        {
            get { return DeviceError_8_; }
        }
        #endregion

        #region ICELL bad 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._65536 mask. It is the first of sixteen
        /// warning flags that cover the upper half of the error word.
        /// </summary>
        public const string DeviceWarning_1PropertyName = "DeviceWarning_1_";
        private bool _deviceWarning1;
        [WarningParameter]
        public bool DeviceWarning_1_
        {
            get { return _deviceWarning1; }
            set { SetProperty(ref _deviceWarning1, value, DeviceWarning_1PropertyName, "IsDeviceWarning_1_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_1_
        {
            get { return DeviceWarning_1_; }
        }
        #endregion

        #region StartUp bad
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._131072 mask.
        /// </summary>
        public const string DeviceWarning_2PropertyName = "DeviceWarning_2_";
        private bool _deviceWarning2;
        [WarningParameter]
        public bool DeviceWarning_2_
        {
            get { return _deviceWarning2; }
            set { SetProperty(ref _deviceWarning2, value, DeviceWarning_2PropertyName, "IsDeviceWarning_2_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_2_
        {
            get { return DeviceWarning_2_; }
        }
        #endregion

        #region CellState bad
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._262144 mask.
        /// </summary>
        public const string DeviceWarning_3PropertyName = "DeviceWarning_3_";
        private bool _deviceWarning3;
        [WarningParameter]
        public bool DeviceWarning_3_
        {
            get { return _deviceWarning3; }
            set { SetProperty(ref _deviceWarning3, value, DeviceWarning_3PropertyName, "IsDeviceWarning_3_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_3_
        {
            get { return DeviceWarning_3_; }
        }
        #endregion

        #region Режим неверо`ятно высокой влажности
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._524288 mask.
        /// </summary>
        public const string DeviceWarning_4PropertyName = "DeviceWarning_4_";
        private bool _deviceWarning4;
        [WarningParameter]
        public bool DeviceWarning_4_
        {
            get { return _deviceWarning4; }
            set { SetProperty(ref _deviceWarning4, value, DeviceWarning_4PropertyName, "IsDeviceWarning_4_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_4_
        {
            get { return DeviceWarning_4_; }
        }
        #endregion

        #region Генерируемый ток Ic max, Iw max слишком мал для установки требуемой температуры (либо сильное теплопоглощение)

        /// <summary>
        /// This flag is set by CalcErrors from the Bits._1048576 mask.
        /// </summary>
        public const string DeviceWarning_5PropertyName = "DeviceWarning_5_";
        private bool _deviceWarning5;
        [WarningParameter]
        public bool DeviceWarning_5_
        {
            get { return _deviceWarning5; }
            set { SetProperty(ref _deviceWarning5, value, DeviceWarning_5PropertyName, "IsDeviceWarning_5_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_5_
        {
            get { return DeviceWarning_5_; }
        }
        #endregion

        #region 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._2097152 mask.
        /// </summary>
        public const string DeviceWarning_6PropertyName = "DeviceWarning_6_";
        private bool _deviceWarning6;
        [WarningParameter]
        public bool DeviceWarning_6_
        {
            get { return _deviceWarning6; }
            set { SetProperty(ref _deviceWarning6, value, DeviceWarning_6PropertyName, "IsDeviceWarning_6_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_6_
        {
            get { return DeviceWarning_6_; }
        }
        #endregion
        #region Переполнение буфера ADC
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._4194304 mask.
        /// </summary>
        public const string DeviceWarning_7PropertyName = "DeviceWarning_7_";
        private bool _deviceWarning7;
        [WarningParameter]
        public bool DeviceWarning_7_
        {
            get { return _deviceWarning7; }
            set { SetProperty(ref _deviceWarning7, value, DeviceWarning_7PropertyName, "IsDeviceWarning_7_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_7_
        {
            get { return DeviceWarning_7_; }
        }
        #endregion

        #region Переполнение дисплейного буфера 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._8388608 mask.
        /// </summary>
        public const string DeviceWarning_8PropertyName = "DeviceWarning_8_";
        private bool _deviceWarning8;
        [WarningParameter]
        public bool DeviceWarning_8_
        {
            get { return _deviceWarning8; }
            set { SetProperty(ref _deviceWarning8, value, DeviceWarning_8PropertyName, "IsDeviceWarning_8_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_8_
        {
            get { return DeviceWarning_8_; }
        }
        #endregion

        #region
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._16777216 mask.
        /// </summary>
        public const string DeviceWarning_9PropertyName = "DeviceWarning_9_";
        private bool _deviceWarning9;
        [WarningParameter]
        public bool DeviceWarning_9_
        {
            get { return _deviceWarning9; }
            set { SetProperty(ref _deviceWarning9, value, DeviceWarning_9PropertyName, "IsDeviceWarning_9_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_9_
        {
            get { return DeviceWarning_9_; }
        }
        #endregion

        #region 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._33554432 mask.
        /// </summary>
        public const string DeviceWarning_10PropertyName = "DeviceWarning_10_";
        private bool _deviceWarning10;
        [WarningParameter]
        public bool DeviceWarning_10_
        {
            get { return _deviceWarning10; }
            set { SetProperty(ref _deviceWarning10, value, DeviceWarning_10PropertyName, "IsDeviceWarning_10_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_10_
        {
            get { return DeviceWarning_10_; }
        }
        #endregion

        #region 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._67108864 mask.
        /// </summary>
        public const string DeviceWarning_11PropertyName = "DeviceWarning_11_";
        private bool _deviceWarning11;
        [WarningParameter]
        public bool DeviceWarning_11_
        {
            get { return _deviceWarning11; }
            set { SetProperty(ref _deviceWarning11, value, DeviceWarning_11PropertyName, "IsDeviceWarning_11_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_11_
        {
            get { return DeviceWarning_11_; }
        }
        #endregion

        #region 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._134217728 mask.
        /// </summary>
        public const string DeviceWarning_12PropertyName = "DeviceWarning_12_";
        private bool _deviceWarning12;
        [WarningParameter]
        public bool DeviceWarning_12_
        {
            get { return _deviceWarning12; }
            set { SetProperty(ref _deviceWarning12, value, DeviceWarning_12PropertyName, "IsDeviceWarning_12_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_12_
        {
            get { return DeviceWarning_12_; }
        }
        #endregion

        #region Ошибка вычисления температуры сухой ветви, требуется перекалибровка ХСТ(или наследованного ХСТ)
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._268435456 mask.
        /// </summary>
        public const string DeviceWarning_13PropertyName = "DeviceWarning_13_";
        private bool _deviceWarning13;
        [WarningParameter]
        public bool DeviceWarning_13_
        {
            get { return _deviceWarning13; }
            set { SetProperty(ref _deviceWarning13, value, DeviceWarning_13PropertyName, "IsDeviceWarning_13_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_13_
        {
            get { return DeviceWarning_13_; }
        }
        #endregion

        #region Ошибка вычисления температуры влажной ветви, требуется перекалибровка ХСТ (или наследованного ХСТ)
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._536870912 mask.
        /// </summary>
        public const string DeviceWarning_14PropertyName = "DeviceWarning_14_";
        private bool _deviceWarning14;
        [WarningParameter]
        public bool DeviceWarning_14_
        {
            get { return _deviceWarning14; }
            set { SetProperty(ref _deviceWarning14, value, DeviceWarning_14PropertyName, "IsDeviceWarning_14_"); }
        }

        public bool IsDeviceWarning_14_
        {
            get { return DeviceWarning_14_; }
        }
        #endregion

        #region Ошибка вычисления температуры сухой ветви, требуется замена элемента Пельтье дающего ошибку 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._1073741824 mask.
        /// </summary>
        public const string DeviceWarning_15PropertyName = "DeviceWarning_15_";
        private bool _deviceWarning15;
        [WarningParameter]
        public bool DeviceWarning_15_
        {
            get { return _deviceWarning15; }
            set { SetProperty(ref _deviceWarning15, value, DeviceWarning_15PropertyName, "IsDeviceWarning_15_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_15_
        {
            get { return DeviceWarning_15_; }
        }
        #endregion

        #region Ошибка вычисления температуры влажной ветви, требуется замена элемента Пельтье дающего ошибку 
        /// <summary>
        /// This flag is set by CalcErrors from the Bits._2147483648 mask, the top bit of the UInt32
        /// error word.
        /// </summary>
        public const string DeviceWarning_16PropertyName = "DeviceWarning_16_";
        private bool _deviceWarning16;
        [WarningParameter]
        public bool DeviceWarning_16_
        {
            get { return _deviceWarning16; }
            set { SetProperty(ref _deviceWarning16, value, DeviceWarning_16PropertyName, "IsDeviceWarning_16_"); }
        }

        [MeasuredParameter]
        public bool IsDeviceWarning_16_
        {
            get { return DeviceWarning_16_; }
        }
        #endregion

        /// <summary>
        /// Dispose does not wait for the poll thread. The loop ends only when it next checks
        /// _isActual, which can take up to the one-second sleep plus one request. Calling Dispose
        /// before Init would dereference a null _channel.
        /// </summary>
        public void Dispose()
        {
            // The handlers are detached before the run flag is cleared. Otherwise a Connected
            // event arriving afterwards could set _isActual back to true and keep or restart
            // polling.
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;

            // Clearing this flag is the only shown way to end the loop in ProcessRequests.
            _isActual = false;
            // Parameter removal is queued as a work item rather than run inline. It can therefore
            // still be pending when Dispose returns.
            PanelThreadHelper.QueueUserWorkItem
                (() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }

        /// <summary>
        /// Init stores the channel, subscribes the three handlers, then builds the master and
        /// FlatParams. No polling starts here; it waits for the channel's Connected event.
        /// </summary>
        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;
            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;

            // The master must exist before polling begins, because ProcessRequests calls it
            // without a null check.
            CreateMaster();

            // FlatParams gets this object and the channel's instrument. Dispose later removes its
            // entries from that same instrument.
            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
            
        }

        private void CreateMaster()
        {
            // The master is built over the same channel whose events this class handles, with the
            // second argument 1 as written.
            _master = new SimplyModBus(_channel, 1);
        }

        /// <summary>
        /// Incoming segments are ignored here, so parsing depends only on what ReadInputRegisters
        /// returns.
        /// </summary>
        void ChannelDataReceived(ArraySegment<byte> obj)
        {

        }

        /// <summary>
        /// This handler is empty. A disconnect neither stops the loop nor clears the published
        /// values, which keep their last decoded values until the next good poll.
        /// </summary>
        void ChannelDisconnected()
        {

        }

        void ChannelConnected()
        {
            // The flag is set before the thread check, so a reconnect keeps an existing loop
            // alive. If the flag were set after the check, a reconnect could race with an exiting
            // loop.
            _isActual = true;
            // A new polling thread is started only when no earlier one is still running, so
            // repeated Connected events without Dispose keep a single loop on _master and _buffer.
            if (_workThread != null && _workThread.IsAlive)
                return;
            // PanelThreadHelper runs ProcessRequests on a separate thread, and the reference is
            // kept for the liveness check above.
            _workThread = PanelThreadHelper.StartThread(ProcessRequests);
        }

        /// <summary>
        /// Only ProcessRequests touches this field, through the out argument of ReadInputRegisters.
        /// </summary>
        private byte[] _buffer = new byte[56];
        /// <summary>
        /// Each pass waits, requests the register block, decodes it into properties on success, and
        /// logs otherwise. Failures never end the loop; only a cleared _isActual does.
        /// </summary>
        private void ProcessRequests()
        {
            // The flag is checked once per pass. A Dispose during the sleep or the request still
            // lets that pass finish and assign properties.
            while (_isActual)
            {
                // The wait comes before the request. The first poll therefore happens about one
                // second after Connected, and passes are at least one second apart.
                Thread.Sleep(1000);
                try
                {
                    // Asks for 52 input registers starting at address 0. The out argument replaces
                    // _buffer with whatever array the master returns, so the 56-byte initial
                    // allocation is never what gets parsed after the first call. The decode below
                    // walks a fixed layout and throws if the reply is shorter than that layout;
                    // the catch block then logs it and the loop goes on to the next poll.
                    var res = _master.ReadInputRegisters(0, 52, out _buffer);
                    // The buffer is decoded only on an Ok result. On any other result the
                    // properties keep their previous values.
                    if (res == ModBusFuncResult.Ok)
                    {
                        // MemoryStream wraps the returned array without copying it, and the using
                        // block disposes it even on the continue below.
                        using (var reader = new MemoryStream(_buffer))
                        {
                            // Decoding starts at byte 1, so byte 0 of the returned array is never
                            // read. The 52 registers of 2 bytes each make 104 data bytes, so the
                            // reply must be at least 105 bytes long.
                            reader.Position = 1;
                            // Each read advances the stream by 4 bytes. SystemTime occupies
                            // offsets 1 to 4, Status 5 to 8, Errors 9 to 12, State 13 to 16 and
                            // the Mode1 timestamp 17 to 20.
                            SystemTime = reader.ReadUInt32(true);
                            // This converts the freshly assigned SystemTime through
                            // VympelDevice.UnixTimeStampToDateTime and formats it with its
                            // parameterless ToString.
                            SystemTimeStr = VympelDevice.UnixTimeStampToDateTime(SystemTime).ToString();
                            Status = reader.ReadUInt32(true);
                            // Assigning Errors also runs CalcErrors, so every flag property is
                            // refreshed at this point in the pass.
                            Errors = reader.ReadUInt32(true);
                            State = reader.ReadUInt32(true);
                            Mode1DataTimeStamp = reader.ReadUInt32(true);

                            // The boolean passed to the read helpers alternates between groups as
                            // written. Changing it for any field changes how that field's 4 bytes
                            // are decoded.
                            Mode1DataI_mes = reader.ReadSingle(false);
                            Mode1DataP = reader.ReadSingle(false);
                            Mode1DataT = reader.ReadSingle(false);
                            Mode1DataVfm = reader.ReadSingle(false);
                            Mode1DataMc = reader.ReadSingle(false);
                            Mode1DataTdpBc = reader.ReadSingle(false);
                            Mode1DataTdpWc = reader.ReadSingle(false);
                            Mode2DataTimeStamp = reader.ReadUInt32(false);
                            Mode2DataVfm = reader.ReadSingle(false);
                            Mode2DataVfmStDev = reader.ReadSingle(false);
                            // The 4 bytes at offsets 61 to 64 are read and discarded. This keeps
                            // InstantDataU aligned at offset 65.
                            reader.ReadUInt32(true);

                            InstantDataU = reader.ReadSingle(false);
                            InstantDataIw = reader.ReadSingle(false);
                            InstantDataIc = reader.ReadSingle(false);
                            InstantDataP = reader.ReadSingle(false);
                            InstantDataT = reader.ReadSingle(false);
                            InstantDataQ = reader.ReadSingle(false);
                            InstantDataVfm = reader.ReadSingle(false);
                            IStartUp = reader.ReadSingle(false);
                            ICellZero = reader.ReadSingle(false);
                            // CellState reads the final 4 bytes, offsets 101 to 104, which
                            // completes the 104-byte register block.
                            CellState = reader.ReadUInt32(true);

                            // After a full decode, continue skips the warning below and goes
                            // straight to the next pass.
                            continue;
                        }

                    }

                    // This line is reached only when the Modbus call returned something other than
                    // Ok, and it logs that result.
                    EventsLogger.Warning(this, string.Format("Modbus result is {0}", res));
                }
                catch (Exception exc)
                {
                    // The logged tag string is fixed. If decoding fails midway, the properties
                    // assigned before the exception already hold new values, while the rest keep
                    // values from the earlier poll.
                    EventsLogger.Error(this, exc, "{31CA7846-CF2E-4FA5-9236-A5E5ACDB20DF}");
                }
            }
        }
    }
}
