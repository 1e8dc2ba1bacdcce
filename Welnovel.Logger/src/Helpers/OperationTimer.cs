using System;
using System.Diagnostics;

namespace Welnovel.Logger.Helpers
{
    /// <summary>Class|structure, which writes to the log time of operations (automatically called after exiting brackets USING in the time of issuing)</summary>
    public class OperationTimer : IDisposable
    {
        /// <summary>Default Display</summary>
        private static Action<string> _defaultOutput = Console.WriteLine;

        /// <summary>Timer execution operation</summary>
        private readonly Stopwatch _startTime;
        /// <summary>Number of cycles through the garbage at the time of the measurement of the operation</summary>
        private readonly int _garbageCollectionCount;
        /// <summary>Procedure to print message</summary>
        private readonly Action<string> _output;
        /// <summary>The text label recording</summary>
        private readonly string _label;

        /// <summary>Procedure to print the default message</summary>
        /// <remarks>
        /// The procedure to check the consistency with the delegate (Action&lt;string&gt;),
        /// as well as with the signature (void Method (string message));
        /// </remarks>
        public static Action<string> DefaultOutput
        {
            get { return _defaultOutput; }
            set { _defaultOutput = value; }
        }

        /// <summary>Release managed and unmanaged resources (automatically called after exiting brackets USING in my time of issuing)</summary>
        void IDisposable.Dispose()
        {
            // Reports elapsed time and the number of generation-0 collections during the
            // operation, then the label.
            _output(string.Format("{0} (GCs={1}) {2}", _startTime.Elapsed, GC.CollectionCount(0) - _garbageCollectionCount, _label));
        }

        /// <summary>Create and run the timer</summary>
        /// <param name="output"></param>
        /// <param name="label"></param>
        public OperationTimer(Action<string> output = null, string label = null)
        {
            // The default output is read at construction, so changing it later does not affect
            // existing timers.
            _output = output ?? DefaultOutput;
            _label = label;
            // Forcing a full collection and finalization before starting keeps earlier garbage
            // from inflating the measured time and GC count.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            _garbageCollectionCount = GC.CollectionCount(0);
            _startTime = Stopwatch.StartNew();
        }
        /// <summary>Create and run the timer</summary>
        /// <param name="label"></param>
        public OperationTimer(string label)
            : this(null, label)
        {
        }
    }
}
