/*
 * Presents a queue of test steps and runs it through the shared QueueExecutor. Setting QueueName
 * rebuilds the list, either from the built-in test view models or from settings loaded from
 * storage. Run hands every item, or one chosen pair, to the executor. QueueProgress messages then
 * update each row's result text, move the selection to the item in progress, and save the tune
 * after a report completes.
 */
#region using

using Welnovel.Msd.AutoTune;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.TestViews;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  #region Classes

  internal class QueuePageViewModel : NotifyPropertyChanged, ISubscriber<QueueProgress>
  {

    #region Fields

    /// <summary>
    /// A queue name with this value selects the built-in test list instead of a stored queue.
    /// </summary>
    public const string QueueTests = "<TESTS>";
    private readonly ObservableCollection<QueuePair> _queuePairs = new ObservableCollection<QueuePair>();
    private string _queueName;
    private QueuePair _selectedQueuePair;

    #endregion

    #region Constructors

    public QueuePageViewModel()
    {
      MessageAggregator.Subscribe<QueueProgress>(this);
    }

    #endregion

    #region Properties

    public string QueueName
    {
      get { return _queueName; }
      set {
        // Assigning the same name again does not rebuild the list, and the current results are
        // kept.
        if (!SetProperty(ref _queueName, value)) {
          return;
        }

        QueuePairs.Clear();

        if (value == QueueTests) {

          var powerSupplyTest = new PowerSupplyTestViewModel();
          QueuePairs.Add(new QueuePair(powerSupplyTest.Model, powerSupplyTest));

          var lensTest = new LensTestViewModel();
          QueuePairs.Add(new QueuePair(lensTest.Model, lensTest));

          var cathodeTest = new CathodeTestViewModel();
          QueuePairs.Add(new QueuePair(cathodeTest.Model, cathodeTest));

          var detectorTest = new DetectorTestViewModel();
          QueuePairs.Add(new QueuePair(detectorTest.Model, detectorTest));

          var rodTest = new RodTestViewModel();
          QueuePairs.Add(new QueuePair(rodTest.Model, rodTest));

          var leakTest = new LeakTestViewModel();
          QueuePairs.Add(new QueuePair(leakTest.Model, leakTest));

          var freqTest = new FreqTestViewModel();
          QueuePairs.Add(new QueuePair(freqTest.Model, freqTest));

          var gainTest = new GainTestViewModel();
          QueuePairs.Add(new QueuePair(gainTest.Model, gainTest));

          var systemTest = new SystemTestViewModel();
          systemTest.Model.IsRunnable = false;
          QueuePairs.Add(new QueuePair(systemTest.Model, systemTest));

          var reportTest = new ReportTestViewModel();
          // Select is deferred, so the report enumerates QueuePairs when it reads them and also
          // sees its own pair, which is added below.
          reportTest.Model.QueueItems = QueuePairs.Select(pair => pair.QueueItem);
          reportTest.Model.IsRunnable = false;
          QueuePairs.Add(new QueuePair(reportTest.Model, reportTest));

        }
        else {

          var settingsList = QueueStorage.LoadAsQueueSettings(value);
          foreach (var settings in settingsList) {
            // Entries whose view model or Model cannot be created by reflection are skipped and do
            // not stop the load.
            var viewModel = AutoTune.Helpers.Reflector.CreateAndSetProperty<QueueViewModel>("Model.Settings", settings);
            if (viewModel != null) {
              var item = AutoTune.Helpers.Reflector.GetProperty<QueueItem>(viewModel, "Model", null);
              if (item != null) {
                QueuePairs.Add(new QueuePair(item, viewModel));
              }
            }
          }
        }

        SelectedQueuePair = QueuePairs.Count > 0 ? QueuePairs[0] : null;
      }
    }

    public ObservableCollection<QueuePair> QueuePairs
    {
      get { return _queuePairs; }
    }

    public QueuePair SelectedQueuePair
    {
      get { return _selectedQueuePair; }
      set { SetProperty(ref _selectedQueuePair, value); }
    }

    #endregion

    #region Commands

    public QueueExecutor QueueExecutor
    {
      get { return Globals.QueueExecutor; }
    }

    public System.Windows.Input.ICommand Cancel
    {
      get { return new Command(obj => QueueExecutor.Cancel(), obj => QueueExecutor.IsRunning); }
    }

    public System.Windows.Input.ICommand Run
    {
      get {
        // Running needs a connection waiting for a method, a non-empty queue and an idle executor.
        return new Command(OnRun, obj => Globals.Msd != null && Globals.Msd.Status.Stage == Msd.Communication.Stage.WaitingForMethod && QueuePairs.Count > 0 && !QueueExecutor.IsRunning);
      }
    }

    private void OnRun(object obj)
    {
      // With a QueuePair argument only that item runs. Without one, the whole queue runs and the
      // selection moves to the first runnable item.
      var pair = obj as QueuePair;
      SelectedQueuePair = (pair ?? FindNextRunnable(null));

      QueueExecutor.RunAsync(
        pair == null ? QueuePairs.Select(item => item.QueueItem) : new[] { pair.QueueItem },
        new QueueState(
        Globals.Msd,
        Globals.Tune.Value,
        true
        )
        );
    }

    /// <summary>
    /// Returns the next runnable pair after current, wrapping to the start. With A and C runnable
    /// and B not, current C gives A. If current is not in the list, the first runnable pair is
    /// returned. If nothing is runnable, the result is null, because the call with null does not
    /// recurse.
    /// </summary>
    private QueuePair FindNextRunnable(QueuePair current)
    {
      if (current == null) {
        return QueuePairs.FirstOrDefault(pair => pair.QueueItem.IsRunnable);
      }

      return QueuePairs
        .SkipWhile(pair => pair != current)
        .Skip(1)
        .FirstOrDefault(pair => pair.QueueItem.IsRunnable)
        ?? FindNextRunnable(null);
    }

    #endregion

    #region IConsumer

    void ISubscriber<QueueProgress>.HandleMessage(QueueProgress progress, object topic)
    {
      var running = Properties.Resources.Msg_Running;

      // A progress without an item clears any result still showing the running text and leaves
      // finished results unchanged.
      if (progress.Item == null) {
        foreach (var viewModel in QueuePairs.Select(pair => pair.QueueViewModel)) {
          if (viewModel.Result == running) {
            viewModel.Result = null;
          }
        }
        return;
      }

      var match = QueuePairs.FirstOrDefault(item => item.QueueItem == progress.Item);
      if (match != null) {
        var viewModel = match.QueueViewModel;

        switch (progress.Phase) {
          case QueueItemPhase.Starting:
            viewModel.Result = running;
            break;
          case QueueItemPhase.Completed:
            // Completed or Faulted only replace the running text, so a result set elsewhere is not
            // overwritten.
            if (viewModel.Result == running) {
              viewModel.Result = "OK";
            }
            break;
          case QueueItemPhase.Faulted:
            if (viewModel.Result == running) {
              viewModel.Result = Properties.Resources.Msg_Error;
            }
            break;
        }
      }

      // The selection follows the queue only when the reported item is the next runnable one after
      // the current selection.
      var next = FindNextRunnable(SelectedQueuePair);
      if (next != null && next.QueueItem == progress.Item) {
        SelectedQueuePair = next;
      }

      if (progress.Item is Msd.AutoTune.Tunes.ReportTune && progress.Phase == QueueItemPhase.Completed) {
        Globals.SaveTune();
      }
    }

    #endregion

  }

  #endregion
}
