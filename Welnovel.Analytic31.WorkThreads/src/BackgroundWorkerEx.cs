/*
 * Runs a caller-supplied DoWork delegate on one long-lived thread, one pass per RunWorkerAsync
 * call, and reports busy state and progress through PropertyChanged. Two manual-reset handles link
 * the threads: _bgWork wakes the loop for a pass, and _bgIsFree is clear while a pass runs, so
 * Cancel and Dispose can wait on it. RunWorkerAsync first cancels and waits for any running pass,
 * then stores the parameter, sets _bgWork, and starts the thread on its first call. Dispose
 * cancels, raises _isExit and wakes the loop so that it ends.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Welnovel.Analytic31.WorkThreads
{
    public class BackgroundWorkerEx : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region | Fields |

        /// <summary>
        /// Set while no pass runs. It starts set, so Cancel returns at once before any work has
        /// run.
        /// </summary>
        private readonly ManualResetEvent _bgIsFree;
        private readonly EventWaitHandle _bgWork;

        private object _parameter;

        /// <summary>
        /// The loop reads this after it wakes. Once it is true, the next wake-up ends the thread
        /// instead of running DoWork.
        /// </summary>
        private bool _isExit;

        private readonly Thread _thread;

        #endregion

        #region | Events |

        public event PropertyChangedEventHandler PropertyChanged;

        public Action ThreadStarted;

        /// <summary>
        /// Receives the parameter from RunWorkerAsync and a function that returns true while a
        /// Cancel is waiting. The work polls that function and returns early to honour a cancel.
        /// </summary>
        public Action<object, Func<bool>> DoWork;

        #endregion

        #region | Constructor |

        public BackgroundWorkerEx()
        {
            _bgIsFree = new ManualResetEvent(true);
            _bgWork = new EventWaitHandle(true, EventResetMode.ManualReset);

            // The thread is created here but started only by the first RunWorkerAsync, so
            // IsBackground can be set before it starts.
            _thread = new Thread(ThreadWork) { Priority = ThreadPriority.Highest };
        }
        #endregion

        #region | Properties |

        public bool IsBackground
        {
            get { return _thread.IsBackground; }
            set { _thread.IsBackground = value; }
        }

        #endregion

        #region | Methods |

        private void ThreadWork(object parameter)
        {
            OnThreadStarted();

            // Each pass runs DoWork once; the handle is reset at the start of each pass so the loop
            // blocks until the next RunWorkerAsync or Dispose sets it.
            while (_bgWork.WaitOne())
            {
                try
                {
                    // These resets use the same lock RunWorkerAsync holds to store the parameter
                    // and call Set. A Set that lands before this point is absorbed by this pass,
                    // which then reads the newest parameter.
                    lock (this)
                    {
                        _bgWork.Reset();
                        _bgIsFree.Reset();
                    }

                    if (_isExit) break;

                    OnWork(_parameter);
                    lock (this)
                        IsCalculated = false;
                }
                catch (Exception ex)
                {
                    // Exceptions from DoWork go to the Exception event, and the loop goes back to
                    // waiting for the next call.
                    OnException(ex);
                }
                finally
                {
                    // Runs after every pass, including the exit pass, so a Cancel or Dispose
                    // blocked on this handle is released.
                    _bgIsFree.Set();
                }
            }
        }

        private bool _isStarted;
        public void RunWorkerAsync(object param)
        {
            // Raises the cancel flag and blocks until any running pass returns, so the old pass
            // finishes before its parameter is replaced.
            Cancel();
            lock (this)
            {
                IsCalculated = true;
                _parameter = param;
                _bgWork.Set();
                // A thread can be started only once, hence the flag.
                if (!_isStarted)
                {
                    _thread.Start();
                    _isStarted = true;
                }
            }
        }

        private bool _isCancel;
        public void Cancel()
        {
            _isCancel = true;
            // Blocks the caller until the current DoWork pass returns. If DoWork never checks its
            // cancel function, this waits for the whole pass.
            _bgIsFree.WaitOne();
            _isCancel = false;
        }

        private void OnThreadStarted()
        {
            Action handler = ThreadStarted;
            if (handler != null) handler();
        }

        private void OnWork(object param)
        {
            Action<object, Func<bool>> handler = DoWork;
            if (handler != null)
                handler(param, () => _isCancel);
        }


        public event Action<Exception> Exception;

        private void OnException(Exception ex)
        {
            if (Exception != null)
                Exception(ex);
        }

        #endregion

        private bool _isCalculated;

        /// <summary>
        /// True from RunWorkerAsync until that pass's DoWork returns.
        /// </summary>
        public bool IsCalculated
        {
            get { return _isCalculated; }
            set
            {
                _isCalculated = value;
                OnPropertyChanged("IsCalculated");
            }
        }

        #region | Progress shown for the work (Analytic31View's import) |

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // A non-null title shows the progress, and HideProgress sets it to null to hide
                // it.
                IsProgressVisible = value != null;
                OnPropertyChanged("Title");
                OnPropertyChanged("IsProgressVisible");
            }
        }

        public int Progress { get; private set; }

        public string ProgressText { get; private set; }

        public bool IsProgressVisible { get; private set; }

        /// <summary>
        /// Only stores the values and raises PropertyChanged on the calling thread. There is no
        /// range check on progress.
        /// </summary>
        public void ReportProgress(int progress, string text)
        {
            Progress = progress;
            ProgressText = text;
            OnPropertyChanged("Progress");
            OnPropertyChanged("ProgressText");
        }

        /// <summary>The work ended well: the progress shows it complete and is then hidden.</summary>
        public void DoneWork()
        {
            // For example, Progress becomes 100 with null text, then Title null raises
            // IsProgressVisible as false.
            ReportProgress(100, null);
            HideProgress();
        }

        public void HideProgress()
        {
            Title = null;
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Waits for a running pass first. Then the flag and Set wake the loop, which resets
            // the handles, sees _isExit and breaks.
            Cancel();
            _isExit = true;
            _bgWork.Set();
        }
    }
}
