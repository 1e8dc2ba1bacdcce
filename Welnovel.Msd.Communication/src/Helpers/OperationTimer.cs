/*
 * Measures a block of code inside a using statement. The constructor forces a full garbage
 * collection and starts a stopwatch. Dispose then sends the elapsed time, the count of
 * generation-0 collections since the start and the label to the output delegate.
 */
using System;
using System.Diagnostics;

namespace Welnovel.Msd.Communication.Helpers
{
    public class OperationTimer : IDisposable
    {
        private readonly Stopwatch _startTime;
        private readonly int _garbageCollectionCount;   
        private readonly Action<string> _output;
        private readonly string _label;

        public OperationTimer(Action<string> output, string label = null)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            _output = output;
            _label = label;            
            _garbageCollectionCount = GC.CollectionCount(0);
            _startTime = Stopwatch.StartNew();
        }

        void IDisposable.Dispose()
        {
            _output(string.Format("{0} (GCs={1}) {2}", _startTime.Elapsed, GC.CollectionCount(0) - _garbageCollectionCount, _label));
        }
    }
}
