/*
 * Decides what the scheduler does after vacuum diagnostics, looking only at results produced by
 * TestVacuumProcessingItem. Its own DoWork does nothing but succeed; the decision is made in
 * Summarize, which returns true to let the plan go on and false when the diagnostics step is
 * restarted. In Automatic mode a failure is handled by AutomaticSummarizingAction without asking
 * anyone. In Manual mode a dialog is posted to the UI thread, and the calling thread blocks on
 * _confirmEvent until the user picks continue, repeat or stop.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
  public class TestVacuumSummarizingProcessingItem : ProcessingItem, ISummarizingProcessingItem
  {
    public TestVacuumSummarizingProcessingItem()
    {
    }

    public override string Id { get { return "TestVacuumSummarizingProcessingItem"; } }
    public override string Name { get { return Resources.TestVacuumSummarizingProcessingItem_Name; } }

    public const string ResultCommentPropertyName = "ResultComment";
    private string _resultComment;

    public string ResultComment
    {
      get { return _resultComment; }
      set { SetProperty(ref _resultComment, value, ResultCommentPropertyName); }
    }

    public const string WorkModePropertyName = "WorkMode";
    private TestVacuumSummarizingWorkMode _workMode;

    public TestVacuumSummarizingWorkMode WorkMode
    {
      get { return _workMode; }
      set { SetProperty(ref _workMode, value, WorkModePropertyName); }
    }


    public const string AutomaticSummarizingActionPropertyName = "AutomaticSummarizingAction";
    private AutomaticSummarizingAction _automaticSummarizingAction;

    public AutomaticSummarizingAction AutomaticSummarizingAction
    {
      get { return _automaticSummarizingAction; }
      set { SetProperty(ref _automaticSummarizingAction, value, AutomaticSummarizingActionPropertyName); }
    }

    protected override ProcessingResult DoWork()
    {
      return new ProcessingResult(this, ProcessingStatus.Succided, "");
    }

    public override ProcessingItem CreateInstance()
    {
      return new TestVacuumSummarizingProcessingItem();
    }

    /// <summary>
    /// Starts unsignalled. Summarize resets it before posting each dialog, and the dialog's
    /// callback sets it after the choice is applied.
    /// </summary>
    private readonly ManualResetEvent _confirmEvent = new ManualResetEvent(false);

    public bool Summarize(ProcessingResults processingResults, SchedulerManager manager, SchedulerTask task)
    {
      // With no vacuum results there is nothing to judge, so the plan continues.
      var diagnosticsResults = processingResults.Where(r => r.ProcessingItem is TestVacuumProcessingItem).ToArray();
      if (diagnosticsResults.Length == 0)
      {
        return true;
      }
      
      switch (WorkMode)
      {
        case TestVacuumSummarizingWorkMode.Automatic:
          
          if (diagnosticsResults.All(r => r.Status == ProcessingStatus.Succided))
          {
            return true; //норма
          }

          switch (AutomaticSummarizingAction)
          {
            case AutomaticSummarizingAction.Ignore: 
              return true;
            case AutomaticSummarizingAction.SkipAnalysis:

              // Marks as Missed the analysis tasks that directly follow this task in the current
              // event, stopping at the first task that is not an AnalysisTask. For tasks [this,
              // A1, A2, X, A3], A1 and A2 are marked and A3 is not. If task is not in the list,
              // IndexOf gives -1 and the scan starts at index 0. After the loop the method falls
              // through to return true.
              var schedulerEvent = manager.Scheduler.CurrentEvent;
              var taskIndex = schedulerEvent.Tasks.IndexOf(task) + 1;
              for (var i = taskIndex; i < schedulerEvent.Tasks.Count; i++)
              {
                var analysisTask = schedulerEvent.Tasks[i] as AnalysisTask;
                if (analysisTask == null)
                {
                  break;
                }

                analysisTask.Status = SchedulerTaskStatus.Missed;
              }
              
              break;
            // Asks the task's engine to restart the cycle from step 0 and reports false instead of
            // true.
            case AutomaticSummarizingAction.RepeatDiagnostics:
               //Попытаемся ещё раз запусить
              task.Engine.RestartCyceStep(0);
              return false;
            default:
              throw new ArgumentOutOfRangeException();
          }

          break;
        case TestVacuumSummarizingWorkMode.Manual:
          if (diagnosticsResults.All(r => r.Status == ProcessingStatus.Succided))
          {
            return true;
          }

          var sb = new StringBuilder();
          // Every vacuum result is listed, passed ones included, as section name and message.
          // ResultComment follows when it is set.
          foreach (var res in diagnosticsResults)
          {
            sb.AppendLine(res.Section.Name + " - " + res.Message);
          }
          if (!String.IsNullOrEmpty(ResultComment))
          {
            sb.AppendLine(ResultComment);
          }
          // Reset before posting so that a signal left from an earlier dialog cannot release the
          // wait early.
          _confirmEvent.Reset();
          // Stays true for Continue and Stop; only Repeat sets it to false. Stop halts the
          // scheduler engine but this call still returns true.
          var result = true;
          PanelThreadHelper.BeginInvoke(() =>
                                          {
                                            MessageHelper.Commands(sb.ToString(),
                                              new IContentCommand[]
                                                {
                                                  new ContentCommand
                                                    {
                                                      Id = "Continue",
                                                      Name = "Продолжить выполнение плана"
                                                    },
                                                  new ContentCommand
                                                    {
                                                      Id = "Repeat",
                                                      Name = "Повторить диагностику"
                                                    },
                                                  new ContentCommand
                                                    {
                                                      Id = "Stop",
                                                      Name = "Остановить план"
                                                    }
                                                },
                                              
                                              command =>
                                                {
                                                  if (command.Id == "Repeat")
                                                  {
                                                    result = false;
                                                    //Попытаемся ещё раз запусить
                                                    task.Engine.RestartCyceStep(0);
                                                  }
                                                  else if (command.Id == "Stop")
                                                  {
                                                    manager.Scheduler.Engine.Stop(false);
                                                  }

                                                  // Set after the chosen action is applied, so result
                                                  // already holds its final value when the waiting
                                                  // thread resumes.
                                                  _confirmEvent.Set();
                                                });
                                          });

          // Blocks until a command is chosen. This must run off the UI thread, because the dialog
          // is posted there and this thread waits for its callback.
          _confirmEvent.WaitOne();
          return result;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // Reached only from Automatic mode with SkipAnalysis, after the following tasks are marked.
      return true;
    }
  }
}
