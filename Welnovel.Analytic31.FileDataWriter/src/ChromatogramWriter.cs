namespace Welnovel.Analytic31.FileDataWriter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Welnovel.A4MSD.SearchResult;
    using Welnovel.Analytic3.ProcessCommand;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.CommonClasses.Connection;
    using Welnovel.Analytic31.CommonClasses.PDA;
    using Welnovel.Analytic31.DataAccesHub;
    using Welnovel.Analytic31.DataProcess;
    using Welnovel.Chromatogram.Model;

    /// <summary>
    /// Outcome of SetRecordPackage when a package comes back from a calculation: Success replaces
    /// the record package, Unsuccess means another chromatogram is being recorded,
    /// RecordPackageIsNull means nothing is being recorded.
    /// </summary>
    public enum SetRecordPackageResult
    {
        /// <summary>	Enum constant Success. </summary>
        Success,
        /// <summary>	Enum constant Unsuccess. </summary>
        Unsuccess,
        /// <summary>	Enum constant RecordPackageIsNull. </summary>
        RecordPackageIsNull
    }

    /// <summary>
    ///     Реализует файловый рекордер, который записывает данные с хроматогрфа в файл на диске.
    /// </summary>
    public class ChromatogramWriter : BaseAsyncCalculation
    {
        // флаг, выставляется на время записи, проверяется при старте записи и при обработке данных.
        private bool _inRecord;

        // Объект, который отвечает за запись MSD-данных.
        private readonly IMsdWriter _msdWriter;

        // настройки проекта.
        private ProjectSettings _projectSettings;

        // Объект синхронизации с основной программой.
        private readonly EventWaitHandle _methodEvent;

        // Флаг, показывающий, выполняется ли расчёт.
        private bool _isCalculating;

        // идентификатор метода, выбранного в панели.
        private readonly string _panelMethodId;
        /// <summary>
        /// Replaced by SelectProject; ProjectProvider and DataProvider read through it, so they
        /// follow the selected project.
        /// </summary>
        private IDataStore _dataStore;

        // Провайдер хранилища данных.
        private readonly UniversalStorage _projectStorage = new UniversalStorage();

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public ChromatogramWriter(string providerString,
            string panelMethodId, IMsdWriter writer)
        {
            StaticLog.LogWriter("Project={0}", providerString);
            // Must run before the method check below, which reads _dataStore.
            SelectProject(providerString);

            // An id the project does not know as a method is dropped, so recording then starts
            // without a method.
            _panelMethodId = _dataStore.ProjectProvider.IsMethod(panelMethodId) ? panelMethodId : null;

            // Manual reset: once set, every later start of a record passes the wait at once.
            _methodEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

            if (_panelMethodId == null)
            {
                // No method to load, so a start of record must not wait for one.
                _methodEvent.Set();
            }
            else
            {
                // DataProviderLoaded sets _methodEvent when this load finishes, whether it
                // succeeds or fails; it matches the load by this object as the source.
                DataProvider.AsyncLoad(_panelMethodId, new DataProviderArgs(this));
            }

            // A null writer is replaced by a writer that does nothing, so the MSD calls need no
            // null checks.
            _msdWriter = writer ?? new DummyMsdWriter();
            _msdWriter.Loaded += OnMSDStarted;
        }

        /// <summary>	Sets a connection. </summary>
        /// <param name="connection">	The connection. </param>
        public void SetConnection(IConnection connection)
        {
            Connection = connection;

            // Method is replaced each time the connection transfers a package, so it can overwrite
            // the method loaded from the panel.
            connection.OnMethodTransfered += delegate (object sender, ChromatogramPackage package)
            {
                Method = package;
            };

            connection.StartRecord += ConnectionStartRecord;
            connection.FinishRecord += ConnectionFinishRecord;
            connection.ProcessData += ConnectionProcessData;
        }

        /// <summary>	Event queue for all listeners interested in MSDStarted events. </summary>
        public event Action MSDStarted;

        /// <summary>
        /// Listeners run through Utils.BeginInvoke rather than on the thread that raised the event.
        /// </summary>
        private void OnMSDStarted()
        {
            Action handler = MSDStarted;
            if (handler != null) Utils.BeginInvoke(handler);
        }

        /// <summary>	Event queue for all listeners interested in MSDFinished events. </summary>
        public event Action MSDFinished;

        private void OnMSDFinished()
        {
            Action handler = MSDFinished;
            if (handler != null) Utils.BeginInvoke(handler);
        }

        /// <summary>	Event queue for all listeners interested in FinishRecord events. </summary>
        public event PanelEvent FinishRecord;

        private void OnFinishRecord()
        {
            PanelEvent handler = FinishRecord;
            if (handler != null) Utils.BeginInvoke(() => handler(this));
        }

        /// <summary>	Event queue for all listeners interested in CheckPreview events. </summary>
        public event PanelEvent CheckPreview;

        /// <summary>Вызывает событие открытия предпросмотра различных форм</summary>
        private void OnCheckPreview()
        {
            PanelEvent handler = CheckPreview;
            if (handler != null) Utils.BeginInvoke(() => handler(this));
        }


        public IMsdWriter MsdWriter
        {
            get { return _msdWriter; }
        }

        /// <summary>	Gets or sets the project settings. </summary>
        /// <value>	The project settings. </value>
        public ProjectSettings ProjectSettings
        {
            get { return _projectSettings; }
            set
            {
                _projectSettings = value;
                OnPropertyChanged("ProjectSettings");
            }
        }

        /// <summary>	Gets the project storage. </summary>
        /// <value>	The project storage. </value>
        public UniversalStorage ProjectStorage
        {
            get { return _projectStorage; }
        }

        public object ProjectSettingsUI { get; set; }

        /// <summary>	Event queue for all listeners interested in OnProjectChanged events. </summary>
        public event Action<object> OnProjectChanged;


        /// <summary>	Выбор проекта по строковому признаку. </summary>
        /// <param name="providerString">	The provider string. </param>
        public void SelectProject(string providerString)
        {
            // Unsubscribe from the old provider first so its Loaded and Saved events no longer
            // reach this object.
            if (_dataStore != null)
            {
                SubscribeDataProvider(_dataStore.DataProvider, false);
            }
            _dataStore = DataHub.CreateStore(providerString) ?? DataHub.CreateDefaultStore();
            SubscribeDataProvider(_dataStore.DataProvider, true);

            // При смене проекта загружается самая свежая версия файла настроек
            Storage.ProjectStorage.Load(_dataStore.ProjectProvider.GetConfigFileName(_dataStore.ProjectProvider.Name));

            ProjectSettings = new ProjectSettings(Storage.ProjectStorage);

            CallOnProjectChanged();
        }

        /// <summary>	Raises the OnProjectChanged event. </summary>
        private void CallOnProjectChanged()
        {
            var handler = OnProjectChanged;
            if (handler != null) Utils.BeginInvoke(() => handler(this));
        }

        /// <summary>
        /// Always removes the handlers first, so calling it twice with true still leaves one
        /// subscription.
        /// </summary>
        private void SubscribeDataProvider(IDataProvider provider, bool flg)
        {
            provider.Loaded -= DataProviderLoaded;
            provider.Saved -= DataProviderSaved;
            if (!flg) return;
            provider.Loaded += DataProviderLoaded;
            provider.Saved += DataProviderSaved;
        }

        /// <summary>	Gets or sets a value indicating whether this object is calculating. </summary>
        /// <value>	true if this object is calculating, false if not. </value>
        public bool IsCalculating
        {
            get { return _isCalculating; }
            set
            {
                _isCalculating = value;
                OnPropertyChanged("IsCalculating");
            }
        }

        /// <summary>	Gets the connection. </summary>
        /// <value>	The connection. </value>
        public IConnection Connection { get; private set; }

        /// <summary>	Event queue for all listeners interested in Saved events. </summary>
        public event DataAction Saved;

        /// <summary>
        /// Handles finished saves from the data provider and is also called directly at the start
        /// of a record with the result of adding it to the project.
        /// </summary>
        private void DataProviderSaved(object sender, FinishedDataProviderArgs args)
        {
            if (args.IsSuccessful)
            {
                if (args.CreateNew)
                {
                    ProjectJournal.ChromatogramCreated(args.Name);
                    IConnection connection = Connection;

                    using (Utils.TryImpersonate())
                    {
                        // The MSD writer is set up only when a new chromatogram is created, not
                        // when an existing one is saved again.
                        _msdWriter.InitData(connection.MsdInfo, args.ChromatogramPackage.Chromatogram,
                            DataHub.CleanString(args.Name));
                    }

                    StaticLog.LogWriter("Хроматограмма добавлена в проект {0}", args.Name);

                    IList<string> chromatograms = ProjectProvider.Chromatograms;

                    // A read-only list is left as it is; otherwise the id is added at most once,
                    // under a lock on the list.
                    if (!chromatograms.IsReadOnly)
                    {
                        lock (chromatograms)
                        {
                            string id = ProjectProvider.ConvertToNavigationString(args.Name);
                            if (!chromatograms.Contains(id))
                                chromatograms.Add(id);
                        }
                    }

                    connection.SetCurrentChromatogram(
                        ProjectProvider.ConvertToNormal(args.Name));

                    //если создана новая хроматограмма или после анализа, то передаем ее
                    SetRecordPackage(args.ChromatogramPackage, true);
                }
                else
                {
                    ProjectJournal.ChromatogramChanged(args.Name);
                }
            }
            else
            {
                StaticLog.Log(args.Exception);
            }

            DataAction handler = Saved;
            if (handler != null) Utils.BeginInvoke(() => handler(this, args));
        }


        /// <summary>	Gets or sets the MSd search result. </summary>
        /// <value>	The MSd search result. </value>
        public MSDSearchResult MSDSearchResult { get; set; }

        /// <summary>	Gets the channels 3 d. </summary>
        /// <value>	The channels 3 d. </value>
        public List<FixChannel3D> Channels3D
        {
            get { return Connection.Channels3D; }
        }

        /// <summary>	Sync channels. </summary>
        private void SyncChannels()
        {
            ChromatogramPackage package = RecordPackage;
            if (package != null)
                Connection.SyncChannels(package.Chromatogram);
        }


        /// <summary>	Connection finish record. </summary>
        /// <param name="sender">	Source of the event. </param>
        private void ConnectionFinishRecord(object sender)
        {
            // Cleared first, so data that comes in after this no longer counts as part of the
            // finished record.
            _inRecord = false;

            OnFinishRecord();

            // Channels are synced and the PDA channels saved before the chosen end-of-analysis
            // action saves or calculates.
            SyncChannels();
            SavePDAChannels();

            ChromatogramPackage package = RecordPackage;
            if (package != null)
            {
                Chromatogram chromatogram = package.Chromatogram;
                chromatogram.SetInRecord(false);
                chromatogram.SetEndTime(DateTime.Now);
            }

            switch (ProjectSettings.ConnectionSettings.ActionEndAnalyse)
            {
                case ActionEndAnalyse.None:
                    AsyncSave(RecordPackage, GetAddData());
                    OnCheckPreview();
                    break;
                case ActionEndAnalyse.ExecuteCalculation:
                    ExecuteCalculation(GetSavePackageParam(true));
                    break;
                case ActionEndAnalyse.ExecuteReport:
                    // isReport is true, so reports are printed whatever the calibration form says.
                    ExecuteCalculation(GetSavePackageParam(true), null, true);
                    break;
            }
        }

        private void SavePDAChannels()
        {
            ChromatogramPackage package = RecordPackage;
            List<FixChannel3D> channels3D = Channels3D;
            if (package == null || channels3D == null || !channels3D.Any()) return;
            StaticLog.LogInfo("Сохранение ДМД-каналов");
            DataProvider.SavePDAChannels(package.Chromatogram.Provider, channels3D);
        }

        private AddData GetAddData()
        {
            return new AddData(MsdWriter.MSDSearchResult);
        }

        /// <summary>
        /// The returned action saves the calculated package when the calculation completes; the MSD
        /// data is read now, when the action is built, not when it runs.
        /// </summary>
        public ActionCalcParam GetSavePackageParam(bool isFinishRecord)
        {
            AddData addData = GetAddData();

            return
                new ActionCalcParam(
                    a =>
                    {
                        ChromatogramPackage cp = a as ChromatogramPackage;
                        AsyncSave(cp, addData);
                        if (isFinishRecord)
                            OnCheckPreview();
                    });
        }

        /// <summary>	Async save. </summary>
        /// <param name="package">	The package. </param>
        public void AsyncSave(ChromatogramPackage package)
        {
            AsyncSave(package, GetAddData());
        }


        /// <summary>	Async save. </summary>
        /// <param name="package"> 	The package. </param>
        /// <param name="addData"> 	Information describing the add. </param>
        /// <param name="saveParam">	(Optional) Options for controlling the save. </param>
        public void AsyncSave(ChromatogramPackage package, AddData addData, SaveParam saveParam = null)
        {
            // A missing saveParam becomes new SaveParam(true).
            saveParam = saveParam ?? new SaveParam(true);
            _dataStore.DataProvider.AsyncSave(package, addData, saveParam);
        }

        /// <summary>	Saves. </summary>
        /// <param name="package"> 	The package. </param>
        /// <param name="addData"> 	Information describing the add. </param>
        /// <param name="saveParam">	(Optional) Options for controlling the save. </param>
        /// <returns>	A FinishedDataProviderArgs. </returns>
        public FinishedDataProviderArgs Save(ChromatogramPackage package, AddData addData,
            SaveParam saveParam = null)
        {
            saveParam = saveParam ?? new SaveParam(true);
            return DataProvider.Save(package, addData, saveParam);
        }


        /// <summary>	Gets the project provider. </summary>
        /// <value>	The project provider. </value>
        public IProjectProvider ProjectProvider
        {
            get { return _dataStore.ProjectProvider; }
        }

        public IDataProvider DataProvider
        {
            get { return _dataStore.DataProvider; }
        }

        public ChromatogramPackage Method { get; private set; }

        private ChromatogramPackage _recordPackage;

        public const string RecordPackageStr = "RecordPackage";


        public ChromatogramPackage RecordPackage
        {
            get { return _recordPackage; }
            private set
            {
                _recordPackage = value;

                // Channels are synced only while this chromatogram or the connection is recording.
                if (value != null)
                {
                    Chromatogram chromatogram = value.Chromatogram;


                    if (chromatogram.GetInRecord() || Connection.InRecord)
                        SyncChannels();

                    // Only the chromatogram the connection is currently writing takes over its
                    // in-record flag.
                    if (Connection.Chromatogram.IsSame(chromatogram))
                        chromatogram.SetInRecord(Connection.InRecord); // выравниваем все ниши
                }

                

                if (_recordPackage != null)
                {
                    GraduationLevelController.SetupGraduationLevel(_recordPackage.Chromatogram);
                    RecordPackageId = _recordPackage.Chromatogram.Provider;
                    _msdWriter.SetRecordChromatogram(_recordPackage.Chromatogram);
                }

                OnPropertyChanged(RecordPackageStr);
            }
        }

        public string RecordPackageId { get; set; }


        private int _curCalc;

        /// <summary>
        /// Ignored while a record is running, so a repeated start signal does not open a second
        /// chromatogram.
        /// </summary>
        private void ConnectionStartRecord(object sender)
        {
            if (_inRecord)
                return;

            // Resets the periodic calculation counter that DoAutoCalc compares against.
            _curCalc = 0;

            _inRecord = true;
            _msdWriter.StartRecord();
            ClearMessages();

            StaticLog.LogWriter("BeforeStart...");

            OnBeforeStart();

            StaticLog.LogWriter("BeforeStart");

            IConnection connection = (IConnection) sender;
            Chromatogram chromatogram = connection.Chromatogram;
            // Placeholder provider until the chromatogram is saved into the project.
            chromatogram.Provider = "This chromatogram is need to be saved";
            DataProcessing.ProcessQueueByDefault(chromatogram);

            chromatogram.Number = _dataStore.ProjectProvider.GetNewChromatogramNumber();

            ChromatogramPackage recordPackage = new ChromatogramPackage {Chromatogram = chromatogram};

            ProjectSettings.PassportFields.CheckUserFields(recordPackage);

            // A 1 ms test first, so the message is only logged when the wait is real; if no method
            // was set the wait is unbounded.
            if (!_methodEvent.WaitOne(1))
            {
                // если метод ещё не загружен, выполняем ожидание
                StaticLog.LogWriter("Ожидание загрузки метода ... ");

                _methodEvent.WaitOne();

                StaticLog.LogWriter("Загрузка завершена");
            }

            StaticLog.LogWriter("Планировщик...");

            // Если выбран метод метод планировщика, то метод берем из планировщика
            bool isActiveForPlanner = connection.IsPlannerActive;

            StaticLog.LogWriter("Планировщик={0}", isActiveForPlanner);

            // Priority order: scheduler method, then the project method, then the default process
            // only.
            if (isActiveForPlanner)
            {
                string method = connection.PlannerMethod;

                FinishedDataProviderArgs plannerPackage = DataProvider.Load(method, new DataProviderArgs(this));

                // If the scheduler method fails to load, the error is logged and recording goes on
                // without processing by that method.
                if (!plannerPackage.IsSuccessful)
                {
                    StaticLog.LogWriterError("Ошибка загрузки файла метода '{0}'", method);
                }
                else
                {
                    DataProcessing.ProcessBySample(plannerPackage.ChromatogramPackage, recordPackage,
                        Storage.ProcessBySampleSettings.ProcessByPlanner);
                }
            }
                // Если выбран метод, то метод берем из проекта
            else if (Method != null)
            {
                StaticLog.LogWriter("Обработка по-методу");
                DataProcessing.ProcessBySample(Method, recordPackage,
                    Storage.ProcessBySampleSettings.ProcessByMethod);
            }
            else
            {
                StaticLog.LogWriter("Метода нет - записываем пустую хроматограмму");
                ProcessesUtils.EnsureDefaultProcess(recordPackage.Chromatogram.Processes);
            }

            PDAWork.PrepareRecordBuildPDAChannels(recordPackage.Chromatogram, Channels3D);

            // fromCalc is false, so the new package always replaces the previous record package.
            SetRecordPackage(recordPackage, false);

            OnStartRecord();

            string projectName = recordPackage.Chromatogram.GetId();

            StaticLog.LogWriter("Добавление в проект...{0}", projectName);

            ChromatogramPackage cp = RecordPackage;

            // Добавляем набор данных в проект.
            DataProviderSaved(null, _dataStore.AddToProjectSync(cp));
        }

        /// <summary>	Event queue for all listeners interested in BeforeStart events. </summary>
        public event PanelEvent BeforeStart;

        private void OnBeforeStart()
        {
            PanelEvent handler = BeforeStart;
            // Unlike the other events, raised synchronously, so handlers finish before the
            // chromatogram is prepared.
            if (handler != null) handler(this);
        }

        /// <summary>	Event queue for all listeners interested in StartRecord events. </summary>
        public event PanelEvent StartRecord;

        private void OnStartRecord()
        {
            PanelEvent handler = StartRecord;
            if (handler != null) Utils.BeginInvoke(() => handler(this));
        }


        /// <summary>	Connection process data. </summary>
        /// <param name="sender">	Source of the event. </param>
        /// <param name="finish">	true to finish. </param>
        private void ConnectionProcessData(object sender, bool finish)
        {
            // Data that arrives with no record running starts one, unless it is the final block.
            if (!_inRecord)
            {
                if (!finish)
                    ConnectionStartRecord(sender);

                return;
            }

            RecordBuildPDAChannels();
            if (finish)
            {
                _msdWriter.FinishProcess();
                OnMSDFinished();
            }
            else
            {
                IConnection connection = (IConnection) sender;
                // A writer with no MS data gets 0 instead of the scan count from the connection.
                _msdWriter.SetNewCount(_msdWriter.HaveMSData ? connection.GetMsdScanCount() : 0);

                DoAutoCalc();
            }
        }

        /// <summary>
        /// Runs one calculation each time analysis time passes another whole period. Example:
        /// period 2, time 7.5 gives cur 3; if _curCalc was 2, one calculation runs and _curCalc
        /// becomes 3.
        /// </summary>
        private void DoAutoCalc()
        {
            ConnectionSettings connSettings = ProjectSettings.ConnectionSettings;

            IConnection connection = Connection;

            double period = connSettings.PeriodCalc;
            int maxCalc = connSettings.MaxCalc;
            

            // A period of zero or less turns off automatic calculation, which also avoids dividing
            // by zero.
            if (connection == null || !connSettings.AutoCalc || period <= 0) return;

            int cur = (int) Math.Truncate(connection.AnalyseTime/period);
            

            // No calculation runs past MaxCalc periods.
            if (cur <= maxCalc)
            {
                if (cur > _curCalc)
                {
                    StaticLog.LogInfo("Автоматическое выполнение расчёта Время={0} Период={1}", connection.AnalyseTime,
                        period);
                    _curCalc = cur;
                    ExecuteCalculation(GetSavePackageParam(false));
                }
                // If analysis time goes back, the counter follows it down so the later periods run
                // again.
                if (cur < _curCalc)
                    _curCalc = cur;
            }
        }

        private void RecordBuildPDAChannels()
        {
            ChromatogramPackage package = RecordPackage;
            List<FixChannel3D> channels3D = Channels3D;

            if (package == null || channels3D == null || !channels3D.Any()) return;

            PDAWork.RecordBuildPDAChannels(package.Chromatogram, channels3D);
        }

        /// <summary>	Загрузка данных завершена. </summary>
        /// <param name="sender">	Source of the event. </param>
        /// <param name="args">  	Значения финиш аргумента провайдера данных. </param>
        private void DataProviderLoaded(object sender, FinishedDataProviderArgs args)
        {
            DataProviderArgs providerArgs = args.Args;

            // Only loads this object asked for are handled; other loads through the shared
            // provider are ignored.
            if (providerArgs == null || !ReferenceEquals(providerArgs.OriginalSource, this))
                return;

            if (args.IsSuccessful)
            {
                StaticLog.LogWriter("Метод успешно загружен {0}", args.Name);
                Method = args.ChromatogramPackage;
            }
            else
            {
                StaticLog.Log(args.Exception);
            }

            _methodEvent.Set();
        }
        protected override void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
            // A failed calculation leaves the record package and the follow-up action untouched.
            if (!resultAsync.IsSucces) return;

            SetRecordPackage(resultAsync.ChromatogramPackage, true);
            
            ExecuteResult(resultAsync);
        }


        public event Action<object> CalcCompleted;

        private void OnCalcCompleted()
        {
            Action<object> handler = CalcCompleted;
            if (handler != null) Utils.BeginInvoke(() => handler(this));
        }



        /// <summary>
        /// Errors are logged and not thrown on, so a failure here does not reach the caller of the
        /// completion.
        /// </summary>
        protected override void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
            try
            {
                 StaticLog.LogWriter("WriterCalculationComplete={0}...", resultAsync.IsSucces);

                if (!resultAsync.IsSucces) 
                    return;
                ChromatogramPackage package = resultAsync.ChromatogramPackage;

                if (package != null)
                {
                    
                    package.Chromatogram.SetIsCalcExecuted(true);
                }
                SetRecordPackage(resultAsync.ChromatogramPackage, true);

                // Модбас должен информиться и до того как будут напечатаные отчёты

                InforModBus(resultAsync.ChromatogramPackage);

                StopPlanner(resultAsync.PluginData);

                ExecuteResult(resultAsync);

                OnCalcCompleted();
                StaticLog.LogWriter("WriterCalculationComplete - all process");
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        public void InforModBus(ChromatogramPackage package)
        {
            ProjectSettings.ModBus.CalcExecuted(package);
        }

        /// <summary>Процессы контроля (смещения времени, шума) просят командой StopPlanner остановить планировщик панели</summary>
        private void StopPlanner(PluginData pluginData)
        {
            var connection = Connection;
            if (pluginData == null || connection == null)
                return;
            foreach (var command in Analytic3ProcessCommand.GetCommandsList(pluginData).Select(Analytic3ProcessCommand.ParseCommandWithParameters))
            {
                if (command[0] == Commands.StopPlanner)
                    connection.StopScheduler(command.Count > 1 ? command[1] : null);
            }
        }


        // Выполняет последующее действие
        private void ExecuteResult(ExecutedChromatogramPackageResultAsync resultAsync)
        {
            ActionCalcParam param = resultAsync.AttachedObject as ActionCalcParam;
            if (param == null) return;

            param.Execute(resultAsync.ChromatogramPackage);
        }

        protected override void ActionComplete(ExecutedResultAsync resultAsync)
        {
        }

        /// <summary>
        ///     Выполняет расчет целевых компонентов и подготовку отчета для текущей хроматограммы.
        /// </summary>
        /// <param name="param">	<see cref="object" />  описывающий выполняемое последующие действиие</param>
        /// <param name="pluginData">Параметры выполнения.</param>
        /// <param name="isReport">	Нужно ли печатать отчёты.
        ///                     Если true - отчёт печатается в любом случае, если false - нет.
        ///                     Если null-печатает только если в форме калибровки установлена опция печати после калибровки.</param>
        public void ExecuteCalculation(object param, PluginData pluginData = null, bool? isReport = null)
        {
            StaticLog.LogWriter("ExecuteCalculation");
            ChromatogramPackage package = RecordPackage;

            if (pluginData == null)
            {
                DataProcessing.SetupReport(package, isReport);

                // The package is the current record package, read once here;
                // CheckCacheAndSetupMSDData fills the plugin data before the calculation.
                ExeCalc(package, ProjectSettings, CheckCacheAndSetupMSDData, param);
            }
            else
            {
                pluginData.Package = package;
                DataProcessing.SetupReport(pluginData, isReport);

                ExeCalc(pluginData, ProjectSettings, CheckCacheAndSetupMSDData, param);
            }
        }

        /// <summary>	Заполняет данные плагина (MSD-данные, поля паспорта, шаблоны отчётов)
        ///              и проверяет кеш хроматограммы в проекте.
        /// </summary>
        /// <param name="pluginData">	 данные плагина. </param>
        public void CheckCacheAndSetupMSDData(PluginData pluginData)
        {
            try
            {
                IProjectProvider projectProvider = ProjectProvider;

                pluginData.MSDData = MsdWriter.GetMSDData();

                pluginData.PassportFields = ProjectSettings.PassportFields;
                
                Logic.SetupReportTemplates(pluginData);

                pluginData.ReportTemplatesPath = Utils.GetReportTemplatesPath("Analytic31");
                pluginData.Program = Program.Analytic;
                pluginData.IsConnectedToPanel = true;

                // This null check comes after pluginData has already been used.
                if (pluginData == null || projectProvider == null) return;
                projectProvider.CheckCache(pluginData.Package, () => IsCanceled);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, true);
            }
        }

        public SetRecordPackageResult SetRecordPackage(ChromatogramPackage package, bool fromCalc)
        {
            lock (LockObject)
            {
                // A calculation result replaces the record package only if it is the same
                // chromatogram; the IsSame call is made even when RecordPackage is null.
                if (fromCalc && !RecordPackage.IsSame(package))
                    return RecordPackage == null ? SetRecordPackageResult.RecordPackageIsNull
                         : SetRecordPackageResult.Unsuccess;

                RecordPackage = package;
                return SetRecordPackageResult.Success;
            }
        }

        /// <summary>
        ///     Обновить хроматограмму записи (панели) без запуска расчета,
        ///     например при изменении градуировки на форме "Редактирование градуировки"
        /// </summary>
        /// <param name="package">	 Графическое отображение результата. </param>
        public void SetRecordPackageFromGraduationEdit(ChromatogramPackage package)
        {
            lock (LockObject)
            {
                // Writes the field directly, so no channel sync, MSD update or change notice
                // happens, unlike the RecordPackage setter.
                if (_recordPackage.IsSame(package))
                    _recordPackage = package;
            }
        }

        public void ResetMSDChannelBuilder()
        {
            _msdWriter?.ResetMSDChannelBuilder();
        }
    }
}
