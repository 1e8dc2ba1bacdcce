/*
 * Keeps the MSD library-search result, filters it by name in the background, and builds an ion
 * chromatogram for the integration window from a triangle's ion peaks. It also manages the process
 * editor window and the single cycle-progress window. It opens panel connections chosen by the
 * command line and wires each one to a ChromatogramWriter, ModBus and a once-a-second redraw loop
 * used while recording. Work that runs on background workers reads shared properties into locals
 * first and hands results back through GuiUtils.BeginInvoke or Invoke. Connect must succeed before
 * ActiveConnectionWriter is usable by the ModBus command and by SetMSDSearchResultWithWriter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic.ModBus;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Common;
using Welnovel.Analytic31.CommonClasses.Connection;
using static Welnovel.Analytic31.CommonClasses.CustomProgramming;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.FileMsdWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.NIST;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Controls.Programming;
using Welnovel.Analytic31.UserControls.SetupControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Analytic31.WcfPanelConnection;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Chromatogram.SmartReport.Process.UI;
using Welnovel.ModBus.Slave.UI.UserControls;
using Ionogram = Welnovel.Chromatogram.Model.Chromatogram;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    ///     Вид главного окна
    /// </summary>
    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {

        #region Методы executed

        /// <summary>
        /// Устанавливает результаты поиска, подписывается на них, обнуляет текст поиска
        /// </summary>
        /// <param name="result"></param>
        private void SetMSDSearchResult(MSDSearchResult result, bool fromLoad)
        {
            // A result restored by a load counts as unchanged; a result from a new search is
            // flagged as changed at once.
            IsMSDSearchResultChanged = !fromLoad;
            MSDSearchResult = result;
            // Only the new result is subscribed here; Subscribe first removes the handler, so
            // setting the same object twice still leaves a single handler.
            Subscribe(result, true);
            // Clears the name filter text so the new result is not shown through an old filter.
            NISTSearchText = null;
        }

        /// <summary>
        /// Устанавливает результаты поиска и подписывается на них
        /// </summary>
        /// <param name="result"></param>
        private void SetMSDSearchResultWithWriter(MSDSearchResult result)
        {
            // The writer is updated under LockObject and then _connectionSync, nested in that
            // order; without sync to an active connection, only the view's own copy is set.
            lock (LockObject)
            {
                if (IsSyncWithActiveConnection)
                {
                    var writer = ActiveConnectionWriter;
                    if (writer != null)
                    {
                        lock (_connectionSync)
                        {
                            writer.MsdWriter.SetMSDSearchResult(result);
                        }
                    }
                }
            }
            // Called outside both locks, with fromLoad false, so the result is always marked as
            // changed.
            SetMSDSearchResult(result, false);
        }

        /// <summary>
        /// Подписывает/отписывает объект от изменений свойств объекта
        /// </summary>
        /// <param name="subscribe"></param>
        private void Subscribe(MSDSearchResult msdSearchResult, bool subscribe)
        {
            if (msdSearchResult == null)
                return;

            // Removing before adding keeps at most one handler per object; calling with subscribe
            // false only detaches.
            msdSearchResult.PropertyChanged -= MsdSearchResultPropertyChanged;
            if (subscribe)
                msdSearchResult.PropertyChanged += MsdSearchResultPropertyChanged;
        }

        /// <summary>
        /// При изменении свойства объекта или его дочерних объектов
        /// </summary>
        private void MsdSearchResultPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Triangles marks the result as modified; every other property name
            // is ignored.
            switch (e.PropertyName)
            {
                case "Triangles":
                    IsMSDSearchResultChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Фоновый фильтр результатов поиска
        /// </summary>
        private void BackgroundFilter(object obj, Func<bool> cancel)
        {
            // Runs on a background worker: obj is the filter text and cancel is polled between
            // components.
            var filter = obj as string;
            // NIST and the result are read once into locals, so a reassignment during the run does
            // not change what is filtered.
            var nist = _nist;
            var result = MSDSearchResult;

            // A null or empty filter shows the whole result, and that assignment is made directly
            // on the worker thread, not through BeginInvoke.
            if (string.IsNullOrEmpty(filter))
            {
                MSDSearchResultFiltered = result;
                return;
            }

            if (result == null)
                return;

            // The copy keeps only the mass range; its Triangles are replaced by the matching
            // subset below.
            var filteredResult = new MSDSearchResult { StartMass = result.StartMass, EndMass = result.EndMass };
            var triangles = new List<Triangle>();
            foreach (var triangle in result.Triangles)
            {
                foreach (var component in triangle.Components)
                {
                    // On cancel the method returns without assigning, so the previous filtered
                    // result stays on screen.
                    if (cancel())
                        return;

                    var name = component.Name;

                    // The search form of the name is computed through NIST only once and cached on
                    // the name object, so later filters reuse it.
                    if (name.SearchName == null)
                        name.SearchName =
                            nist.GetSearchName(name.Name);

                    // string.Contains is an ordinal, case-sensitive substring test, so the filter
                    // must match the cached search form exactly in case.
                    if (name.SearchName.Contains(filter))
                    {
                        triangles.Add(triangle);
                        // One matching component is enough; breaking keeps each triangle in the
                        // list once, e.g. a triangle with two components whose search names both
                        // contain the filter is added a single time.
                        break;
                    }
                }
            }
            filteredResult.Triangles = triangles;
            // The filtered result is handed to the GUI thread, where bound views pick it up.
            GuiUtils.BeginInvoke(() => { MSDSearchResultFiltered = filteredResult; });
        }

        #region Show Integration Window

        /// <summary>
        /// Запускает отрисовку окна интегрирования
        /// </summary>
        /// <param name="obj"></param>
        private void ShowIntegrationWindowExecute(object obj)
        {
            // The triangle is taken at the moment the command runs and passed to the worker as its
            // argument.
            _backgroundWorkerEx.RunWorkerAsync(ActiveTriangle);
        }

        /// <summary>
        /// Фоновое построение данных для окна интегрирования
        /// </summary>
        private void BackgroundBuildIntegrationTriangle(object obj, Func<bool> cancel)
        {
            Ionogram chromatogram = null;
            var triangle = obj as Triangle;
            var msd = MsdData;
            var result = MSDSearchResult;
            // Any missing input ends the work quietly, with no message and no window.
            if (triangle == null || msd == null || result == null)
                return;
            // Settings are read before the try block so the window receives the settings of the
            // result that was current at the start.
            var settings = result.Settings;
            try
            {
                // Invoke waits for the GUI thread, so the status text is set before the slow ion
                // building starts.
                GuiUtils.Invoke(() => Info = I18N.S(Resources
                                  .Analytic31View_BackgroundBuildIntegrationTriangle_Загрузка_данных_по_интегрированию_));

                // Consecutive integer masses are merged into ranges to reduce the number of
                // filters: masses 41, 42, 43, 57, 71, 72 give Range 41..43, Single 57 and Range
                // 71..72.
                var filters = new List<Filter>();
                SingleIntFilter prev = null;
                RangeIntFilter range = null;
                foreach (var singleIntFilter in triangle.IonoPeaks.OrderBy(a => a.Mass).Select(ionoPeak => new SingleIntFilter(ionoPeak.Mass)))
                {
                    if (prev != null)
                    {
                        // Trace for 57 after 43: 57 - 1 is not 43, a range is open, so Range
                        // 41..43 is added and closed; prev becomes 57 and waits until the next
                        // mass decides its fate.
                        if (singleIntFilter.Value - 1 == prev.Value)
                        {
                            if (range == null)
                                range = new RangeIntFilter(prev.Value, singleIntFilter.Value);
                            else
                                range.Max = singleIntFilter.Value;
                        }
                        else
                        {
                            if(range != null)
                            {
                                filters.Add(range);
                                range = null;
                            }
                            else
                            {
                                filters.Add(prev);
                            }
                        }
                    }
                    prev = singleIntFilter;
                }
                // The last open range or the last single mass has not been added inside the loop,
                // so it is flushed here.
                if (range != null)
                    filters.Add(range);
                else if (prev != null)
                    filters.Add(prev);
                // A null return is treated as a damaged MSD file and reported to the user with an
                // error box.
                var ionos = MsdWork.BuildIonograms(msd, cancel, filters);

                if (ionos == null)
                {
                    GuiUtils.BeginInvoke(() => GuiUtils.ShowErrorMessageBox(Resources.Analytic31View_BackgroundBuildIntegrationTriangle_МСД_файл_повреждён, 0));
                    return;
                }
                if (cancel())
                    return;

                chromatogram = new Ionogram();
                var ionoChannels = new List<IonoChannel>();
                // Peaks are taken tallest first, so chromatogram channels follow descending peak
                // height.
                foreach (var ionoPeak in triangle.IonoPeaks.OrderByDescending(a => a.Height))
                {
                    var ionoChannel = ionos.FirstOrDefault(a => a.Mass == ionoPeak.Mass);
                    if (ionoChannel != null)
                    {
                        // The matched channel is removed, so a second peak with the same mass
                        // cannot reuse it and is skipped.
                        ionos.Remove(ionoChannel);
                        ionoChannels.Add(ionoChannel);
                        // The triangle's own peak points are added as a peak on that ion channel,
                        // marking the peak inside the full ion trace.
                        ionoChannel.Channel.Peaks.Add(new Peak { Points = ionoPeak.Points.ToPeakPoints() });
                        // The channel of the reference mass is tagged with red, which is the only
                        // channel given a color here.
                        if (triangle.ReperMass == ionoChannel.Mass)
                        {
                            ionoChannel.Channel.Tag = Colors.Red;
                        }
                    }
                }
                foreach (var ionoChannel in ionoChannels)
                {
                    chromatogram.Channels.Add(ionoChannel.Channel);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged without interrupting the user.
                StaticLog.Log(ex, false);
            }
            // The chromatogram stays null on every early return and on an exception raised before
            // it is created, so the window opens only after the ions were built.
            if (chromatogram != null)
            {
                GuiUtils.BeginInvoke(() => InvokeShowIntegrationWindow(settings, chromatogram));
            }
        }
        #endregion
        #endregion

        #region Обработчик событий

        #region Программирование

        /// <summary>
        /// Создает команду вызова редактора процессов
        /// </summary>
        private void CreateProgramming()
        {
            // The command is always enabled; its parameter is passed on as the process id string.
            ShowProgramEditor = Analytic31Command.CreateCommand(a => ShowProgramEditorExecute(a as string),
                                                                a => true, "PluginEditorIcon", "PluginEditorDisabledIcon",
                                                                Resources.Analytic31View_CreateProgramming_Редактировать_плагин);

            // The singleton is initialised with the user process path before Instance is read on
            // the next lines.
            CustomProgramming.InitInstance(Paths.Analytic31UserProcessPath);
            // The plugin factory shares the same Processes collection, so it sees added or removed
            // processes without copying.
            PluginFactory.CustomProcesses = CustomProgramming.Instance.Processes;
            // The Processes menu is rebuilt both when the collection changes and when a process is
            // compiled.
            CustomProgramming.Instance.Processes.CollectionChanged += (sender, args) => UpdateProcessMenu();
            CustomProgramming.Instance.CustomProcessWasCompiled += a => UpdateProcessMenu();
        }

        private void UpdateProcessMenu()
        {
            // Only the Processes special menu is refilled; other menus stay as they are.
            FillTheseMenu(new[] { SpecialMenuItem.Processes });
        }

        /// <summary>
        /// Редактор процессов
        /// </summary>
        protected ProcessEditor ProcessEditor
        {
            // Created on first use and reused afterwards, so edits in the editor persist between
            // openings of its window.
            get { return _processEditor ?? (_processEditor = new ProcessEditor { Programming = CustomProgramming.Instance }); }
        }

        /// <summary>
        /// Показывает редактор процессов
        /// </summary>
        /// <param name="id"></param>
        private void ShowProgramEditorExecute(string id)
        {
            // With GLP mode on, the editor is refused with an error message and nothing is opened.
            if (Analytic31.CommonClasses.Common.UserRights.IsGLPActive)
            {
                GuiUtils.ShowErrorMessageBox(Resources.Analytic31View_ShowProgramEditorExecute_Использование_самописных_плагинов_при_включенном_режиме_GLP___запрещено_, 5);
                return;
            }
            // The requested process is loaded into the editor before the window appears.
            ProcessEditor.OpenProcess.Execute(id);
            // All other windows are closed before the editor window is shown.
            GuiUtils.CloseAllWindows();
            var window = new ContentToolWindow
            {
                Title = Resources.Analytic31View_ShowProgramEditorExecute_Редактор_процессов,
                Content = ProcessEditor,
                Width = 1024,
                Height = 768,
                MinWidth = 640,
                MinHeight = 480,
                WindowStyle = WindowStyle.SingleBorderWindow
            };
            window.Closed += ProgramWindowClosed;
            // Window size and position are kept in universal storage under the ProgramEditor key.
            window.RegisterInStorage(CommonClasses.Storage.UniversalStorage, "ProgramEditor");
            GuiUtils.CenterWindow(window);
            GuiUtils.CheckWindow(window);
            // Shown non-modally; the method returns while the editor stays open.
            GuiUtils.Show(window);
        }

        /// <summary>
        /// Убирает необходимость в создании редактора процессов, если окно было закрыто
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgramWindowClosed(object sender, EventArgs e)
        {
            // The handler is detached so the closed window keeps no link back to this view.
            var window = (Window)sender;
            window.Closed -= ProgramWindowClosed;
            // A WPF element can have only one parent, so the cached ProcessEditor is removed from
            // the closed window and can be hosted by the next one.
            window.Content = null;
        }

        /// <summary>
        /// Редактор процессов
        /// </summary>
        public IAnalytic31Command ShowProgramEditor { get; private set; }

        #endregion

        #region WindowProgress

        /// <summary>
        /// Вывод окна прогресса цикла
        /// </summary>
        private void ShowProgress(string progressTitle, string progressSubTitle = null, Action cancel = null)
        {
            // Runs on the GUI thread and tries at most twice: the first exception is logged and
            // retried, a second one is logged and the loop ends.
            GuiUtils.InvokeInGui(() =>
            {
                for (var attempts = 0; attempts < 2; attempts++)
                {
                    try
                    {
                        TryShowProgress(progressTitle,
                                         progressSubTitle, cancel);
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex, true);
                        continue;
                    }
                    break;
                }
            });
        }

        /// <summary>
        /// Пробует вывести окно прогресса цикла
        /// </summary>
        private void TryShowProgress(string progressTitle, string progressSubTitle, Action cancel = null)
        {
            // At most one progress window exists, held in _windowProgress.
            var window = _windowProgress;
            if (window == null)
            {
                // A new window starts with Progress -1 and the given titles and cancel action.
                window = new WindowProgress
                         {
                             ProgressTitle = progressTitle,
                             ProgressSubTitle = progressSubTitle,
                             Cancel = cancel,
                             Progress = -1,
                             ShowInTaskbar =
                                 false //В режиме анализа окно прогресса не должно светиться в панели задач
                         };
                // Closed resets the field, so the next call builds a fresh window.
                window.Closed += WindowClosed;
                _windowProgress = window;
            }
            else if (window.IsVisible)
            {
                // A visible window is updated in place and not shown again.
                window.ProgressTitle = progressTitle;
                window.ProgressSubTitle = progressSubTitle;
                window.Cancel = cancel;
                return;
            }
            // An existing window that is not visible is shown again as it is, without taking the
            // new titles or cancel action.
            GuiUtils.Show(window);
        }

        /// <summary>
        /// Если окно прогресса цикла было закрыто
        /// </summary>
        private void WindowClosed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= WindowClosed;
            // Clearing the field lets TryShowProgress create a new window next time.
            _windowProgress = null;
        }

        /// <summary>
        /// Убирает окно прогресса цикла
        /// </summary>
        private void HideProgress()
        {
            // Does nothing when no progress window exists.
            var window = _windowProgress;
            if (window == null)
                return;

            window.Tag = "Mulder";

            // Closing raises Closed, whose handler clears _windowProgress.
            window.Close();
        }

        /// <summary>
        /// Устанавливает значение прогресса цикла
        /// </summary>
        /// <param name="value"></param>
        private void SetProgress(double value)
        {
            // A progress value sent while no window exists is dropped.
            var window = _windowProgress;
            if (window == null)
                return;
            window.Progress = value;
        }

        #endregion

        #region Создание соединений

        /// <summary>
        /// Создает соединение
        /// </summary>
        public void CreateConnection()
        {
            // Logs the command line and the WCF session id before any connection attempt.
            StaticLog.Log("Info", "Командная строка ={0}",CommandLine.GetOriginalString());
            StaticLog.Log("Info", "WcfSessionId={0}",CommandLine.WcfSessionId);
            // A new collection is created on each call and the change handler is attached to it.
            Connections = new ObservableCollection<ConnectionWrapper>();
            Connections.CollectionChanged += ConnectionsCollectionChanged;

            // Connections are made only when started from the panel or forced; otherwise the
            // program runs standalone.
            if (CommandLine.IsStartFromPanel || CommandLine.IsForceConnected)
            {
                // The redraw loop runs on its own BackgroundWorker for as long as the process
                // lives.
                _bgRedraw = new BackgroundWorker();
                _bgRedraw.DoWork += BgRedrawDoWork;
                _bgRedraw.RunWorkerAsync();
                StaticLog.Log("Info", "Запуск с панели управления");
                // For COM only the parameters are logged; no connection is made for it in this
                // method.
                if (CommandLine.IsCom)
                {
                    StaticLog.Log("Info", "ComObject: ChromatogramPath=\"{0}\"\n  SessionId={1}\t DeviceId={2}",
                             CommandLine.ChromatogramPath, CommandLine.SessionIdStr, CommandLine.DeviceIdStr);
                }
                if (CommandLine.IsWCF || CommandLine.IsForceConnected)
                {
                    StaticLog.Log("Info", "WCF: ProjectPath=\"{0}\" ChromatogramPath=\"{1}\"\n  WcfSessionId={2}\t ",
                             CommandLine.ProjectPath, CommandLine.ChromatogramPath, CommandLine.WcfSessionId);
                    var connection = new WcfConnection();
                    // With ForceMSD the WCF connection gets the cached MSD emulator file.
                    if (CommandLine.ForceMSD)
                    {
                        connection.SetMSDEmulator(GetEmulator());
                    }
                    // When the connection fails and the panel reported a version, a
                    // version-mismatch message shows the current and the minimum version; the
                    // disconnect is then posted to the GUI thread.
                    if (!Connect(connection, CommandLine.WcfSessionId))
                    {
                        if (connection.CurVersion != null)
                            GuiUtils.ShowErrorMessageBox(string.Format(Resources.Analytic31View_CreateConnection_Несовместимая_версия_панели__0___Нужна_панель_версии__1__или_выше, connection.CurVersion, connection.MinPanelWorkVersion), 0);
                        GuiUtils.BeginInvoke(() => DoDisconnected(true));
                        // Returning here also skips creating the ShowModBus command.
                        return;
                    }
                }
                // Pipe is checked separately, so with both flags set a WCF and a pipe connection
                // are both attempted.
                if (CommandLine.IsPipe)
                {
                    StaticLog.Log("Info","Pipe: ChromatogramPath=\"{0}\"\n  PipeId={1}\t ",
                             CommandLine.ChromatogramPath, CommandLine.PipeId);
                    if (!Connect(new PipePanelConnection.PipeConnection(), CommandLine.PipeId))
                    {
                        GuiUtils.BeginInvoke(() => DoDisconnected(true));
                        return;
                    }
                }
            }
            else
            {
                StaticLog.Log("Info","Автономная работа");
            }
           
            // ModBus settings are available only while connected and while an active writer
            // exists.
            ShowModBus = Analytic31Command.CreateCommand(ShowModBusExecute, a => IsConnected && ActiveConnectionWriter != null,
                                                         "ModBusIcon", "ModBusDisabledIcon", Resources.Analytic31View_CreateConnection_Показать_модбас);
        }

        private MSDEmulatorFile GetEmulator()
        {
            // Without ForceMSD there is no emulator; otherwise one instance is created on first
            // use and cached.
            if (!CommandLine.ForceMSD)
                return null;
            if (_emulatorFile == null)
            {
                _emulatorFile = CreateEmulator();
            }
            return _emulatorFile;
        }

        private MSDEmulatorFile CreateEmulator()
        {
            var result = new MSDEmulatorFile();
            // The source file name and the enable flag are registered with universal storage as
            // getter and setter pairs, so the storage can read and restore them.
            Storage.UniversalStorage.Register("MSDEmulatorFileName",
                                      () => result.SourceFileName,
                                      a => result.SourceFileName = a as string);
            Storage.UniversalStorage.Register("MSDEmulatorEnable",
                                      () => result.IsEnable,
                                      a => result.IsEnable = (bool) a);
            return result;
        }

        private void BgRedrawDoWork(object sender, DoWorkEventArgs e)
        {
            // Loops forever on the worker thread, waking once per second.
            while (true)
            {
                Thread.Sleep(1000);
                // Redraw happens only while recording and while in sync with the active
                // connection.
                if (InRecord)
                {
                    if (IsSyncWithActiveConnection)
                    {
                        // Flipping RedrawEvent every tick raises a change that listeners can react
                        // to.
                        RedrawEvent = !RedrawEvent;
                        foreach (var control in _visibleControls)
                        {
                            var redrawControl = control as IAnalyticRecordRedrawControl;
                            if (redrawControl != null)
                            {
                                // Each visible control that supports record redraw gets
                                // Redraw(true) posted to the GUI thread.
                                GuiUtils.BeginInvoke(() => redrawControl.Redraw(true));
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ModBus
        private void InitModBus(CommonClasses.ModBus modBus)
        {
            // Init receives five delegates: create the processor and its control, apply settings,
            // set a chromatogram, fill a missing chromatogram from the current package, and copy
            // settings back into modBus.
            modBus.Init(() =>
            {
                try
                {
                    var modBusProcessor = new AnalyticModBusProcessor();
                    SlaveControl slaveControl = null;
                    // The SlaveControl is a WPF control, so it is created on the GUI thread and
                    // bound to the processor's ModBus client.
                    GuiUtils.InvokeInGui(() => slaveControl = new SlaveControl { Client = modBusProcessor.ModBus });
                    return new ProtoModBus { Object = modBusProcessor, UserControl = slaveControl };
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                    // A failed creation is logged and reported to Init as null.
                    return null;
                }
            }, (a, s) => GuiUtils.InvokeInGui(() =>
            {
                try
                {
                    ((AnalyticModBusProcessor)a).Settings = s;
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                }
            }), (a, chr) =>
            {
                try
                {
                    ((AnalyticModBusProcessor)a).Chromatogram = chr;
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                }
            },
            a =>
            {
                try
                {
                    var package = ChromatogramPackage;
                    var analyticModBus = (AnalyticModBusProcessor)a;
                    // A chromatogram already set on the processor is never replaced by this
                    // delegate, and nothing happens without a package.
                    if (package == null || analyticModBus.Chromatogram != null)
                        return;
                    analyticModBus.Chromatogram = package.Chromatogram;
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                }
            },
            a => {
                try
                {
                    // Writes the processor's current settings back into the ModBus settings
                    // object.
                    modBus.SetSettings(((AnalyticModBusProcessor)a).Settings);
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                }
            });
            // Reads Object right after Init; an exception thrown by that read is logged here and
            // does not leave InitModBus.
            try
            {
                var obj = modBus.Object;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, true);
            }
        }

        private void ShowModBusExecute(object obj)
        {
            var writer = ActiveConnectionWriter;
            if (writer == null)
                return;
            // The setup control edits the ModBus settings of the active writer's project.
            var setup = new ModBusSetup { ModBus = writer.ProjectSettings.ModBus };
            var window = new ContentToolWindow { Title = Resources.Analytic31View_ShowModBusExecute_Настройки_модбаса, Width = 800, Height = 600, Content = setup };
            GuiUtils.SetupWindow(window, null, true);
            window.RegisterInStorage(Storage.UniversalStorage, "Analytic31ModBus");
            // Modal; the lines after it run only once the window is closed.
            GuiUtils.ShowDialog(window, true);
            // The content is detached before Dispose, so the closed window holds no disposed
            // control.
            window.Content = null;
            setup.Dispose();
            // After editing, the global project settings are synced from the writer's settings.
            Storage.ProjectSettings.SyncModBus(writer.ProjectSettings);
        }

        public IAnalytic31Command ShowModBus { get; private set; }


        #endregion

        #region Подключить панель

        /// <summary>
        /// Подключается к соединению
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="connectionId"></param>
        private bool Connect(IConnection connection, string connectionId)
        {
            // Everything below is wired only after Connect on the transport reports success.
            if (connection.Connect(connectionId))
            {
                var connectionWrapper = new ConnectionWrapper(connection);
                // Stopping an analysis requires confirmation; only a Yes answer allows it.
                connectionWrapper.CheckStopDelegate = () => GuiUtils.ShowQuestionMessageBox(Resources.Analytic31View_Connect_Вы_действительно_хотите_остановить_анализ_, 7) ==
                                                            MessageBoxResult.Yes;
                // The connection reads the current chromatogram package through this delegate each
                // time it needs it.
                connection.Analytic31ChromatogramPackageDelegate = () => ChromatogramPackage;
                connection.Analytic31ChromatogramLoader = Utils.LoadChromatogram;
                IsSyncWithActiveConnection = true;
                // Without a project path the chromatogram path is also used as the project path.
                var writer = new ChromatogramWriter(CommandLine.ProjectPath ?? CommandLine.ChromatogramPath, CommandLine.ChromatogramPath, new MsdWriter());
                FillConnectionMethods();
                writer.OnProjectChanged += writer_OnProjectChanged;
                InitModBus(writer.ProjectSettings.ModBus);
                writer.Saved += WriterSaved;
                // Writer events that arrive after exit has begun are ignored by the _isExit
                // checks.
                writer.CalcCompleted += (Object a) =>
                        {
                            if (_isExit)
                                return;
                            CheckShowMessages(true);
                        };
                writer.BeforeStart += WriterBeforeStart;
                writer.StartRecord += WriterStartRecord;
                writer.CheckPreview += WriterCheckPreview;
                writer.MSDStarted += () =>
                                         {
                                             if (_isExit)
                                                 return;
                                             // MSD start and finish both go to OnMSDChanged with
                                             // this writer.
                                             OnMSDChanged(writer);
                                         };
                writer.MSDFinished += () =>
                                          {
                                              if (_isExit)
                                                  return;
                                              OnMSDChanged(writer);
                                          };
                // The connection is set on the writer only after all its events are attached.
                writer.SetConnection(connection);
                // A weak listener on RecordPackage lets the writer notify this view without
                // holding a strong reference to it.
                PropertyChangedEventManager.AddListener(writer, this, "RecordPackage");
                // The writer is stored under its connection, pairing each connection with exactly
                // one writer.
                _connectionStores.Add(connection, writer);
                Connections.Add(connectionWrapper);
                // The new connection becomes the active one and the view subscribes to its writer.
                ActiveConnection = connectionWrapper;
                SubscribeToWriterMethods();
                CallMoveToRecord(writer);
                return true;
            }
            // On failure nothing is wired and the caller gets false.
            StaticLog.Log("Error", "Ошибка подключения");
            return false;
        }

        #endregion

        #endregion
    }
}
