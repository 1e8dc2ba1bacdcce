using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.Common;
using Resources = global::ASCommon.Properties.Resources;

namespace Welnovel.Panel.Periphery.ASCommon
{
    /// <summary>
    /// Основа плагинов автосамплеров старого поколения, работающих через хроматограф: хранит
    /// модель последовательности (состояние Панели), по очереди компилирует методику пробирки,
    /// передаёт её, даёт старт и ведёт пробирки по событиям хроматографа.
    /// </summary>
    public abstract class ASCommonPlugin<TModel, TStage> : IActivePeripheryPlugin, INotifyPropertyChanged
        where TModel : ASBaseModel<TStage>
        where TStage : ASStage
    {
        /// <summary>
        /// Builds fresh, independent models. GetSamples uses it for a given state, and
        /// StartSequence uses it for each run, so the running model never shares an instance with
        /// Model.
        /// </summary>
        private readonly Func<TModel> _modelConstructor;
        private readonly List<IPluginControl> _controls = new List<IPluginControl>();
        private string _name;
        private int _analysesCount;
        private int _currentAnalysis;
        private ASVial _currentVial;
        private int _currentStartChannel;

        /// <summary>
        /// Модель запущенной последовательности (копия Model на момент старта).
        /// </summary>
        protected TModel _runningModel;

        protected ASCommonPlugin(Func<TModel> modelConstructor, [Localizable(false)] string id, string name)
        {
            _modelConstructor = modelConstructor;
            Id = id;
            _name = name;
            Model = modelConstructor();
            // ASStatic.Plugin is static and is set again in Init, so the plugin constructed or
            // initialised last is the one the static points to.
            ASStatic.Plugin = this;
        }

        public string Id { get; private set; }

        public string PeripheryId { get; private set; }

        public string Name
        {
            get { return _name; }
            protected set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public virtual string Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        /// <summary>
        /// Модель, которую редактирует пользователь.
        /// </summary>
        public TModel Model { get; private set; }

        public IList<IPluginControl> Controls
        {
            get { return _controls; }
        }

        public int AnalysesCount
        {
            get { return _analysesCount; }
            protected set
            {
                _analysesCount = value;
                OnPropertyChanged("AnalysesCount");
            }
        }

        public int CurrentAnalysis
        {
            get { return _currentAnalysis; }
            protected set
            {
                _currentAnalysis = value;
                OnPropertyChanged("CurrentAnalysis");
            }
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Канал старта, с которым Панель запустила последовательность.
        /// </summary>
        public int StartChannel { get; private set; }

        /// <summary>
        /// Следующий анализ готовится сразу по окончании предыдущего.
        /// </summary>
        protected bool AutoNextAnalyse { get; set; }

        #region Init

        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId)
        {
            ASStatic.Host = pluginMaster;
            ASStatic.Plugin = this;
            PeripheryId = peripheryId;
            Init();
            // Runs synchronously on the calling thread (inDispatcher false), so controls hold the
            // model before Init returns.
            ProcessAllControls(a =>
            {
                var control = a as IControl;
                if (control != null)
                    control.SetModel(Model);
            }, false);
        }

        public abstract void Init();

        public void Inform(IChromatographInfo info)
        {
            // ChannelStartCount is static and shared by every plugin in the process.
            ASStatic.ChannelStartCount = info.StartChannelsCount;
            ProcessAllControls(a =>
            {
                var control = a as IControl;
                if (control != null)
                    control.ChromConfigChanged();
            }, true);
        }

        public abstract bool CheckSupport(string id);

        public abstract bool CanStartSequence(string state);

        /// <summary>
        /// Хост подтвердил запуск методики хроматографа.
        /// </summary>
        public virtual void RunMethod()
        {
        }

        /// <summary>
        /// Регистрирует параметр хоста и отдаёт его ProcessRegister.
        /// </summary>
        protected Param RegisterParameter([Localizable(false)] string paramName, string name, object value = null)
        {
            // If the host returns no parameter, FirstOrDefault gives null, ProcessRegister is
            // skipped and null is returned.
            var param = ASStatic.Host.RegisterParameters(this, new[] { paramName }).Cast<Param>().FirstOrDefault();
            if (param != null)
                ProcessRegister(param, name, value);
            return param;
        }

        protected virtual void ProcessRegister(Param param, string name, object value = null)
        {
        }

        #endregion

        #region State

        public string GetState()
        {
            return Model.ToBase64String();
        }

        public void SetState(string state, bool processingMode)
        {
            Model.LoadFromBase64String(state);
            ProcessAllControls(a =>
            {
                var control = a as IControl;
                if (control != null)
                    control.SetModel(Model);
            }, true);
        }

        public IEnumerable<ISample> GetSamples(string state)
        {
            // A null state reads the edited Model. Any other state is loaded into a new model, so
            // Model is left untouched.
            if (state == null)
                return Model.GetSamples();
            var model = _modelConstructor();
            model.LoadFromBase64String(state);
            return model.GetSamples();
        }

        public StartChannels OccupiedChannels
        {
            // When not running, the raw StartChannel is used without the GetStartChannel override.
            get { return IsRunning ? GetStartChannels() : ConvertStartChannel(StartChannel); }
        }

        protected virtual StartChannels GetStartChannels()
        {
            return ConvertStartChannel(GetStartChannel(StartChannel));
        }

        protected static StartChannels ConvertStartChannel(int channelStart)
        {
            // Channel numbers below 1 map to Start1. Otherwise channel n gives 1 << (n - 1), e.g.
            // channel 3 gives the value 4.
            return channelStart < 1 ? StartChannels.Start1 : (StartChannels)(1 << (channelStart - 1));
        }

        protected virtual int GetStartChannel(int startChannel)
        {
            return startChannel;
        }

        #endregion

        #region Sequence

        public void StartSequence(int startChannel, string state)
        {
            try
            {
                StartChannel = startChannel;
                _runningModel = _modelConstructor();
                // A null state or one that fails to load falls back to the state of the edited
                // Model.
                if (!_runningModel.LoadFromBase64String(state ?? GetState()))
                    _runningModel.LoadFromBase64String(GetState());
                // Set before controls and ProcessStartSequence run. The catch then reaches
                // InternalStopSequence, which only acts while IsRunning is true.
                IsRunning = true;
                ProcessAllControls(a =>
                {
                    var control = a as IControl;
                    if (control == null)
                        return;
                    control.IsExecuted = true;
                    control.Inform(ControlEvent.StartSequence);
                }, true);
                ProcessStartSequence();
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public void StartSequence(int startChannel, string state)");
                InternalStopSequence(true);
            }
        }

        protected virtual void ProcessStartSequence()
        {
            CurrentAnalysis = 0;
            AnalysesCount = _runningModel.GetCountAnalyses();
            RunAnalyse();
        }

        /// <summary>
        /// Готовит и запускает анализ CurrentAnalysis; пропускает пробирки, для которых методики нет,
        /// и завершает последовательность после последней.
        /// </summary>
        protected void RunAnalyse()
        {
            // One retry per RunAnalyse call. On retry the loop goes back through ProcessPause and
            // Compile for the same CurrentAnalysis.
            var secondRound = false;
            while (IsRunning && CurrentAnalysis < AnalysesCount)
            {
                // ProcessPause may stop the sequence, so IsRunning is checked again after it.
                ProcessPause(_runningModel);
                if (!IsRunning)
                    return;
                ASVial vial;
                var method = Compile(_runningModel, out vial);
                // No method means the vial is skipped. The vial may also be null, and the counter
                // still advances.
                if (method == null)
                {
                    if (vial != null)
                        vial.State = ASVial.ProcessingState.Scipped;
                    CurrentAnalysis++;
                    continue;
                }
                // Recorded before the transfer so chromatograph events on this start channel can
                // find the vial through GetCurrentVial.
                _currentVial = vial;
                _currentStartChannel = GetStartChannel(StartChannel);
                vial.State = ASVial.ProcessingState.Transfer;
                BeforeTransferMethod();
                if (!TransferMethod(method))
                {
                    if (!secondRound)
                    {
                        secondRound = true;
                        Logger.Write(Resources.ASCommonPlugin_StartSequence_Старт_не_прошёл__уходим_на_второй_круг);
                        continue;
                    }
                    vial.State = ASVial.ProcessingState.ErrorTransfer;
                    // The host is told to stop first. intern is true, so no stop command goes to
                    // the periphery.
                    ASStatic.Host.StopSequences();
                    InternalStopSequence(true);
                    return;
                }
                BeforeSendStart();
                // Sent only after a successful transfer. The loop then returns, and the next vial
                // is prepared from ProcessChromStopAnalyse, not here.
                ASStatic.Host.DataToPeriphery(this, new byte[] { 5, 3 });
                vial.State = ASVial.ProcessingState.Sampling;
                Logger.Write("{0}{1}", Resources.ASCommonPlugin_VialNum, vial.VialNumber);
                return;
            }
            // Reached when CurrentAnalysis reaches AnalysesCount, including when AnalysesCount is
            // 0, so a finished or empty run stops itself.
            if (IsRunning)
            {
                ASStatic.Host.StopSequences();
                InternalStopSequence(true);
            }
        }

        protected bool TransferMethod(byte[] method)
        {
            return ASStatic.Host.TransferMethod(this, method);
        }

        protected abstract byte[] Compile(TModel model, out ASVial vial);

        protected virtual void BeforeTransferMethod()
        {
        }

        protected virtual void BeforeSendStart()
        {
        }

        protected virtual void ProcessPause(TModel model)
        {
        }

        /// <summary>
        /// Между анализами, перед подготовкой следующего.
        /// </summary>
        protected virtual void ProcessAscNextAnalyse(TModel model)
        {
        }

        protected virtual ASVial GetCurrentVial(int channelStart)
        {
            // Only an event on the start channel of the current transfer matches. Events on other
            // channels yield null and are ignored.
            return channelStart == _currentStartChannel ? _currentVial : null;
        }

        public void StopSequence()
        {
            InternalStopSequence(false);
        }

        /// <summary>
        /// intern - остановка самим плагином (конец последовательности, ошибка), а не Панелью.
        /// </summary>
        protected void InternalStopSequence(bool intern)
        {
            // Makes stopping idempotent. IsRunning is cleared before ProcessStopSequence, so a
            // nested stop call returns at once.
            if (!IsRunning)
                return;
            IsRunning = false;
            try
            {
                ProcessStopSequence(intern);
            }
            finally
            {
                // In finally so controls leave the executed state even if ProcessStopSequence
                // throws.
                ProcessAllControls(a =>
                {
                    var control = a as IControl;
                    if (control == null)
                        return;
                    control.IsExecuted = false;
                    control.Inform(ControlEvent.StopSequence);
                }, true);
            }
        }

        protected virtual void ProcessStopSequence(bool intern)
        {
            // The stop command is sent only when the Panel stops the sequence. ResetAllVialsState
            // receives true in that case and false for an internal stop.
            if (!intern)
                SendDefaultStop();
            if (_runningModel != null)
                _runningModel.ResetAllVialsState(!intern);
        }

        protected void SendDefaultStop()
        {
            ASStatic.Host.DataToPeriphery(this, new byte[] { 5, 1 });
        }

        public void Inform(ChromEvent chromEvent, object param)
        {
            try
            {
                // Analysis start and stop are handled only while running. Convert.ToInt32 throws
                // for a non-numeric param, which the catch logs. ProcessEvent still receives every
                // event.
                if (IsRunning && (chromEvent == ChromEvent.StartAnalyse || chromEvent == ChromEvent.StopAnalyse))
                {
                    var channel = Convert.ToInt32(param);
                    if (chromEvent == ChromEvent.StartAnalyse)
                    {
                        ProcessChromStartAnalyse(channel);
                        InformControls(ControlEvent.StartAnalys);
                    }
                    else
                    {
                        ProcessChromStopAnalyse(channel);
                        InformControls(ControlEvent.StopAnalys);
                    }
                }
                ProcessEvent(chromEvent, param);
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public void Inform(ChromEvent chromEvent, object param)");
            }
        }

        void InformControls(ControlEvent controlEvent)
        {
            ProcessAllControls(a =>
            {
                var control = a as IControl;
                if (control != null)
                    control.Inform(controlEvent);
            }, true);
        }

        protected virtual void ProcessChromStartAnalyse(int channelStart)
        {
            var vial = GetCurrentVial(channelStart);
            if (vial != null)
                vial.State = ASVial.ProcessingState.Analyse;
        }

        /// <summary>
        /// Анализ пробирки закончен: она готова, и при AutoNextAnalyse готовится следующая.
        /// </summary>
        protected virtual void ProcessChromStopAnalyse(int channelStart)
        {
            var vial = GetCurrentVial(channelStart);
            if (vial == null)
                return;
            vial.State = ASVial.ProcessingState.Done;
            // Cleared so a repeated stop event for the same channel finds no vial and does not
            // advance CurrentAnalysis twice.
            _currentVial = null;
            CurrentAnalysis++;
            if (!AutoNextAnalyse)
                return;
            // The next analysis is prepared on a background thread so the event handler returns at
            // once. Exceptions are caught there, since an unhandled one on this thread would end
            // the process, and the run is stopped.
            new Thread(() =>
            {
                try
                {
                    ProcessAscNextAnalyse(_runningModel);
                    RunAnalyse();
                }
                catch (Exception ex)
                {
                    Logger.ErrWrite(ex, "protected virtual void ProcessChromStopAnalyse(int channelStart)");
                    InternalStopSequence(true);
                }
            }) { IsBackground = true }.Start();
        }

        protected virtual void ProcessEvent(ChromEvent chromEvent, object param)
        {
        }

        public void DataFromPerihery(byte[] data)
        {
            try
            {
                ProcessDataFromPeriphery(data);
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public void DataFromPerihery(byte[] data)");
            }
        }

        protected abstract void ProcessDataFromPeriphery(byte[] data);

        #endregion

        /// <summary>
        /// Выполняет action для каждого окна плагина; inDispatcher - в потоке окон.
        /// </summary>
        protected void ProcessAllControls(Action<IPluginControl> action, bool inDispatcher)
        {
            // A snapshot, so controls added or removed during the action do not break enumeration.
            // With inDispatcher the actions are only queued and run later on the dispatcher
            // thread.
            foreach (var control in _controls.ToArray())
            {
                var item = control;
                if (inDispatcher)
                    ASStatic.Dispatcher.BeginInvoke(new Action(() => action(item)));
                else
                    action(item);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // A local copy, so a handler removed between the check and the call cannot cause a
            // null call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
