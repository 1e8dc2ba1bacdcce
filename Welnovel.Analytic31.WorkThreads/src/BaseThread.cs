/*
 * Base for worker classes that run ProcessThread on a new low-priority background thread for each
 * Run call and publish whether it is running through IsRunning. IsRunning turns true on the
 * caller's thread before the new thread exists, and turns false in a finally on that thread when
 * ProcessThread ends, so other classes poll it to wait for completion.
 */
using System.ComponentModel;
using System.Threading;

namespace Welnovel.Analytic31.WorkThreads
{
    public abstract class BaseThread : INotifyPropertyChanged
    {
        private int _countBroken;
        private readonly string _name;
        private Thread _thread;
        private bool _isRunning;

        public bool IsRunning
        {
            get { return _isRunning; }
            private set
            {
                _isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        protected BaseThread(string name)
        {
            _name = name ?? string.Empty;
        }

        protected void Run(object parameter = null)
        {
            // Set before Start, so a caller checking IsRunning right after Run never sees false
            // from a thread that has not begun.
            IsRunning = true;
            _thread = new Thread(ThreadProcedure)
            {
                IsBackground = true,
                Priority = ThreadPriority.Lowest,
                Name = string.Format("{0} ({1})", _name, _countBroken)
            };

            // Both cultures of the new thread take the caller's CurrentCulture, so formatting
            // inside ProcessThread matches the starting thread.
            _thread.CurrentCulture = _thread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            _thread.Start(parameter);
        }

        private void ThreadProcedure(object parameter)
        {
            // A ThreadInterruptedException ends the thread quietly. Any other exception leaves the
            // thread procedure after the finally has cleared IsRunning.
            try
            {
                ProcessThread(parameter);
            }
            catch (ThreadInterruptedException)
            {
                // Прерывание потока
                return;
            }
            finally
            {
                IsRunning = false;
            }
        }

        protected abstract void ProcessThread(object parameter);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
