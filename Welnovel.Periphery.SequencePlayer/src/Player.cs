/*
 * Plays a queue of SeqObject items on a BackgroundWorker thread. Init supplies a send callback and
 * a readiness test, and Play starts or resumes the worker. The worker dequeues one item each time
 * the readiness test returns true and passes it to the send callback. A PauseElement pauses the
 * worker instead of being sent, and a StopProgramElement ends the worker after it is sent. Shared
 * state is the queue (locked on itself), the BackgroundObject flags, the step counters (locked on
 * the player) and two events that let callers wait for a pause or a finish.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;

// ReSharper disable CheckNamespace
namespace Welnovel.Periphery.SequencePlayer
// ReSharper restore CheckNamespace
{
    public class Player : INotifyPropertyChanged
    {
        // Последние элементы, которые должны появиться на случай остановки
        public ProgramElement Command_MoveCarretUp { get; set; }
        /// <summary>
        /// Last carriage move sent with a non-negative position, or null. PauseSmart replays it
        /// after the cassette move on resume. It is cleared by InternalPlay and by any
        /// negative-position carriage move.
        /// </summary>
        public ProgramElement _lastCarretMove;
        /// <summary>
        /// Last cassette move sent. PauseSmart replays a carriage move only when this is set.
        /// </summary>
        public ProgramElement _lastCasseteMove;

        /// <summary>
        /// _count counts items dequeued since the worker started; it is set to 1 then and only
        /// grows. _maxCount caps it for single stepping, and 0 means no cap because _count never
        /// equals 0.
        /// </summary>
        private int _count;
        private int _maxCount;
        private Action<SeqObject> _send;
        private Func<bool> _getFree;
        private readonly Queue<SeqObject> _sequence = new Queue<SeqObject>();
        private readonly BackgroundWorker _bg = new BackgroundWorker();
        private readonly BackgroundObject _backgroundObject = new BackgroundObject();
        /// <summary>
        /// Manual-reset and initially set. The worker resets it while running unpaused and sets it
        /// while paused, and the completion handler sets it too. WaitPause therefore returns once
        /// the worker has reached a pause or ended.
        /// </summary>
        private EventWaitHandle PauseEvent { get; set; }
        private EventWaitHandle FinishEvent { get; set; }

        public Player()
        {
            _bg.DoWork += _bg_DoWork;
            _bg.RunWorkerCompleted += _bg_RunWorkerCompleted;
            PauseEvent = new EventWaitHandle(true, EventResetMode.ManualReset);
            FinishEvent = new EventWaitHandle(true, EventResetMode.ManualReset);
        }

        /// <summary>
        /// Runs after the worker exits. If Stop already set the state, it stays; otherwise
        /// leftover items mean Stop, an empty queue means Done.
        /// </summary>
        private void _bg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                lock (_sequence)
                {
                    if (State != PlayerState.Stop)
                        State = _sequence.Any() ? PlayerState.Stop : PlayerState.Done;

                    PauseEvent.Set();
                    FinishEvent.Set();
               }
            }
            finally
            {
                RaiseIsPlaying();
            }
        }

        /// <summary>
        /// Captured on the thread that creates the player and copied onto the worker thread, so
        /// formatting inside _send uses the same culture.
        /// </summary>
        private CultureInfo _cultureInfo = Thread.CurrentThread.CurrentCulture;

        private void _bg_DoWork(object sender, DoWorkEventArgs e)
        {
            var thread = Thread.CurrentThread;
            thread.CurrentCulture = _cultureInfo;
            thread.CurrentUICulture = _cultureInfo;
            
            SeqObject current = null;
            FinishEvent.Reset();
            while (_backgroundObject.Work)
            {
                // While paused, the worker keeps polling every 50 ms until Pause is cleared or
                // Work becomes false.
                if (_backgroundObject.Pause)
                {
                    PauseEvent.Set();
                    Thread.Sleep(50);
                }
                else
                {
                    PauseEvent.Reset();
                    lock (this)
                    {
                        // The single-step limit set by NextStep has been reached, so the loop goes
                        // round again without dispatching anything.
                        if (_maxCount == _count)
                            continue;
                    }
                    if (_getFree())
                    {
                        // An empty queue ends the worker, and the completion handler then sets
                        // Done. Items enqueued after that need another Play.
                        lock (_sequence)
                            if (_sequence.Any())
                                current = _sequence.Dequeue();
                            else
                                break;
                        lock (this)
                            _count++;
                        if (current is PauseElement)
                        {
                            _backgroundObject.Pause = true;
                            CallOnStageUpdated(1);
                        }
                        else
                        {
                            StoreLast(current);
                            _send(current);
                            if (current is StopProgramElement) // Остановка. Дальше ничего обрабатывать не нужно
                                return;
                        }
                    }

                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Reports the element's Stage and remembers the latest cassette and carriage moves. A
        /// carriage move with a negative position, such as the compiler's sensor Up (-1), clears
        /// the remembered carriage move, so PauseSmart replays none after it.
        /// </summary>
        private void StoreLast(SeqObject obj)
        {
            var pg = obj as ProgramElement;
            if (pg == null)
                return;
            CallOnStageUpdated(pg.Stage);
            switch (pg.Command)
            {
                case ASCommands.MoveCarret:
                    if (pg.GetPosition() < 0)
                        _lastCarretMove = null;
                    else 
                        _lastCarretMove = pg;
                    break;
                case ASCommands.MoveCassete:
                    _lastCasseteMove = pg;
                    break;

            }
        }

        public event Action<int> OnStageUpdated;

        private void CallOnStageUpdated(int stage)
        {
            Action<int> handler = OnStageUpdated;
            if (handler != null) handler(stage);
        }

        private PlayerState _state;
        public PlayerState State { get { return _state; }
            private set
            {
                _state = value;
                OnPropertyChanged("State");
            } }
        public const string IsPlayingStr = "IsPlaying";
        public bool IsPlaying { get { return _state == PlayerState.Play || _state == PlayerState.Pause; } }
        public bool IsPaused { get { return _state == PlayerState.Pause; } }
        public bool IsRunning { get { return _bg.IsBusy; } }

        private void RaiseIsPlaying()
        {
            OnPropertyChanged(IsPlayingStr);
        }

        /// <summary>
        /// Must run before Play because it moves the state out of None. Calling it again replaces
        /// the callbacks and resets the state to Init.
        /// </summary>
        public void Init(Action<SeqObject> send, Func<bool> getFree)
        {
            _send = send;
            _getFree = getFree;
            State = PlayerState.Init;
        }

        public void Play()
        {
            switch (State)
            {
                case PlayerState.None:
                    throw new Exception("Проигыватель не проинициализирован");
                case PlayerState.Init:
                case PlayerState.Pause:
                case PlayerState.Stop:
                case PlayerState.Done:
                    InternalPlay();
                    break;
            }
            RaiseIsPlaying();
        }

        private void InternalPlay()
        {
            _lastCarretMove = null;
            _lastCasseteMove = null;

            // A worker told to end by Stop(false) may still be in its loop; it ends before Work is
            // set again, so a new worker can start.
            if (!_backgroundObject.Work)
                WaitTrueFinish();
            _backgroundObject.Pause = false;
            _backgroundObject.Work = true;
            _maxCount = 0;
            // From Pause, the existing worker is still looping and simply resumes. A new worker
            // starts only from Init, Stop or Done, with the step counter restarted at 1.
            if (State == PlayerState.Init || State == PlayerState.Stop || State == PlayerState.Done)
            {
                _bg.RunWorkerAsync();
                _count = 1;
            }
            State = PlayerState.Play;
        }


        public void Pause()
        {
            State = PlayerState.Pause;
            _backgroundObject.Pause = true;
        }

        /// <summary>
        /// With waitHard, a carriage-up command, a PauseElement and the remembered cassette and
        /// carriage moves go to the front of the queue. The worker sends the carriage-up, stops at
        /// the PauseElement, and on resume restores the old position before the rest of the queue.
        /// Without waitHard, only the flag is set. With an empty queue, only the state changes.
        /// </summary>
        public void PauseSmart(bool waitHard)
        {
            lock (_sequence)
            {
                if (State == PlayerState.Pause)
                    return;
                State = PlayerState.Pause;
                if (!waitHard)
                {
                    _backgroundObject.Pause = true;
                    return;
                }
                if (!_sequence.Any())
                    return;
                var cmds = new List<SeqObject>();
                cmds.Add(Command_MoveCarretUp);
                cmds.Add(new PauseElement());
                // If the next queued item is itself a negative-position carriage move, both
                // remembered moves are dropped, so nothing is replayed.
                var next = _sequence.Peek() as ProgramElement;
                if (next != null && next.Command == ASCommands.MoveCarret && next.GetPosition() < 0)
                    _lastCasseteMove = _lastCarretMove = null;
                if (_lastCasseteMove != null)
                {
                    cmds.Add(_lastCasseteMove);
                    if (_lastCarretMove != null)
                        cmds.Add(_lastCarretMove);
                }
                Enqueue(cmds.ToArray(), false);
            }
            WaitPause(10000);
        }

        

        public void WaitPause(int timeOut = -1)
        {
            PauseEvent.WaitOne(timeOut);
        }

        /// <summary>
        /// Pauses, waits for the worker, then resumes with a cap of one more dispatch. For example,
        /// _count 5 gives _maxCount 6, so the worker spins after one item. From Stop or Done, a new
        /// worker starts with _count 1 and _maxCount 2. Holding the lock keeps the worker from
        /// testing the cap between InternalPlay's reset to 0 and the new cap.
        /// </summary>
        public void NextStep()
        {
            Pause();
            WaitPause();
            lock (this)
            {
                InternalPlay();
                _maxCount = _count + 1;
            }
        }

        public SeqObject[] GetSequence()
        {
            lock (_sequence)
                return _sequence.ToArray();
        }

        /// <summary>
        /// With waitHard during a run, the queue is replaced by one StopProgramElement that the
        /// worker sends before exiting, and the call waits up to 10 seconds for that. Without
        /// waitHard, Work is cleared and the worker leaves at its next loop check. Either way, the
        /// state ends as Stop with an empty queue.
        /// </summary>
        public void Stop(bool waitHard)
        {
            // Clearing pause first lets a paused worker reach the stop element or the Work check.
            _backgroundObject.Pause = false;
            if (waitHard && IsPlaying)
            {
                lock (_sequence)
                {
                    _sequence.Clear();
                    Enqueue(new StopProgramElement(), true);
                }
                WaitTrueFinish();
                _backgroundObject.Work = false;
            }
            if(!waitHard)
                _backgroundObject.Work = false;

            lock (_sequence)
            {
                State = PlayerState.Stop;
                _sequence.Clear();
            }
        }

        public bool WaitTrueFinish()
        {
            return FinishEvent.WaitOne(10000);
        }

        /// <summary>
        /// With inEnd false, the item goes to the front: the queue is copied, cleared, given the
        /// item, and the copy is re-appended. The nested call takes the same lock again, which
        /// Monitor allows on the same thread.
        /// </summary>
        public void Enqueue(SeqObject obj, bool inEnd = true)
        {
            lock (_sequence)
            {
                if (inEnd)
                    _sequence.Enqueue(obj);
                else
                {
                    var obs = _sequence.ToArray();
                    _sequence.Clear();
                    _sequence.Enqueue(obj);
                    Enqueue(obs, true);
                }
            }
        }

        public void ClearSequence()
        {
            lock (_sequence)
                _sequence.Clear();
        }


        /// <summary>
        /// Front insertion keeps the array's order ahead of the old items: a queue [A, B] plus [X,
        /// Y] gives [X, Y, A, B].
        /// </summary>
        public void Enqueue(SeqObject[] objs, bool inEnd = true)
        {
            lock (_sequence)
            {
                if (inEnd)
                    foreach (var obj in objs)
                        _sequence.Enqueue(obj);
                else
                {
                    var obs = _sequence.ToArray();
                    _sequence.Clear();
                    Enqueue(objs, true);
                    Enqueue(obs, true);
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
