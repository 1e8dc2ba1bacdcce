/*
 * A sync point carries its name, id, icon, line link and waiting time, plus a Work delegate run in
 * its context. Its Status changes only through Start, Finish and Reset. Start sets Synchronizing,
 * raises Started, and sets Processing only after the handlers return; Finish sets Finished and
 * raises Finished; Reset returns the point to Waiting.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Синхронизационная точка.
    /// </summary>
    [Serializable]
    public class SchedulerSyncPoint : SchedulerElement
    {
        private string _name;
        /// <summary>
        /// Defaults to a random 32-digit id; saved configurations replace it through the setter.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");
        private string _icon;
        private SchedulerSyncLine _syncLine;
        private string _syncLineId;
        private SchedulerSyncPointStatus _status;
        private double _waitingTime;
        /// <summary>
        /// Property name reported when Icon changes; changing this field changes the name that
        /// listeners receive.
        /// </summary>
        public string IconPropertyName = "Icon";
        
        /// <summary>
        /// Имя.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Id синхронизационной точки.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }

        }

        /// <summary>
        /// Иконка.
        /// </summary>
        public string Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value, IconPropertyName); }
        }

        public event Action<SchedulerSyncPoint> Finished;

        /// <summary>
        /// The handler is copied first, so an unsubscribe between the null check and the call
        /// cannot lead to a call through null.
        /// </summary>
        protected virtual void RaiseFinished()
        {
            var handler = Finished;
            if (handler != null)
            {
                handler(this);
            }
        }

        public event Action<SchedulerSyncPoint,bool> Started;

        protected virtual void RaiseStarted(bool isMissing)
        {
            var handler = Started;
            if (handler != null)
            {
                handler(this, isMissing);
            }
        }

        /// <summary>
        /// Ссылка на линию выравнивания.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public SchedulerSyncLine SyncLine
        {
            get { return _syncLine; }
            set { SetProperty(ref _syncLine, value); }
        }


        [Browsable(false)]
        public string SyncLineId
        {
            get { return _syncLineId; }
            set { SetProperty(ref _syncLineId, value); }
        }

        public SchedulerSyncPointStatus Status
        {
            get { return _status; }
            private set { SetProperty(ref _status, value); }
        }

        internal void Finish()
        {
            Status = SchedulerSyncPointStatus.Finished;
            RaiseFinished();
        }

        /// <summary>
        /// Started handlers run on this thread. With a SchedulerSyncLine attached, the call blocks
        /// until the line's round completes (this part is skipped when isMissing is true) and the
        /// waiting time passes, so Processing is set only after that.
        /// </summary>
        internal void Start(bool isMissing)
        {
            Status = SchedulerSyncPointStatus.Synchronizing;
            RaiseStarted(isMissing);
            Status = SchedulerSyncPointStatus.Processing;
        }

        internal void Reset()
        {
            Status = SchedulerSyncPointStatus.Waiting;
        }

        /// <summary>
        /// By default the work reports true at once; the Work setter raises no change notification.
        /// </summary>
        private Func<bool?> _work = () => true;

        /// <summary>
        /// Задача которая выполняется в контексте синхронизационной точки.
        /// </summary>
        public Func<bool?> Work
        {
            get { return _work; }
            set { _work = value; }
        }

        public string WaitingTimePropertyName = "WaitingTime";

        /// <summary>
        /// Ожидание после отработанной синхронизационной точки, в мс.
        /// </summary>
        public double WaitingTime
        {
            // SchedulerSyncLine pauses only when this is at least double.Epsilon, so zero or
            // negative values skip the pause.
            get { return _waitingTime; }
            set { SetProperty(ref _waitingTime, value, WaitingTimePropertyName); }
        }
    }
}
