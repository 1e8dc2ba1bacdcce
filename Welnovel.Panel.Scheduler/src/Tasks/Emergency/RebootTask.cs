/*
 * When its single "Reboot" sync point runs, performs up to three restarts chosen by flags: the
 * instrument, the operating system and the touch unit, in that order. A step is skipped when its
 * flag is off. The instrument and touch steps are also skipped when the manager's instrument lacks
 * the needed interface. Engine start and stop events drive the _processing flag that
 * GetNextCycleStep reports.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Emergency
{
  public class RebootTask : SchedulerTask
  {
    /// <summary>
    /// True from engine start until the engine stops or Work finishes.
    /// </summary>
    private bool _processing;

    public RebootTask()
    {
      // Handlers are attached only here; Initialize leaves them as they are.
      SubscribeEngine();
      _internalSyncPoints.Add(new SchedulerSyncPoint { Id = "{766732BA-C455-4477-9B91-90B1C3809DFC}", Name = "Reboot", Work = Work, Icon = null });
    }

    /// <summary>
    /// Always returns true and clears _processing, whichever steps ran or were skipped.
    /// </summary>
    private bool? Work()
    {
      var manager = this.GetParent<SchedulerManager>();

      if (RebootInstrument)
      {
        var rebootSupport = manager.Instrument as IRebootSupport;
        if (rebootSupport != null)
        {
          // The instrument is sent to cooling and given three seconds before the reboot command.
          manager.Instrument?.Cooling();

          Thread.Sleep(3000);

          rebootSupport.Reboot();
          
          Thread.Sleep(3000); //Подождем перезагрузки
        }
      }

      if (RebootOs)
      {
        // The manager is stopped before the restart is launched. For shutdown, /f closes running
        // applications without asking, /r restarts and /t 0 removes the delay.
        manager.Stop();
        Process.Start("shutdown", "/f /r /t 0");
      }

      if (RebootTouch)
      {
        var updater = manager.Instrument as IMalinaUpdater;
        // Both the interface and IsMalinaExists must hold; otherwise the touch reboot is skipped
        // silently.
        if (updater != null && updater.IsMalinaExists)
        {
          updater.RebootTouch();
        }
      }

      _processing = false;
      return true;
    }


    public override string Id { get { return "RebootTask"; } }
    public override string Name { get { return Resources.RebootTask_Name; } }

    private readonly ObservableCollection<SchedulerSyncPoint> _internalSyncPoints = new ObservableCollection<SchedulerSyncPoint>();

    protected override ObservableCollection<SchedulerSyncPoint> InternalSyncPoints
    {
      get { return _internalSyncPoints; }
    }


    public override bool GetNextCycleStep()
    {
      return _processing;
    }

    public override void PrepareToNextAnalysis(SchedulerEvent @event)
    {
    }

    public override void Initialize()
    {
    }

    public override SchedulerTask CreateInstance()
    {
      return new RebootTask();
    }

    public override void Dispose()
    {
    }


    private void SubscribeEngine()
    {
      Engine.OnStart += EngineStarted;
      Engine.OnStop += EngineStopped;
    }

    private void UnsubscribeEngine()
    {
      Engine.OnStart -= EngineStarted;
      Engine.OnStop -= EngineStopped;
    }

    private void EngineStopped(SchedulerTaskEngine obj)
    {
      _processing = false;
    }

    private void EngineStarted(SchedulerTaskEngine obj)
    {
      _processing = true;
    }

    public const string RebootOsPropertyName = "RebootOs";
    private bool _rebootOs;

    public bool RebootOs
    {
      get { return _rebootOs; }
      set { SetProperty(ref _rebootOs, value, RebootOsPropertyName); }
    }

    public const string RebootTouchPropertyName = "RebootTouch";
    private bool _rebootTouch;

    public bool RebootTouch
    {
      get { return _rebootTouch; }
      set { SetProperty(ref _rebootTouch, value, RebootTouchPropertyName); }
    }

    public const string RebootInstrumentPropertyName = "RebootInstrument";
    private bool _rebootInstrument;

    public bool RebootInstrument
    {
      get { return _rebootInstrument; }
      set { SetProperty(ref _rebootInstrument, value, RebootInstrumentPropertyName); }
    }
  }
}
