/*
 * Waits until the chosen parameter value is within ComparisionTolerance of Value, or until
 * Interrupt or a stop. DoWork resolves the parameter once per run and clears the interrupt flag;
 * IsFinished then re-reads the value on each poll.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class WaitValueEvent : ParamDependentEvent, IInterruptibleEvent
    {
        private Param _param;

        private const double ComparisionTolerance = .5;

        private bool _isInterrupted;
        private double _value;

        public override string Description
        {
            get { return Properties.Resources.WaitValueEvent_Description; }
        }

        protected override void DoWork()
        {
            _isInterrupted = false;
            _param = Instrument.Params[ParamId.ToId()];
        }

        protected override bool IsFinished()
        {
            try
            {
                // Example: with Value 100, a reading of 100.4 finishes the step and 100.6 keeps it
                // waiting. A missing parameter or a null Measured keeps it waiting, even when
                // ParamType selects Assigned.
                return _isInterrupted || _param != null && _param.Measured != null && Math.Abs(_param.GetValue<double>(param => ParamType == ParamType.Measured ? param.Measured : param.Assigned) - Value) <= ComparisionTolerance;
            }
            catch (Exception)
            {
                // A read that throws counts as not finished, so polling continues.
                return false;
            }
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new WaitValueEvent();
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public void Interrupt()
        {
            _isInterrupted = true;
        }
    }
}
