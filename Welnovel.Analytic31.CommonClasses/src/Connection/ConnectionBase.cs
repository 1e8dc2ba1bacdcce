/*
 * Runs the client side of a session with an analysis panel. Connect starts two background workers:
 * the main worker polls panel state about once a second and reads channel data while a
 * chromatogram is being recorded, and the queue worker feeds Start, Stop, Recompose and ShutDown
 * requests to it one at a time. Derived classes supply the panel-specific abstract calls and raise
 * requests through OnBaseStart, OnBaseStop, OnBaseRecompose and OnBaseShutDown. The workers
 * coordinate through the shared _queue, the single _bgAction slot and several manual-reset wait
 * handles; disconnecting cancels both workers and waits for them to end. State reaches listeners
 * as property-change notifications and as StartRecord, FinishRecord, ProcessData and Disconnected
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
  public abstract class ConnectionBase<T> : BasePropertyChanged, IConnection
    where T : class
  {
    protected T Client;
    private bool _inRecord;
    private bool _isStopped;
    private bool _isDeviceReady;
    private bool _isConnected;
    private bool _isPlannerActive;
    private PeripheryData _peripheryData;
    private string _plannerMethod;
    private string _deviceName;
    private double _stageTime;
    private PanelStage _stage;
    private double _analyseTime;
    private double _analyseDuration;
    private Chromatogram.Model.Chromatogram _chromatogram;
    private List<FixChannel3D> _channels3D;
    private MSDInfo _msdInfo;
    /// <summary>
    /// Single-slot hand-off: the queue worker writes the next request here and sets _bgEvent, and
    /// the main worker reads it when it sees that event.
    /// </summary>
    private BGAction _bgAction;
    /// <summary>
    /// Set by OnBaseShutDown; while true, the main worker's one-second ticks no longer poll the
    /// panel or read channels.
    /// </summary>
    private bool _isShutDown;

    /// <summary>Создает экземпляр класса</summary>
    protected ConnectionBase()
    {
      // The workers and the queue are created once here; each later successful Connect restarts
      // the same two workers with RunWorkerAsync.
      CreateAsyncClasses();
    }

    #region Interface IConnection

    /// <summary>Флаг записи кривой эта переменная выставляется внутри сессии, диалог запроса состояния сеанса обеспечивает синхронизацию
    /// записи. И уже после диалога запроса состояния сеанса наступает синхронизация с графическим интерфейсом</summary>
    public bool InRecord
    {
      get { return _inRecord; }
      private set
      {
        if (value == _inRecord)
        {
          return;
        }

        _inRecord = value;
        OnPropertyChanged("InRecord");
      }
    }

    /// <summary>
    /// Set to true by OnBaseStop and to false by OnBaseStart, both under RecordSync; a true value
    /// stops the main worker's periodic channel reads and makes ProcessRecord end a pass at the
    /// first channel error.
    /// </summary>
    public bool IsStopped
    {
      get { return _isStopped; }
      set
      {
        if (value == _isStopped)
        {
          return;
        }

        _isStopped = value;
        OnPropertyChanged("IsStopped");
      }
    }

    public bool IsDeviceReady
    {
      // Written only by the main worker's stage poll, and true only while Stage is Ready or
      // Analysis.
      get { return _isDeviceReady; }
      private set
      {
        if (value == _isDeviceReady)
        {
          return;
        }

        _isDeviceReady = value;
        OnPropertyChanged("IsDeviceReady");
      }
    }

    /// <summary>Панель запущена, аналитик попал в панельку как обычный клиент</summary>
    public bool IsConnected
    {
      get { return _isConnected; }
      private set
      {
        if (value == _isConnected)
        {
          return;
        }

        _isConnected = value;
        OnPropertyChanged("IsConnected");
      }
    }

    /// <summary>Поддерживает ли локальный владелец прав планирующего</summary>
    public bool IsPlannerActive
    {
      get { return _isPlannerActive; }
      private set
      {
        if (value == _isPlannerActive)
        {
          return;
        }

        _isPlannerActive = value;
        OnPropertyChanged("IsPlannerActive");
      }
    }

    public PeripheryData PeripheryData
    {
      get { return _peripheryData; }
      set
      {
        // When IsSame treats the new value as the stored one, the stored object is kept and only
        // Part, AnalysisNum and CountAnalysis are copied in before RefreshProgress, so no
        // PropertyChanged is raised; otherwise the reference is replaced and announced.
        if (PeripheryData.IsSame(value, _peripheryData))
        {
          if (_peripheryData != null && value != null)
          {
            _peripheryData.Part = value.Part;
            _peripheryData.AnalysisNum = value.AnalysisNum;
            _peripheryData.CountAnalysis = value.CountAnalysis;
            _peripheryData.RefreshProgress();
          }

          return;
        }

        _peripheryData = value;
        OnPropertyChanged("PeripheryData");
      }
    }

    public string PlannerMethod
    {
      get { return _plannerMethod; }
      set
      {
        if (value == _plannerMethod)
        {
          return;
        }

        _plannerMethod = value;
        OnPropertyChanged("PlannerMethod");
      }
    }

    /// <summary>Имя прибора</summary>
    public string DeviceName
    {
      get { return _deviceName; }
      // Unlike the flag properties above, this setter and the following ones raise PropertyChanged
      // on every assignment, even when the value is unchanged.
      set
      {
        _deviceName = value;
        OnPropertyChanged("DeviceName");
      }
    }

    /// <summary>Время этапа</summary>
    public double StageTime
    {
      get { return _stageTime; }
      set
      {
        _stageTime = value;
        OnPropertyChanged("StageTime");
      }
    }

    /// <summary>Этап анализа</summary>
    public PanelStage Stage
    {
      get { return _stage; }
      set
      {
        _stage = value;
        OnPropertyChanged("Stage");
      }
    }

    /// <summary>Время анализа в мсек</summary>
    public double AnalyseTime
    {
      get { return _analyseTime; }
      set
      {
        _analyseTime = value;
        OnPropertyChanged("AnalyseTime");
      }
    }

    /// <summary>Длительность анализа</summary>
    public double AnalyseDuration
    {
      get { return _analyseDuration; }
      set
      {
        _analyseDuration = value;
        OnPropertyChanged("AnalyseDuration");
      }
    }

    public Chromatogram.Model.Chromatogram Chromatogram
    {
      get { return _chromatogram; }
      set
      {
        // Only the assignment is under the lock on this instance; the notification is raised after
        // the lock is released.
        lock (this)
          _chromatogram = value;
        OnPropertyChanged("Chromatogram");
      }
    }

    /// <summary>Список трехмерных каналов</summary>
    public List<FixChannel3D> Channels3D
    {
      get { return _channels3D; }
      set
      {
        _channels3D = value;
        OnPropertyChanged("Channels3D");
      }
    }

    public MSDInfo MsdInfo
    {
      get { return _msdInfo; }
      protected set
      {
        _msdInfo = value;
        OnPropertyChanged("MsdInfo");
      }
    }

    #endregion

    #region Breeze

    /// <summary>
    /// Acknowledgement from the main worker that it has taken the current _bgAction; the queue
    /// worker blocks on it before fetching the next request, and InternalDisconnect pulses it to
    /// free a blocked queue worker.
    /// </summary>
    private readonly EventWaitHandle _syncEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
    private readonly object _disconnectSync = new object();

    /// <summary>
    /// Held while IsStopped changes together with its queued Start or Stop, and while the main
    /// worker does a channel read pass, so the two never interleave.
    /// </summary>
    protected readonly object RecordSync = new object();
    /// <summary>
    /// Channels currently being recorded, filled by SessionOnStart and trimmed when a channel
    /// fails; it is touched only from the main worker's thread.
    /// </summary>
    private readonly List<IPanelChannel> _iPanelChannels = new List<IPanelChannel>();
    /// <summary>
    /// Scratch list of failed channels, removed only after a pass so removal cannot shift indexes
    /// while the loop runs.
    /// </summary>
    private readonly List<IPanelChannel> _delList = new List<IPanelChannel>();
    /// <summary>
    /// Set by the queue worker when _bgAction holds a new request; the main worker tests it without
    /// blocking and then resets it.
    /// </summary>
    private readonly EventWaitHandle _bgEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
    /// <summary>
    /// Set after the main worker's first poll, or in its finally block if it fails first; Connect
    /// and the queue worker both wait on it.
    /// </summary>
    private readonly EventWaitHandle _bgStarted = new EventWaitHandle(false, EventResetMode.ManualReset);
    /// <summary>
    /// Set when the main worker has fully ended; both disconnect paths wait on it before tearing
    /// the connection down.
    /// </summary>
    private readonly EventWaitHandle _bgFinished = new EventWaitHandle(false, EventResetMode.ManualReset);
    /// <summary>
    /// Set when the queue worker's loop exits for any reason.
    /// </summary>
    private readonly EventWaitHandle _queueFinished = new EventWaitHandle(false, EventResetMode.ManualReset);

    private void EnqueueEvent(BGAction action)
    {
      LogPanel("+[{0}]+", action);
      lock (_queue)
      {
        // A ShutDown discards all pending requests first, so a queued Start or Stop that has not
        // been handed over yet never runs after it.
        if (action == BGAction.ShutDown)
        {
          _queue.Clear();
        }

        _queue.Enqueue(new TaskQueqe(action));
      }

      LogPanel("-[{0}]-", action);
    }

    /// <summary>
    /// Outcome of the main worker, stored in DoWorkEventArgs.Result and read back in
    /// WorkerRunWorkerCompleted to choose the log message.
    /// </summary>
    internal class BGResult
    {
      public static BGResult CreateNormal()
      {
        return new BGResult {Result = ThreadResult.Normal};
      }

      public static BGResult CreateException(Exception ex)
      {
        return new BGResult {Result = ThreadResult.Exception, Exception = ex};
      }

      public Exception Exception { get; private set; }

      public ThreadResult Result { get; private set; }

      protected BGResult()
      {
      }

      internal enum ThreadResult
      {
        Normal,
        Exception,
      }
    }

    #endregion

    #region BGWorker

    internal class TaskQueqe
    {
      internal BGAction Action { get; private set; }

      internal TaskQueqe(BGAction action)
      {
        Action = action;
      }
    }

    /// <summary>Действие</summary>
    /// <remarks>Не менять индексы, в логике используется сравнение с константами</remarks>
    internal enum BGAction
    {
      /// <summary>Начало записи</summary>
      Start = 0,

      /// <summary>Остановка записи</summary>
      Stop = 1,

      /// <summary>Перекомпановка хроматограммы</summary>
      Recompose = 2,

      /// <summary>Отключение</summary>
      ShutDown = 3
    }

    /// <summary>
    /// Wraps one poll step so ExecuteList can run the steps in order and stop between them on
    /// cancellation.
    /// </summary>
    internal class ActionExecuter
    {
      private readonly Action _action;

      public ActionExecuter(Action action)
      {
        _action = action;
      }

      public void Execute()
      {
        _action();
      }
    }

    #endregion

    /// <summary>
    /// Set only on the null-or-empty session id path of Connect; when true, CheckForAnalyse returns
    /// false and InternalDisconnect returns at once.
    /// </summary>
    public bool DemoConnection { get; private set; }

    public string ConnectionString { get; private set; }

    /// <summary>Соединение с панелью</summary>
    /// <param name="sessionId"></param>
    /// <returns>Полчилось ли соединение</returns>
    public bool Connect(string sessionId)
    {
      try
      {
        ConnectionString = sessionId;
        LogPanel("Connect={0}", sessionId);
        // A null or empty id skips the panel entirely: the state is filled with fixed demo values
        // and neither worker is started.
        if (string.IsNullOrEmpty(sessionId))
        {
          IsConnected = true;
          IsPlannerActive = true;
          PeripheryData = new PeripheryData("Mulder", 
            @"<DrawingBrush xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" Stretch=""Uniform"">
	<DrawingBrush.Drawing>
		<DrawingGroup>
			<DrawingGroup.Children>
				<GeometryDrawing Brush=""#FF26921F"" Geometry=""F1 M 14.8467,10.0269L 15.9999,10.4108L 15.9999,11.6L 14.8467,11.984C 14.7521,12.3566 14.6045,12.7081 14.4125,13.0303L 14.9564,14.1167L 14.1146,14.9575L 13.0267,14.4142C 12.7045,14.606 12.3525,14.7533 11.9796,14.8478L 11.5952,16L 10.4047,16L 10.02,14.8475C 9.64734,14.7529 9.29578,14.6056 8.97351,14.4141L 7.88525,14.9575L 7.04346,14.1167L 7.58777,13.0294C 7.396,12.7076 7.24866,12.3564 7.15393,11.9843L 5.99988,11.6L 5.99988,10.4108L 7.15393,10.0265C 7.1842,9.90735 7.21985,9.79053 7.26074,9.6759L 7.25146,9.67981C 7.3429,9.42078 7.46057,9.17419 7.6012,8.94299L 7.06775,7.85144L 7.91748,7.01855L 8.99988,7.5719C 9.3241,7.3833 9.67737,7.23926 10.0514,7.14832L 10.4468,6L 11.6372,6.01123L 12.0106,7.16687L 12.059,7.18408C 12.2482,7.23621 12.4316,7.30212 12.6085,7.38037L 12.6434,7.39294L 12.6396,7.39453C 12.7728,7.45496 12.902,7.52246 13.0269,7.59656L 14.1146,7.05322L 14.9564,7.89417L 14.4125,8.98059C 14.6045,9.30261 14.7521,9.65417 14.8467,10.0269 Z M 10.9999,9.02344C 9.90393,9.02344 9.01575,9.91077 9.01575,11.0054C 9.01575,12.1001 9.90393,12.9874 10.9999,12.9874C 12.0957,12.9874 12.9839,12.1001 12.9839,11.0054C 12.9839,9.91077 12.0957,9.02344 10.9999,9.02344 Z ""/>
				<GeometryDrawing Brush=""#FF0389A7"" Geometry=""F1 M 0,14L 5.00037,14L 5.00037,12L 0,12L 0,14 Z ""/>
				<GeometryDrawing Brush=""#FF0389A7"" Geometry=""F1 M 0,6L 9.00012,6L 9.00012,4L 0,4L 0,6 Z ""/>
				<GeometryDrawing Brush=""#FF0389A7"" Geometry=""F1 M 0,10L 5.00037,10L 5.00037,8L 0,8L 0,10 Z ""/>
				<GeometryDrawing Brush=""#FF0389A7"" Geometry=""F1 M 0,2L 9.00012,2L 9.00012,0L 0,0L 0,2 Z ""/>
			</DrawingGroup.Children>
		</DrawingGroup>
	</DrawingBrush.Drawing>
</DrawingBrush>");
          DemoConnection = true;
          return true;
        }

        // Установку соединения выполняем в отдельном потоке
        // потому что метод, который выполняет установку соединения
        // может зависнуть. Для этого ждем результата в течении 5
        // секунд. Если же результат не получен, то считаем, что
        // соединение отсутствует.

        var syncEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        // The thread writes this before it sets syncEvent, and it is read only after WaitOne has
        // returned true, because the || stops on a timeout.
        var connected = false;
        var thread = new Thread(() =>
                                  {
                                    connected = DoConnect(sessionId);
                                    syncEvent.Set();
                                  }) {Name = "Connection"};
        thread.Start();

        if (!syncEvent.WaitOne(5000) || !connected)
        {
          return false;
        }

        IsConnected = true;

        // The handles and the queue may still be set or filled from a previous session; a
        // left-over _bgStarted, for example, would let the queue worker dispatch before the first
        // poll.
        _bgStarted.Reset();
        _syncEvent.Reset();
        _bgFinished.Reset();
        _queueFinished.Reset();
        lock (_queue)
        {
          _queue.Clear();
        }

        _worker.RunWorkerAsync();
        _queueWorker.RunWorkerAsync();
        // Blocks with no timeout until the main worker has finished its first poll or has failed,
        // so on return the polled properties have been read once or the worker has already ended.
        _bgStarted.WaitOne();

        return true;
      }
      catch (Exception ex)
      {
        // Any exception, including one from starting the workers, is logged and reported as a
        // failed connection.
        Log(ex, false);
        return false;
      }
    }

    public bool CheckForAnalyse()
    {
      if (DemoConnection)
      {
        return false;
      }

      LogPanel("CheckForAnalyse...");
      // If the panel already reports a running analysis, a Start request is queued so recording
      // begins without waiting for a start signal from the panel.
      if (GetIsAnalyse())
      {
        LogPanel("CheckForAnalyse={0}  Принудительно начинаем процедуру записи....", true);
        EnqueueEvent(BGAction.Start);
        return true;
      }

      LogPanel("CheckForAnalyse=false");
      return false;
    }

    public void Disconnect()
    {
      InternalDisconnect(false);
    }

    /// <summary>Вызывается событие Disconnected</summary>
    /// <param name="wait">Если true, то ждет пока дисконнект пройдет</param>
    private void InternalDisconnect(bool wait)
    {
      if (DemoConnection)
      {
        return;
      }

      LogPanel("InternalDisconnect={0}...", wait);
      // The lock and the IsConnected check make a later call, such as the one from
      // WorkerRunWorkerCompleted, return without doing anything once a disconnect has begun.
      lock (_disconnectSync)
      {
        if (!IsConnected)
        {
          return;
        }

        InformPanelToDisconnect();

        IsConnected = false;
        // On a plain disconnect recording is cleared at once; on the waiting path it is cleared
        // only after the main worker has finished its ShutDown pass.
        if (!wait)
        {
          InRecord = false;
        }
      }


      if (wait)
      {
        // The waiting path is not cancelled; it depends on the queued ShutDown making the main
        // worker leave its loop by itself.
        _bgFinished.WaitOne();
        InRecord = false;
      }
      else
      {
        _worker.CancelAsync();
        _bgFinished.WaitOne();
      }

      _queueWorker.CancelAsync();

      // The queue worker may be blocked on _syncEvent waiting for an acknowledgement that the
      // stopped main worker will never send, so the event is set every 10 ms until the queue
      // worker reports that it has ended.
      while (!_queueFinished.WaitOne(10))
      {
        _syncEvent.Set();
      }

      lock (_queue)
      {
        _queue.Clear();
      }

      // The panel-specific teardown runs only after both workers have stopped, and the
      // Disconnected notification follows it.
      DoDisconnect();
      CallDisconnected();

      LogPanel("InternalDisconnect={0}", wait);
    }

    public void SyncChannels(Chromatogram.Model.Chromatogram chromatogram)
    {
      LogPanel("SyncChannels...");
      var curChrom = Chromatogram;
      Chromatogram.Model.Chromatogram realChrom = chromatogram;

      // Nothing happens unless the given chromatogram is, by IsSame, the one currently held in
      // Chromatogram.
      if (!curChrom.IsSame(realChrom))
      {
        return;
      }

      var realChannels = realChrom.Channels.ToArray();
      int count = 0;
      // Each given channel with a same-named channel in the held chromatogram takes over that
      // channel's samples but keeps its own Calculation; if A and B are given and only A is held,
      // one channel is synced and the log shows 1.
      foreach (Channel realChannel in realChannels)
      {
        Channel channel = curChrom.Channels.FirstOrDefault(a => a.Name == realChannel.Name);
        if (channel != null)
        {
          SamplesCalculation calculation = realChannel.Samples.Calculation;
          realChannel.Samples = channel.Samples;
          realChannel.Samples.Calculation = calculation;
          count++;
        }
      }

      LogPanel("SyncChannels={0}", count);
    }

    public event ProcessDataDelegate ProcessData;

    protected void CallProcessData(bool finish)
    {
      // Copying the delegate to a local makes the null check and the call use the same subscriber
      // list even if it changes between them.
      ProcessDataDelegate processData = ProcessData;
      if (processData != null)
        processData(this, finish);
    }

    public event PanelEvent Disconnected;

    protected virtual void OnDisconnected()
    {
    }

    private void CallDisconnected()
    {
      // The overridable hook runs first on this thread; the subscribers are then passed to
      // Utils.BeginInvoke through the captured delegate and are not called directly.
      OnDisconnected();

      PanelEvent disconnected = Disconnected;
      if (disconnected != null)
      {
        Utils.BeginInvoke(() => disconnected(this), 0);
      }
    }

    public event PanelEvent StartRecord;

    protected virtual void OnStartRecord()
    {
    }

    private void CallStartRecord()
    {
      // Runs on the main worker's thread from SessionOnStart after InRecord has been set: the hook
      // first, then the subscribers.
      OnStartRecord();

      var panelRecordStarted = StartRecord;
      if (panelRecordStarted != null)
        panelRecordStarted(this);
    }

    public event PanelEvent FinishRecord;

    protected virtual void OnFinishRecord()
    {
    }

    private void CallFinishRecord()
    {
      // Runs on the main worker's thread from SessionOnStop after InRecord has been cleared: the
      // hook first, then the subscribers.
      OnFinishRecord();

      var panelRecordFinished = FinishRecord;
      if (panelRecordFinished != null)
        panelRecordFinished(this);
    }

    protected void OnBaseStart()
    {
      // Clearing IsStopped and queueing Start under RecordSync keeps a channel read pass from
      // running between the two steps.
      lock (RecordSync)
      {
        IsStopped = false;
        EnqueueEvent(BGAction.Start);
      }
    }

    protected void OnBaseStop()
    {
      lock (RecordSync)
      {
        // Setting IsStopped first stops channel reads at once, before the queued Stop reaches the
        // main worker and fires FinishRecord.
        IsStopped = true;
        EnqueueEvent(BGAction.Stop);
      }
    }

    protected void OnBaseRecompose()
    {
      EnqueueEvent(BGAction.Recompose);
    }

    protected void OnBaseShutDown()
    {
      // ShutDown goes ahead of anything pending, and the waiting disconnect runs on its own
      // BackgroundWorker, so the caller does not block while the main worker finishes.
      _isShutDown = true;
      EnqueueEvent(BGAction.ShutDown);

      var disconnectWorker = new BackgroundWorker();
      disconnectWorker.DoWork += (sender, args) => InternalDisconnect(true);
      disconnectWorker.RunWorkerAsync();
    }

    public abstract void SetCurrentChromatogram(string chromatogramName);
    /// <summary>
    /// Called under _disconnectSync while IsConnected is still true, before either worker has been
    /// stopped.
    /// </summary>
    protected abstract void InformPanelToDisconnect();
    
    public abstract void InformPanelCalcExecuted();
    public abstract void StopScheduler(string explanation);
    protected abstract void DoDisconnect();
    /// <summary>
    /// Runs on the separate connection thread started by Connect; its result counts only if it
    /// returns within Connect's wait.
    /// </summary>
    protected abstract bool DoConnect(string connectionString);

    protected abstract void GetPanelChromatogramInfo(Chromatogram.Model.Chromatogram chromatogram);
    protected abstract int GetGraduationLevel();
    protected abstract PeripheryData GetPeripheryData();
    protected abstract void UpdateStage();
    protected abstract bool GetIsAnalyse();
    protected abstract double GetAnalysisTme();
    protected abstract string GetPlannerMethod();
    protected abstract double GetDuration();
    protected abstract bool GetIsPlannerActive();

    protected abstract int GetTotalChannelsCount();
    protected abstract void PrepareAnalyse();
    protected abstract IEnumerable<IPanelChannel> GetSimpleChannels();
    protected abstract IEnumerable<IPanelChannel> Get3DChannels();
    protected abstract Params3D GetParams3D(IPanelChannel panelChannel);
    
    public abstract void ShowDevice();



    public abstract void TransferModeToPanel(Chromatogram.Model.Chromatogram chromatogram);
    protected abstract void TransferExpertModeToPanel(Chromatogram.Model.Chromatogram chromatogram);

    public abstract void StartStopAnalyse(bool force);


    public event PanelCommandEvent OnPanelCommand;

    /// <summary>Обработчик команды, поступившей от панели</summary>
    /// <param name="command"></param>
    protected bool OnBaseProcessCommand(string command)
    {
      LogPanel("OnBaseProcessCommand={0}", command);
      // With no subscribers the command counts as unhandled; otherwise every subscriber gets the
      // same PanelCommandArgs, and the result is its IsProcessed value after all of them have run,
      // converted by Utils.ToBool.
      var command1 = OnPanelCommand;
      if (command1 == null)
      {
        return false;
      }

      var args = new PanelCommandArgs(command);
      command1(this, args);
      return Utils.ToBool(args.IsProcessed);
    }

    #region Analytic31ViewModel

    /// <summary>Получение пакета соответствующему выбранной хроматограмме</summary>
    private Func<ChromatogramPackage> _analytic31ChromatogramPackageDelegate;

    /// <summary>Получение пакета соответствующему выбранной хроматограмме</summary>
    public Func<ChromatogramPackage> Analytic31ChromatogramPackageDelegate
    {
      get
      {
        return _analytic31ChromatogramPackageDelegate;
      }

      set
      {
        // Once a non-null delegate is stored, any further assignment throws Analytic31Exception
        // naming this property; assignments are accepted only while the field is still null.
        if (_analytic31ChromatogramPackageDelegate != null)
          throw new Analytic31Exception("Analytic31ChromatogramPackageDelegate");
        else
          _analytic31ChromatogramPackageDelegate = value;
      }
    }

    /// <summary>Получение пакета соответствующему выбранной хроматограмме</summary>
    private Func<string, ChromatogramPackage> _analytic31ChromatogramLoader;

    /// <summary>Получение пакета соответствующему выбранной хроматограмме</summary>
    public Func<string, ChromatogramPackage> Analytic31ChromatogramLoader
    {
      get
      {
        return _analytic31ChromatogramLoader;
      }

      set
      {
        // Same once-only rule as the package delegate: a second assignment after a non-null loader
        // throws.
        if (_analytic31ChromatogramLoader != null)
          throw new Analytic31Exception("Analytic31ChromatogramLoader");
        else
          _analytic31ChromatogramLoader = value;
      }
    }

    /// <summary>Получение пакета соответствующему выбранной хроматограмме</summary>
    public ChromatogramPackage Analytic31ViewChromatogramPackage
    {
      get
      {
        // Returns null when no package delegate has been assigned.
        var analytic31ChromatogramPackage = Analytic31ChromatogramPackageDelegate;
        if(analytic31ChromatogramPackage != null)
          return analytic31ChromatogramPackage();

        return null;
      }
    }

    public ChromatogramPackage GetChromatogramPackage(string id)
    {
      var loader = Analytic31ChromatogramLoader;
      // Returns null without calling the loader when no loader is set or when the id is null or
      // empty.
      if (loader == null || string.IsNullOrEmpty(id))
        return null;
      
      return loader(id);
    }

    public virtual void TransferModeToPanelExpert(object param)
    {
      // A null param means the package shown in the view; any other value is used as a package id,
      // and a non-string value becomes a null id through the as cast, so nothing is transferred.
      ChromatogramPackage package = (param == null) ? Analytic31ViewChromatogramPackage : GetChromatogramPackage(param as string);
      if (package == null)
        return;
      
      Chromatogram.Model.Chromatogram chromatogram = package.Chromatogram;
      TransferExpertModeToPanel(chromatogram);
    }

    #endregion

    #region Методика

    public event PanelModeEvent OnMethodTransfered;
    public void CallOnMethodTransfered(ChromatogramPackage package)
    {
      // Public, so code outside the class can raise OnMethodTransfered; it does nothing when no
      // handler is attached.
      var transfered = OnMethodTransfered;
      if (transfered != null)
        transfered(this, package);
    }

    #endregion

    /// <summary>Проверка на то, что одна версия выше другой</summary>
    /// <param name="curVersion">Текущая версия</param>
    /// <param name="minVersion">Минимально необходимая</param>
    /// <returns></returns>
    protected bool CheckVersion(Version curVersion, Version minVersion)
    {
      // Uses System.Version ordering, so equal versions pass: 3.1 against a minimum of 3.1 gives
      // true, and 3.0.9 against 3.1 gives false because minor 0 is below 1.
      return (curVersion >= minVersion);
    }

    /// <summary>Подготовка каналов
    /// <para>Вызывается перед началом записи, но после обращения к панели</para></summary>
    protected virtual void PrepareChannels()
    {
    }

    /// <summary>Обновление информации о каналах
    /// <para>Вызывается перед началом записи, но после обращения к панели</para></summary>
    protected virtual void UpdateChannels()
    {
    }

    #region BGWorker

    private BackgroundWorker _worker;
    private BackgroundWorker _queueWorker;
    private Queue<TaskQueqe> _queue;

    private void CreateAsyncClasses()
    {
      _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
      _queueWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

      _worker.DoWork += WorkerDoWork;
      _queueWorker.DoWork += QueueWorkerDoWork;
      // Only the main worker has a completion handler, so its end always leads to Disconnect; the
      // queue worker's end is visible only through _queueFinished.
      _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;

      _queue = new Queue<TaskQueqe>();
    }


    private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // WorkerDoWork sets Result at the end of its try block or in its catch block.
      var result = (BGResult)e.Result;
      if (result.Result == BGResult.ThreadResult.Exception)
      {
        Log("Error", "Производиться не штатное отключение от панели");
      }
      else
      {
        Log("Info", "Производится отключение от панели");
      }

      // Whether the worker ended through cancellation, ShutDown or an exception, a disconnect
      // follows; if one has already begun, IsConnected is false and the call returns at once.
      Disconnect();
    }

    private void WorkerDoWork(object sender, DoWorkEventArgs e)
    {
      var shutDown = false;
      try
      {
        Language.SetupThreadCulture();

        var worker = (BackgroundWorker)sender;
        var timer = new Stopwatch();
        // Each poll runs these steps in this order: analysis time, duration, planner flag, then
        // stage and device readiness.
        var actions = new List<ActionExecuter>
        {
          new ActionExecuter(() => AnalyseTime = GetAnalysisTme()),
          new ActionExecuter(() => AnalyseDuration = GetDuration()),
          new ActionExecuter(() => IsPlannerActive = GetIsPlannerActive()),

          new ActionExecuter(() =>
          {
            UpdateStage();

            // Вручную проставляем готовность 
            // девайса, так как с записью анализа
            // возникают накладки при одновременной работе
            // FileManager и Панели 
            IsDeviceReady = Stage == PanelStage.Ready || 
                            Stage == PanelStage.Analysis;
              
                            LogCollapsed(Stage.ToString(), "Panel Stage",
              "Этап={0} Время={1}", Stage, StageTime);
          }),
        };

        // Any request signalled before this run started is dropped, because _bgEvent is reset
        // before the first poll.
        _bgEvent.Reset();
        timer.Start();

        // Signalled only after the first poll below has run. Connect is released here.
        ExecuteList(actions, worker);

        _bgStarted.Set();

        while (!worker.CancellationPending)
        {
          // Requests are tested without blocking on each 50 ms pass, so the loop keeps its poll
          // timing while it waits for them.
          if (_bgEvent.WaitOne(0))
          {
            _bgEvent.Reset();

            // The acknowledgement is sent before the action runs, which frees the queue worker to
            // fetch the next request while this one is still executing.
            _syncEvent.Set();
            Log("Panel", "Начало выполнения {0}...", _bgAction);
            switch (_bgAction)
            {
              case BGAction.Start:
                ExecuteList(actions, worker);

                // Restarting the timer after Start delays the next periodic poll by a full second,
                // since the poll list has just run.
                timer.Restart();

                // Planner method and periphery data are read only when the poll just above found
                // the planner active.
                if (IsPlannerActive)
                {
                  var plannerMethod = GetPlannerMethod();
                  Log("Panel", "Метод панели ='{0}'", plannerMethod);
                  PlannerMethod = plannerMethod;
                  PeripheryData = GetPeripheryData();
                  Log("Panel", "Периферия = '{0}' {1}", PeripheryData.Name, PeripheryData.Progress);
                }

                SessionOnStart();
                break;
              case BGAction.ShutDown:
              case BGAction.Stop:
                // Stop and ShutDown both send a final ProcessData with finish set to true and then
                // end the recording; only ShutDown also ends the loop.
                CallProcessData(true);
                SessionOnStop();

                shutDown = (_bgAction == BGAction.ShutDown);
                break;

              case BGAction.Recompose:
                SessionOnRecompose(worker);
                break;
            }

            Log("Panel", "Выполнено {0}", _bgAction);

            if (shutDown)
            {
              break;
            }
          }

          // Between polls the loop sleeps in 50 ms steps; once 1000 ms have passed it polls, so
          // polls come roughly every second plus the time each poll and read take.
          if (timer.ElapsedMilliseconds < 1000)
          {
            Thread.Sleep(50);
          }
          else if (!_isShutDown)
          {
            ExecuteList(actions, worker);
            // Channel info is updated outside RecordSync, and the read condition is checked again
            // under the lock, because OnBaseStop may set IsStopped in between.
            if (InRecord && !IsStopped)
            {
              UpdateChannels();
            }

            lock (RecordSync)
            {
              // Требуется прерывание для сокращения времени
              // записи кривой. Возможны ситуации, когда при 
              // записи кривой мы выходим из записи, а время 
              // начала анализа еще не пришло. Обычно это связано
              // с задержками в работе панели
              if (InRecord && !IsStopped)
              {
                LogCollapsed("чтение", "Panel Record", "Чтение каналов...");
                ProcessRecord(worker);
                CallProcessData(false);
                LogCollapsed("чтение", "Panel Record", "Чтение каналов");
              }
            }

            timer.Restart();
          }
        }

        e.Result = BGResult.CreateNormal();
      }
      catch (Exception ex)
      {
        Log(ex, !_isShutDown);
        e.Result = BGResult.CreateException(ex);
      }
      finally
      {
        // Releases Connect and a queue worker that may be waiting, even when this worker fails.
        _bgStarted.Set();
        _syncEvent.Set();

        // The ShutDown branch has already sent the final ProcessData, so it is sent here only
        // after cancellation or an exception.
        if (!shutDown)
        {
          CallProcessData(true);
        }

        _bgFinished.Set();
      }
    }

    private void ExecuteList(List<ActionExecuter> list, BackgroundWorker bg)
    {
      var i = 0;
      // Cancellation is checked before each step and takes effect only between steps: with four
      // steps and a cancel during the second, the third and fourth are skipped.
      while (i < list.Count && !bg.CancellationPending)
      {
        list[i++].Execute();
      }
    }

    private void QueueWorkerDoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        Language.SetupThreadCulture();

        var worker = (BackgroundWorker) sender;
        while (!worker.CancellationPending)
        {
          TaskQueqe queqe = null;

          // Only the dequeue is under the lock; EnqueueEvent may add or clear entries from other
          // threads at any moment.
          lock (_queue)
          {
            if (_queue.Any())
            {
              queqe = _queue.Dequeue();
            }
          }

          if (queqe != null)
          {
            // No request is handed over before the main worker has finished its first poll.
            _bgStarted.WaitOne();

            _bgAction = queqe.Action;
            _bgEvent.Set();

            // Blocks until the main worker acknowledges the request, so only one request is handed
            // over at a time; the reset prepares the event for the next hand-off.
            _syncEvent.WaitOne();
            _syncEvent.Reset();
          }


          // This sleep runs on every pass, including after a hand-off, so requests are handed over
          // at most once per 50 ms.
          Thread.Sleep(50);
        }

      }
      catch (Exception ex)
      {
        // Any exception ends the queue worker; _queueFinished is still set in finally, so
        // InternalDisconnect's wait loop can end.
        Log(ex, false);
      }
      finally
      {
        _queueFinished.Set();
      }
    }

    private void ProcessRecord(BackgroundWorker bg)
    {
      // Called under RecordSync from the main worker: each pass prepares the channels and then
      // asks every recorded channel to refresh.
      PrepareChannels();

      _delList.Clear();
      var count = 0;
      var totalChannels = 0;
      while (count < _iPanelChannels.Count && !bg.CancellationPending)
      {
        var point = (_iPanelChannels[count++]);
        try
        {
          var channels = point.Refresh();
          totalChannels += channels;
          Log("Panel Record", "{0} = {1}", point.Name, channels);
        }
        catch (Exception ex)
        {
          // If recording was stopped in the meantime, an error just ends the pass and the failing
          // channel stays in the list; otherwise the channel is dropped from recording after the
          // pass.
          if (IsStopped)
          {
            break;
          }

          Log("Panel Error", "Из списка каналов удален {0}", point.Name);
          Log(ex, false);
          _delList.Add(point);
        }
      }

      foreach (var ch in _delList)
      {
        _iPanelChannels.Remove(ch);
      }
    } 

    #endregion

    private void SessionOnStart()
    {
      // A Start that arrives while already recording ends the current recording first, which fires
      // FinishRecord before the new chromatogram is built.
      if (InRecord)
      {
        Log("Panel Warning", "Аналитик записывал хроматограмму и пришел еще старт. Производится остановка записи...");
        SessionOnStop();
        Log("Panel Warning", "Остановка записи завершена");
      }

      PrepareAnalyse();

      _iPanelChannels.Clear();
      var chrom = new Chromatogram.Model.Chromatogram();
      var channels3d = new List<FixChannel3D>();
      GetPanelChromatogramInfo(chrom);

      IPanelChannel[] channels = GetSimpleChannels().ToArray();
      LogPanel("Общее количество каналов = {0}", GetTotalChannelsCount());
      LogPanel("Количество обычных каналов={0}", channels.Length);

      // A channel is recorded only if its capacity is not negative and its default action
      // succeeds; a failure drops just that channel, and the 3D loop below follows the same rule.
      foreach (var channel in channels)
      {
        if (CheckPanelChannel(channel))
        {
          try
          {
            channel.MakeDefaultAction();
            _iPanelChannels.Add(channel);
            chrom.Channels.Add(channel.Channel);
          }
          catch (Exception ex)
          {
            Log("Panel Error", "Канал {0} исключён из записи", channel.Name);
            Log(ex, false);
          }
        }
      }

      IPanelChannel[] channels3D = Get3DChannels().ToArray();
      LogPanel("Количество 3Д-каналов={0}", channels3D.Length);
      foreach (var channel3D in channels3D)
      {
        if (CheckPanelChannel(channel3D))
        {
          try
          {
            channel3D.MakeDefault3DAction(GetParams3D(channel3D));
            _iPanelChannels.Add(channel3D);
            channels3d.Add(channel3D.Channel3D);
          }
          catch (Exception ex)
          {
            Log("Panel Error", "Канал {0} исключён из записи", channel3D.Name);
            Log(ex, false);
          }
        }
      }

      LogPanel("Запрос МСД...");
      // The field is assigned directly, so no MsdInfo property change is raised here.
      _msdInfo = GetMsdInfo();
      LogPanel("Ответ МСД получен...");

      chrom.SetInRecord(true);
      if (_msdInfo.HaveMsdData)
      {
        LogPanel("Есть МСД");
        chrom.SetRecordMsdFileName(_msdInfo.MSDFileName);
      }

      PassportInfo passport = GetPassportInfo();
      // Passport values are applied only when ShouldBeApplied is true; the name suffix also needs
      // ModifyChromatogramName and a non-empty sample name.
      if(passport.ShouldBeApplied)
      {
        LogPanel("Применение паспорта");
        chrom.Purpose = (ChromatogramPurpose)passport.Purpose;
        chrom.User = passport.Analyst;
        chrom.Sample.SamplingDate = passport.SamplingDate;
        var sampleName = passport.SampleName;
        chrom.Sample.Name = sampleName;
        chrom.Sample.SamplingPlace = passport.SamplingPlace;
        chrom.Sample.Volume = (DeltaValue)passport.SampleVolume;
        chrom.Sample.Dilution = passport.SampleDilution;

        if (passport.ModifyChromatogramName)
        {
          if (!String.IsNullOrEmpty(sampleName))
          {
            chrom.SetSuffix(sampleName);
          }
        }
      }

      int level = GetGraduationLevel();
      Log("Info", "Градуировочный уровень = {0}", level);
      chrom.GraduationLevelNumber = level;

      chrom.SetStartTime(DateTime.Now);

      // The new chromatogram and 3D list are published before InRecord becomes true, so InRecord
      // and StartRecord listeners see the new data; an empty 3D list is published as null.
      Chromatogram = chrom;
      Channels3D = channels3d.Any() ? channels3d : null;

      InRecord = true;
      CallStartRecord();

    }

    private bool CheckPanelChannel(IPanelChannel panelChannel)
    {
      // Only a negative capacity is rejected; a capacity of zero passes.
      if (panelChannel.Capacity < 0)
      {
        Log("Panel Warning", "У канала '{0}' отрицательная ёмкость '{1}'", panelChannel.Name, panelChannel.Capacity);
        return false;
      }

      return true;
    }

    private void SessionOnStop()
    {
      LogPanel("SessionOnStop");
      // When nothing is being recorded this returns without firing FinishRecord, so repeated Stop
      // or ShutDown requests end a recording only once.
      if (!InRecord)
      {
        return;
      }

      InRecord = false;
      CallFinishRecord();
    }

    private void SessionOnRecompose(BackgroundWorker bg)
    {
      try
      {
        LogPanel("SessionOnRecompose");

        var count = 0;
        // Unlike a read pass, this runs without RecordSync and whatever IsStopped holds; a channel
        // whose Recompose fails is removed after the loop.
        UpdateChannels();
        PrepareChannels();
        _delList.Clear();
        while (count < _iPanelChannels.Count && !bg.CancellationPending)
        {
          var point = (_iPanelChannels[count++]);
          try
          {
            point.Recompose();
            Log("Panel", "Recomposed {0}", point.Name);
          }
          catch (Exception ex)
          {
            Log("Panel Error", "Из списка каналов удален {0}", point.Name);
            Log(ex, false);
            _delList.Add(point);
          }
        }

        foreach (var ch in _delList)
        {
          _iPanelChannels.Remove(ch);
        }
      }
      catch (Exception ex)
      {
        // Errors outside the per-channel loop are logged and do not end the main worker.
        Log(ex, false);
      }
    }

    protected abstract MSDInfo GetMsdInfo();
    public abstract int GetMsdScanCount();

    protected abstract PassportInfo GetPassportInfo();
  }
}
