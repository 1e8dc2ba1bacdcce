using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    /// <summary>
    /// A message gathered while a calculation runs (shown by the events view).
    /// </summary>
    public class CalculationEvent
    {
        public CalculationEvent(CalculationEventType type, string text, Exception exception = null)
        {
            Type = type;
            Text = text;
            Exception = exception;
            Time = DateTime.Now;
        }

        public CalculationEventType Type { get; private set; }

        public string Text { get; private set; }

        public Exception Exception { get; private set; }

        public DateTime Time { get; private set; }

        public override string ToString()
        {
            return Exception == null ? Text : Text + Environment.NewLine + Exception.Message;
        }
    }

    /// <summary>
    /// Carries one CalculationEvent; a null event means the events were cleared.
    /// </summary>
    public class CalculationEventArgs : EventArgs
    {
        public CalculationEventArgs(CalculationEvent calculationEvent)
        {
            CalculationEvent = calculationEvent;
        }

        public CalculationEvent CalculationEvent { get; private set; }
    }
}
