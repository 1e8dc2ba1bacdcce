using System;
using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    using Helpers;

    /// <summary>
    /// Service class.
    /// </summary>
    [Serializable]
    public class LASService : ILasService, IFrame, INotifyPropertyChanged
    {
        /// <summary>
        /// Service mode field.
        /// </summary>
        private byte _serviceMode = 2;

        /// <summary>
        /// The motor test field.
        /// </summary>
        private byte _motorTest;

        /// <summary>
        /// The valve test field.
        /// </summary>
        private byte _valveTest;

        /// <summary>
        /// The light test field.
        /// </summary>
        private byte _lightTest;

        /// <summary>
        /// X-axis sensor parameter status field.
        /// </summary>
        private readonly TestParameter _xAxisSensor = new TestParameter();

        /// <summary>
        /// Y-axis sensor parameter status field.
        /// </summary>
        private readonly TestParameter _yAxisSensor = new TestParameter();

        /// <summary>
        /// External needle sensor parameter status field.
        /// </summary>
        private readonly TestParameter _externalNeedleSensor = new TestParameter();

        /// <summary>
        /// Internal needle sensor parameter status field.
        /// </summary>
        private readonly TestParameter _internalNeedleSensor = new TestParameter();

        /// <summary>
        /// Touch sensor parameter status field.
        /// </summary>
        private readonly TestParameter _touchSensor = new TestParameter();

        /// <summary>
        /// Sampling sensor parameter status field.
        /// </summary>
        private readonly TestParameter _samplingSensor = new TestParameter();

        /// <summary>
        /// Door sensor parameter status.
        /// </summary>
        private readonly TestParameter _doorSensor = new TestParameter();

        /// <summary>
        /// Tray one sensor parameter status field.
        /// </summary>
        private readonly TestParameter _tray1Sensor = new TestParameter();

        /// <summary>
        /// Tray two sensor parameter status field.
        /// </summary>
        private readonly TestParameter _tray2Sensor = new TestParameter();

        /// <summary>
        /// Tray three sensor parameter status field.
        /// </summary>
        private readonly TestParameter _tray3Sensor = new TestParameter();

        /// <summary>
        /// Tray four sensor parameter status field.
        /// </summary>
        private readonly TestParameter _tray4Sensor = new TestParameter();

        /// <summary>
        /// X-axis sensor test result field.
        /// </summary>
        private bool? _xAxisSensorTestResult;

        /// <summary>
        /// Y-axis sensor test result field.
        /// </summary>
        private bool? _yAxisSensorTestResult;

        /// <summary>
        /// External needle test result field.
        /// </summary>
        private bool? _externalNeedleSensorTestResult;

        /// <summary>
        /// Internal needle sensor test result field.
        /// </summary>
        private bool? _internalNeedleSensorTestResult;

        /// <summary>
        /// Touch sensor test result field.
        /// </summary>
        private bool? _touchSensorTestResult;

        /// <summary>
        /// Sampling sensor test result field.
        /// </summary>
        private bool? _samplingSensorTestResult;

        /// <summary>
        /// Door sensor test result field.
        /// </summary>
        private bool? _doorSensorTestResult;

        /// <summary>
        /// Tray one sensor test result field.
        /// </summary>
        private bool? _tray1SensorTestResult;

        /// <summary>
        /// Tray two sensor test result field.
        /// </summary>
        private bool? _tray2SensorTestResult;

        /// <summary>
        /// Tray three sensor test result field.
        /// </summary>
        private bool? _tray3SensorTestResult;

        /// <summary>
        /// Tray four sensor test result field.
        /// </summary>
        private bool? _tray4SensorTestResult;

        /// <summary>
        /// Tap control test field.
        /// </summary>
        private byte _tapControlTest;

        /// <summary>
        /// External start test field.
        /// </summary>
        private byte _externalStartTest;

        /// <summary>
        /// Tap control test result field.
        /// </summary>
        private bool? _tapControlTestResult;

        /// <summary>
        /// External start test result field.
        /// </summary>
        private bool? _externalStartTestResult;

        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changed method.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// Gets or sets service mode.
        /// </summary>
        public byte ServiceMode
        {
            // The field starts at 2 rather than zero, so a fresh model reports service mode 2.
            get
            {
                return _serviceMode;
            }

            set
            {
                _serviceMode = value;
                OnPropertyChanged("ServiceMode");
            }
        }

        /// <summary>
        /// Gets or sets motor test.
        /// </summary>
        public byte MotorTest
        {
            get
            {
                return _motorTest;
            }

            set
            {
                _motorTest = value;
                OnPropertyChanged("MotorTest");
            }
        }

        /// <summary>
        /// Gets or sets valve test.
        /// </summary>
        public byte ValveTest
        {
            get
            {
                return _valveTest;
            }

            set
            {
                _valveTest = value;
                OnPropertyChanged("ValveTest");
            }
        }

        /// <summary>
        /// Gets or sets light test.
        /// </summary>
        public byte LightTest
        {
            get
            {
                return _lightTest;
            }

            set
            {
                _lightTest = value;
                OnPropertyChanged("LightTest");
            }
        }

        /// <summary>
        /// Gets or sets x-axis sensor test status.
        /// </summary>
        public byte XAxisSensor
        {
            get
            {
                return _xAxisSensor.Parameter;
            }

            set
            {
                // The result must be computed before Parameter is overwritten, because the handler
                // compares the new value with the previous one.
                XAxisSensorTestResult = SensorChangesHandler(_xAxisSensor, value);
                // The parameter is stored even when the value is unchanged, and the result setter
                // raises its event on every assignment.
                _xAxisSensor.Parameter = value;
                OnPropertyChanged("XAxisSensor");
            }
        }

        /// <summary>
        /// Gets or sets y-axis sensor test status.
        /// </summary>
        public byte YAxisSensor
        {
            get
            {
                return _yAxisSensor.Parameter;
            }

            set
            {
                // The same compare-then-store order applies to every sensor property below.
                YAxisSensorTestResult = SensorChangesHandler(_yAxisSensor, value);
                _yAxisSensor.Parameter = value;
                OnPropertyChanged("YAxisSensor");
            }
        }

        /// <summary>
        /// Gets or sets external needle sensor test status.
        /// </summary>
        public byte ExternalNeedleSensor
        {
            get
            {
                return _externalNeedleSensor.Parameter;
            }

            set
            {
                ExternalNeedleSensorTestResult = SensorChangesHandler(_externalNeedleSensor, value);
                _externalNeedleSensor.Parameter = value;
                OnPropertyChanged("ExternalNeedleSensor");
            }
        }

        /// <summary>
        /// Gets or sets internal needle sensor test status.
        /// </summary>
        public byte InternalNeedleSensor
        {
            get
            {
                return _internalNeedleSensor.Parameter;
            }

            set
            {
                InternalNeedleSensorTestResult = SensorChangesHandler(_internalNeedleSensor, value);
                _internalNeedleSensor.Parameter = value;
                OnPropertyChanged("InternalNeedleSensor");
            }
        }

        /// <summary>
        /// Gets or sets touch sensor test status.
        /// </summary>
        public byte TouchSensor
        {
            get
            {
                return _touchSensor.Parameter;
            }

            set
            {
                TouchSensorTestResult = SensorChangesHandler(_touchSensor, value);
                _touchSensor.Parameter = value;
                OnPropertyChanged("TouchSensor");
            }
        }

        /// <summary>
        /// Gets or sets sampling sensor test status.
        /// </summary>
        public byte SamplingSensor
        {
            get
            {
                return _samplingSensor.Parameter;
            }

            set
            {
                SamplingSensorTestResult = SensorChangesHandler(_samplingSensor, value);
                _samplingSensor.Parameter = value;
                OnPropertyChanged("SamplingSensor");
            }
        }

        /// <summary>
        /// Gets or sets door sensor test status.
        /// </summary>
        public byte DoorSensor
        {
            get
            {
                return _doorSensor.Parameter;
            }

            set
            {
                DoorSensorTestResult = SensorChangesHandler(_doorSensor, value);
                _doorSensor.Parameter = value;
                OnPropertyChanged("DoorSensor");
            }
        }

        /// <summary>
        /// Gets or sets tray one sensor test status.
        /// </summary>
        public byte TrayOneSensor
        {
            get
            {
                return _tray1Sensor.Parameter;
            }

            set
            {
                TrayOneSensorTestResult = SensorChangesHandler(_tray1Sensor, value);
                _tray1Sensor.Parameter = value;
                OnPropertyChanged("TrayOneSensor");
            }
        }

        /// <summary>
        /// Gets or sets tray two sensor test status.
        /// </summary>
        public byte TrayTwoSensor
        {
            get
            {
                return _tray2Sensor.Parameter;
            }

            set
            {
                TrayTwoSensorTestResult = SensorChangesHandler(_tray2Sensor, value);
                _tray2Sensor.Parameter = value;
                OnPropertyChanged("TrayTwoSensor");
            }
        }

        /// <summary>
        /// Gets or sets tray three sensor test status.
        /// </summary>
        public byte TrayThreeSensor
        {
            get
            {
                return _tray3Sensor.Parameter;
            }

            set
            {
                TrayThreeSensorTestResult = SensorChangesHandler(_tray3Sensor, value);
                _tray3Sensor.Parameter = value;
                OnPropertyChanged("TrayThreeSensor");
            }
        }

        /// <summary>
        /// Gets or sets tray four sensor test status.
        /// </summary>
        public byte TrayFourSensor
        {
            get
            {
                return _tray4Sensor.Parameter;
            }

            set
            {
                TrayFourSensorTestResult = SensorChangesHandler(_tray4Sensor, value);
                _tray4Sensor.Parameter = value;
                OnPropertyChanged("TrayFourSensor");
            }
        }

        /// <summary>
        /// Gets or sets tap control test.
        /// </summary>
        public byte TapControlTest
        {
            get
            {
                return _tapControlTest;
            }

            set
            {
                _tapControlTest = value;
                OnPropertyChanged("TapControlTest");

                // Only 1 and 2 change the result. Any other value, zero included, leaves the last
                // result in place, so a test result survives until 1 or 2 arrives again.
                if (_tapControlTest == 1)
                {
                    TapControlTestResult = true;
                }
                else if (_tapControlTest == 2)
                {
                    TapControlTestResult = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets external start test.
        /// </summary>
        public byte ExternalStartTest
        {
            get
            {
                return _externalStartTest;
            }

            set
            {
                _externalStartTest = value;
                OnPropertyChanged("ExternalStartTest");

                // The same mapping as TapControlTest: 1 means passed and 2 means failed. Other
                // values keep the previous result.
                if (_externalStartTest == 1)
                {
                    ExternalStartTestResult = true;
                }
                else if (_externalStartTest == 2)
                {
                    ExternalStartTestResult = false;
                }
            }
        }

        /// <summary>
        /// Help method for calculation of the sensor test result.
        /// </summary>
        /// <param name="inVal">Previous Test Parameter.</param>
        /// <param name="value">New parameter value.</param>
        /// <returns>Returns null - last result if the sensor was changed only once, true if second parameter selected was equal to the first one, and false
        /// if sensors are different.</returns>
        private bool? SensorChangesHandler(TestParameter inVal, byte value)
        {
            // Counting starts on the first change away from a non-zero value. Once Counter is
            // non-zero, every later write counts, even with the same value. Going from zero to the
            // first value is not a change.
            if ((inVal.Parameter != value && inVal.Parameter != 0) || inVal.Counter != 0)
            {
                // For example, with previous 3 and new 5, Counter becomes 1 and the result is
                // false. Any further write makes it 2 and the result is true.
                inVal.Counter++;

                if (inVal.Counter >= 2)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // A null result means not tested yet. It replaces any earlier result only while
                // the counter is still zero.
                return default(bool?);
            }
        }

        /// <summary>
        /// Gets or sets x-axis sensor test result.
        /// </summary>
        public bool? XAxisSensorTestResult
        {
            get
            {
                return _xAxisSensorTestResult;
            }

            set
            {
                _xAxisSensorTestResult = value;
                OnPropertyChanged("XAxisSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets y-axis sensor test result.
        /// </summary>
        public bool? YAxisSensorTestResult
        {
            get
            {
                return _yAxisSensorTestResult;
            }

            set
            {
                _yAxisSensorTestResult = value;
                OnPropertyChanged("YAxisSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets external needle sensor test result.
        /// </summary>
        public bool? ExternalNeedleSensorTestResult
        {
            get
            {
                return _externalNeedleSensorTestResult;
            }

            set
            {
                _externalNeedleSensorTestResult = value;
                OnPropertyChanged("ExternalNeedleSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets internal needle sensor test result.
        /// </summary>
        public bool? InternalNeedleSensorTestResult
        {
            get
            {
                return _internalNeedleSensorTestResult;
            }

            set
            {
                _internalNeedleSensorTestResult = value;
                OnPropertyChanged("InternalNeedleSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets touch sensor test result.
        /// </summary>
        public bool? TouchSensorTestResult
        {
            get
            {
                return _touchSensorTestResult;
            }

            set
            {
                _touchSensorTestResult = value;
                OnPropertyChanged("TouchSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets sampling sensor test result.
        /// </summary>
        public bool? SamplingSensorTestResult
        {
            get
            {
                return _samplingSensorTestResult;
            }

            set
            {
                _samplingSensorTestResult = value;
                OnPropertyChanged("SamplingSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets door sensor test result.
        /// </summary>
        public bool? DoorSensorTestResult
        {
            get
            {
                return _doorSensorTestResult;
            }

            set
            {
                _doorSensorTestResult = value;
                OnPropertyChanged("DoorSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets tray one sensor test result.
        /// </summary>
        public bool? TrayOneSensorTestResult
        {
            get
            {
                return _tray1SensorTestResult;
            }

            set
            {
                _tray1SensorTestResult = value;
                OnPropertyChanged("TrayOneSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets tray two sensor test result.
        /// </summary>
        public bool? TrayTwoSensorTestResult
        {
            get
            {
                return _tray2SensorTestResult;
            }

            set
            {
                _tray2SensorTestResult = value;
                OnPropertyChanged("TrayTwoSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets tray three sensor test result.
        /// </summary>
        public bool? TrayThreeSensorTestResult
        {
            get
            {
                return _tray3SensorTestResult;
            }

            set
            {
                _tray3SensorTestResult = value;
                OnPropertyChanged("TrayThreeSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets tray four sensor test result.
        /// </summary>
        public bool? TrayFourSensorTestResult
        {
            get
            {
                return _tray4SensorTestResult;
            }

            set
            {
                _tray4SensorTestResult = value;
                OnPropertyChanged("TrayFourSensorTestResult");
            }
        }

        /// <summary>
        /// Gets or sets tap control test result.
        /// </summary>
        public bool? TapControlTestResult
        {
            get
            {
                return _tapControlTestResult;
            }

            set
            {
                _tapControlTestResult = value;
                OnPropertyChanged("TapControlTestResult");
            }
        }

        /// <summary>
        /// Gets or sets external start test result.
        /// </summary>
        public bool? ExternalStartTestResult
        {
            get
            {
                return _externalStartTestResult;
            }

            set
            {
                _externalStartTestResult = value;
                OnPropertyChanged("ExternalStartTestResult");
            }
        }

        /// <summary>
        /// Serializes fields.
        /// </summary>
        /// <param name="stream">Stream.</param>
        public void Serialize(StreamWrapper stream)
        {
            // When reading, each assignment goes through the sensor setter, so loading a frame
            // advances the test counters just as a device report would.
            stream.AsByte(() => XAxisSensor, val => XAxisSensor = val);
            stream.AsByte(() => YAxisSensor, val => YAxisSensor = val);
            stream.AsByte(() => ExternalNeedleSensor, val => ExternalNeedleSensor = val);
            stream.AsByte(() => InternalNeedleSensor, val => InternalNeedleSensor = val);
            stream.AsByte(() => TouchSensor, val => TouchSensor = val);
            stream.AsByte(() => SamplingSensor, val => SamplingSensor = val);
            stream.AsByte(() => DoorSensor, val => DoorSensor = val);
            stream.AsByte(() => TrayOneSensor, val => TrayOneSensor = val);
            stream.AsByte(() => TrayTwoSensor, val => TrayTwoSensor = val);
            stream.AsByte(() => TrayThreeSensor, val => TrayThreeSensor = val);
            stream.AsByte(() => TrayFourSensor, val => TrayFourSensor = val);
            // These 13 single bytes are the whole Service frame. ServiceMode and the motor, valve
            // and light tests are not carried.
            stream.AsByte(() => TapControlTest, val => TapControlTest = val);
            stream.AsByte(() => ExternalStartTest, val => ExternalStartTest = val);
        }
    }
}
