using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.GraphsControls;
using Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Manager;
using Welnovel.Globals.GlobalCollection;
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.WorkThreads;

namespace Welnovel.Analytic31.ViewModel
{
    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View
    {
        #region Handlers Event

        void Analytic31ViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewTypeStr)
            {
               RenderSpectr(false);
            }
        }

        #endregion

        #region Internal Use

        void RenderSpectr(bool force)
        {
            // Deferred to the GUI dispatcher; the graph is checked inside the callback because it
            // may not exist yet, or be cleared, by the time the callback runs.
            GuiUtils.BeginInvoke(() =>
                                     {
                if (_graph == null || _graph.Value == null)
                    return;


                RenderSpectr(new MarkerEventArgsEx(_graph.Value.Marker, _graph.Value.ActiveChannel, _graph.Value.VisibleChannels), force);
                                     });
        }

        void RenderSpectr(MarkerEventArgs args, bool force)
        {
            var numberAdapters = args.NumberAdapters;

            if (ViewType != ViewType.MSDSpectr || numberAdapters == null)
                return;

            var msdData = MsdData;
            var msdSpectr = _visibleControls.FirstOrDefault(a => (a is IAnalytic31SpectrControl)) as IAnalytic31SpectrControl;

            var numbers = numberAdapters.ToList();
            if (msdSpectr == null || msdData == null || !numbers.Any())
            {
                // Clears the shown spectrum when there is no spectrum control, no MSD data or no
                // marker, so a stale spectrum does not stay visible.
                _msdSpectr.Value.SetSpectrum(null);
                return;
            }

            var spectrMarkerFrom = numbers.First().Value;
            // After ToList the list is known to be non-empty, so LastOrDefault returns null only
            // when the last element itself is null; then the range collapses to the first marker.
            var spectrMarkerTo = (numbers.LastOrDefault() ?? numbers.First()).Value;

            // Markers may be placed in either order; Min and Max give an ascending range whatever
            // the drag direction.
            var spectrMarkerMin = Math.Min(spectrMarkerFrom, spectrMarkerTo);
            var spectrMarkerMax = Math.Max(spectrMarkerFrom, spectrMarkerTo);

            // Subtraction is requested by passing false for this flag, and the flag is cleared
            // right after queuing, so a subtraction applies to one render only.
            var msdParam = new MSDSpectrParam(msdData, spectrMarkerMin, spectrMarkerMax, !IsSpectrSubtraction, StorageUI.ProjectSettings.SpectrSettings.ShowProfile);

            AsyncCreateSpectr(msdParam, force);

            IsSpectrSubtraction = false;
        }

        #endregion
        public IEnumerable<Channel> GetAllChannels(Channel channel, IEnumerable<Channel> channels)
        {

            // The given channel always comes first, even if null or hidden; the others follow only
            // if visible and not the same reference.
            yield return channel;

            if (channels != null)
            {
                foreach (var channel1 in channels)
                {
                    if ((channel1 != channel) && StorageUI.ProjectSettings.GetChannelSettings(channel1, null).IsVisible)
                            yield return channel1;
                }
            }
        }

        private void DisposeMSD()
        {
            _backgroundWorkerEx.Dispose();
        }

        private void LoadProcesses()
        {
            RunProcess = Analytic31Command.CreateCommand(ExecuteRunProcess, s => true);

            if (Analytic31.CommonClasses.Storage.GlobalSettings.UseCache)
            {
                StaticLog.LogInfo("Использование кэша для загрузки плагинов");

                // Falls back to a full plugin scan when the cache cannot be loaded.
                if (!PluginsCache.LoadCache())
                    PluginsCache.LoadPlugins();
            }
            else
                PluginsCache.LoadPlugins();


            // Factories are refilled from the cache before ProcessesUtils.Init, which takes those
            // factories and needs them already populated.
            PluginFactory.Processes.ReInitPlugins(PluginsCache.Processes.AsReadOnly(), PluginsCache.ProcessesErrors.AsReadOnly());
            PluginFactory.Edits.ReInitPlugins(PluginsCache.Edits.AsReadOnly(), PluginsCache.EditErrors.AsReadOnly());

            ProcessesUtils.Init(PluginFactory.Processes, PluginFactory.Edits, () => PluginData, GetFailedPlugins());

            _singleProcessViewModel = new SingleProcessViewModel(InitPlugin, this);

            // From here on plugin requests are routed to PluginAction.
            PluginHelper.ActionDelegate = PluginAction;
            
            FillTheseMenu(SpecialMenuItem.Processes, SpecialMenuItem.Export);

            ColumnHandler.OnUpdateKeyLinkColumn += ColumnHandler_OnUpdateKeyLinkColumn;
        }

        private IEnumerable<string> GetFailedPlugins()
        {
            // The failed-plugins list is read only when the cache is off; with the cache on,
            // nothing is returned.
            if (!Analytic31.CommonClasses.Storage.GlobalSettings.UseCache)
            {
                if (File.Exists(PluginData.FailedPluginsFile))
                {
                    var lines = new List<string>();
                    // A read error is logged and whatever lines were read before it are still
                    // returned.
                    try
                    {
                        using (var reader = new StreamReader(PluginData.FailedPluginsFile))
                        {
                            string line;

                            while ((line = reader.ReadLine()) != null)
                                lines.Add(line);
                        }
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex);
                    }

                    // Lines are yielded after the reader is closed, so the file is not held open
                    // while the caller enumerates, and a yield never sits inside the try with
                    // catch.
                    foreach (var failedLine in lines)
                        yield return failedLine;
                }
            }
        }

        private void ColumnHandler_OnUpdateKeyLinkColumn(DataGrid dataGrid)
        {
            var dataGridProfiles = DataGridProfilesFactory.GetDataGridProfiles(dataGrid);

            if (dataGridProfiles == null)
                return;

            dataGridProfiles.InitDataGrid(dataGrid);
        }

        /// <summary>
        /// Each case returns its own result; cases that break fall through to true. Any exception
        /// is logged and turned into null, so a plugin sees null for both an invalid request and a
        /// failure.
        /// </summary>
        private object PluginAction(PluginHelper.ActionType action, object param)
        {
            try
            {
                switch (action)
                {
                    case PluginHelper.ActionType.Rename:
                        // The flag is set inside the GUI callback and read after InvokeInGui
                        // returns, so it is meaningful only if that call waits for the callback to
                        // finish.
                        bool showResult = true;
                        GuiUtils.InvokeInGui(() =>
                        {
                            // Lazy views are created first so their column handlers exist and can
                            // be found by key.
                            InitAllLazy();

                            var kv = (KeyValuePair<string, string>) param;

                            var columnHandler = ColumnHandlersFactory.FindColumnHandler(kv.Key);

                            if (columnHandler == null)
                            {
                                showResult = false;
                                return;
                            }

                            columnHandler.UserName = kv.Value;

                            ColumnHandler.UpdateKeyLinkColumns(columnHandler);
                        });
                        return showResult;
                   
                    case PluginHelper.ActionType.VisibleChange:
                        bool showVisible = true;
                        GuiUtils.InvokeInGui(() =>
                        {
                            InitAllLazy();

                            var kv = (KeyValuePair<string, bool>) param;
                            var columnHandler = ColumnHandlersFactory.FindColumnHandler(kv.Key);

                            if (columnHandler == null)
                            {
                                showVisible = false;
                                return;
                            }

                            // Reads the value from param again; it is the same as kv.Value.
                            columnHandler.IsVisible = ((KeyValuePair<string, bool>) param).Value;
                        });
                        return showVisible;

                    case PluginHelper.ActionType.ShowAbout:
                        try
                        {
                            var id = param as string;

                            if (!string.IsNullOrEmpty(id))
                            {
                                Welnovel.Analytic3.UserControls.AboutDialog.Check(id, null, null);
                            }
                            else
                            {
                                // A sequence is split into a first item, the id, and the rest; an
                                // empty sequence passes a null id.
                                var cortege = param as IEnumerable<string>;

                                if (cortege != null)
                                {
                                    var rest = new List<string>();
                                    string first = null;
                                    bool isFirst = true;

                                    foreach (var item in cortege)
                                    {
                                        if (isFirst)
                                        {
                                            first = item;
                                            isFirst = false;
                                        }
                                        else
                                        {
                                            rest.Add(item);
                                        }
                                    }


                                    Welnovel.Analytic3.UserControls.AboutDialog.Check(first, rest, null);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //no body cares if no relevant description to display
                        }
                        break;
                    case PluginHelper.ActionType.AddData:
                    case PluginHelper.ActionType.AddExtra:
                    case PluginHelper.ActionType.AddUserField:
                        return Analytic31.CommonClasses.Storage.ProjectSettings.PassportFields.AddUserField(param as Extra);

                    case PluginHelper.ActionType.SetupDataGrid:
                        var dataGrid = param as DataGrid;

                        if (dataGrid != null)
                        {
                            var id = dataGrid.Tag as string;

                            if (!String.IsNullOrEmpty(id))
                                dataGrid.SetId(id);
                        }
                        break;

                    case PluginHelper.ActionType.GetChannelColor:
                        var paramObjects = param as object[];

                        // Magenta marks a malformed request and DarkMagenta a request without a
                        // channel or chromatogram, so each case can be told apart on screen.
                        if (paramObjects == null || paramObjects.Length < 2)
                        {
                            return new ChannelSettings(null) {Color = Colors.Magenta, IsVisible = true};
                        }

                        var channel = paramObjects.FirstOrDefault(a => a is Channel) as Channel;
                        var chromatogram = paramObjects.FirstOrDefault(a => a is Chromatogram.Model.Chromatogram) as Chromatogram.Model.Chromatogram;

                        if (channel == null || chromatogram == null)
                        {
                            return new ChannelSettings(null) { Color = Colors.DarkMagenta, IsVisible = true };
                        }

                        var channelSettings = GetProjectSettingsUI(chromatogram);
                        return channelSettings.GetChannelSettings(channel, null);

                    case PluginHelper.ActionType.BuildPeakCaption:

                        var peakParams = param as object[];

                        if (peakParams == null || peakParams.Length < 3)
                            return null;

                        // The column argument is boxed, so FirstOrDefault returns null when no int
                        // is present; a column of 0 is still found.
                        var column = peakParams.FirstOrDefault(a => a is int);
                        
                        if (column == null)
                            return null;

                        var columnValue = (int)column;

                        var peak = peakParams.FirstOrDefault(a => a is Peak) as Peak;

                        var parentChromatogram = peakParams.FirstOrDefault(a => a is Chromatogram.Model.Chromatogram) as Chromatogram.Model.Chromatogram;

                        if (peak == null || parentChromatogram == null)
                            return null;


                        var captionSettings = GetProjectSettingsUI(parentChromatogram);

                        return captionSettings.PeakCaption.BuildPeakCaption(peak, columnValue);

                    case PluginHelper.ActionType.ForcePlannerCalc:
                    // CombineStream hands its stream settings on here to the combine calculation.
                    case PluginHelper.ActionType.FillFromCache:
                        var calcSettings = param as BaseSettings;

                        if (calcSettings == null)
                            return null;

                        var parentCalc = Extensions.Calculations.FirstOrDefault(a => a.Id == calcSettings.IdCalculation);

                        if (parentCalc == null)
                            return null;

                        // The result of the planned calculation goes straight back to the plugin.
                        return parentCalc.PlannerCalc(calcSettings, new CalculationObject(this));
                }

                return true;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
                return null;
            }

        }

        CommonClasses.ProjectSettings GetProjectSettings(Chromatogram.Model.Chromatogram chromatogram)
        {
            var result = Analytic31.CommonClasses.Storage.ProjectSettings;
            var writer = ActiveConnectionWriter;

            // Settings come from the active connection only when the chromatogram belongs to the
            // same project; otherwise the global project settings apply.
            if (writer != null && writer.ProjectProvider.IsSameProject(chromatogram.Provider))
                result = writer.ProjectSettings;

            return result;
        }

        ProjectSettingsUI GetProjectSettingsUI(Chromatogram.Model.Chromatogram chromatogram)
        {
            var result = StorageUI.ProjectSettings;
            var writer = ActiveConnectionWriter;

            if (writer != null && writer.ProjectProvider.IsSameProject(chromatogram.Provider))
                result = GetProjectSettingsUI(writer);

            return result;
        }

        private ProjectSettingsUI GetProjectSettingsUI(ChromatogramWriter writer)
        {
            // UI settings are created on first request and kept on the writer, so later calls
            // reuse the same instance.
            if (writer.ProjectSettingsUI == null)
                writer.ProjectSettingsUI = new ProjectSettingsUI(writer.ProjectStorage);

            return writer.ProjectSettingsUI as ProjectSettingsUI;
        }

        #region Реализация RunProcess
        public IAnalytic31Command RunProcess { get; private set;}
        
        void ExecuteRunProcess(object id)
        {
            try
            {
                if (!HaveChromatogramPackage)
                    return;

                var process = ProcessesUtils.FindProcess(id as string);

                if (process == null)
                    return;

                _singleProcessViewModel.SetProcess(process.Id, ChromatogramPackage);

                // The main graph gives up its main role while the dialog is open and gets it back
                // afterwards, on both accept and cancel.
                _graph.Value.SetMain(false);

                var processWindow = new SingleProcessWindow()
                {
                    Width = 800,
                    Height = 600,
                    Title = String.Format(Properties.Resources.Analytic31View_ExecuteRunProcess_Выполнить____0__, process.Name),
                    SingleProcessViewModel = _singleProcessViewModel
                };

                // The window is registered under a per-process key, so window state is kept
                // separately for each process.
                GuiUtils.RegisterInStorage(processWindow, Analytic31.CommonClasses.Storage.ProjectStorage, "RunProcess " + process.Id);

                var result = GuiUtils.ShowDialog(processWindow);

                if (result == true)
                {
                    // The view model is detached before the calculation runs and again below for
                    // the cancel path; detaching twice does no harm.
                    processWindow.SingleProcessViewModel = null;

                    // The calculation runs only if the calc command allows it right now; otherwise
                    // an accepted dialog has no effect.
                    if (ExecuteCalc.CanExecute(null))
                    {
                        var pluginData = _singleProcessViewModel.PluginData;
                        ExecuteCalculation(pluginData);
                    }
                }

                processWindow.SingleProcessViewModel = null;
                _singleProcessViewModel.SetMain(false);
                _graph.Value.SetMain(true);
                processWindow = null;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }
        #endregion
        #region ProjectViewer

        IAnalytic31ProjectViewer CreateProjectView()
        {
            var projectViewer = new Welnovel.Analytic31.OutDatedUserControls.ProjectViewer()
            {
                ProjectViewerTemplate = ProjectViewerTemplate.Normal,
                Active = true,
                DataContext = this
            };

            // Setuped is called before the setup flag is set, and the selector is attached only
            // after both.
            projectViewer.Setuped();
            
            projectViewer.SetIsSetuped(true);

            UserControlClasses.SetupChromatgramSelector(projectViewer.GetDataGrid(), "MainChromatogramSelector", Properties.Resources.Analytic31View_CreateProjectView_Основная_выбиралка_хроматограмм);

            return projectViewer;
        }

        public IAnalytic31ProjectViewer ProjectViewer
        {
            // Created on first access and cached.
            get { return _projectViewer ?? (_projectViewer = CreateProjectView()); }
        }

        #endregion

        public NistLibrarySettings NistLibrarySettings { get; private set; }

        #region Реализация ShowSettingsWindow
        public IAnalytic31Command ShowSettingsWindow { get; private set; }

        public void ShowSettingsSetupWindow(string selected)
        {
            StaticLog.LogCommand("ShowSettingsSetupWindow={0}", selected);
            

            var settingsWindow = new SettingsWindow
            {
                Width = 800,
                Height = 600,
                DataContext = this
            };


            var settings = GetSettingsModelView();

            // Snapshot of the settings taken before the dialog opens; on cancel it is replayed
            // into the same object so edits made in the window are undone without rebuilding the
            // settings model.
            var memoryStream = new MemoryStream();

            settings.Save(memoryStream);

            settingsWindow.Settings = settings;

            GuiUtils.RegisterInStorage(settingsWindow, Analytic31.CommonClasses.Storage.UniversalStorage, "Analytic31MainSettings");

            if (!String.IsNullOrEmpty(selected))
            {
                settingsWindow.SelectedId = selected;
            }


            var result = GuiUtils.ShowDialog(settingsWindow);

            // Unsubscribe and detach before deciding save or rollback, so reloading the snapshot
            // does not fire change handlers wired to the closed window.
            settings.UnSubsribeAll();
            settingsWindow.Settings = null;

            if (result == true)
            {
                // Both storages are written under the impersonated user so file access rights
                // match that user rather than the process account.
                using (SecureUser.TryImpersonate())
                {
                    Analytic31.CommonClasses.Storage.ProjectStorage.Save();
                    Analytic31.CommonClasses.Storage.UniversalStorage.Save();
                }

                SyncProjectSettingsWithConnection();
                RefreshControlsAfterSettingsChanged();
            }
            else
            {
                // Rewind before loading, since Save left the stream positioned at its end and Load
                // would otherwise read nothing.
                memoryStream.Position = 0;
                settings.Load(memoryStream);
            }
            
            // Runs on both accept and cancel, because a cancel also rewrites the settings from the
            // snapshot.
            UpdatePassportWindow();
        }

        private void RefreshControlsAfterSettingsChanged()
        {
            var msdComponentGraph = _upControl as MSDComponentGraphEx;

            if (msdComponentGraph != null)
                msdComponentGraph.Refresh();
        }

        #endregion
    }
}
