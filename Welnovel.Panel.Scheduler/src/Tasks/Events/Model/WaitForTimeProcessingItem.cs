/*
 * Pauses processing for WaitTime minutes, sleeping in one-second steps and publishing the
 * remaining minutes in LeftTime. Interrupt ends the wait early with an error result.
 */
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
  public class WaitForTimeProcessingItem : ProcessingItem, IInterruptibleProcessingItem
  {
    private bool _interrupted;

    public override string Id { get { return "WaitForTimeProcessingItem"; } }
    public override string Name { get { return Resources.WaitForTimeProcessingItem_Name; } }

    public const string WaitTimePropertyName = "WaitTime";
    private double _waitTime;
    public const string LeftTimePropertyName = "LeftTime";
    private double _leftTime = double.NaN;

    public double WaitTime
    {
      get { return _waitTime; }
      set { SetProperty(ref _waitTime, value, WaitTimePropertyName); }
    }

    /// <summary>
    /// Not serialized, since it only reflects a wait in progress; it is NaN when no wait is
    /// running.
    /// </summary>
    [XmlIgnore]
    public double LeftTime
    {
      get { return _leftTime; }
      set { SetProperty(ref _leftTime, value, LeftTimePropertyName); }
    }

    protected override ProcessingResult DoWork()
    {
      // Cleared on entry so that an interrupt left from a previous run does not end this one.
      _interrupted = false;

      var sw = new Stopwatch();
      sw.Start();
      // With WaitTime 0.5 the loop runs about 30 times, while zero or a negative value skips it
      // and succeeds at once. The interrupt flag is seen only between one-second sleeps.
      while (sw.Elapsed.TotalMinutes < WaitTime && !_interrupted)
      {
        Thread.Sleep(1000);
        LeftTime = WaitTime - sw.Elapsed.TotalMinutes;
      }

      LeftTime = double.NaN;

      if (_interrupted)
      {
        return new ProcessingResult(this, ProcessingStatus.Error, "Ожидание прервано");
      }

      return new ProcessingResult(this, ProcessingStatus.Succided, string.Format("Ожидание {0}мин. прошло успешно", WaitTime));
    }

    public override ProcessingItem CreateInstance()
    {
      return new WaitForTimeProcessingItem();
    }

    public void Interrupt()
    {
      _interrupted = true;
    }
  }
}
