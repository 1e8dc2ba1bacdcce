/*
 * Measures the time and the generation-0 collections between construction and Dispose, and writes
 * them with the label to an output callback.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Для отслеживания длительности операций.</summary>
  public class OperationTimer : IDisposable {

    private readonly Stopwatch _startTime;

    private readonly int _garbageCollectionCount;

    private readonly Action<string> _output;
    
    private readonly string _label;

    public OperationTimer(Action<string> output, string label = null) {
      // Collecting twice, with a wait for finalizers in between, clears garbage left from earlier
      // work, so its collections are not counted against the timed operation.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();
      _output = output;
      _label = label;
      _garbageCollectionCount = GC.CollectionCount(0);
      _startTime = Stopwatch.StartNew();
    }

    void IDisposable.Dispose() {
      //output
      _output(String.Format("{0} (GCs={1}) {2}", _startTime.Elapsed, GC.CollectionCount(0) - _garbageCollectionCount, _label));
    }

  }

}
