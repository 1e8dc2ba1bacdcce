/*
 * Runs a configured method package on the instrument and then holds the scheduler for a set number
 * of minutes, reporting the remaining time as it goes. The constructor hooks engine start and stop
 * events and registers Work as the body of a single sync point named "Blowing". Work calls
 * RunMethod, which finds the package from Project and Method, loads its instrument XML into the
 * instrument and starts it. Work then polls once a second until Time minutes pass or the engine
 * asks to stop. The _processing flag is set by the engine events and cleared when Work ends, and
 * GetNextCycleStep reports it.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Scheduler.Tasks.Blowing
{
  public class BlowingTask : SchedulerTask
  {
    /// <summary>
    /// Set true when the engine starts; set false when it stops or when Work finishes, whichever
    /// way. GetNextCycleStep returns it as is.
    /// </summary>
    private bool _processing;
    public const string ID = "Welnovel.Panel.Scheduler.Tasks.BlowingTask";

    private string _method;
    public static string MethodPropertyName = "Method";
    private string _instrumentMethod;
    public static string InstrumentMethodPropertyName = "InstrumentMethod";
    private string _project;
    private readonly Stopwatch _stopWatch;

    public BlowingTask()
    {
      SubscribeEngine();
      _internalSyncPoints.Add(new SchedulerSyncPoint { Id = "{6c673eae-a2c8-4665-9690-7f24fffaaf0e}", Name = "Blowing", Work = Work, Icon = null });
      _stopWatch = new Stopwatch();
    }

    /// <summary>
    /// Returns false without waiting when no method package is found. Otherwise it returns true
    /// after the wait, whether the wait ran to Time or was cut short by a stop request.
    /// </summary>
    private bool? Work()
    {
      // Reset before Start so each run measures from zero, not from the end of a previous run.
      _stopWatch.Reset();
      _stopWatch.Start();

      if (RunMethod() == false)
      {
        _processing = false;
        return false;
      }

      // Checked once a second, so a stop request can take up to about a second to be noticed. With
      // Time = 1 the loop runs about 60 times.
      while (_stopWatch.Elapsed.TotalMinutes < Time && !Engine.StopPending)
      {
        TimeLeft = Time - _stopWatch.Elapsed.TotalMinutes;
        System.Threading.Thread.Sleep(1000);
      }

      // NaN marks that no countdown is running, matching the field's initial value.
      TimeLeft = double.NaN;
      _stopWatch.Stop();
      _processing = false;

      return true;
    }

    private bool RunMethod()
    {
      var manager = this.GetParent<SchedulerManager>();

      var analysisSampleInfo = new AnalysisSampleInfo { Project = Project, Method = Method };

      // The method file name comes from the Project and Method properties, through the selector
      // passed here.
      var method = MethodHelper.GetMethodFileName(analysisSampleInfo, (info) => info.Method);
      var methodPackage = MethodHelper.GetPackage(method);
      if (methodPackage == null)
      {
        return false;
      }

      // The method's instrument XML is applied before the start call, so the instrument runs with
      // these settings. The instrument must implement IMultipleStartInstrument, or the cast in the
      // start call throws InvalidCastException.
      manager.Instrument.SetModeXml(ModeType.Method, methodPackage.Chromatogram.InstrumentXml);

      ((IMultipleStartInstrument)manager.Instrument).RunMethod(0);
      return true;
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

    public override string Id { get { return ID; } }
    public override string Name { get { return Resources.BlowingTask_Name; } }

    public static string TimePropertyName = "Time";
    public static string TimeLeftPropertyName = "TimeLeft";

    private readonly ObservableCollection<SchedulerSyncPoint> _internalSyncPoints = new ObservableCollection<SchedulerSyncPoint>();
    /// <summary>
    /// In minutes, since Work compares it with Elapsed.TotalMinutes; the default is one minute.
    /// </summary>
    private double _time = 1;
    private double _timeLeft = double.NaN;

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
      // Removing the handlers before adding them keeps exactly one subscription per handler, so
      // repeated Initialize calls do not make each engine event fire twice.
      UnsubscribeEngine();
      SubscribeEngine();
    }

    public override SchedulerTask CreateInstance()
    {
      return new BlowingTask();
    }

    public override void Dispose()
    {
    }

    public string Method
    {
      get { return _method; }
      set { SetProperty(ref _method, value, MethodPropertyName); }
    }

    public string InstrumentMethod
    {
      get { return _instrumentMethod; }
      set { SetProperty(ref _instrumentMethod, value, InstrumentMethodPropertyName); }
    }

    public string Project
    {
      get
      {
        // Only null falls back to the default project; an empty string is returned as is.
        return _project ?? AnalysisSampleInfo.DefaultProject;
      }
      // The value is normalized before it is stored. A change is raised for ProjectShort as well,
      // because ProjectShort is computed from Project.
      set { SetProperty(ref _project, ProjectPathHelper.ToActualProjectPath(value), "Project", "ProjectShort"); }
    }

    public string ProjectShort
    {
      get
      {
        // Trailing backslashes are removed before the short name is taken.
        return string.IsNullOrEmpty(Project) ? null : ProjectManager.GetShortProjectName(Project.TrimEnd('\\'));
      }
      set
      {
        try
        {
          Project = string.IsNullOrEmpty(value) ? "" : ProjectManager.GetFullProjectName(value);
        }
        catch (System.Exception)
        {
          // Any failure to resolve the short name leaves Project empty instead of letting the
          // exception propagate.
          Project = string.Empty;
        }
      }
    }

    public double Time
    {
      get { return _time; }
      set { SetProperty(ref _time, value, TimePropertyName); }
    }

    public double TimeLeft
    {
      get { return _timeLeft; }
      set { SetProperty(ref _timeLeft, value, TimeLeftPropertyName); }
    }
  }
}
