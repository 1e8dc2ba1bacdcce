/*
 * Runs one autosampler injection as a single panel stage. Execute waits until the autosampler is
 * idle, stops it, loads the selected mode and a one-sample sequence from Settings into the device,
 * starts it, and then waits until the instrument channel reports Analysis. Both waits end early
 * once Stop has been called or either autosampler alarm status leaves Normal, and
 * WaitingInterruptedResult turns that state into the returned result. Start clears the flags left
 * by an earlier run and so belongs before Execute.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Peripheral.Common;
using ZensaTia.Peripheral.Properties;
using Timer = System.Threading.Timer;
using TimerCallback = System.Threading.TimerCallback;

namespace ZensaTia.Peripheral
{
    internal class Engine : NotifyPropertyChanged
    {
        private readonly Settings _settings;
        private readonly IPeripheralCommunication _communication;
        private readonly Device _device;

        private readonly SamplerStage _stage;

        /// <summary>
        /// Set by Stop and read by IsWaitingNotNecessary and WaitingInterruptedResult, so it is the
        /// only way a caller can end a wait in progress; Start clears it.
        /// </summary>
        private bool _stopPending;
        private bool _isPaused;
        
        private Timer _resetTimer;

        public Engine(Settings settings, IPeripheralCommunication communication, Device device)
        {
            _settings = settings;
            _communication = communication;
            _device = device;

            _stage = new SamplerStage(this, Resources.Engine_Engine_SamplePreparing);

            _resetTimer = new Timer(Reset);

            _device.OnAlarm += OnAlarm;
        }

        /// <summary>
        /// Sends the reset command, then the plate reset; state is ignored, which lets
        /// WaitingInterruptedResult pass null.
        /// </summary>
        private void Reset(object state)
        {
            _device.AsReset();
            _device.AsResetPlate();
        }
        private void OnAlarm()
        {
            
        }
 

        public IEnumerable<IPanelStage> GetStages()
        {
            yield return _stage;
        }

        public PeripheralStageExecutionResult Execute(IPanelStage s)
        {
            // Ready and stopped both count as idle enough to begin; a stop
            // request or any alarm ends the wait early.
            if (!WaitForSamplerStage(status =>
                                     status == AsRunningStatus.Ready || status == AsRunningStatus.Stop))
                return WaitingInterruptedResult();

			// Each command below is separated by a fixed pause that blocks the calling thread,
			// three seconds before the stage check and about eight seconds in all before AsStart.
			System.Threading.Thread.Sleep(1000);
			
			_device.AsStop();

			System.Threading.Thread.Sleep(1000);
			
			_device.AsSequenceStop();
			
			System.Threading.Thread.Sleep(1000);
			
            var r = new PeripheralStageExecutionResult();
            // The type check comes after AsStop and AsSequenceStop, so an unsupported stage still
            // gets those commands before the failure result is returned.
            if (!(s is SamplerStage))
                return new PeripheralStageExecutionResult
                           {
                               Result = PeripheralExecutionResult.EquipmentFailure,
                               Message = "Stage not supported"
                           };

            // Loads the mode chosen in Settings, then a sequence of exactly one sample from one
            // vial with method 1 and the configured volume.
            ModeHelper.CopyMode(GetMode(), _device.Autosampler);
            _device.Autosampler.MethodNumber = 1;
			// The first transfer carries a vial number that always differs from
			// Settings.VialNumber (5 gives 1, 1 gives 2); the real vial follows in a second
			// transfer below.
			_device.Autosampler.FirstSample =  GetFakeVialNumber(_settings.VialNumber);
			_device.Autosampler.LastSample =   GetFakeVialNumber(_settings.VialNumber);
            _device.Autosampler.CurrentSequence = 1;
            _device.Autosampler.TotalNumberOfSequence = 1;
            _device.Autosampler.NumberOfSample = 1;
            _device.Autosampler.TotalSequenceNumber = 1;
            _device.Autosampler.SampleVolume = _settings.Volume;

            _device.TransferConfig();
            _device.TransferMode();
			
			System.Threading.Thread.Sleep(1000);
			
			_device.Autosampler.FirstSample = _settings.VialNumber;
			_device.Autosampler.LastSample = _settings.VialNumber;
			
			_device.TransferConfig();
            _device.TransferMode();
			
			System.Threading.Thread.Sleep(1000);
			
            _device.AsSequenceStart();

            System.Threading.Thread.Sleep(3000);
			
            _device.AsStart();

            // Success is judged by the instrument on Settings.StartChannel reaching Analysis, not
            // by the autosampler, and the default-constructed result is returned.
            if (WaitForInstrumentStage(st => st == InstrumentStage.Analysis))
                return r;

            return WaitingInterruptedResult();
        }
		
		/// <summary>
		/// Values below 2 map to 2 and all others to 1, so the result never equals the input: 0 or
		/// 1 give 2, 2 or 40 give 1.
		/// </summary>
		private int GetFakeVialNumber(int vialNumber)
		{
			if (vialNumber < 2)
				return 2;
			
			return 1;
		}

        /// <summary>
        /// The connection query's result is discarded; clearing the flags keeps an earlier Stop
        /// from cutting short the next run's waits.
        /// </summary>
        public void Start()
        {
            _communication.Master.GetIsGcConnected();
            _stopPending = false;
            _isPaused = false;
        }

        public void Stop()
        {
            // Only sets the flag and sends no command to the device; a wait in progress sees it
            // through IsWaitingNotNecessary.
            _stopPending = true;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

        private bool WaitForInstrumentStage(Func<InstrumentStage, bool> stage)
        {
            // The raw stage of the master channel named by Settings.StartChannel is cast to
            // InstrumentStage before the predicate tests it; Execute treats a false return as an
            // interruption.
            return WaitHelper.Wait(() => stage((InstrumentStage) _communication.Master.GetStage(_settings.StartChannel)), 1000, IsWaitingNotNecessary);
        }

        private bool WaitForSamplerStage(Func<AsRunningStatus, bool> stage)
        {
            return WaitHelper.Wait(() => stage(_device.Autosampler.RunningStatus), 1000, IsWaitingNotNecessary);
        }

        /// <summary>
        /// True once a stop is requested, or while AlarmStatus or AlarmStatus150 is anything but
        /// Normal.
        /// </summary>
        private bool IsWaitingNotNecessary()
        {
            return _stopPending ||
                   _device.Autosampler.AlarmStatus != AsAlarmStatus.Normal ||
                   _device.Autosampler.AlarmStatus150 != AsAlarmStatus150.Normal;
        }

        /// <summary>
        /// An active alarm overrides a stop request: Stopped and its message are set first and then
        /// replaced. If neither holds, the result stays default-constructed.
        /// </summary>
        private PeripheralStageExecutionResult WaitingInterruptedResult()
        {
            var r = new PeripheralStageExecutionResult();
            if (_stopPending)
            {
                r.Result = PeripheralExecutionResult.Stopped;
                r.Message = Resources.Engine_WaitingInterruptedResult_UserInterrupted;
            }
            if (_device.Autosampler.AlarmStatus != AsAlarmStatus.Normal ||
                _device.Autosampler.AlarmStatus150 != AsAlarmStatus150.Normal)
            {
				// Only a missing sample bottle on the main status gets its own message with the
				// vial and a device reset; the same condition on AlarmStatus150 takes the generic
				// path.
				if (_device.Autosampler.AlarmStatus == AsAlarmStatus.NoSampleBottle)
				{
					r.Message = string.Format(Resources.Engine_WaitingInterruptedResult_VialNotFound, _settings.VialNumber);
					r.Result = PeripheralExecutionResult.EquipmentFailure;
					
					Reset(null);
					
					return r;
				}
				r.Result = CheckAlarms();
				r.Message = string.Format("ALARM: {0}; {1}", _device.Autosampler.AlarmStatus, _device.Autosampler.AlarmStatus150);
				
			}
            return r;
        }

        /// <summary>
        /// The main status is checked first, so it decides when both are raised. Every listed alarm
        /// gives EquipmentFailure, an unlisted value throws ArgumentOutOfRangeException, and
        /// Success needs both to be Normal.
        /// </summary>
        private PeripheralExecutionResult CheckAlarms()
        {
            if (_device.Autosampler.AlarmStatus != AsAlarmStatus.Normal)
            {
                switch (_device.Autosampler.AlarmStatus)
                {
                    case AsAlarmStatus.Normal:
                        return PeripheralExecutionResult.Success;
                    case AsAlarmStatus.SystemBusy:
                    case AsAlarmStatus.UnknownError:
                    case AsAlarmStatus.SystemError:
                    case AsAlarmStatus.CommandError:
                    case AsAlarmStatus.DataSetupError:
                    case AsAlarmStatus.Sequence:
                    case AsAlarmStatus.SolventAError:
                    case AsAlarmStatus.SolventBError:
                    case AsAlarmStatus.WasteError:
                    case AsAlarmStatus.InjectionMechanismError:
                    case AsAlarmStatus.InjectionMotorError:
                    case AsAlarmStatus.TrayMotorError:
                    case AsAlarmStatus.NoSampleBottle:
                    case AsAlarmStatus.NoSolventBottle:
                    case AsAlarmStatus.NoWasteBottle:
                    case AsAlarmStatus.OpenTheDoorInRunning:
                    case AsAlarmStatus.InstalledError:
                    case AsAlarmStatus.DataStoreError:
                        return PeripheralExecutionResult.EquipmentFailure;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (_device.Autosampler.AlarmStatus150 != AsAlarmStatus150.Normal)
            {
                switch (_device.Autosampler.AlarmStatus150)
                {
                    case AsAlarmStatus150.Normal:
                        return PeripheralExecutionResult.Success;
                    case AsAlarmStatus150.UnknownCommand:
                    case AsAlarmStatus150.SystemBusy:
                    case AsAlarmStatus150.NoSampleTray:
                    case AsAlarmStatus150.XMotorError:
                    case AsAlarmStatus150.YMotorError:
                    case AsAlarmStatus150.ZMotorError:
                    case AsAlarmStatus150.GripperMotorError:
                    case AsAlarmStatus150.InitializeError:
                    case AsAlarmStatus150.NoSampleBottle:
                    case AsAlarmStatus150.DataStoreError:
                    case AsAlarmStatus150.BarcodeReadingError:
                    case AsAlarmStatus150.MixingMotorError:
                    case AsAlarmStatus150.BarcodeReadingMotorError:
                    case AsAlarmStatus150.BarcodeTurningMotorError:
                    case AsAlarmStatus150.HeatingControlError:
                    case AsAlarmStatus150.SampleTrayTemperatureOver100:
                    case AsAlarmStatus150.OptionsCommunicationError:
                    case AsAlarmStatus150.CalibrationError:
                    case AsAlarmStatus150.BarcodeTypeError:
                        return PeripheralExecutionResult.EquipmentFailure;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return PeripheralExecutionResult.Success;
        }

        public SamplerMode GetMode()
        {
            return _device.Modes[_settings.Internal.ModeId];
        }

        public Settings Settings
        {
            get { return _settings; }
        }
    }
}
