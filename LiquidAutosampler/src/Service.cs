/*
 * Keeps service-mode settings, raw sensor readings and per-sensor test outcomes as bindable
 * properties, raising PropertyChanged on every set. Each sensor setter passes the stored reading
 * and the incoming byte to SensorChangesHandler. It writes the returned tri-state outcome to the
 * matching TestResult property and only then stores the new reading, so one sensor write raises
 * two notifications, the result's first. Tap control and external start outcomes are taken
 * straight from the code bytes 0x01 and 0x02 instead of from a change count. Nothing here ties the
 * service-mode bytes to the sensor logic; they are plain stored values.
 */
using System.ComponentModel;

namespace LiquidAutosampler
{
    public class Service : INotifyPropertyChanged
    {
        /// <summary>
        /// ServiceMode starts at 2 rather than the byte default of 0, while every other test byte
        /// starts at 0.
        /// </summary>
        private byte _serviceMode = 2;
        private byte _motorTest;
        private byte _valveTest;
        private byte _lightTest;
        private byte _tapControlTest;
        private byte _externalStartTest;

        /// <summary>
        /// Each sensor pairs a nullable result with a TestParameter that holds its last reading and
        /// a counter. A null result means no counted write yet, false means exactly one counted
        /// write, and true means two or more.
        /// </summary>
        private bool? _xAxisSensorTestResult;
        /// <summary>
        /// Readonly because the instance is mutated in place by the sensor setter and
        /// SensorChangesHandler, never replaced, so the counter survives across writes.
        /// </summary>
        private readonly TestParameter _xAxisSensor = new TestParameter();

        private bool? _yAxisSensorTestResult;
        private readonly TestParameter _yAxisSensor = new TestParameter();

        private bool? _externalNeedleSensorTestResult;
        private readonly TestParameter _externalNeedleSensor = new TestParameter();

        private bool? _internalNeedleSensorTestResult;
        private readonly TestParameter _internalNeedleSensor = new TestParameter();

        private bool? _touchSensorTestResult;
        private readonly TestParameter _touchSensor = new TestParameter();

        private bool? _samplingSensorTestResult;
        private readonly TestParameter _samplingSensor = new TestParameter();

        private bool? _doorSensorTestResult;
        private readonly TestParameter _doorSensor = new TestParameter();

        private bool? _tray1SensorTestResult;
        private readonly TestParameter _tray1Sensor = new TestParameter();

        private bool? _tray2SensorTestResult;
        private readonly TestParameter _tray2Sensor = new TestParameter();

        private bool? _tray3SensorTestResult;
        private readonly TestParameter _tray3Sensor = new TestParameter();

        private bool? _tray4SensorTestResult;
        private readonly TestParameter _tray4Sensor = new TestParameter();

        private bool? _tapControlTestResult;
        private bool? _externalStartTestResult;

        #region PropertyChanged event
        // PropertyChanged event and its raiser for data binding.
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local before the null check means a subscriber removed on
        /// another thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Service parameters
        /// <summary>
        /// These setters have no validation or equality check, so assigning the value already held
        /// still raises PropertyChanged.
        /// </summary>
        public byte ServiceMode
        {
            get { return _serviceMode; }
            set
            {
                _serviceMode = value;
                OnPropertyChanged("ServiceMode");
            }
        }
        public byte MotorTest
        {
            get { return _motorTest; }
            set
            {
                _motorTest = value;
                OnPropertyChanged("MotorTest");
            }
        }
        public byte ValveTest
        {
            get { return _valveTest; }
            set
            {
                _valveTest = value;
                OnPropertyChanged("ValveTest");
            }
        }
        public byte LightTest
        {
            get { return _lightTest; }
            set
            {
                _lightTest = value;
                OnPropertyChanged("LightTest");
            }
        }
        #endregion

        #region Sensors
        /// <summary>
        /// The result must be computed before Parameter is overwritten. SensorChangesHandler
        /// compares the stored reading with the incoming one; if the new value were stored first
        /// they would always match, and the result would stay null for good.
        /// </summary>
        public byte XAxisSensor
        {
            get { return _xAxisSensor.Parameter; }
            set
            {
                XAxisSensorTestResult = SensorChangesHandler(_xAxisSensor, value);
                _xAxisSensor.Parameter = value;
                // Raised after the result's own notification, so a listener on XAxisSensor already
                // sees the updated XAxisSensorTestResult.
                OnPropertyChanged("XAxisSensor");
            }
        }
        public byte YAxisSensor
        {
            get { return _yAxisSensor.Parameter; }
            set
            {
                YAxisSensorTestResult = SensorChangesHandler(_yAxisSensor, value);
                _yAxisSensor.Parameter = value;
                OnPropertyChanged("YAxisSensor");
            }
        }
        public byte ExternalNeedleSensor
        {
            get { return _externalNeedleSensor.Parameter; }
            set
            {
                ExternalNeedleSensorTestResult = SensorChangesHandler(_externalNeedleSensor, value);
                _externalNeedleSensor.Parameter = value;
                OnPropertyChanged("ExternalNeedleSensor");
            }
        }
        public byte InternalNeedleSensor
        {
            get { return _internalNeedleSensor.Parameter; }
            set
            {
                InternalNeedleSensorTestResult = SensorChangesHandler(_internalNeedleSensor, value);
                _internalNeedleSensor.Parameter = value;
                OnPropertyChanged("InternalNeedleSensor");
            }
        }
        public byte TouchSensor
        {
            get { return _touchSensor.Parameter; }
            set
            {
                TouchSensorTestResult = SensorChangesHandler(_touchSensor, value);
                _touchSensor.Parameter = value;
                OnPropertyChanged("TouchSensor");
            }
        }
        public byte SamplingSensor
        {
            get { return _samplingSensor.Parameter; }
            set
            {
                SamplingSensorTestResult = SensorChangesHandler(_samplingSensor, value);
                _samplingSensor.Parameter = value;
                OnPropertyChanged("SamplingSensor");
            }
        }
        public byte DoorSensor
        {
            get { return _doorSensor.Parameter; }
            set
            {
                DoorSensorTestResult = SensorChangesHandler(_doorSensor, value);
                _doorSensor.Parameter = value;
                OnPropertyChanged("DoorSensor");
            }
        }
        public byte TrayOneSensor
        {
            get { return _tray1Sensor.Parameter; }
            set
            {
                TrayOneSensorTestResult = SensorChangesHandler(_tray1Sensor, value);
                _tray1Sensor.Parameter = value;
                OnPropertyChanged("TrayOneSensor");
            }
        }
        public byte TrayTwoSensor
        {
            get { return _tray2Sensor.Parameter; }
            set
            {
                TrayTwoSensorTestResult = SensorChangesHandler(_tray2Sensor, value);
                _tray2Sensor.Parameter = value;
                OnPropertyChanged("TrayTwoSensor");
            }
        }
        public byte TrayThreeSensor
        {
            get { return _tray3Sensor.Parameter; }
            set
            {
                TrayThreeSensorTestResult = SensorChangesHandler(_tray3Sensor, value);
                _tray3Sensor.Parameter = value;
                OnPropertyChanged("TrayThreeSensor");
            }
        }
        public byte TrayFourSensor
        {
            get { return _tray4Sensor.Parameter; }
            set
            {
                TrayFourSensorTestResult = SensorChangesHandler(_tray4Sensor, value);
                _tray4Sensor.Parameter = value;
                OnPropertyChanged("TrayFourSensor");
            }
        }
        /// <summary>
        /// PropertyChanged for TapControlTest fires before the result is updated, so a listener
        /// reacting to it still sees the previous TapControlTestResult. Code 0x01 sets true and
        /// 0x02 sets false. Any other byte, including 0, leaves the last result in place rather
        /// than clearing it.
        /// </summary>
        public byte TapControlTest
        {
            get { return _tapControlTest; }
            set
            {
                _tapControlTest = value;
                OnPropertyChanged("TapControlTest");
                if (_tapControlTest == 0x01) TapControlTestResult = true;
                else if (_tapControlTest == 0x02) TapControlTestResult = false;
            }
        }

        /// <summary>
        /// Same scheme as TapControlTest: 0x01 gives true, 0x02 gives false, and other bytes keep
        /// the previous ExternalStartTestResult, whose update follows the ExternalStartTest
        /// notification.
        /// </summary>
        public byte ExternalStartTest
        {
            get { return _externalStartTest; }
            set
            {
                _externalStartTest = value;
                OnPropertyChanged("ExternalStartTest");
                if (_externalStartTest == 0x01) ExternalStartTestResult = true;
                else if (_externalStartTest == 0x02) ExternalStartTestResult = false;
            }
        }


        /// <summary>
        /// While Counter is 0, a write equal to the stored reading returns null without counting,
        /// and so does any write when the stored reading is 0. The first write that differs from a
        /// non-zero stored reading sets Counter to 1 and returns false. After that every write
        /// increments again, whatever its value, and returns true from the second on. Example:
        /// stored 5, Counter 0: write 5 gives null; write 7 gives Counter 1 and false; write 7
        /// again gives Counter 2 and true.
        /// </summary>
        private bool? SensorChangesHandler(TestParameter inVal, byte value)
        {
            // Because a stored 0 never starts counting, a sensor whose reading is 0 needs one more
            // write before a change can register. Going 0 then 4 yields null, and only a later
            // write from 4 starts the count.
            if ((inVal.Parameter == value || inVal.Parameter == 0) && inVal.Counter == 0) return null;
            inVal.Counter++;
            // Using >= rather than == keeps the answer true as Counter grows past 2. Nothing in
            // this class resets Counter, so once a sensor reports true it stays true.
            if (inVal.Counter >= 2) return true;
            return false;
        }
        #endregion

        #region Sensors test results
        /// <summary>
        /// These result setters only store and notify. Every write to the matching sensor property
        /// overwrites them, possibly with null, so a value assigned here directly lasts only until
        /// that sensor's next write.
        /// </summary>
        public bool? XAxisSensorTestResult
        {
            get { return _xAxisSensorTestResult; }
            set
            {
                _xAxisSensorTestResult = value;
                OnPropertyChanged("XAxisSensorTestResult");
            }
        }
        public bool? YAxisSensorTestResult
        {
            get { return _yAxisSensorTestResult; }
            set
            {
                _yAxisSensorTestResult = value;
                OnPropertyChanged("YAxisSensorTestResult");
            }
        }
        public bool? ExternalNeedleSensorTestResult
        {
            get { return _externalNeedleSensorTestResult; }
            set
            {
                _externalNeedleSensorTestResult = value;
                OnPropertyChanged("ExternalNeedleSensorTestResult");
            }
        }
        public bool? InternalNeedleSensorTestResult
        {
            get { return _internalNeedleSensorTestResult; }
            set
            {
                _internalNeedleSensorTestResult = value;
                OnPropertyChanged("InternalNeedleSensorTestResult");
            }
        }
        public bool? TouchSensorTestResult
        {
            get { return _touchSensorTestResult; }
            set
            {
                _touchSensorTestResult = value;
                OnPropertyChanged("TouchSensorTestResult");
            }
        }
        public bool? SamplingSensorTestResult
        {
            get { return _samplingSensorTestResult; }
            set
            {
                _samplingSensorTestResult = value;
                OnPropertyChanged("SamplingSensorTestResult");
            }
        }
        public bool? DoorSensorTestResult
        {
            get { return _doorSensorTestResult; }
            set
            {
                _doorSensorTestResult = value;
                OnPropertyChanged("DoorSensorTestResult");
            }
        }
        public bool? TrayOneSensorTestResult
        {
            get { return _tray1SensorTestResult; }
            set
            {
                _tray1SensorTestResult = value;
                OnPropertyChanged("TrayOneSensorTestResult");
            }
        }
        public bool? TrayTwoSensorTestResult
        {
            get { return _tray2SensorTestResult; }
            set
            {
                _tray2SensorTestResult = value;
                OnPropertyChanged("TrayTwoSensorTestResult");
            }
        }
        public bool? TrayThreeSensorTestResult
        {
            get { return _tray3SensorTestResult; }
            set
            {
                _tray3SensorTestResult = value;
                OnPropertyChanged("TrayThreeSensorTestResult");
            }
        }
        public bool? TrayFourSensorTestResult
        {
            get { return _tray4SensorTestResult; }
            set
            {
                _tray4SensorTestResult = value;
                OnPropertyChanged("TrayFourSensorTestResult");
            }
        }
        /// <summary>
        /// Changed only by TapControlTest codes 0x01 and 0x02 or by direct assignment; it stays
        /// null until one of those happens.
        /// </summary>
        public bool? TapControlTestResult
        {
            get { return _tapControlTestResult; }
            set
            {
                _tapControlTestResult = value;
                OnPropertyChanged("TapControlTestResult");
            }
        }

        /// <summary>
        /// Changed only by ExternalStartTest codes 0x01 and 0x02 or by direct assignment; null
        /// until then.
        /// </summary>
        public bool? ExternalStartTestResult
        {
            get { return _externalStartTestResult; }
            set
            {
                _externalStartTestResult = value;
                OnPropertyChanged("ExternalStartTestResult");
            }
        }
        #endregion
    }
}
