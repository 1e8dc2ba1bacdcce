/*
 * Waits TimeToWait minutes from the moment the step starts, publishing the remaining minutes in
 * CurrentTime on each poll. Interrupt or a stop ends the wait early.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class TimeWaitEvent : ServiceOperationEvent, IInterruptibleEvent
    {
        private readonly Stopwatch _stopWatch = new Stopwatch();
        private bool _isInterrupted;
        private double _timeToWait;
        private double _currentTime = double.NaN;
        public override string Description
        {
            get { return Properties.Resources.TimeWaitEvent_Description; }
        }

        protected override void DoWork()
        {
            _isInterrupted = false;
            // Resetting before Start makes a repeated run measure from zero instead of adding to
            // the earlier elapsed time.
            _stopWatch.Reset();
            _stopWatch.Start();
        }

        protected override bool IsFinished()
        {
            CurrentTime = TimeToWait - _stopWatch.Elapsed.TotalMinutes;
            // Example: with TimeToWait 2 and 0.5 minutes elapsed, CurrentTime is 1.5 and the wait
            // continues. After 2.1 minutes the result is -0.1, which the setter turns into NaN,
            // and NaN counts as finished.
            return _isInterrupted || CurrentTime <= 0 || double.IsNaN(CurrentTime);
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new TimeWaitEvent();
        }

        [XmlIgnore]
        public double CurrentTime
        {
            get { return _currentTime; }
            set
            {
                if(value < 0)
                    value = double.NaN;
                SetProperty(ref _currentTime, value);
            }
        }

        public double TimeToWait
        {
            get { return _timeToWait; }
            set { SetProperty(ref _timeToWait, value); }
        }

        public void Interrupt()
        {
            _isInterrupted = true;
        }
    }
}
