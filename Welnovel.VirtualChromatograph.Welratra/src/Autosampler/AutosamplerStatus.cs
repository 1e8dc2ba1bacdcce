/*
 * Mirrors the autosampler's live status block at 0x64: valve switching counters, vial rack
 * temperature and number, sensor and digital I/O bit sets, cooling state and set point, vial
 * error, and seven motor run/idle states. Serialize walks fourteen units in a fixed order through
 * a StreamWrapper, handing it a getter and a setter for each value. The seven motor states are
 * kept as separate properties but travel as one packed word through MotorStatusFlags. That
 * property packs them when read and splits them when assigned. All stored properties notify
 * through the shared PropertyChanged event via Raise.
 */
using Welnovel.VirtualChromatograph.Common.Helpers;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class AutosamplerStatus : IDevicePart, INotifyPropertyChanged
    {
        #region Fields

        private int _totalNumOfSwitchingCyclesForInjectionValve;

        private int _totalNumOfSwitchingCyclesForSyringeValve;

        private float _currentTemperatureOfVialRack;

        private int _stateOfAllSensor;

        private int _currentVialRack;

        private int _stateOfAllDigitalIoLines;

        private bool _stateOfCooling;

        private float _setTemperatureOnCoolingBoard;

        private bool _coolingStateOnCoolingBoard;

        private int _vialError;

        private MotorStatus _motorYStatus;

        private MotorStatus _motorAirNeedleStatus;

        private MotorStatus _motorInjectionNeedleStatus;

        private MotorStatus _motorXStatus;

        private MotorStatus _motorValveInjectionStatus;

        private MotorStatus _motorSiringeStatus;

        private MotorStatus _motorValveSiringeStatus;

        private const ushort Address = 0x64;

        private const ushort AreaLength = 0x0e;

        #endregion

        public void Serialize(StreamWrapper stream)
        {
            // The two switching counters use 32-bit calls. Counting each as two units and the ten
            // other calls as one each gives 4 + 10 = 14, the Length of 0x0e.
            stream.AsUInt32(() => TotalNumOfSwitchingCyclesForInjectionValve, val => TotalNumOfSwitchingCyclesForInjectionValve = val);

            stream.AsUInt32(() => TotalNumOfSwitchingCyclesForSyringeValve, val => TotalNumOfSwitchingCyclesForSyringeValve = val);

            // This is a placeholder slot that keeps the temperature and everything after it at
            // their positions in the block; dropping the call would shift all of them by one.
            stream.AsUInt16(() => NotUsed, val => NotUsed = val);

            stream.AsFloat16(() => CurrentTemperatureOfVialRack, val => CurrentTemperatureOfVialRack = val, Consts.DecimalCoef);

            stream.AsUInt16(() => StateOfAllSensor, val => StateOfAllSensor = val);

            stream.AsUInt16(() => CurrentVialRack, val => CurrentVialRack = val);

            // The seven motor states cross here as one packed value. On assignment, that value is
            // spread over the individual motor properties.
            stream.AsUInt16(() => MotorStatusFlags, val => MotorStatusFlags = val);

            stream.AsUInt16(() => StateOfAllDigitalIoLines, val => StateOfAllDigitalIoLines = val);

            stream.AsBool(() => StateOfCooling, val => StateOfCooling = val);

            stream.AsFloat16(() => SetTemperatureOnCoolingBoard, val => SetTemperatureOnCoolingBoard = val, Consts.DecimalCoef);

            stream.AsBool(() => CoolingStateOnCoolingBoard, val => CoolingStateOnCoolingBoard = val);

            stream.AsUInt16(() => VialError, val => VialError = val);
        }

        #region Properties

        /// <summary>
        /// This literal repeats the Address constant, and Length repeats AreaLength, so keep each
        /// pair in step when editing.
        /// </summary>
        public ushort StartAddress => 0x64;

        public ushort Length => 0x0e;

        public int TotalNumOfSwitchingCyclesForInjectionValve
        {
            get { return _totalNumOfSwitchingCyclesForInjectionValve; }
            set { this.Raise(PropertyChanged, () => TotalNumOfSwitchingCyclesForInjectionValve, value, ref _totalNumOfSwitchingCyclesForInjectionValve); }
        }

        public int TotalNumOfSwitchingCyclesForSyringeValve
        {
            get { return _totalNumOfSwitchingCyclesForSyringeValve; }
            set { this.Raise(PropertyChanged, () => TotalNumOfSwitchingCyclesForSyringeValve, value, ref _totalNumOfSwitchingCyclesForSyringeValve); }
        }

        /// <summary>
        /// It is private and raises no notification; it exists to fill its slot in the Serialize
        /// order.
        /// </summary>
        private int NotUsed { get; set; }

        public float CurrentTemperatureOfVialRack
        {
            get { return _currentTemperatureOfVialRack; }
            set { this.Raise(PropertyChanged, () => CurrentTemperatureOfVialRack, value, ref _currentTemperatureOfVialRack); }
        }

        public int StateOfAllSensor
        {
            get { return _stateOfAllSensor; }
            set { this.Raise(PropertyChanged, () => StateOfAllSensor, value, ref _stateOfAllSensor); }
        }

        public int CurrentVialRack
        {
            get { return _currentVialRack; }
            set { this.Raise(PropertyChanged, () => CurrentVialRack, value, ref _currentVialRack); }
        }

        /// <summary>
        /// This value is computed and has no backing field. Each motor status sits in its own bit,
        /// from Y at bit 6 down to the syringe valve at bit 0. Run is 0 and Idle is 1 by the enum's
        /// default numbering.
        /// </summary>
        public int MotorStatusFlags
        {
            get
            {
                // Because + binds tighter than <<, the first term is (0 + Y) << 6, which is just Y
                // shifted. Example: Y and X Idle with all others Run gives 64 + 8 = 72.
                return
                    (0 +
                    (ushort)MotorYStatus << 6) +
                    ((ushort)MotorAirNeedleStatus << 5) +
                    ((ushort)MotorInjectionNeedleStatus << 4) +
                    ((ushort)MotorXStatus << 3) +
                    ((ushort)MotorValveInjectionStatus << 2) +
                    ((ushort)MotorSiringeStatus << 1) +
                    ((ushort)MotorValveSiringeStatus);
            }
            // Each bit is masked with 0x1, so bits 7 and above are dropped and every cast yields
            // Run or Idle. Example: 0x41 (65) sets Y and the syringe valve to Idle and the other
            // five to Run. This property raises nothing itself; notifications come from the seven
            // motor setters.
            set
            {
                MotorYStatus = (MotorStatus)((value >> 6) & 0x1);
                MotorAirNeedleStatus = (MotorStatus)((value >> 5) & 0x1);
                MotorInjectionNeedleStatus = (MotorStatus)((value >> 4) & 0x1);
                MotorXStatus = (MotorStatus)((value >> 3) & 0x1);
                MotorValveInjectionStatus = (MotorStatus)((value >> 2) & 0x1);
                MotorSiringeStatus = (MotorStatus)((value >> 1) & 0x1);
                MotorValveSiringeStatus = (MotorStatus)((value >> 0) & 0x1);
            }
        }

        public MotorStatus MotorYStatus
        {
            get { return _motorYStatus; }
            set { this.Raise(PropertyChanged, () => MotorYStatus, value, ref _motorYStatus); }
        }

        public MotorStatus MotorAirNeedleStatus
        {
            get { return _motorAirNeedleStatus; }
            set { this.Raise(PropertyChanged, () => MotorAirNeedleStatus, value, ref _motorAirNeedleStatus); }
        }

        public MotorStatus MotorInjectionNeedleStatus
        {
            get { return _motorInjectionNeedleStatus; }
            set { this.Raise(PropertyChanged, () => MotorInjectionNeedleStatus, value, ref _motorInjectionNeedleStatus); }
        }

        public MotorStatus MotorXStatus
        {
            get { return _motorXStatus; }
            set { this.Raise(PropertyChanged, () => MotorXStatus, value, ref _motorXStatus); }
        }

        public MotorStatus MotorValveInjectionStatus
        {
            get { return _motorValveInjectionStatus; }
            set { this.Raise(PropertyChanged, () => MotorValveInjectionStatus, value, ref _motorValveInjectionStatus); }
        }

        public MotorStatus MotorSiringeStatus
        {
            get { return _motorSiringeStatus; }
            set { this.Raise(PropertyChanged, () => MotorSiringeStatus, value, ref _motorSiringeStatus); }
        }

        public MotorStatus MotorValveSiringeStatus
        {
            get { return _motorValveSiringeStatus; }
            set { this.Raise(PropertyChanged, () => MotorValveSiringeStatus, value, ref _motorValveSiringeStatus); }
        }

        public int StateOfAllDigitalIoLines
        {
            get { return _stateOfAllDigitalIoLines; }
            set { this.Raise(PropertyChanged, () => StateOfAllDigitalIoLines, value, ref _stateOfAllDigitalIoLines); }
        }

        public bool StateOfCooling
        {
            get { return _stateOfCooling; }
            set { this.Raise(PropertyChanged, () => StateOfCooling, value, ref _stateOfCooling); }
        }

        public float SetTemperatureOnCoolingBoard
        {
            get { return _setTemperatureOnCoolingBoard; }
            set { this.Raise(PropertyChanged, () => SetTemperatureOnCoolingBoard, value, ref _setTemperatureOnCoolingBoard); }
        }

        public bool CoolingStateOnCoolingBoard
        {
            get { return _coolingStateOnCoolingBoard; }
            set { this.Raise(PropertyChanged, () => CoolingStateOnCoolingBoard, value, ref _coolingStateOnCoolingBoard); }
        }

        public int VialError
        {
            get { return _vialError; }
            set { this.Raise(PropertyChanged, () => VialError, value, ref _vialError); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
