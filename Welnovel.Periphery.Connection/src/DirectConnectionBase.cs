/*
 * Base for a connection that sends byte commands through a delegate given to the constructor and
 * tracks which state number the device has confirmed. The constructor starts a background loop
 * that runs until Dispose. Each pass of the loop checks a watchdog stopwatch: after 20 seconds it
 * logs, raises OnConnectionDeadlock and calls the reset delegate. About every 5 seconds the loop
 * also sends a one-byte ping, but only when pinging is allowed and no player is actively playing.
 * Start stores the player, calls Reset and starts the watchdog. Reset and Pause set State to
 * LastState + 1 and then hand an element to Send, which has an empty body in this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.Compilers;
using Welnovel.Periphery.SequencePlayer;
using System.Linq;

namespace Welnovel.Periphery.Connection
{
    public class DirectConnectionBase : BasePropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// Transport delegate: SendData calls it for every outgoing packet before DataSend
        /// subscribers see the same bytes.
        /// </summary>
        protected Action<byte[]> _sendData;
        /// <summary>
        /// Called by the background loop when the watchdog fires; the constructor swaps a null
        /// argument for a no-op, so that call needs no null check.
        /// </summary>
        protected Action _resetMoha;
        protected readonly BackgroundWorker _bgWatchDog;
        private BackgroundWorker _configBg;
        protected readonly Stopwatch _sw;
        /// <summary>
        /// Started by Start only if it is not already running; the background loop locks on it and
        /// restarts it each time it fires.
        /// </summary>
        protected readonly Stopwatch _watchDogTimer;
        private bool _allowPing = true;
        private bool _isCorrectDevice;
        protected readonly ModernCompiler _compiler;
        /// <summary>
        /// SendMethod restarts this stopwatch and raises _calcPing and _calcExecutionTime just
        /// before sending.
        /// </summary>
        protected readonly Stopwatch _swPing;
        protected bool _calcPing;
        protected bool _calcExecutionTime;
        private double _ping;
        private double _executionTime;
        /// <summary>
        /// Starting at 1 means the first Reset or Pause sets State to 2, so IsSameState stays false
        /// until LastState also becomes 2.
        /// </summary>
        protected byte _lastState = 1;
        private byte _state;
        private bool _isBusy;
        public const string PauseFlagStr = "PauseFlag";
        private bool _pauseFlag;
        private bool _isWorking = true;

        #endregion

        #region Properties

        /// <summary>
        /// While true, the background loop skips both the watchdog check and the ping and only
        /// sleeps.
        /// </summary>
        protected bool _isFirmwareLoading;

        public bool IsCorrectDevice
        {
            get { return _isCorrectDevice; }
            private set
            {
                _isCorrectDevice = value;
                OnPropertyChanged("IsCorrectDevice");
            }
        }

        /// <summary>
        /// The delegate is evaluated once, synchronously on the caller's thread; an exception from
        /// it reaches the caller and leaves IsCorrectDevice unchanged.
        /// </summary>
        public void SetDeviceCorrectness(Func<bool> func)
        {
            IsCorrectDevice = func();
        }

        public double Ping
        {
            get { return _ping; }
            set
            {
                _ping = value;
                OnPropertyChanged("Ping");
            }
        }

        public bool AllowPing
        {
            get { return _allowPing; }
            set
            {
                _allowPing = value;
                OnPropertyChanged("AllowPing");
            }
        }

        public double ExecutionTime
        {
            get { return _executionTime; }
            set
            {
                _executionTime = value;
                OnPropertyChanged("ExecutionTime");
            }
        }

        public byte LastState
        {
            get { return _lastState; }
            protected set { SetProperty(ref _lastState, value); }
        }

        public byte State
        {
            get { return _state; }
            protected set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public bool PauseFlag
        {
            get { return _pauseFlag; }
            set { SetProperty(ref _pauseFlag, value); }
        }

        public bool IsWorking
        {
            get => _isWorking;
            private set => _isWorking = value;
        }

        #endregion

        #region Events

        public event Action<byte[]> DataSend;

        private void CallDataSend(byte[] data)
        {
            Action<byte[]> handler = DataSend;
            handler?.Invoke(data);
        }

        #endregion

        #region Main

        public DirectConnectionBase(Action<byte[]> send, Action reset = null)
        {
            _sendData = send;
            _resetMoha = reset ?? (() => { });

            _compiler = new ModernCompiler();

            _sw = new Stopwatch();
            _watchDogTimer = new Stopwatch();
            _swPing = new Stopwatch();

            _bgWatchDog = new BackgroundWorker();
            _bgWatchDog.DoWork += BgDoWork;
            _bgWatchDog.RunWorkerAsync();
        }

        #endregion

        /// <summary>
        /// True only when not busy and LastState equals State with its high bit cleared.
        /// </summary>
        public bool IsStateSync()
        {
            return !IsBusy && IsSameState();
        }

        public bool IsSameState()
        {
            return LastState == GetRealASState(State);
        }

        /// <summary>
        /// Clears bit 7 so a flag in that bit does not affect the comparison: 0x85 becomes 0x05.
        /// </summary>
        protected byte GetRealASState(byte state)
        {
            return (byte)(state & 0x7F);
        }

        public virtual void Start(Player player)
        {
            _player = player;
            Reset();
            // A Repeat right after Start therefore passes null to Send.
            _lastObj = null;
            if (!_watchDogTimer.IsRunning)
            {
                _watchDogTimer.Start();
            }
        }

        public virtual void Reset()
        {
            // The byte cast wraps: LastState 255 gives State 0, while LastState 1 gives State 2.
            State = (byte)(LastState + 1);
            Send(new ResetProgramElement());
        }

        public virtual void Pause(bool on)
        {
            State = (byte)(LastState + 1);
            Send(new PauseElement() { On = on });
        }

        protected void Repeat()
        {
            Send(_lastObj);
        }

        /// <summary>
        /// Sends the three bytes 07 01 and 0 or 1 straight through SendData, so State is not
        /// advanced and the PauseFlag property is not changed.
        /// </summary>
        public void SetPauseFlag(bool on)
        {
            Log("PAUSE " + on);
            SendData(new byte[] { 0x07, 0x01, (byte)(on ? 1 : 0) });
        }

        /// <summary>
        /// Отправляет запрос с текущим методом
        /// </summary>
        protected void SendMethod(IEnumerable<byte> ar)
        {
            // Every method request starts with byte 0x03, followed by the caller's bytes.
            var result = new List<byte> { 0x03 };

            result.AddRange(ar);

            // Restarted immediately before the send so its elapsed time counts from this request.
            _swPing.Restart();
            _calcPing = true;
            _calcExecutionTime = true;

            SendData(result);
        }

        public void SendPing()
        {
            // A single 0x00 byte; unlike SendMethod it starts no timing.
            SendData(new byte[] { 0x00 });
        }

        /// <summary>
        /// Отправляет указанные данные во все периферии
        /// </summary>
        protected void SendData(IEnumerable<byte> ar)
        {
            // Materialized once so the transport and DataSend subscribers receive the same array;
            // if _sendData throws, DataSend is not raised.
            byte[] data = ar.ToArray();

            _sendData(data);
            CallDataSend(data);
        }

        #region Events

        public event Action<string> OnConnectionDeadlock;

        protected void ConnectionDeadlock(string message)
        {
            Action<string> handler = OnConnectionDeadlock;
            handler?.Invoke(message);
        }

        public event Action<string> OnLog;

        protected void Log(string message)
        {
            Action<string> handler = OnLog;
            handler?.Invoke("\t\t=>\t" + message);
        }

        #endregion

        #region Background process

        /// <summary>
        /// Polls every 50 ms until Dispose clears IsWorking, so the loop ends within about one
        /// sleep after that.
        /// </summary>
        protected virtual void BgDoWork(object sender, DoWorkEventArgs e)
        {
            var bgSW = Stopwatch.StartNew();
            while (IsWorking)
            {
                if (!_isFirmwareLoading)
                {
                    try
                    {
                        lock (_watchDogTimer)
                        {
                            // The stopwatch is restarted before the handlers run, so the next
                            // firing comes at least 20 seconds later even if the handlers are
                            // slow.
                            if (_watchDogTimer.ElapsedMilliseconds > 20000)
                            {
                                _watchDogTimer.Restart();
                                Log(" => RESET (Нет данных от дозатора больше 20 секунд. Переподключение только прямой периферии)");
                                ConnectionDeadlock("");
                                _resetMoha();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // раз в пять секунд (ниже условие)
                    if (bgSW.ElapsedMilliseconds > 5000)
                    {
                        bgSW.Restart();
                        // запрещает отправлять пинг, если проигрывается сценарий
                        var p = _player;
                        // A local copy of _player keeps a concurrent Start from swapping the
                        // player between the null check and the IsPlaying/IsPaused reads.
                        if (_allowPing)
                        {
                            // Pings when there is no player, the player is stopped, or it is
                            // paused; an exception from the ping is ignored so the loop keeps
                            // running.
                            if (p == null || (!p.IsPlaying || p.IsPaused))
                            {
                                try
                                {
                                    SendPing();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                Thread.Sleep(50);
            }
        }
        #endregion

        public virtual void Send(SeqObject obj)
        {
        }

        protected Player _player;
        protected SeqObject _lastObj;

        /// <summary>
        /// Only clears the flag that ends the background loop; the stopwatches and the delegates
        /// are left as they are.
        /// </summary>
        public virtual void Dispose()
        {
            IsWorking = false;
        }
    }
}
