/*
 * Drives the 24-vial autosampler over a direct link. Outgoing sequence elements are compiled into
 * command frames, and each frame is tagged with an incrementing state number. Incoming frames are
 * sorted by their first byte: 1 is a configuration frame, 4 is a state frame, and anything else is
 * passed on as raw data. When the configuration is missing, or the state frame reports a different
 * ConfigNum, a background worker keeps requesting the configuration until one arrives. On device
 * errors, the running player is either redirected to alternative elements or stopped. Send,
 * ConnectionCheckCadr and IsFree all lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24Connection : DirectConnectionBase
    {
        /// <summary>
        /// Reused for every state frame. Each frame overwrites it in place and the same instance
        /// goes to StateCadr handlers, so a handler that keeps a reference will see later frames'
        /// values.
        /// </summary>
        private readonly AS24StateCadr _sC = new AS24StateCadr();
        private BackgroundWorker _configBg;

        /// <summary>
        /// Supplies the syringe, PP3 and minimum piston speed for EnterProbe. It is read when the
        /// element is compiled, so its Syringe must be set by then.
        /// </summary>
        private AS24Config _fullConfig;

        public AS24Connection(Action<byte[]> send, AS24Config config, Action reset = null)
            : base(send, reset)
        {
            _fullConfig = config;
        }

        public bool IsLoading { get => _isFirmwareLoading; set => _isFirmwareLoading = value; }

        /// <summary>
        /// Records the element as _lastObj, which the error and ping handling in
        /// ConnectionCheckCadr use, then compiles and sends it.
        /// </summary>
        public override void Send(SeqObject obj)
        {
            lock (this)
            {
                _lastObj = obj;
                _sw.Restart();
                // State advances on every call, even for pauses and for objects that are then
                // ignored. _sw, restarted just above, is the clock IsFree uses for its 5 s resend.
                State++;

                if (obj is PauseElement)
                {
                    // A pause sends the compiler's output without StartSequence or SetState.
                    SendMethod(_compiler.Finish());
                    return;
                }

                if (obj is ResetProgramElement)
                {
                    // Reset builds its own sequence with the new state number and sends it through
                    // the base SendMethod.
                    _compiler.StartSequence(true);
                    _compiler.Reset();
                    Log("RESET");
                    _compiler.SetState(State);
                    base.SendMethod(_compiler.Finish());
                    return;
                }

                ProgramElement el2;
                if ((el2 = (obj as ProgramElement)) == null)
                {
                    return;
                }

                _compiler.StartSequence(true);
                // For EnterProbe, the state number is not placed at the head of the sequence. It
                // is written after the piston stroke and after the optional GC start.
                if (el2.Command != ASCommands.EnterProbe)
                {
                    _compiler.SetState(State);
                }
                switch (el2.Command)
                {
                    case ASCommands.MoveCassete:
                        {
                            ushort position = (ushort)el2.Options;
                            _compiler.MoveCassete(position);
                            Log("Ехать в позицию " + position);
                            break;
                        }
                    case ASCommands.Valve:
                        {
                            byte valveState = (byte)el2.Options;
                            _compiler.Valve(valveState);
                            Log("Клапан " + valveState);
                            break;
                        }
                    case ASCommands.Wait:
                        {
                            uint ms = (uint)el2.Options;
                            _compiler.Wait(ms);
                            // Converts milliseconds to seconds for the log, for example 2500 is
                            // logged as 2.5.
                            Log("Ждать " + ms / 1000.0 + "сек.");
                            break;
                        }
                    case ASCommands.MoveCarret:
                        {
                            int position2 = el2.GetPosition();
                            ushort speed4 = el2.GetSpeed();
                            // The speed is narrowed to byte, so only its low 8 bits reach the
                            // compiler, and 300 arrives as 44.
                            _compiler.MoveCarretBySteps(position2, (byte)speed4);
                            Log("Переместить каретку в позицию " + position2 + " со скоростью " + speed4);
                            break;
                        }
                    case ASCommands.MovePiston:
                        {
                            short position3 = (short)el2.GetPosition();
                            ushort speed5 = (ushort)el2.GetSpeed();
                            _compiler.MovePistonHz(position3, speed5);
                            Log($"Переместить поршень в позицию {position3} со скоростью {speed5} Гц");
                            break;
                        }
                    case ASCommands.EnterProbe:
                        {
                            // The injection runs in this order: move over the evaporator, lower
                            // the carriage by Options steps at speed 9, wait TimeBefore, push the
                            // piston down at op.Speed, optionally start the GC, wait TimeAfter,
                            // then raise the carriage until the sensors trip.
                            EnterProbe op = (EnterProbe)el2;
                            _compiler.MoveToEvaporator(0);
                            int steps = (int)el2.Options;
                            _compiler.MoveCarretBySteps(steps, 9);
                            _compiler.WaitTime(op.TimeBefore);
                            double max = _fullConfig.Syringe.CriticalVolume;
                            // Large samples are split into two strokes. For example, a 10-unit
                            // liquid syringe has a critical volume of 5, so an 8-unit sample first
                            // moves the piston to the step count for 5 units at MinPistonSpeed,
                            // and the rest goes down at op.Speed.
                            if (op.SampleVolume > max)
                            {
                                _compiler.MovePistonHz(_fullConfig.Syringe.VolumeToSteps(max, _fullConfig.PP3), _fullConfig.MinPistonSpeed);
                            }
                            _compiler.MovePistonToDownHz((ushort)op.Speed);
                            if (op.HardwareStart)
                            {
                                _compiler.StartGC(op.StartChannel);
                                _compiler.SetState(State);
                            }
                            else
                            {
                                _compiler.SetState(State);
                            }
                            _compiler.WaitTime(op.TimeAfter);
                            _compiler.MoveCarretBySensorsToUp(9);
                            Log(
                                $"Ввод пробы: Глубина {steps}. Прогрев до: {op.TimeBefore}сек. Прогрев после: {op.TimeAfter}сек. Скорость ввода: {op.Speed} Гц. Аппаратный старт: {op.HardwareStart}");
                            break;
                        }
                    case ASCommands.MoveCasseteToLoadPosition:
                        {
                            ushort position = (ushort)el2.Options;
                            _compiler.MoveToLoadPosition(position);
                            Log($"Перейти в позицию загрузки виалы: {position}");
                            break;
                        }
                    case ASCommands.CheckVialPosition:
                        {
                            var position = (ushort)el2.Options;
                            _compiler.CheckVialPosition(position);
                            Log($"Проверить доступность позиции виалы: {position}");
                            break;
                        }
                    default:
                        // Thrown after State was incremented and _lastObj replaced, and with
                        // nothing sent.
                        throw new PeripheryException("Неизвестная команда " + el2.Command);
                }
                SendMethod(_compiler.Finish());
            }
        }


        public void ResetConfig()
        {
            Config = null;
        }

        /// <summary>
        /// Only one request loop runs at a time. A second call while the worker exists returns at
        /// once, which keeps repeated mismatching state frames from starting more loops.
        /// </summary>
        public void AscConfig()
        {
            if (_configBg != null) return;
            // Clearing Config here raises OnConfigChanged with null if a configuration was
            // present.
            Config = null;
            _configBg = new BackgroundWorker();
            _configBg.DoWork += delegate
            {
                // Sends the one-byte request 1, then polls every 10 ms for up to 5 s. If no
                // configuration frame has set Config in that time, the request is sent again.
                while (Config == null)
                {
                    SendData(new byte[] { 1 });
                    Stopwatch sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds < 5000 && Config == null)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }
                // Cleared when the loop ends, so a later mismatch can start a new request.
                _configBg = null;
            };
            _configBg.RunWorkerAsync();
        }

        private AS24ConfigCadr _config;

        public AS24ConfigCadr Config
        {
            get => _config;
            // PropertyChanged is raised on every assignment. OnConfigChanged is raised only when
            // the value switches between null and non-null or the ConfigNum changes. For example,
            // replacing a ConfigNum 3 frame with another ConfigNum 3 frame raises nothing, while
            // null to 3 or 3 to null does.
            set
            {
                AS24ConfigCadr old = _config;
                _config = value;
                OnPropertyChanged("Config");
                if (old == null && value == null) return;

                if (old == null || value == null || old.ConfigNum != value.ConfigNum)
                {
                    CallConfigChanged(value);
                }
            }
        }

        public DateTime StartAnalysisTime { get; set; }

        public event Action<byte[]> RawData;

        private void OnRawData(byte[] rData)
        {
            Action<byte[]> rawData = this.RawData;
            if (rawData != null)
            {
                rawData.Invoke(rData);
            }
        }

        public event Action<AS24StateCadr, byte[]> StateCadr;

        public void OnStateCadr(AS24StateCadr cadr, byte[] rData)
        {
            Action<AS24StateCadr, byte[]> stateCadr = this.StateCadr;
            if (stateCadr != null)
            {
                stateCadr.Invoke(cadr, rData);
            }
        }

        public event Action<AS24ConfigCadr, byte[]> ConfigCadr;

        protected void OnConfigCadr(AS24ConfigCadr cadr, byte[] rData)
        {
            Action<AS24ConfigCadr, byte[]> configCadr = this.ConfigCadr;
            if (configCadr != null)
            {
                configCadr.Invoke(cadr, rData);
            }
        }

        /// <summary>
        /// Entry point for each received frame. Restarting the watchdog first means any frame, even
        /// a malformed one, counts as a sign of life.
        /// </summary>
        public void ConnectionCheckCadr(byte[] cadr)
        {
            lock (this)
            {
                lock (_watchDogTimer)
                {
                    _watchDogTimer.Restart();
                }
                // Frames shorter than two bytes, and frames of any type other than 1 or 4, are
                // only raised as RawData. Type 1 is raised and also parsed. Type 4 is parsed but
                // not raised as RawData.
                if (cadr.Length < 2)
                {
                    OnRawData(cadr);
                    return;
                }
                if (cadr[0] == 1)
                {
                    OnRawData(cadr);
                    ProcessConfigCadr(cadr);
                    return;
                }
                if (cadr[0] != 4)
                {
                    OnRawData(cadr);
                    return;
                }
                _sC.GetDataFrom(cadr);
                AS24ConfigCadr config = Config;
                // A missing configuration, or a ConfigNum differing from the state frame's, starts
                // the request loop. The state frame is still processed below.
                if (config == null || config.ConfigNum != _sC.ConfigNum)
                {
                    Log($"Запрос конфигурации: ConfigNum конфигурации = {config?.ConfigNum}; ConfigNum состояния = {_sC.ConfigNum}");
                    AscConfig();
                }

                OnStateCadr(_sC, cadr);
                LastState = _sC.State;
                IsBusy = _sC.IsBusy;
                Error = _sC.Error;
                PauseFlag = _sC.PauseFlag;

                // While the device is busy on the sent sequence and a ping measurement is pending,
                // an EnterProbe with CallStart raises OnStartAnalyse instead of recording Ping.
                // Either way the measurement is taken only once, because the flag is cleared
                // first.
                if (IsBusy && IsSameState() && _calcPing)
                {
                    _calcPing = false;
                    EnterProbe el = _lastObj as EnterProbe;
                    if (el != null && el.CallStart)
                    {
                        CallStartAnalyse();
                    }
                    else
                    {
                        Ping = _swPing.ElapsedMilliseconds;
                    }
                }

                // The first idle frame on the same state records the elapsed time as
                // ExecutionTime.
                if (!IsBusy && IsSameState() && _calcExecutionTime)
                {
                    _calcExecutionTime = false;
                    ExecutionTime = _swPing.ElapsedMilliseconds;
                }

                // ошибка пи выполнении
                ProgramElement el2 = _lastObj as ProgramElement;
                if (Error > AS24StateError.None)
                {
                    if (IsStateSync())
                    {
                        Player player = _player;
                        if (player != null)
                        {
                            bool stopPlayer = true;
                            if (el2 != null)
                            {
                                // The device error is mapped to a sequence error. For example,
                                // EmptyVial becomes VialAbsent, and the element's alternatives for
                                // that error replace the stop: the first is sent now and the rest
                                // are queued on the player.
                                ProgramElement[] altVariants = el2.GetAltVariants(AS24ErrorToError(Error));
                                if (altVariants != null)
                                {
                                    stopPlayer = false;
                                    List<ProgramElement> alternatives = altVariants.ToList<ProgramElement>();
                                    ProgramElement firstAlternative = alternatives.First<ProgramElement>();
                                    alternatives.Remove(firstAlternative);
                                    if (alternatives.Any())
                                    {
                                        player.Enqueue(alternatives.Cast<SeqObject>().ToArray(), false);
                                    }
                                    // Send takes lock(this) again. Monitor locks are reentrant on
                                    // the same thread, so this runs within the current frame's
                                    // handling.
                                    Send(firstAlternative);
                                }
                            }
                            if (stopPlayer)
                            {
                                player.Stop(false);
                                _player = null;
                            }
                        }
                    }
                    else if (_lastObj is EnterProbe)  // проблемы с оффлайн анализом
                    {
                        Reset();
                        Player player2 = _player;
                        if (player2 != null)
                        {
                            player2.Stop(false);
                            _player = null;
                        }
                    }
                }
            }
        }

        public event Action<AS24ConfigCadr> OnConfigChanged;

        private void ProcessConfigCadr(byte[] cadr)
        {
            AS24ConfigCadr cfg = new AS24ConfigCadr();
            cfg.GetDataFrom(cadr);
            // The device counts as correct only when the frame's Version is 8. Config is assigned
            // afterwards, so OnConfigChanged handlers already see that result.
            SetDeviceCorrectness(() => cfg.Version == 8);
            Config = cfg;
        }

        private void CallConfigChanged(AS24ConfigCadr config)
        {
            Action<AS24ConfigCadr> onConfigChanged = this.OnConfigChanged;
            if (onConfigChanged != null)
            {
                onConfigChanged.Invoke(config);
            }
        }

        private void CallStartAnalyse()
        {
            Action onStartAnalyse = this.OnStartAnalyse;
            if (onStartAnalyse != null)
            {
                onStartAnalyse.Invoke();
            }
        }

        public event Action OnStartAnalyse;

        public const string ErrorStr = "Error";
        private AS24StateError _error;

        /// <summary>
        /// EmptyVial and EmptyWash both map to VialAbsent, None maps to None, and every other error
        /// maps to Unknown.
        /// </summary>
        private SeqenceErrors AS24ErrorToError(AS24StateError error)
        {
            if (error == AS24StateError.None)
            {
                return SeqenceErrors.None;
            }
            if (error != AS24StateError.EmptyVial && error != AS24StateError.EmptyWash)
            {
                return SeqenceErrors.Unknown;
            }
            return SeqenceErrors.VialAbsent;
        }

        public AS24StateError Error
        {
            get => _error;
            set
            {
                SetProperty(ref _error, value, ErrorStr);
                OnPropertyChanged(ErrorStr);
            }
        }

        /// <summary>
        /// Restarts _sw whenever the state is in step, so the 5 s window counts from the last send
        /// or the last in-step poll. When the device is idle but out of step for more than 5000 ms,
        /// Repeat is called and false is returned. It returns true only when the state is in step
        /// and there is no error.
        /// </summary>
        public bool IsFree()
        {
            lock (this)
            {
                bool isStateSync = IsStateSync();
                if (isStateSync)
                {
                    _sw.Restart();
                }
                else
                {
                    if (!IsBusy && _sw.ElapsedMilliseconds > 5000)
                    {
                        Repeat();
                        return false;
                    }
                }
                return isStateSync && Error == AS24StateError.None;
            }
        }

        public void Calibrate(CalibrateParam param)
        {
            Log("Калибровка " + param);
            // The calibration frame is two bytes: command 8 followed by the parameter value.
            SendData(new byte[]
            {
                8,
                (byte)param
            });
        }

        /// <summary>
        /// Sends a short check sequence that moves the cassette to position 13 and back to 0. Ping
        /// and ExecutionTime are set to infinity so they read as not measured until this sequence
        /// reports them.
        /// </summary>
        public void Test()
        {
            Ping = double.PositiveInfinity;
            ExecutionTime = double.PositiveInfinity;
            // Byte arithmetic wraps, so a last state of 255 gives state 0.
            State = (byte)(_lastState + 1);
            _compiler.StartSequence(true);
            _compiler.SetState(State);
            _compiler.MoveCassete(13);
            _compiler.MoveCassete(0);
            SendMethod(_compiler.Finish());
        }
    }
}
