using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.NIST;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Globals;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Globals.GlobalCollection;
using System.Collections.Specialized;

namespace Welnovel.Analytic31.ViewModel
{
    using Welnovel.Analytic3.UserControls;

    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {
        /// <summary>
        /// Writer callback that re-checks the preview for the sending writer; the check runs on the
        /// GUI thread because the writer may raise this from another thread.
        /// </summary>
        private void WriterCheckPreview(object sender)
        {
            if (_isExit) return;
            var chW = sender as ChromatogramWriter;
            if (chW == null)
                return;
            
            GuiUtils.InvokeInGui(() => CheckPreview(chW.RecordPackage, chW.ProjectSettings, GetProjectSettingsUI(chW)));
        }


        /// <summary>
        /// The writer's project has changed, so the handlers are attached again to its current
        /// project provider and methods collection.
        /// </summary>
        private void writer_OnProjectChanged(object obj)
        {
            if (_isExit) return;
            SubscribeToWriterMethods();
        }

        /// <summary>
        /// Hooks the active writer's project provider so the method menus are rebuilt when a
        /// provider property or its Methods collection changes. Each handler is removed before it
        /// is added, so repeated calls leave exactly one subscription instead of firing
        /// FillConnectionMethods several times.
        /// </summary>
        private void SubscribeToWriterMethods()
        {
            ChromatogramWriter writer = ActiveConnectionWriter;
            if (writer == null)
                return;
            INotifyPropertyChanged notify = writer.ProjectProvider as
                INotifyPropertyChanged;
            if (notify != null)
            {
                notify.PropertyChanged -= WriterProjectProviderPropertyChanged;
                notify.PropertyChanged +=
                    WriterProjectProviderPropertyChanged;
            }
            var notifyCollectionChanged = writer.ProjectProvider.Methods as INotifyCollectionChanged;
            if (notifyCollectionChanged == null)
                return;
            notifyCollectionChanged.CollectionChanged -= WriterProjectProviderMethodsCollectionChanged;
            notifyCollectionChanged.CollectionChanged +=
                WriterProjectProviderMethodsCollectionChanged;
        }

        private void WriterProjectProviderPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            FillConnectionMethods();
        }

        private void WriterProjectProviderMethodsCollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            FillConnectionMethods();
        }

        /// <summary>
        /// Both provider notifications come here; only the OpenMethod and ProcessByMethod menu
        /// entries are rebuilt.
        /// </summary>
        private void FillConnectionMethods()
        {
            FillTheseMenu(SpecialMenuItem.OpenMethod, SpecialMenuItem.ProcessByMethod);
        }

        /// <summary>
        /// Takes LockObject and then _connectionSync, the same order used by the RecordPackage weak
        /// event path, so the two paths cannot lock in opposite order. The MSD data and search
        /// result are pulled from the writer only while the view is synced with the active
        /// connection.
        /// </summary>
        private void OnMSDChanged(ChromatogramWriter writer)
        {
            lock (LockObject)
            {
                if (IsSyncWithActiveConnection)
                {
                    lock (_connectionSync)
                    {
                        var data = writer.MsdWriter.GetMSDData() as IMSData;
                        SetMsdData(data);
                        SetMSDSearchResult(writer.MSDSearchResult, false);
                    }
                }
            }
        }

        /// <summary>
        /// Post-save handler. The record command is refreshed even when the sender is not a writer.
        /// </summary>
        private void WriterSaved(object sender, FinishedDataProviderArgs args)
        {
            if (_isExit) return;
            var writer = sender as ChromatogramWriter;
            GuiUtils.Refresh(MoveToRecord);
            if (writer == null) return;
            lock (LockObject)
            {
                if (args.IsSuccessful && args.CreateNew
                    )
                {
                    SetCopyRight(args.ChromatogramPackage.Chromatogram);
                    if (IsSyncWithActiveConnection)
                    {
                        Navigation.MoveToLastName(writer.ProjectProvider.ConvertToNavigationString(args.Name));
                        GuiUtils.Refresh(MoveToRecord);
                    }
                    else if (IsLockWithActiveConnection)
                    {
                        GuiUtils.BeginInvoke(() =>
                                                 {
                                                     MoveToRecord.Execute(null);
                                                 });
                    }
                }
            }

            // Only successful re-saves of an existing record (CreateNew false) inform external
            // listeners; new records are handled by the branch above.
            if (args.IsSuccessful && args.CreateNew == false
                )
            {
                DoInformExternal(new Triplet<ChromatogramPackage, IProjectProvider, string>(
                                     args.ChromatogramPackage,
                                     ((ChromatogramWriter) sender).ProjectProvider,
                                     writer.Connection.ConnectionString),
                                 ((ChromatogramWriter) sender).ProjectSettings.ConnectionSettings);
            }

            // Exit is requested only when the setting is on, the connection is not recording and
            // the memory check fails. _isExit is set first, so every handler that checks it
            // returns early while the exit is queued on the GUI thread.
            if (Storage.GlobalSettings.CloseProgramIfExceedsMemory
                && writer.Connection.InRecord == false
                && Utils.CheckMemory(Storage.GlobalSettings.MemoryLimit) == false)
            {
                StaticLog.LogError("Закрытие программы потому что превышена память");
                _isExit = true;
                GuiUtils.BeginInvoke(() =>
                                         {
                                             // закроем программу, потому что не хватает памяти для расчала
                                             Exit
                                                 .
                                                 Execute
                                                 (null);
                                         });
            }
        }

        /// <summary>
        /// Runs external informing only when the connection settings force it. One BackgroundWorker
        /// is created lazily and reused. If it is still busy from a previous save, this
        /// notification is dropped and logged, not queued.
        /// </summary>
        private void DoInformExternal(Duplet<ChromatogramPackage, IProjectProvider> duplet,
            ConnectionSettings connectionSettings)
        {
            bool forceInformExternal = connectionSettings.ForceInformExternal;

            if (!forceInformExternal)
                return;

            if (_bgExternal == null)
            {
                StaticLog.LogInfo("Создаём фоновый поток для информирования");
                _bgExternal = new BackgroundWorker();
                _bgExternal.DoWork += BgExternalDoWork;
            }

            if (_bgExternal.IsBusy)
            {
                StaticLog.LogError("Фоновый поток информирования занят. Информирования не будет!");
                return;
            }
            StaticLog.LogInfo("Начинаем информирование...");
            _bgExternal.RunWorkerAsync(duplet);
        }

        /// <summary>
        /// Worker body. It expects the package, provider and connection string together and stops
        /// quietly when the package is missing. After telling the panel, it writes the unprefixed
        /// chromatogram provider name to two global collections. The first is named after the
        /// unprefixed project provider Id, the second after the connection string.
        /// </summary>
        private void BgExternalDoWork(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as Triplet<ChromatogramPackage, IProjectProvider, string>;
            if (args == null)
                return;
            var duplet = args.Value1;
            if (duplet == null)
            {
                StaticLog.LogInfo("Информирование: нет хроматограммы");
                return;
            }
            InformPanelCalcExecuted(duplet);

            var fileName = Utils.UnPrefix(duplet.Chromatogram.Provider);

            string colName = Utils.UnPrefix(args.Value2.Id);

            StaticLog.LogInfo("Информирование: название коллекции = '{0}'", colName);

            CallGloabls(colName, fileName);

            colName = args.Value3;

            StaticLog.LogInfo("Информирование: менеджера панелей = '{0}'", colName);

            CallGloabls(colName, fileName);
        }

        /// <summary>
        /// Tells the active connection's panel that calculation finished, but only when the saved
        /// chromatogram has the same id as the one on the active connection and its calc-executed
        /// flag is set. Any exception is logged and swallowed, so the worker continues to the
        /// global collections.
        /// </summary>
        private void InformPanelCalcExecuted(ChromatogramPackage package)
        {
            try
            {
                ConnectionWrapper connection = ActiveConnection;
                if (connection == null)
                    return;
                StaticLog.LogInfo("Информирую панель о завершении расчёта...");
                var chromatogram = connection.Chromatogram;
                if (chromatogram == null
                    || package == null)
                {
                    return;
                }
                if (chromatogram.GetId() != package.Chromatogram.GetId())
                {
                    StaticLog.LogInfo("Идентификаторы хроматограмм отличаются - панель НЕ информируем");
                    return;
                }
                if (package.Chromatogram.GetIsCalcExecuted() == false)
                {
                    StaticLog.LogInfo("Над хроматограммой ещё не выполнился расчёт - панель НЕ информируем");
                    return;
                }
                connection.InformPanelCalcExecuted();
                StaticLog.LogInfo("Панель проинформирована");
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        /// <summary>
        /// Opens the named global collection and sets its "inform_calcexecuted" entry to the
        /// chromatogram name when the collection is active. The collection is disposed afterwards,
        /// and failures are only logged.
        /// </summary>
        private void CallGloabls(string colName, string chromName)
        {
            try
            {
                using (var col = new GlobalCollection(colName))
                {
                    if (col.IsActive)
                    {
                        StaticLog.LogInfo("Информирование: выполняется... {0}", chromName);
                        col["inform_calcexecuted"] = chromName;
                        StaticLog.LogInfo("Информирование: выполнено {0}", chromName);
                    }
                    else
                    {
                        StaticLog.LogInfo("Информирование: клиентов нет");
                    }
                }
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        private void SetCopyRight(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return;
                var copyRight = new StringBuilder();
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Программа_записи___0_, AboutDialog.ProjectString));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Время_создания___0_, DateTime.Now));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Оригинальное_имя_файла___0_, chromatogram.Provider));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Имя_компьютера___0_, AboutDialog.MachineName));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Имя_пользователя___0_, AboutDialog.UserName));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Операционная_система___0_, AboutDialog.OsVersion));
                copyRight.AppendLine(string.Format(Properties.Resources.Analytic31View_SetCopyRight_Версия_CLR___0_, AboutDialog.CLRVersion));
                chromatogram.Extras.SetExtra("CopyRight", copyRight.ToString(), null, false);
            }
            catch (Exception)
            {
            }
        }

        public ObservableCollection<ConnectionWrapper> Connections { get; private set; }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; set from the Connections
        /// count.
        /// </summary>
        public bool HaveConnections
        {
            get { return _haveConnections; }
            private set
            {
                if (_haveConnections == value)
                    return;
                _haveConnections = value;
                OnPropertyChanged("HaveConnections");
            }
        }

        /// <summary>
        /// Setting the active connection also resolves its writer from _connectionStores under
        /// LockObject. This keeps ActiveConnection and ActiveConnectionWriter consistent for
        /// readers that take the same lock. Null clears both.
        /// </summary>
        public ConnectionWrapper ActiveConnection
        {
            get
            {
                return _activeConnection;
            }
            private set
            {
                lock (LockObject)
                {
                    if (_activeConnection == value)
                        return;
                    _activeConnection = value;
                    ActiveConnectionWriter = value == null ? null : _connectionStores[_activeConnection.Connection];
                    OnPropertyChanged("ActiveConnection");
                }
            }
        }

        /// <summary>
        /// False when there is no active connection; otherwise reflects the underlying connection's
        /// own state.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _activeConnection != null && _activeConnection.Connection.IsConnected;
            }
        }

        public ChromatogramWriter ActiveConnectionWriter
        {
            get
            {
                return _activeConnectionWriter;
            }
            private set
            {
                if (_activeConnectionWriter == value)
                    return;
                _activeConnectionWriter = value;
                OnPropertyChanged("ActiveConnectionWriter");
            }
        }


        /// <summary>
        /// Keeps HaveConnections equal to "count &gt; 0" on every change and subscribes or
        /// unsubscribes the added or removed items. Only Add and Remove are handled, so Replace or
        /// Reset actions change nothing but HaveConnections.
        /// </summary>
        private void ConnectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HaveConnections = ((ICollection)sender).Count > 0;

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    SubscribeConnection(item as IConnection, true);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    SubscribeConnection(item as IConnection, false);
                }
            }
        }

        /// <summary>
        /// Wrappers are unwrapped, so handlers are always attached to the underlying connection,
        /// the same object that ConnectionDisconnected later matches against. Handlers are removed
        /// first, which makes unsubscribe a plain early return and stops a resubscribe from
        /// doubling them.
        /// </summary>
        private void SubscribeConnection(IConnection connection, bool subscribe)
        {
            if (connection == null)
            {
                return;
            }
            var wrapper = connection as ConnectionWrapper;
            if (wrapper != null)
            {
                connection = wrapper.Connection;
            }
            connection.FinishRecord -= ConnectionFinishRecord;
            connection.Disconnected -= ConnectionDisconnected;
            connection.OnPanelCommand -= connection_PanelCommand;
            if (subscribe == false)
                return;
            connection.FinishRecord += ConnectionFinishRecord;
            connection.Disconnected += ConnectionDisconnected;
            connection.OnPanelCommand += connection_PanelCommand;
        }

        /// <summary>
        /// Panel commands are marked processed immediately on the calling thread, while the actual
        /// work is queued to the GUI. Other command values are ignored.
        /// </summary>
        void connection_PanelCommand(object sender, PanelCommandArgs args)
        {
            try
            {
                switch (args.Command)
                {
                    case PanelCommands.Show:
                        StaticLog.Log("Panel", "command=Show");
                        args.IsProcessed = true;
                        GuiUtils.BeginInvoke(() =>
                                                 {
                                                     GuiUtils.ActivateWindow(GuiUtils.MainWindow);
                                                     StaticLog.Log("Panel", "command=Show done");
                                                 });
                        break;
                    case PanelCommands.SetReject:
                        StaticLog.Log("Panel", "command=SetReject...");
                        args.IsProcessed = true;
                        // The package is captured now, so the rejection applies to the record
                        // active when the command arrived. The comment gets "#=>" plus the
                        // argument appended; for example "abc" with argument "x" becomes
                        // "abc#=>x", and an empty comment becomes "#=>x".
                        var package = ActiveConnectionWriter.RecordPackage;
                        GuiUtils.BeginInvoke(() =>
                                                 {
                                                     package.Chromatogram.IsReject = true;
                                                     string comment = package.Chromatogram.Comment;
                                                     string newComment = "#=>" + args.CommandArgs;
                                                     package.Chromatogram.Comment = String.IsNullOrEmpty(comment)
                                                                                        ? newComment
                                                                                        : comment + newComment;
                                                     StaticLog.Log("Panel", "command=SetReject done");
                                                 });
                        break;
                }
            }
            catch (Exception e)
            {
                StaticLog.Log(e);
            }
        }

        /// <summary>
        /// Unlike the other setters, this raises PropertyChanged on every set, even with an
        /// unchanged value, so the binding acts as a redraw trigger.
        /// </summary>
        public bool RedrawEvent
        {
            get { return _redrawEvent; }
            set
            {
                _redrawEvent = value;
                OnPropertyChanged("RedrawEvent");
            }
        }

        /// <summary>
        /// Removes the disconnected connection from the writer store and from the Connections list.
        /// The Connections removal also unsubscribes it through ConnectionsCollectionChanged.
        /// DoDisconnected(false) runs even for a non-connection sender and exits only if the global
        /// setting requests it.
        /// </summary>
        private void ConnectionDisconnected(object sender)
        {
            var o = sender as IConnection;
            if (o != null)
            {
                _connectionStores.Remove(o);
                ConnectionWrapper connectionWrapper = Connections.FirstOrDefault(a => a.Connection == sender);
                if (connectionWrapper != null)
                {
                    Connections.Remove(connectionWrapper);
                }
                // The active connection is cleared only when it is the one that disconnected.
                ConnectionWrapper active = ActiveConnection;
                if (active != null && active.Connection == o)
                {
                    ActiveConnection = null;
                }
            }
            DoDisconnected(false);
        }

        /// <summary>
        /// force bypasses the CloseProgramOnDisconnected setting.
        /// </summary>
        private void DoDisconnected(bool force)
        {
            if (force || Storage.GlobalSettings.CloseProgramOnDisconnected)
            {
                //если установлено в настройках закрытие программы при отключении - закроем
                StaticLog.Log("Panel", "Закрытие программы после разрыва связи с панелью");
                Exit.Execute(null);
            }
        }
        private void ConnectionFinishRecord(object sender)
        {
            CloseMSDWindowEdit();
        }

        /// <summary>
        /// Before a recording starts, an unlocked view drops sync with the connection, and a locked
        /// view saves its current package first. Modal windows can therefore only be closed in the
        /// locked branch, when the view is still synced, so the incoming record can be shown.
        /// </summary>
        private void WriterBeforeStart(object sender)
        {
            if (_isExit) return;
            lock (LockObject)
            {
                if (IsLockWithActiveConnection == false)
                {
                    IsSyncWithActiveConnection = false;
                }
                else
                {
                    SavePackage(null, false);
                }
                if (IsSyncWithActiveConnection)
                {
                    GuiUtils.CloseAllModalWindows();
                }
            }
        }

        /// <summary>
        /// Sets the active user from the active connection's chromatogram. If a planner is running,
        /// no passport is requested. Otherwise, when the setting is on, a synced view opens the
        /// passport window now, and an unsynced view flags the writer's package to show the
        /// passport later.
        /// </summary>
        private void WriterStartRecord(object sender)
        {
            if (_isExit) return;
            CloseMSDWindowEdit();
            ConnectionWrapper activeCconnection = ActiveConnection;
            bool activePlanner = false;
            if (activeCconnection != null)
            {
                activePlanner = activeCconnection.Connection.IsPlannerActive;
                UserRights.SetActiveUserName(activeCconnection.Connection.Chromatogram);
            }
            if (!activePlanner)
            {
                if (Storage.GlobalSettings.ShowPassportOnStartAnalyse)
                {
                    if (IsSyncWithActiveConnection)
                    {
                        ShowPassportWindow.Execute(null);
                    }
                    else
                    {
                        // если старт записи у насос дургого хроматографа
                        var package = ((ChromatogramWriter)sender).RecordPackage;
                        if (package == null)
                            return;
                        package.Chromatogram.SetNeedShowPassport(true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when there is no writer or record package. It returns true without
        /// reloading when the package is already the current one. Otherwise it loads the package,
        /// MSD data, 3D channels and search result together under _connectionSync.
        /// </summary>
        bool SetChromatogramPackageFromWriter(ChromatogramWriter writer)
        {
            if (writer == null) return false;
            var package = writer.RecordPackage;
            if (package == null) return false;
            if (package == ChromatogramPackage) return true;

            lock (_connectionSync)
            {
                SetChromatogramPackage(package, writer.MsdWriter.GetMSDData() as IMSData, writer.Channels3D,
                                       false);
                SetMSDSearchResult(writer.MsdWriter.MSDSearchResult, true);
            }

            return true;
        }

        /// <summary>
        /// Weak event entry point: only "RecordPackage" property changes are acted on, and the
        /// package is taken only while synced. Every event is reported as handled by returning
        /// true.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var args = e as PropertyChangedEventArgs;
            if (args != null)
            {
                string propertyName = args.PropertyName;
                if (propertyName == "RecordPackage")
                {
                    lock (LockObject)
                    {
                        if (IsSyncWithActiveConnection)
                        {
                            SetChromatogramPackageFromWriter(sender as ChromatogramWriter);
                        }
                    }
                    GuiUtils.Refresh(MoveToRecord);
                }
            }
            return true;
        }

        /// <summary>
        /// Iterates a snapshot array, so connections added or removed during the check do not
        /// disturb the loop; the log line is written only when there is at least one connection.
        /// </summary>
        private void CheckForAnalyse()
        {
            var connections = Connections.ToArray();
            if (connections.Any())
            {
                StaticLog.LogInfo("Проверка на анализ...");
            }
            foreach (ConnectionWrapper connection in connections)
            {
                connection.Connection.CheckForAnalyse();
            }
        }

        /// <summary>
        /// Ctrl+digit stores the current ViewType for that key. Shift+digit stores the combination
        /// of all four view flags, which works as an "unassigned" marker. A plain digit applies the
        /// stored view unless it equals that marker, in which case nothing changes.
        /// </summary>
        public void HotKeyPressed(int key)
        {
            if (Storage.GlobalSettings.UseNumHotKeys == false)
                return;
            //Для раскладки клавиатуры с нецифровой вторичной горизонтальной раскладкой клавиатуры. 
            //нажатие клавиши с цифрой определяет режим работы визуализации данных. При этом код должен определять состояние клавиш Control и Shift.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                hotKeys.SetViewType(key, ViewType);
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                hotKeys.SetViewType(key, ViewType.ListGraphic | ViewType.Graphic | ViewType.Table | ViewType.Source);
            }
            else
            {
                ViewType viewType = hotKeys.GetViewType(key);
                if (viewType == (ViewType.ListGraphic | ViewType.Graphic | ViewType.Table | ViewType.Source))
                {
                    return;
                }
                ViewType = viewType;
            }
        }

        /// <summary>
        /// Waits on the _isFree handle on a worker thread, so the caller is not blocked. The action
        /// then runs on the GUI thread by default, or on the worker thread when inGui is false.
        /// </summary>
        public void ContinueAfterLoad(Action action, bool inGui = true)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, args) =>
            {
                _isFree.WaitOne();
                if (inGui)
                {
                    GuiUtils.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Adds the standard process report template with its master page and default settings, and
        /// returns the same instance for chaining.
        /// </summary>
        private PluginData AddReportTemplates(PluginData pluginData)
        {
            pluginData.TryAddTemplate(Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.Process_Standard,
                                      Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.MasterMainPage,
                                      Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.
                                          DefaultSettings);
            return pluginData;
        }

        /// <summary>
        /// Built once on first access and cached afterwards.
        /// </summary>
        public AdvancedAboutInfo AdvancedAboutInfo
        {
            get { return _advancedAboutInfo ?? (_advancedAboutInfo = CreateAdvancedAboutInfo()); }
        }

        /// <summary>
        /// The extra about-box rows use resource labels with literal values, and Product is left
        /// null.
        /// </summary>
        private AdvancedAboutInfo CreateAdvancedAboutInfo()
        {
            var info = new AdvancedAboutInfo { Product = null };

            info.AdvancedItems.Add(new AdvancedItem(Properties.Resources.Analytic31View_CreateAdvancedAboutInfo_Файл_ядра_,
                                                    "Analytic3Core.dll"));
            info.AdvancedItems.Add(new AdvancedItem(Properties.Resources.Analytic31View_CreateAdvancedAboutInfo_Версия_,
                                                    "3.0.0.2"));
            info.AdvancedItems.Add(new AdvancedItem(Properties.Resources.Analytic31View_CreateAdvancedAboutInfo_Контрольная_сумма_,
                                                    "183CFADACAE1872240739164795EBCB4"));

            return info;
        }

        /// <summary>
        /// Announces a saved settings file through _globalCommunication, keyed by which storage
        /// saved it. A project settings save also reloads the active writer's project storage
        /// locally.
        /// </summary>
        private void OnStorageSaved(object sender, SavedEventArgs e)
        {
            if (sender == Storage.UniversalStorage)
            {
                _globalCommunication.Send("GlobalSettingsFileName", e.FileName);
            }
            else if (sender == Storage.ProjectStorage)
            {
                _globalCommunication.Send("ProjectSettingsFileName", e.FileName);
                UpdateWriter(e.FileName);
            }
        }

        /// <summary>
        /// Receiving side of the same keys: reloads the named storage from the file, and for
        /// project settings also the active writer's copy. Unknown keys are only logged.
        /// </summary>
        private void GlobalCommunicationChanged(GlobalCommunication sender,
                                                GlobalCommunicationEventArgs e)
        {
            StaticLog.LogInfo(@"_globalCommunication_Changed {0}={1}", e.Key, e.Value);
            if (e.Key == "ProjectSettingsFileName")
            {
                Storage.ProjectStorage.FileUpdated(e.Value);
                UpdateWriter(e.Value);
            }
            else if (e.Key == "GlobalSettingsFileName")
            {
                Storage.UniversalStorage.FileUpdated(e.Value);
            }
        }

        /// <summary>
        /// Only the active writer is updated; other connections' writers keep their project storage
        /// until they become active.
        /// </summary>
        private void UpdateWriter(string fileName)
        {
            var chromatogramWriter = ActiveConnectionWriter;
            if (chromatogramWriter != null)
            {
                chromatogramWriter.ProjectStorage.FileUpdated(fileName);
            }
        }



        /// <summary>
        /// Removes the static log handlers before adding them, so repeated calls do not stack
        /// handlers. The same flag drives the selector subscription.
        /// </summary>
        private void SubscribeToStatic(bool subscribe)
        {
            StaticLog.OnLog -= OnLog;
            StaticLog.OnOutOfMemory -= StaticLog_OutOfMemory;
            if (subscribe)
            {
                StaticLog.OnLog += OnLog;
                StaticLog.OnOutOfMemory += StaticLog_OutOfMemory;
            }
            SubscribeSelectorChromatogram(subscribe);
        }

        /// <summary>
        /// Out-of-memory log event: on the GUI thread it asks the user, with Yes as the default,
        /// and restarts the application when Yes is chosen.
        /// </summary>
        private void StaticLog_OutOfMemory(object sender, LogEventArgs args)
        {
            GuiUtils.BeginInvoke(
            () =>
            {
                string format = Welnovel.Analytic31.CommonClasses.Properties.Resources.StaticLog_ProcessException_Обнаружена_нехватка_памяти;
                if (GuiUtils.ShowMessageBox(format, GuiUtils.Program, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    GuiUtils.RestartApplication();
                }
            }, 500);
        }
        /// <summary>
        /// Subscribing creates a new AsyncRuner for AsyncClear and unsubscribing disposes it, so
        /// calls are expected to alternate between subscribe and unsubscribe.
        /// </summary>
        private void SubscribeSelectorChromatogram(bool subscribe)
        {
            Welnovel.Analytic31.OutDatedUserControls.SelectorChromatogram.BindingIsCleared -= SelectorChromatogramBindingIsCleared;
            if (subscribe)
            {
                Welnovel.Analytic31.OutDatedUserControls.SelectorChromatogram.BindingIsCleared += SelectorChromatogramBindingIsCleared;
                _asyncCleared = new AsyncRuner(AsyncClear,true, 100);
            }else{
                _asyncCleared.Dispose();
                _asyncCleared = null;
            }
        }

        /// <summary>
        /// Acts only when the cleared name equals the currently selected project. Setting
        /// SelectedProject to null and back to the same name forces a change notification, so
        /// bindings refresh even though the selection ends up unchanged.
        /// </summary>
        void AsyncClear(object value)
        {
            var projectViewer = ProjectViewer;
            var clearName = value as string;
            if (projectViewer == null)
                return;
            if (string.IsNullOrEmpty(clearName) || projectViewer.SelectedProject != clearName)
            {
                return;
            }
            string prj = projectViewer.SelectedProject;
            projectViewer.SelectedProject = null;
            projectViewer.SelectedProject = prj;
        }
    }
}
