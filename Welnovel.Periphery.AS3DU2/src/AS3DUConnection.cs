/*
 * Drives the device over a direct connection. Send turns each sequence object into a short
 * compiled command program, and ConnectionCheckCadr parses incoming frames to track state, busy
 * and error. Each sent program bumps State and writes it in with SetState. The state reported in
 * device frames is stored as LastState and compared against State to judge when a command
 * finished. Stopwatch commands are never sent; instead they accumulate measured seconds that
 * shorten a later SmartWait. AscConfig repeats a configuration request until a configuration frame
 * sets HardConfig, and events hand readiness checks, resets, analysis start and raw frames to
 * subscribers.
 */
using System;
using HSError = Welnovel.Periphery.AS3DU.AS3DUError;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3DU2
{
    public class AS3DUConnection : DirectConnectionBase
    {
        public int DeviceNumber { get; set; } = 11;
        private readonly AS3DUConfig _config;
        private readonly HSStateCadr _sC = new HSStateCadr();
        private readonly Stopwatch _stageTimeStopwatch;
        /// <summary>
        /// Whole seconds summed over finished stopwatches since the last reset.
        /// </summary>
        private long _stageTime;
        private BackgroundWorker _configBg;
        /// <summary>
        /// Keyed by GetTimeKey. SetMoveTime uses Add, so storing the same vial and evaporator pair
        /// twice throws, and GetMoveTime throws for a pair never stored.
        /// </summary>
        private Dictionary<int, long> _moveTime = new Dictionary<int, long>();

        public AS3DUConnection(Action<byte[]> send, AS3DUConfig config, Action reset = null)
            : base(send, reset)
        {
            _stageTimeStopwatch = new Stopwatch();
            _config = config;
        }

        internal void SetMoveTime(byte vialNumber, byte evaporatorNumber, long time)
        {
            _moveTime.Add(GetTimeKey(vialNumber, evaporatorNumber), time);
        }

        internal long GetMoveTime(byte vialNumber, byte evaporatorNumber)
        {
            return _moveTime[GetTimeKey(vialNumber, evaporatorNumber)];
        }

        private int GetTimeKey(byte vialNumber, byte evaporatorNumber)
        {
            // Packs the vial into the high byte and the evaporator into the low byte, so every
            // byte pair maps to a distinct key: vial 3 and evaporator 2 give 0x0302 = 770.
            return (vialNumber << 8) | (evaporatorNumber);
        }

        public override void Send(SeqObject obj)
        {
            lock (this)
            {
                _lastObj = obj;
                // Restarting _sw also restarts the 5-second window that IsFree waits before
                // repeating the last object.
                _sw.Restart();
                var elem = obj as ProgramElement;
                if (obj is ResetProgramElement)
                {
                    // A reset is still numbered and sent as a program. It also clears the
                    // accumulated stopwatch seconds, so time measured before the reset cannot
                    // shorten a later SmartWait.
                    State++;
                    _compiler.StartSequence();
                    _compiler.Reset();
                    Log("RESET");
                    _compiler.SetState(State);
                    _stageTime = 0;
                    _stageTimeStopwatch.Reset();
                }
                else if (elem != null)
                {
                    if (elem.Command == ASCommands.StartStopwatch)
                    {
                        // Stopwatch markers return before State is bumped or anything is sent. One
                        // stopwatch object serves every number, so StartStopwatch ignores its
                        // number.
                        _stageTimeStopwatch.Restart();
                        Log("Запускаем секундомер для измерения времени выполнения команд");
                        return;
                    }
                    if (elem.Command == ASCommands.FinishStopwatch)
                    {
                        _stageTimeStopwatch.Stop();
                        var stopwatchNumber = (int) elem.Options;
                        // Integer division drops the sub-second part of each measurement, so 2999
                        // ms counts as 2 s. Stopwatch 3 is then doubled, so 2999 ms there adds 4
                        // s.
                        var tm = _stageTimeStopwatch.ElapsedMilliseconds/1000;
                        if (stopwatchNumber == 3)
                        {
                            Log(string.Format("Корректировка измеренного времени: {0} * 2", tm));
                            tm *= 2;
                        }
                        _stageTime += tm;
                        Log(string.Format("Останавливаем секундомер (измеренное время выполнения команд = {0}сек., общее время выполнения команд = {1}сек.)", tm, _stageTime));
                        return;
                    }

                    State++;
                    _compiler.StartSequence();
                    _compiler.SetState(State);
                    switch (elem.Command)
                    {
                        case ASCommands.MoveCassete:
                            var vialNumber = (ushort)elem.Options;
                            _compiler.MoveCassete(vialNumber);
                            Log("Ехать в позицию " + vialNumber);
                            break;
                        case ASCommands.Valve:
                            var vo = (byte)elem.Options;
                            _compiler.Valve(vo);
                            Log("Клапан " + vo);
                            break;
                        case ASCommands.Wait:
                            var ms = (uint)elem.Options;
                            _compiler.Wait(ms);
                            Log("Ждать " + ms / 1000.0 + "сек.");
                            break;
                        case ASCommands.SmartWait:
                            var w = (uint)elem.Options;
                            // The wait is w minus the seconds accumulated since the last reset,
                            // floored at zero, and is sent in milliseconds. With w = 89 it waits
                            // 59 s after 30 measured seconds and 0 s after 100.
                            var ww = (uint)Math.Max(0, w - _stageTime);
                            _compiler.Wait(ww * 1000);
                            Log("SmartWait: Ждать " + ww + "сек." + " Время ожидания до коррекции = " + w + "сек.");
                            break;
                        case ASCommands.MoveCarret:
                            var position = elem.GetPosition();
                            var speed = elem.GetSpeed();
                            _compiler.MoveCarretBySteps(position, (byte)speed);
                            Log("Переместить каретку в позицию " + position + " со скоростью " + speed);
                            break;
                        case ASCommands.MovePiston:
                            var dres = (short)elem.GetPosition();
                            ushort dspeed = elem.GetSpeed();
                            _compiler.MovePistonHz(dres, dspeed);
                            Log("Переместить поршень в позицию " + dres + " со скоростью " + dspeed + " Гц");
                            break;
                        case ASCommands.EnterProbe:
                            var enterProcedure = (EnterProbe)elem;
                            // The probe is refused, with no program sent, when the start channel
                            // is 0 or the ready check fails, unless BlockSoftStart is set; State
                            // has already been bumped by then.
                            if (!CheckEnterProbeReady(enterProcedure) && !enterProcedure.BlockSoftStart)
                            {
                                Log($"Канал {enterProcedure.StartChannel} не готов для ввода пробы. Сброс работы метода");
                                CallResetInjection();
                                return;
                            }
                            if (enterProcedure.HardwareStart)
                                _compiler.StartGC(enterProcedure.StartChannel);
                            var res = (int)elem.Options;
                            _compiler.MoveCarretBySteps(res, 9);
                            _compiler.WaitTime(enterProcedure.TimeBefore);
                            var criticalVol = _config.Syringe.CriticalVolume;
                            // Above the syringe's critical volume, the piston first moves by the
                            // critical volume's steps at minimum speed, and the rest goes down at
                            // the injection speed.
                            if (enterProcedure.SampleVolume > criticalVol)
                                _compiler.MovePistonHz(_config.Syringe.VolumeToSteps(criticalVol, _config.PP3), _config.MinPistonSpeed);
                            _compiler.MovePistonToDownHz((ushort)enterProcedure.Speed);
                            // This SetState inside the program makes the device report State + 1
                            // while still busy. ConnectionCheckCadr takes that as the point to
                            // start analysis when CallStart is set.
                            if (!enterProcedure.HardwareStart && !enterProcedure.BlockSoftStart)
                                _compiler.SetState(State + 1);
                            _compiler.WaitTime(enterProcedure.TimeAfter);
                            _compiler.MoveCarretBySensorsToUp(9);
                            Log($"Ввод пробы: Глубина {res}. Прогрев до: {enterProcedure.TimeBefore}сек. Прогрев после: {enterProcedure.TimeAfter}сек. Скорость ввода: {enterProcedure.Speed} Гц. Аппаратный старт: {enterProcedure.HardwareStart}");
                            break;
                        case ASCommands.MoveCasseteToEvaporator:
                            var evNum = (byte)elem.Options;
                            _compiler.MoveToEvaporator(evNum);
                            Log(string.Format("Ехать в позицию испарителя {0}", evNum));
                            break;
                        default:
                            throw new PeripheryException("Неизвестная команда " + elem.Command);
                    }
                }
                else
                    return;
                
                // Reached only after a reset or a recognized command; stopwatch markers, refused
                // probes and objects that are not a ProgramElement return earlier and send
                // nothing.
                SendMethod(_compiler.Finish());
            }
        }

        private bool CheckEnterProbeReady(EnterProbe ep)
        {
            // With no OnCheckReady handler, CheckReady gives true, so readiness then depends only
            // on a positive start channel.
            var refl = ep.StartChannel > 0 && CheckReady();
            return refl;
        }

        public event Action OnResetInjection;
        private void CallResetInjection()
        {
            OnResetInjection?.Invoke();
        }

        public event Func<bool> OnCheckReady;
        protected bool CheckReady()
        {
            return OnCheckReady?.Invoke() ?? true;
        }

        public void ResetConfig()
        {
            HardConfig = null;
        }

        public void AscConfig()
        {
            // Only one request loop runs at a time. The worker clears this field when it ends,
            // which lets a later call start another.
            if (_configBg != null) return;
            HardConfig = null;
            _configBg = new BackgroundWorker();
            _configBg.DoWork += (sender, args) =>
            {
                // Sends a one-byte request, then waits up to 5 s for ProcessHardConfigCadr to set
                // HardConfig, and repeats until it does. Clearing HardConfig first makes the loop
                // wait for a fresh frame.
                while (HardConfig == null)
                {
                    SendData(new byte[] { 1 });
                    var sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds < 5000 && HardConfig == null)
                        Thread.Sleep(10);
                }
                _configBg = null;
            };
            _configBg.RunWorkerAsync();
        }

        private HSConfigCadr _hardConfig;
        public HSConfigCadr HardConfig
        {
            get { return _hardConfig; }
            set
            {
                var previousValue = _hardConfig;
                _hardConfig = value;
                OnPropertyChanged("Config");
                // The change event fires only on a transition between null and non-null, such as
                // ResetConfig clearing a config or the first frame arriving, not when one config
                // replaces another.
                if (previousValue != null || value != null)
                    if (previousValue == null || value == null)
                        RaiseOnHardConfigChanged(value);
            }
        }

        public DateTime StartAnalysisTime { get; set; }

        public event Action<byte[]> RawData;
        private void OnRawData(byte[] rData)
        {
            RawData?.Invoke(rData);
        }

        public event Action<HSStateCadr, byte[]> OnStateCadr;
        public void RaiseOnStateCadr(HSStateCadr cadr, byte[] rData)
        {
            OnStateCadr?.Invoke(cadr, rData);
        }

        public event Action<HSConfigCadr, byte[]> InitCadr;
        protected void OnInitCadr(HSConfigCadr cadr, byte[] rData)
        {
            InitCadr?.Invoke(cadr, rData);
        }

        public bool IsFree()
        {
            lock (this)
            {
                // When state is in sync, the timer restarts. When it is out of sync and the device
                // has not been busy for over 5 s since the last send or sync, the last object is
                // repeated. Free means in sync and reporting no error.
                var eq = IsStateSync();
                if (eq)
                    _sw.Restart();
                else if (!IsBusy && _sw.ElapsedMilliseconds > 5000)
                {
                    Repeat();
                    return false; //state подразумевает, что устройство уже может стоять не в состоянии ошибки
                }
                return eq && Error == HSError.NoError;
            }
        }

        private HSError _error;
        public const string ErrorStr = "Error";
        public HSError Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value, ErrorStr); }
        }

        private bool _isBlockingError;
        public const string IsBlockingErrorStr = "IsBlockingError";
        public bool IsBlockingError
        {
            get {return _isBlockingError; }
            set { SetProperty(ref _isBlockingError, value, IsBlockingErrorStr); }
        }


        public SeqObject LastObj => _lastObj;

        public void ConnectionCheckCadr(byte[] cadr)
        {
            lock (this)
            {
                lock (_watchDogTimer)
                {
                    _watchDogTimer.Restart();
                }
                // The first byte gives the frame type. A 4 is a state frame parsed into _sC, and a
                // 1 is a configuration frame that returns before any state field is touched. Any
                // other frame is passed on raw and still updates the fields below from the last
                // parsed state.
                if (cadr[0] == 4)
                {
                    _sC.GetDataFrom(cadr);
                    RaiseOnStateCadr(_sC, cadr);
                }
                else if (cadr[0] == 1)
                {
                    ProcessHardConfigCadr(cadr);
                    OnRawData(cadr);
                    return;
                }
                else if (cadr[0] != 4) //не синхронизационная кадра
                {
                    OnRawData(cadr);
                }
                LastState = _sC.State;
                IsBusy = _sC.IsBusy;
                Error = _sC.Error;
                IsBlockingError = _sC.IsBlockingError;
                var ep = _lastObj as EnterProbe;
                // Outside an EnterProbe, a busy device already at the sent state clears the ping
                // flag and skips the execution-time check.
                if (IsBusy && IsSameState() && _calcPing && ep == null)
                {
                    _calcPing = false;
                    return; //дальше состояние потом дойдет
                }
                // State numbers wrap at 128 here: after an EnterProbe's in-program SetState(State
                // + 1), a reported 0 matches State 127. Adopting LastState keeps later comparisons
                // in step with the device.
                if (IsBusy && LastState == ((State + 1) % 128) && _calcPing && ep != null)
                {
                    _calcPing = false;
                    if (ep.CallStart && ep.StartChannel > 0) //запуск с помощью кнопки
                        CallStartAnalyse();
                    State = LastState;
                }
                // When the device goes idle at the sent state, the execution time is read once
                // from _swPing.
                if (!IsBusy && IsSameState() && _calcExecutionTime)
                {
                    _calcExecutionTime = false;
                    ExecutionTime = _swPing.ElapsedMilliseconds;
                }
            }
        }

        public event Action<HSConfigCadr> OnHardConfigChanged;
        private void ProcessHardConfigCadr(byte[] cadr)
        {
            var cfg = new HSConfigCadr();
            cfg.GetDataFrom(cadr);
            // The device counts as correct only when its reported sampler type equals
            // DeviceNumber, 11 by default; settled before HardConfig is published, so whoever sees
            // the config sees the device's correctness too.
            SetDeviceCorrectness(() => cfg.SamplerType == DeviceNumber);
            // Assigning fires the setter's event only on a null transition. The explicit raise
            // after it notifies subscribers on every config frame, including one that replaces an
            // existing config.
            HardConfig = cfg;
            RaiseOnHardConfigChanged(HardConfig);
        }

        private void RaiseOnHardConfigChanged(HSConfigCadr config)
        {
            OnHardConfigChanged?.Invoke(config);
        }

        #region BeginMethod

        private void CallStartAnalyse()
        {
            OnStartAnalyse?.Invoke();
        }

        public event Action OnStartAnalyse;

        #endregion
    }
}
