using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses.Types;
using Welnovel.Converter.Logger;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Panel.Common;
using Welnovel.Panel.InterCom;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.Tasks.MSD
{
    /// <summary>
    /// Задание настройки масс-спектрометра
    /// </summary>
    public class MsdSetupTask : SchedulerTask
    {
        /// <summary>
        /// Идентификатор задания
        /// </summary>
        public const string ID = "MsdSetupTask";

        /// <summary>
        /// Происходит ли в данный момент обработка
        /// </summary>
        private bool _processing;

        /// <summary>
        /// Имя файла отчета для последней запущенной операции
        /// </summary>
        private string _reportFileName;

        /// <summary>
        /// Имя свойства SetupAction
        /// </summary>
        public string SetupActionPropertyName = "SetupAction";

        /// <summary>
        /// Действие запустить
        /// </summary>
        private MsdSetupAction _setupAction;

        /// <summary>
        /// Имя свойства TroubleAction
        /// </summary>
        public string TroubleActionPropertyName = "TroubleAction";

        /// <summary>
        /// Действие в случае неудачного завершения
        /// </summary>
        private TroubleAction _troubleAction;

        /// <summary>
        /// Синхронизационные точки, которые задание создает внутри себя.
        /// </summary>
        private readonly ObservableCollection<SchedulerSyncPoint> _internalSyncPoints = new ObservableCollection<SchedulerSyncPoint>();

        /// <summary>
        /// Имя свойства CommChannelId
        /// </summary>
        public string CommChannelIdPropertyName = "CommChannelId";

        /// <summary>
        /// Идентификатор канала коммуникации
        /// </summary>
        private string _commChannelId;

        /// <summary>
        /// Имя свойства CommunicationChannel
        /// </summary>
        public string CommunicationChannelPropertyName = "CommunicationChannel";

        /// <summary>
        /// Канал коммуникации
        /// </summary>
        private ICommunicationChannel _communicationChannel;

        /// <summary>
        /// Имя свойства InternalSettings
        /// </summary>
        public string InternalSettingsPropertyName = "InternalSettings";

        /// <summary>
        /// Внутренние настройки
        /// </summary>
        private SerializableDictionary<string, string> _internalStorage = new SerializableDictionary<string, string>();

        /// <summary>
        /// Сигнал о том, что обработка завершена
        /// </summary>
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);

        /// <summary>
        /// Список обработанных элементов.
        /// Ключ - сам объект.
        /// Значение - true - Если был закончен. false = Если был начат
        /// </summary>
        private readonly List<KeyValuePair<QueueItem, bool>> _processedItems = new List<KeyValuePair<QueueItem, bool>>();

        /// <summary>
        /// Имя свойства Recepients
        /// </summary>
        public string RecepientsPropertyName = "Recepients";

        /// <summary>
        /// Имя свойства AutoTuneName
        /// </summary>
        public string AutoTuneNamePropertyName = "AutoTuneName";

        /// <summary>
        /// Имя настройки
        /// </summary>
        private string _autoTuneName;

        /// <summary>
        /// Конструктор
        /// </summary>
        public MsdSetupTask()
        {
            // The single internal sync point runs Setup as its work; its Id is a fixed string, so
            // changing it breaks anything that refers to this point by Id.
            _internalSyncPoints.Add(new SchedulerSyncPoint
                                        {
                                            Id = "{5a81026a-fa91-489b-a674-6a6d3b93f798}", 
                                            Name = Resources.MsdSetupTask, 
                                            Work = Setup,
                                            Icon = null
                                        });

            // Subscribing here means every instance, including those made by CreateInstance,
            // listens to engine start and stop until Dispose unsubscribes it.
            SubscribeEngine();
        }

        /// <summary>
        /// Подписать сообщения о движке
        /// </summary>
        private void SubscribeEngine()
        {
            Engine.OnStart += EngineStarted;
            Engine.OnStop += EngineStopped;
        }

        /// <summary>
        /// Отписать сообщения о движке
        /// </summary>
        private void UnsubscribeEngine()
        {
            // Removing a handler that was never added is harmless for C# events, so Initialize can
            // unsubscribe before subscribing without checking.
            Engine.OnStart -= EngineStarted;
            Engine.OnStop -= EngineStopped;
        }

        /// <summary>
        /// Обработка остановки движка
        /// </summary>
        /// <param name="obj"></param>
        private void EngineStopped(SchedulerTaskEngine obj)
        {
            try
            {
                // Stopping the engine cancels the shared QueueExecutor, which also affects any
                // queue that another user of the singleton started; exceptions from Cancel are
                // swallowed so that engine shutdown goes on.
                QueueExecutor.Instance.Cancel();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Обработка запуска движка
        /// </summary>
        /// <param name="obj"></param>
        private void EngineStarted(SchedulerTaskEngine obj)
        {
            // Set on engine start and cleared only in the finally block of Setup, so
            // GetNextCycleStep stays true from engine start until a Setup run ends.
            _processing = true;
        }

        /// <summary>
        /// Уникальный идентификатор задания
        /// </summary>
        public override string Id
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Название задания
        /// </summary>
        public override string Name
        {
            get
            {
                return Resources.MsdSetupTask_Name;
            }
        }

        /// <summary>
        /// Список синхронизационных точек, которые задание создает внутри самого себя
        /// </summary>
        protected override ObservableCollection<SchedulerSyncPoint> InternalSyncPoints
        {
            get
            {
                return _internalSyncPoints;
            }
        }

        /// <summary>
        /// Действие запустить
        /// </summary>
        public MsdSetupAction SetupAction
        {
            get
            {
                return _setupAction;
            }
            set
            {
                SetProperty(ref _setupAction, value, SetupActionPropertyName);
            }
        }

        /// <summary>
        /// Действие в случае неудачного завершения
        /// </summary>
        public TroubleAction TroubleAction
        {
            get
            {
                return _troubleAction;
            }
            set
            {
                SetProperty(ref _troubleAction, value, TroubleActionPropertyName);
            }
        }

        /// <summary>
        /// Идентификатор канала коммуникации
        /// </summary>
        public string CommChannelId
        {
            get
            {
                return _commChannelId;
            }
            set
            {
                // Recepients is also announced as changed, because its value is looked up by the
                // channel id.
                SetProperty(ref _commChannelId, value, CommChannelIdPropertyName, RecepientsPropertyName);
                // The channel is resolved again on every id change, including during XML
                // deserialization, so CommunicationChannel follows the stored id.
                CommunicationChannel = CommunicationChannelsPluginManager.Instance[value];
            }
        }

        /// <summary>
        /// Канал передачи сообщений
        /// </summary>
        [XmlIgnore]
        public ICommunicationChannel CommunicationChannel
        {
            get
            {
                return _communicationChannel;
            }
            private set
            {
                SetProperty(ref _communicationChannel, value, CommunicationChannelPropertyName);
            }
        }

        /// <summary>
        /// Внутренние настройки
        /// </summary>
        public string InternalSettings
        {
            get
            {
                return Serializer.SerializeToStrig(_internalStorage);
            }
            set
            {
                // A null or empty string keeps the current storage, and a failed deserialization
                // that returns null gives an empty dictionary, so _internalStorage is never null.
                if (!string.IsNullOrEmpty(value))
                {
                    _internalStorage = Serializer.DeserializeFromString<SerializableDictionary<string, string>>(value) ?? new SerializableDictionary<string, string>();
                }
            }
        }

        /// <summary>
        /// Список получателей
        /// </summary>
        [XmlIgnore]
        public string Recepients
        {
            get
            {
                // Gives null when there is no entry for the current channel yet or when
                // CommChannelId is null; Setup reads this property whenever a channel is set.
                return _internalStorage[CommChannelId];
            }
            set
            {
                // Recipients are stored per channel id, so switching channels shows that channel's
                // own list.
                _internalStorage[CommChannelId] = value;
                RaisePropertyChanged(RecepientsPropertyName);
            }
        }


        /// <summary>
        /// Имя настройки
        /// </summary>
        public string AutoTuneName
        {
            get
            {
                return _autoTuneName;
            }
            set
            {
                SetProperty(ref _autoTuneName, value, AutoTuneNamePropertyName);
            }
        }

        /// <summary>
        /// Происходит ли в данный момент обработка
        /// </summary>
        /// <returns></returns>
        public override bool GetNextCycleStep()
        {
            return _processing;
        }

        /// <summary>
        /// Подготовка задания ко вновь созданному анализу
        /// </summary>
        /// <param name="event"></param>
        public override void PrepareToNextAnalysis(SchedulerEvent @event)
        {

        }

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Initialize()
        {
            // Unsubscribing first keeps a repeated Initialize from attaching the handlers twice.
            UnsubscribeEngine();
            SubscribeEngine();
        }

        /// <summary>
        /// Создать новый экземпляр
        /// </summary>
        /// <returns>Новый экземпляр</returns>
        public override SchedulerTask CreateInstance()
        {
            return new MsdSetupTask();
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeEngine();
        }

        /// <summary>
        /// Выполнение настройки
        /// </summary>
        private bool? Setup()
        {
            // Cleared first so that a report file from an earlier run is never attached to this
            // run's message.
            _reportFileName = null;

            var queueExecutor = QueueExecutor.Instance;

            try
            {
                var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
                var msdSupport = scheduler.Instrument as IMsdSupport;

                // With no MSD-capable instrument the step counts as passed, so the schedule goes
                // on.
                if (msdSupport == null)
                {
                    return true;
                }

                Welnovel.Msd.Communication.Msd msd;

                // Подождем 5 секунд
                for (int i = 5; i > 0; i--)
                {
                    // A five second on-screen countdown, one popup per second, runs before the
                    // wait for the instrument.
                    MessageHelper.PopupMessage(i.ToString(), Ph.P(), 0xFF33FF33);
                    Thread.Sleep(1000);
                }

                MessageHelper.PopupMessage(string.Empty, Ph.P(), 0xFFFF0000);

                // Ждем готовности масс-спектрометра
                if (!WaitHelper.Wait(() => msdSupport.MsdProcessor.MethodTransferred.WaitOne(1000), 1000, () => Engine.StopPending))
                {
                    return false;
                }

                // Removing before adding keeps exactly one OnProgress handler on the shared
                // executor, even after an earlier run that ended abnormally.
                queueExecutor.OnProgress -= OnProgress;
                queueExecutor.OnProgress += OnProgress;

                msd = msdSupport.MsdProcessor.Msd as Welnovel.Msd.Communication.Msd;

                if (msd == null)
                {
                    return true;
                }

                // Reset before the queue starts so that results and the completion signal from a
                // previous run cannot satisfy this run's wait.
                _processedItems.Clear();
                _completed.Reset();

                switch (SetupAction)
                {
                    case MsdSetupAction.Diagnostics:

                        // Diagnostics goes on past failing items so that every test gets a result;
                        // a tune stops at the first error.
                        QueueExecutor.Instance.IsSkipErrors = true;
                        QueueExecutor.Instance.RunAsync(ReportTest.DefaultQueueItems,
                                                        new QueueState(msd, msd.Tunes["<E+>", true], false));
                        break;

                    case MsdSetupAction.Tune:

                        // Storage names map key to display name; the tune is found by its display
                        // name, and with no match the default pair has a null Key.
                        var supplyFileName = QueueStorage.GetNames(msd).FirstOrDefault(t => t.Value == AutoTuneName);

                        if (supplyFileName.Key == null)
                        {
                            return false;
                        }

                        var queueItems = QueueStorage.LoadAsQueueItems(supplyFileName.Key);
                        
                        QueueExecutor.Instance.IsSkipErrors = false;
                        QueueExecutor.Instance.RunAsync(queueItems,
                                                        new QueueState(msd, msd.Tunes["<E+>", true], false));
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Waits with no timeout until OnProgress sees number == int.MaxValue; if the
                // executor never reports that, this thread blocks for good.
                _completed.WaitOne();


                // Only items that reported Faulted are collected; items without a Faulted entry
                // are not listed as errors.
                var errors = _processedItems.Where(pi => !pi.Value).ToArray();
                var operationName = TypeDescriptor.GetConverter(typeof (MsdSetupAction)).ConvertToString(SetupAction);
                var messageToSend = errors.Length == 0
                                  ? string.Format(Resources.MsdSetupTask_SetupOk, operationName, DateTime.Now)
                                  : string.Format(Resources.MsdSetupTask_SetupWrong, operationName, string.Join(", ", errors.Select(bi => bi.Key.Name)), DateTime.Now);

                EventsLogger.Info(this, messageToSend);

                // Recipients are separated by ";" and empty entries are dropped, so "a;;b;" gives
                // two addresses.
                if (CommunicationChannel != null && !string.IsNullOrEmpty(Recepients))
                {
                    var attachableChannel = CommunicationChannel as IAttachableCommunicationChannel;

                    // The report is attached only when the channel supports attachments and a
                    // report item finished with a result file.
                    if (attachableChannel != null && !string.IsNullOrEmpty(_reportFileName))
                    {
                        attachableChannel.SendMessage(Recepients.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries), messageToSend, new []{_reportFileName});
                    }
                    else
                    {
                        CommunicationChannel.SendMessage(Recepients.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries), messageToSend);
                    }
                }

                if (errors.Length > 0 && TroubleAction == TroubleAction.StopSequence)
                {
                    EventsLogger.Info(this, "Останавливаем планировщик");
                    // The scheduler is stopped only when an item failed and the trouble action
                    // asks for it; otherwise the step still returns true.
                    scheduler.Stop();
                }

                return true;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the cycle step ends and the
                // handler leaves the shared executor.
                _processing = false;

                queueExecutor.OnProgress -= OnProgress;
            }
        }

        /// <summary>
        /// Обработчик прогресса AutoTune
        /// </summary>
        /// <param name="state">Состояние процесса</param>
        /// <param name="item">Элемент</param>
        /// <param name="number">Номер элемента, номер элемента = int.MaxValue будет тогда, когда очередь завершилась полностью со всеми результатами</param>
        /// <param name="phase">Фаза</param>
        private void OnProgress(QueueState state, IQueueItem<QueueState> item, int number, QueueItemPhase phase)
        {
            EventsLogger.Info(this, "Item = {0}; Number = {1}; Phase = {2}", item, number, phase);

            var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

            // Progress is ignored when the parent instrument is not MSD-capable, so results and
            // the completion signal are not recorded then.
            if (!(scheduler.Instrument is IMsdSupport))
            {
                return;
            }

            switch (phase)
            {
                case QueueItemPhase.Completed:

                    if (item != null)
                    {
                        // The as cast gives null for an item that is not a QueueItem, and that
                        // null key is stored as it is.
                        _processedItems.Add(new KeyValuePair<QueueItem, bool>(item as QueueItem, true));
                    }

                    var reportTime = item as ReportTune;

                    if (reportTime != null)
                    {
                        _reportFileName = reportTime.Result;
                    }

                    var reportTest = item as ReportTest;

                    if (reportTest != null)
                    {
                        _reportFileName = reportTest.Result;
                    }

                    break;

                case QueueItemPhase.Faulted:

                    if (item != null)
                    {
                        _processedItems.Add(new KeyValuePair<QueueItem,bool>(item as QueueItem, false));    
                    }

                    break;

                default:
                    // The default case sits above Starting, but C# matches switch labels by value,
                    // so Starting still reaches its own case.
                    throw new ArgumentOutOfRangeException("phase", phase, null);

                case QueueItemPhase.Starting:

                    break;
            }

            // int.MaxValue marks the end of the whole queue and releases the wait in Setup.
            if (number == int.MaxValue)
            {
                _completed.Set();
            }
        }
    }
}
