/*
 * Gives visual controls one shared holder for the main task manager. The private constructor and
 * static readonly field allow only a single instance, and the TaskManager setter goes through the
 * base class SetProperty helper.
 */
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    /// <summary>
    /// Synglaton for passing main task manager into visual controls.
    /// </summary>
    internal class TaskManagerHelper : NotifyPropertyChanged
    {
        TaskManagerHelper()
        {
        }

        static readonly TaskManagerHelper _instance = new TaskManagerHelper();
        public static TaskManagerHelper Instance { get { return _instance; } }

        object _taskManager;
        /// <summary>
        /// Typed as object, so any task manager can be stored; it stays null until assigned.
        /// </summary>
        public object TaskManager
        {
            get { return _taskManager; }
            set { SetProperty(ref _taskManager, value); }
        }
    }
}
