/*
 * Pauses the operation until something outside sets IsWaiting back to false, or until the
 * operation is stopped. DoWork raises the flag, and the base polling loop waits for it to drop.
 */
namespace Welnovel.Panel.ServiceOperations
{
    public class WaitUserActivityEvent : ServiceOperationEvent
    {
        private bool _isWaiting;

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { SetProperty(ref _isWaiting, value); }
        }

        public override string Description
        {
            get { return Properties.Resources.WaitUserActivityEvent_Description; }
        }

        protected override void DoWork()
        {
            IsWaiting = true;
        }

        protected override bool IsFinished()
        {
            return !IsWaiting;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new WaitUserActivityEvent();
        }
    }
}
