/*
 * Waits until the instrument's first stage slot, Stage[0], equals the configured Stage, or until
 * Interrupt is called or the operation is stopped. DoWork only clears the interrupt flag, so an
 * Interrupt from an earlier run does not skip this one.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class StageWaitEvent : ServiceOperationEvent, IInterruptibleEvent
    {
        private bool _isInterrupted;

        private InstrumentStage _stage;

        public override string Description
        {
            get { return Properties.Resources.StageWaitEvent_Description; }
        }

        protected override void DoWork()
        {
            _isInterrupted = false;
        }

        protected override bool IsFinished()
        {
            // Instrument must implement IMultipleStartInstrument; otherwise the cast throws on the
            // first poll.
            return _isInterrupted || ((IMultipleStartInstrument)Instrument).Stage[0] == Stage;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new StageWaitEvent();
        }

        public InstrumentStage Stage
        {
            get { return _stage; }
            set { SetProperty(ref _stage, value); }
        }

        public void Interrupt()
        {
            _isInterrupted = true;
        }
    }
}
