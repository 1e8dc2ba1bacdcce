/*
 * Abstract base for an analysis task placed in a scheduler. It presents its sync points as one
 * list: a fixed Start point, the points the subclass supplies, then a fixed Finish point. Later
 * changes to the subclass list are mirrored into that list on the GUI thread. Each point's line
 * link is kept both in its SyncLineId and in SyncPointsConnections, the map that gets serialized.
 * Status is computed from IsActive and TroublesCount, and each task owns a SchedulerTaskEngine
 * built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Задача анализа.
    /// </summary>
    [Serializable]
    public abstract class SchedulerTask : SchedulerElement, IPluginMetadata, IDisposable
    {
        /// <summary>
        /// Id задачи.
        /// </summary>
        public abstract string Id { get; }

        /// <summary>
        /// Имя задачи.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Every task gets its own Start and Finish objects, but their Ids are the same in all
        /// tasks, so the connections map is kept per task.
        /// </summary>
        protected SchedulerSyncPoint StartSyncPoint = new SchedulerSyncPoint
        {
            Id = "{dd249ecb-7a74-4c98-b2a4-0551a9a1e639}",
            Name = Resources.Start,
            Icon = Resources.BeginIcon
        };

        protected SchedulerSyncPoint FinishSyncPoint = new SchedulerSyncPoint
        {
            Id = "{0d49fe4f-e411-40f2-9b97-6a7100c85a02}",
            Name = Resources.Finish,
            Icon = Resources.EndIcon
        };

        /// <summary>
        /// Синхронирзационные точки
        /// </summary>
        protected abstract ObservableCollection<SchedulerSyncPoint> InternalSyncPoints { get; }

        /// <summary>
        /// Ordered Start, subclass points, Finish; this is what SyncPoints returns and what the
        /// change handler below keeps up to date.
        /// </summary>
        private readonly ObservableCollection<SchedulerSyncPoint> _syncPointsCache =
            new ObservableCollection<SchedulerSyncPoint>();

        private readonly GroupActionIds _groupActions = new GroupActionIds();
        private readonly SchedulerTaskEngine _engine;
        /// <summary>
        /// Maps sync point Id to sync line Id for serialization; the live link is each point's
        /// SyncLineId.
        /// </summary>
        private SerializableDictionary<string, string> _syncPointsConnections = new SerializableDictionary<string, string>();
        private bool _isActive = true;
        private int _cycles = 1;

        public string CyclesCompletedPropertyName = "CyclesCompleted";

        [Browsable(false)]
        public SerializableDictionary<string, string> SyncPointsConnections
        {
            // Refreshes the entries from the current points before returning, so saving writes the
            // present links; the getter only adds or overwrites keys and never removes them.
            get
            {
                foreach (var syncPoint in SyncPoints)
                {
                    _syncPointsConnections[syncPoint.Id] = syncPoint.SyncLineId;
                }
                return _syncPointsConnections;
            }
            // Assigning a loaded map pushes each matching line Id onto the points already in
            // SyncPoints.
            set
            {
                _syncPointsConnections = value;
                foreach (var syncPoint in SyncPoints)
                {
                    // A point whose Id has no entry in the assigned map gets no line: the indexer
                    // gives null for a missing key.
                    syncPoint.SyncLineId = _syncPointsConnections[syncPoint.Id];
                }
            }
        }

        /// <summary>
        /// Синхронирзационные точки
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public ObservableCollection<SchedulerSyncPoint> SyncPoints
        {
            get { return _syncPointsCache; }
        }

        private void InternalSyncPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For a Reset, such as Clear, the event lists no old items, so the points to drop are
            // found by comparing the cache with InternalSyncPoints, always keeping Start and
            // Finish.
            Action actionChangedCollection = () =>
            {
                // The nearest SchedulerEvent above this task is asked to add or remove points on
                // their lines whenever a linked point enters or leaves.
                var scheduler = this.GetParent<SchedulerEvent>();
                
                //Удаляем из кэша все, что удалили из конфигурации
                var oldItems = e.Action == NotifyCollectionChangedAction.Reset
                    ? SyncPoints.Where(sp => sp != StartSyncPoint && sp != FinishSyncPoint && !InternalSyncPoints.Contains(sp)).ToList()
                    : e.OldItems?.OfType<SchedulerSyncPoint>();
                if (oldItems != null)
                {
                    foreach (var item in oldItems)
                    {
                        SyncPoints.Remove(item);
                        // A dropped point loses its parent, and only points with a SyncLineId are
                        // taken off their line.
                        item.Parent = null;
                        if (!string.IsNullOrEmpty(item.SyncLineId))
                        {
                            scheduler.UpdateSyncLine(item, (points, point) => points.Remove(point));
                        }
                    }
                }

                //Добавляем новые точки во внутренний кэш.
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems.OfType<SchedulerSyncPoint>())
                    {
                        // The cache has Start at index 0, so an insert at internal index n lands
                        // at cache index n + 1: with p0 and p1 present, an insert at index 2 goes
                        // to cache index 3, after Start, p0 and p1 and before Finish.
                        SyncPoints.Insert(e.NewStartingIndex + 1, item);
                        // The new point's Parent becomes this task, matching the points built in
                        // the constructor.
                        item.Parent = this;
                        // A new point with no entry in the connections map gets no line.
                        item.SyncLineId = _syncPointsConnections[item.Id];
                        if (!string.IsNullOrEmpty(item.SyncLineId))
                        {
                            scheduler.UpdateSyncLine(item, (points,point) => points.Add(point));
                        }
                    }
                }
            };
            // The cache update always runs on the GUI thread: directly when already on it,
            // otherwise through PanelThreadHelper.Invoke.
            if (PanelThreadHelper.IsGuiThread())
            {
                actionChangedCollection();
                
            }
            else
            {
                PanelThreadHelper.Invoke(actionChangedCollection);
            }
        }

        private IEnumerable<SchedulerSyncPoint> BuildSyncPointsCache()
        {
            // Builds Start, then the subclass points in their order, then Finish, and makes this
            // task the parent of each.
            var points = new List<SchedulerSyncPoint> { StartSyncPoint };
            points.AddRange(InternalSyncPoints);
            points.Add(FinishSyncPoint);
            points.ProcessAll(sp => sp.Parent = this);
            return points;
        }

        /// <summary>
        /// InternalSyncPoints is read here, before any derived constructor body has run; a null
        /// result leaves only Start and Finish and no change tracking.
        /// </summary>
        protected SchedulerTask()
        {
            _groupActions.Owner = this;
            _engine = new SchedulerTaskEngine(this);
            StartSyncPoint.Parent = this;
            FinishSyncPoint.Parent = this;
            if (InternalSyncPoints == null)
            {
                SyncPoints.Add(StartSyncPoint);
                SyncPoints.Add(FinishSyncPoint);
                return;
            }
            foreach (var syncPoint in BuildSyncPointsCache())
            {
                SyncPoints.Add(syncPoint);
            }
            // Removing before adding keeps a single subscription even if the handler were already
            // attached.
            InternalSyncPoints.CollectionChanged -= InternalSyncPointsCollectionChanged;
            InternalSyncPoints.CollectionChanged += InternalSyncPointsCollectionChanged; 
        }

        /// <summary>
        /// Количество циклов.
        /// </summary>
        public int Cycles
        {
            get { return _cycles; }
            // Values below 1 are stored as 1: setting 0 or -3 leaves Cycles at 1.
            set { SetProperty(ref _cycles, Math.Max(value, 1)); }
        }


        private int _cyclesCompleted;

        /// <summary>
        /// Отработано циклов.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public int CyclesCompleted
        {
            get { return _cyclesCompleted; }
            protected set { SetProperty(ref _cyclesCompleted, value, CyclesCompletedPropertyName); }
        }

        private SchedulerTaskStatus _status;

        /// <summary>
        /// Статус задачи.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public SchedulerTaskStatus Status
        {
            // An inactive task always reads as Disabled; otherwise three or more troubles read as
            // Banned, whatever was stored. Example: with IsActive true, TroublesCount 3 and a
            // stored Processing, this gives Banned, while TroublesCount 2 gives Processing.
            get
            {
                if (!IsActive)
                {
                    return SchedulerTaskStatus.Disabled;
                }
                return TroublesCount > 2 ? SchedulerTaskStatus.Banned : _status;
            }
            // Only the stored value changes here; the value read back may still be Disabled or
            // Banned.
            set { SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Имя свойства котоое хранит информацию о том, в начальном пребывании задача или нет.
        /// </summary>
        public const string IsPreprocessingPropertyName = "IsPreprocessing";

        private bool _isPreprocessing = false;

        /// <summary>
        /// Признак того, что задача находится в начальном состоянии. 
        /// Это значит, что она ни с кем не синхронизирована.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool IsPreprocessing
        {
            get { return _isPreprocessing; }
            set { SetProperty(ref _isPreprocessing, value, IsPreprocessingPropertyName); }
        }

        /// <summary>
        /// Текущая синхронизационная точка.
        /// </summary>
        private SchedulerSyncPoint _currentSyncPoint;

        /// <summary>
        /// Текущая синхронизационная точка.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public SchedulerSyncPoint CurrentSyncPoint
        {
            get { return _currentSyncPoint; }
            internal set
            {
                // Notifies on the calling thread and then again through PanelThreadHelper.Invoke,
                // the path used elsewhere in this class to reach the GUI thread.
                _currentSyncPoint = value;
                RaisePropertyChanged("CurrentSyncPoint");
                PanelThreadHelper.Invoke(() => RaisePropertyChanged("CurrentSyncPoint"));
            }
        }

        /// <summary>
        /// Метод получающий следующий шаг анализа, когда отработали все синхронизационные точки.
        /// </summary>
        /// <returns>true, если цикл еще не закончен, иначе - false.</returns>
        public abstract bool GetNextCycleStep();

        /// <summary>
        /// Метод для подготовки к следующему запуску анализа
        /// </summary>
        /// <param name="event">Команда</param>
        public abstract void PrepareToNextAnalysis(SchedulerEvent @event);

        /// <summary>
        /// Инициализация анализа перед стартом циклограммы.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Создание экземпляра задачи анализа.
        /// </summary>
        /// <returns></returns>
        public abstract SchedulerTask CreateInstance();

        private string _groupId = null;

        [Browsable(false)]
        public string GroupId
        {
            get { return _groupId; }
            set { SetProperty(ref _groupId, value); }
        }

        /// <summary>
        /// A read-only collection property, so XmlSerializer fills the existing instance on load
        /// rather than replacing it.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<string> GroupActions
        {
            get { return _groupActions; }
        }

        /// <summary>
        /// Returns the status to Waiting and clears IsNew; CyclesCompleted, TroublesCount and
        /// Runned are left as they are.
        /// </summary>
        public virtual void Reset()
        {
            Status = SchedulerTaskStatus.Waiting;
            IsNew = false;
        }

        public const string IsNewPropertyName = "IsNew";
        private bool _isNew;

        [XmlIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value, IsNewPropertyName); }
        }

        public const string TroublesCountPropertyName = "TroublesCount";
        private int _troublesCount;

        [XmlIgnore]
        public int TroublesCount
        {
            get { return _troublesCount; }
            // Also notifies Status, since the Banned threshold depends on this count.
            set { SetProperty(ref _troublesCount, value, TroublesCountPropertyName, "Status"); }
        }


        public const string RunOncePropertyName = "RunOnce";
        private bool _runOnce;

        public bool RunOnce
        {
            get { return _runOnce; }
            set { SetProperty(ref _runOnce, value, RunOncePropertyName); }
        }

        public const string RunnedPropertyName = "Runned";
        private bool _runned;

        /// <summary>
        /// A runtime flag that is not saved, unlike RunOnce above.
        /// </summary>
        [XmlIgnore]
        public bool Runned
        {
            get { return _runned; }
            set { SetProperty(ref _runned, value, RunnedPropertyName); }
        }

        public const string NumberPropertyName = "Number";
        private int _number;

        [Browsable(false)]
        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value, NumberPropertyName); }
        }

        public abstract void Dispose();

        public const string IsExpandedPropertyName = "IsExpanded";

        private bool _isExpanded = true;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value, IsExpandedPropertyName); }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SchedulerTaskEngine Engine
        {
            get { return _engine; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Notifies both IsActive and Status, and logs only when SetProperty reports a
                // change.
                if (SetProperty(ref _isActive, value, "IsActive", "Status"))
                {
                    EventsLogger.Info(this, $"Сменилась активность задачи {Id} IsActive = {value}");
                }
            }
        }

        public const string CommentPropertyName = "Comment";

        private string _comment;

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, CommentPropertyName); }
        }
    }
}
