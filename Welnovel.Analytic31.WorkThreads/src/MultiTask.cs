/*
 * Fixed-size pool of SingleTask workers, created once. Each Run hands the work to the first task
 * whose IsRunning is false. The pool listens to every task's PropertyChanged through weak events
 * and re-raises it as a FreeTaskCount change, so bound views refresh as tasks start and finish.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Welnovel.Analytic31.WorkThreads
{
    public class MultiTask : IWeakEventListener, INotifyPropertyChanged
    {
        private readonly SingleTask[] _singleTasks;

        public int FreeTaskCount
        {
            // Counted afresh on each read, so the value can change between reading it and calling
            // Run.
            get { return _singleTasks.Count(a => !a.IsRunning); }
        }

        public MultiTask(int count)
        {
            _singleTasks = new SingleTask[count];
            Init();
        }

        private void Init()
        {
            for (int i = 0; i < _singleTasks.Length; i++)
            {
                var singleTask = new SingleTask("№" + i);
                // An empty property name subscribes to every property change of the task, not only
                // IsRunning.
                PropertyChangedEventManager.AddListener(singleTask, this, String.Empty);
                _singleTasks[i] = singleTask;
            }
        }

        /// <summary>
        /// The shorter overloads pass a null parameter and null for each callback they omit.
        /// timeOut defaults to long.MaxValue, which starts no watchdog thread.
        /// </summary>
        public SingleTask Run(Action<object> action, long timeOut = long.MaxValue)
        {
            return Run(null, action, null, null, timeOut);
        }

        public SingleTask Run(Action<object> action, Action<object> actionCompleted, long timeOut = long.MaxValue)
        {
            return Run(null, action, actionCompleted, null, timeOut);
        }

        public SingleTask Run(Action<object> action, SingleTask.AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            return Run(null, action, null, aborted, timeOut);
        }

        public SingleTask Run(Action<object> action, Action<object> actionCompleted, SingleTask.AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            return Run(null, action, actionCompleted, aborted, timeOut);
        }

        public SingleTask Run(object param, Action<object> action, Action<object> actionCompleted, SingleTask.AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            var singleTask = GetFreeTask();
            // Polls without pausing until a task is free. With a count of 0 no task exists, so
            // this loop does not end.
            while (singleTask == null)
            {
                singleTask = GetFreeTask();
            }

            singleTask.Run(param, action, actionCompleted, aborted, timeOut);
            return singleTask;
        }

        private SingleTask GetFreeTask()
        {
            return _singleTasks.FirstOrDefault(a => !a.IsRunning);
        }

        /// <summary>
        /// Returning true tells the weak event manager the event was handled. The sender and
        /// property name are not used.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            OnPropertyChanged("FreeTaskCount");
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
