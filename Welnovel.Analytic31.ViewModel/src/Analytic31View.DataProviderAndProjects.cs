using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic.ModBus;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.Types;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.LeftControlControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.GLPLibrary;
#if SmartReport
using Welnovel.Chromatogram.SmartReport.Process;
#endif
using IView = Welnovel.Analytic31.CommonClasses.IView;
using IAnalytic31ViewGui = Welnovel.Analytic31.CommonClasses.UI.IAnalytic31ViewGui;
using IMSData = Welnovel.A4MSD.Data.IMSData;
using Welnovel.Analytic31.MSD;


namespace Welnovel.Analytic31.ViewModel
{
   public partial class Analytic31View : BaseAsyncCalculation,IWeakEventListener, IAnalytic31ViewGui
    {
      private void SelectorChromatogramBindingIsCleared(string clearedProj)
      {
         var asyncCleared = _asyncCleared;
         if (asyncCleared == null)
            return;
         asyncCleared.AsyncExecute(clearedProj);
      }

      public int CountSave { get; set; }

      public BackInfo BackInfo
      {
         get
         {
            return _backInfo;
         }
      }

      private void SetBackInfo(string text, BackInfoType type)
      {
         lock(_lockBackInfo) {
            var backInfo = _backInfo ?? (new BackInfo());
            switch(type) {
               case BackInfoType.Load:
                  backInfo.SetUpText(text);
                  break;
                case BackInfoType.Save:
                  backInfo.SetDownText(text);
                  break;
            }
            _backInfo = backInfo.IsEmpty ? null : backInfo;
         }
         OnPropertyChanged(BackInfoStr);
      }

      private void FavoriteMethodsChanged()
      {
         FavoriteMethods = ProjectProvider.FavoriteMethods;
         FillTheseMenu(_ToMethods, _FromProjects, _RecentProjects, _RecentMethods, _MethodMenu, _ProjectMenu);
      }

      private bool CheckCommandLine()
      {
         if (CommandLine.IsStartFromPanel || CommandLine.IsForceConnected)
            return true;
         var fileName = CommandLine.ProjectPath ?? CommandLine.ChromatogramPath;
         if (!String.IsNullOrEmpty(fileName)) {
            Open(fileName);
            return true;
         }
         return false;
      }

      private PluginData InternalPluginData
      {
         get
         {
            return _internalPluginData ?? (_internalPluginData = Logic.CreatePluginData());
         }
      }

      public PluginData PluginData
      {
         get
         {
            var result = Logic.SetupPluginData(InternalPluginData.MemberwiseClone());
            result.Processes = new Processes();
            if (IsMiddleMode)
               SetupCalcMiddlePluginData(result);
            else {
               result.ReportTemplatesPath = Utils.GetReportTemplatesPath("Analytic31");
               result.Program = Program.Analytic31;
               result.Package = ChromatogramPackage;
            }
            SetupMsdSpectr(result);
            return result;
         }
      }

      /// <summary> The spectrum of the MSD view (signal less noise) is published for the RAC process. </summary>
      private void SetupMsdSpectr(PluginData pluginData)
      {
         var spectr = Manual?.GetFinalSpectr();
         if (spectr != null)
            pluginData.ObjectTables[ProcessesUtils.Analytic31MSDSpectr] = spectr;
         else
            pluginData.ObjectTables.Remove(ProcessesUtils.Analytic31MSDSpectr);
      }

      public IEnumerable<string> FavoriteMethods
      {
         get
         {
            return _favoriteMethods;
         }
         private set
         {
            _favoriteMethods = value;
            OnPropertyChanged("FavoriteMethods");
         }
      }

      public bool InRecord
      {
         get
         {
            return _connectionStores.Any(a => a.Key.InRecord);
         }
      }
      public IDataStore DataStore
      {
         get
         {
            return _dataStore;
         }
      }

      public IProjectProvider ProjectProvider
      {
         get
         {
            return _dataStore.ProjectProvider;
         }
      }

      public IDataProvider DataProvider
      {
         get
         {
            return _dataStore.DataProvider;
         }
      }

      public RecentFiles RecentFiles
      {
         get
         {
            return _recentFiles;
         }
      }

      public IDataProvider CreateDataProvider()
      {
         return DataHub.CreateDataProvider(DataProvider);
      }

      public Analytic31Log Logger
      {
         get
         {
            return _logger;
         }
      }

      public Navigation Navigation
      {
         get
         {
            return _navigation;
         }
         private set
         {
            _navigation = value;
            OnPropertyChanged("Navigation");
         }
      }

      public bool ShowRecIndicator
      {
         get
         {
            return _showRecIndicator;
         }
         set
         {
            _showRecIndicator = value;
            OnPropertyChanged("ShowRecIndicator");
         }
      }

      public double Marker
      {
         get
         {
            return _marker;
         }
         set
         {
            _marker = value;
            OnPropertyChanged("Marker");
         }
      }

      public void ProcessIsAdded(string processId)
      {
         var processEditor = Calculation.Classes.PluginsCache.GetPassportFieldPlugin(processId);
         if(processEditor == null) 
            return;
         CommonClasses.Storage.ProjectSettings.PassportFields.CreateFrom(processEditor.PassportFields.ToArray());
         UpdatePassportWindow();
      }

      public bool IsSyncWithActiveConnection
      {
         get
         {
            return _isSyncWithActiveConnection && IsConnected;
         }
         set
         {
            if(_isSyncWithActiveConnection == value)
               return;
            _isSyncWithActiveConnection = value;
            SetupShowRecIndicator();
            CheckShowMessages(value);
            OnPropertyChanged("IsSyncWithActiveConnection");
         }
      }
      public UserRights UserRights
      {
         get
         {
            return UserRights.Instance;
         }

      }

      public List<FixChannel3D> Channels3D
      {
         get
         {
            return _channels3D;
         }
         private set
         {
            _channels3D = value;
            if (_channels3D == null && ViewType == ViewType.PDASpectr && HaveChromatogramPackage)
               ViewType = ViewType.Table;
            else if (value != null)
            {
               Active3DChannel = value.FirstOrDefault(a=>a.Name==oldValid3DChannelName) ??  value.FirstOrDefault();
            }
            OnPropertyChanged("Channels3D");
         }
      }

      public FixChannel3D Active3DChannel
      {
         get
         {
            return _active3DChannel;
         }
         set
         {
            _active3DChannel = value;
            if (value != null)
               oldValid3DChannelName = value.Name;
            OnPropertyChanged("Active3DChannel");
         }
      }

      public bool IsChannelChanged
      {
         get
         {
            return _isChannelChanged;
         }
         private set
         {
            _isChannelChanged = value;
            OnPropertyChanged("IsChannelChanged");
         }
      }

      public bool HaveChromatogramPackage
      {
         get
         {
            return _haveChromatogramPackage;
         }
         set
         {
            if(_haveChromatogramPackage == value)
               return;
            _haveChromatogramPackage = value;
            OnPropertyChanged("HaveChromatogramPackage");
         }
      }

      public ChromatogramPackage ChromatogramPackage
      {
         get
         {
            return _chromatogramPackage;
         }
      }

      public void SetPackageFromExtension(ChromatogramPackage package)
      {
         var currentPackage = ChromatogramPackage;
         if(currentPackage == null || package == null)
            return;
         lock(LockObject) {
            if(currentPackage.IsSame(package)) {
               if(IsSyncWithActiveConnection)
                  ActiveConnectionWriter.SetRecordPackage(package, true);
               else
                  SetChromatogramPackage(package, null, null, true, true);
            }
         }
      }

      private void SetChromatogramPackage(ChromatogramPackage chromatogramPackage, IMSData msdData, List<FixChannel3D> channels3D, bool fromCalc,bool transferTravel=true)
      {
         GuiUtils.InvokeInGui(()=>
            {
               lock(_packageObject) {
                  if(chromatogramPackage!=SpecialPackage)
                    LeaveSpecialMode();
                  GuiUtils.CloseAllModalWindows();
                  StoreSelectedPeak();
                  SpectrChannel = null;
                  if(!fromCalc)
                     ActiveTriangle = null;
                  if (transferTravel && CanMoveToMainCacheChromatogram())
                     GraduationTransfer.Transfer(chromatogramPackage);
                  _chromatogramPackage = chromatogramPackage;
                  if(fromCalc) {
                     IsChromatogramPackageChanged = true;
                  
                     if(!Analytic3.GLPSettings.Settings.IsForcedComment && !Navigation.OnMethod)
                        SavePackage();
                  }

                  SubscribeToPackage(chromatogramPackage);
                  HaveChromatogramPackage = _chromatogramPackage != null;
                  if(HaveChromatogramPackage) {
                     RecentFiles.AddValue(chromatogramPackage.Chromatogram.Provider);
                     Controller.Chromatogram = chromatogramPackage.Chromatogram;
                     IsChannelChanged = chromatogramPackage.Chromatogram.Channels.Any(channel => channel.Samples.BackupData.Count > 0);
                  } else {
                     Controller.Chromatogram = null;
                     IsChannelChanged = false;
                  }
                  if(!fromCalc) {
                     InitAllProcesses(_chromatogramPackage);
                     SetMsdData(msdData);
                     Channels3D = channels3D;
                     if (!IsSyncWithActiveConnection)
                        CheckPreview(_chromatogramPackage, CommonClasses.Storage.ProjectSettings, StorageUI.ProjectSettings);
                  }
                  OnPropertyChanged("ChromatogramPackage");
                  OnPropertyChanged(ChromatogramNameStr);
                  RestoreSelectedPeak(_storedSelectedPeak, chromatogramPackage);
                  var pack = _chromatogramPackage;
                  if (pack!=null && pack.Chromatogram.GetNeedShowPassport())
                  {
                     if(CommonClasses.Storage.GlobalSettings.ShowPassportOnStartAnalyse)
                        ShowPassportWindow.Execute(null);
                     pack.Chromatogram.SetNeedShowPassport(false);
                  }
                  GuiUtils.Refresh(MoveToRecord);
               }

            });
      }

      private void InitAllProcesses(ChromatogramPackage chromatogramPackage)
      {
         if(chromatogramPackage == null)
            return;
         var processses = chromatogramPackage.Chromatogram.Processes;
         ProcessesUtils.EnsureDefaultProcess(processses);
         var pluginData = PluginData;
         foreach(var process in processses.ToArray())
            InitPlugin(process, pluginData);
      }

      private void InitPlugin(Process process, PluginData pluginData = null)
      {
         try {
            var localPluginData = pluginData ?? PluginData;
            if(ProcessesUtils.FindProcess(process.Id) is IPluginInit processObject)
               processObject.Init(localPluginData, process.Extras);
         } catch(Exception e) {
            StaticLog.Log(e);
         }
      }
      public string OpenedProjectId
      {
         get
         {
            return ProjectProvider?.Id;
         }
      }

      private void InitColumnHandlers()
      {
         var _1 = ProjectColumnHandlers;
         var _2 = GlobalColumnHandlers;
      }

      public ColumnHandlers ProjectColumnHandlers
      {
         get
         {
            return _projectColumnHandlers ??
                   (_projectColumnHandlers = ColumnHandlersFactory.GetColumnHandlers(StorageType.Project));
         }
      }
      public ColumnHandlers GlobalColumnHandlers
      {
         get
         {
            return _globalColumnHandlers ??
                   (_globalColumnHandlers = ColumnHandlersFactory.GetColumnHandlers(StorageType.Global));
         }
      }
      public DataGridProfiles ProjectDataGridProfiles
      {
         get
         {
            return _projectDataGridProfiles ??
                   (_projectDataGridProfiles = DataGridProfilesFactory.GetDataGridProfiles(StorageType.Project));
         }
      }
      public DataGridProfiles GlobalDataGridProfiles
      {
         get
         {
            return _globalDataGridProfiles ??
                   (_globalDataGridProfiles = DataGridProfilesFactory.GetDataGridProfiles(StorageType.Global));
         }
      }

      public string ChromatogramName
      {
         get
         {
            return _chromatogramPackage == null ? null : _chromatogramPackage.Chromatogram.Provider;
         }
      }
      public void CheckPreview(ChromatogramPackage package, ProjectSettings projectSettings, ProjectSettingsUI projectSettingsUI)
      {
         try {
            if(package == null)
               return;
            var chromatogramId = package.Chromatogram.Provider;
            if(DataProvider.CheckPreview(chromatogramId))
               return;
            DataProvider.SavePreview(chromatogramId, _graph.Value.RenderAsBitmap(package.Chromatogram, projectSettings, projectSettingsUI));
         } catch(Exception e) {
            StaticLog.Log(e);
         }
      }

      public string ProjectName
      {
         get
         {
            return _projectName;
         }
         private set
         {
            _projectName = value;
            OnPropertyChanged("ProjectName");
         }
      }
      private void DataProviderSaved(object sender, FinishedDataProviderArgs args)
      {
         CountSave--;
         FillProjectJournal(args);
         SetBackInfo(null, BackInfoType.Save);
      }

      private void DataProviderLoaded(object sender, FinishedDataProviderArgs args)
      {
         try
         {
            SetBackInfo(null, BackInfoType.Load);
            var dataProviderArgs = args.Args;
            GuiUtils.SetCursors(Cursors.Arrow);
            if(!args.IsSuccessful)
            {
               if(!args.IsAborted)
               {
                  SetMSDSearchResult(null, true);
                  SetChromatogramPackage(null, null, null, false, true);
                  GuiUtils.ShowErrorMessageBox(string.Format(Properties.Resources.Analytic31View_DataProviderLoaded_Не_могу_загрузить__0_, args.Name));
                  if(args.Exception != null)
                     StaticLog.Log(args.Exception);
               }
               return;
            }
            if(dataProviderArgs.OriginalSource != this)
               return;
            var dataProviderArgsEx = dataProviderArgs as DataProviderArgsEx;
            if(dataProviderArgsEx?.Action != null)
            {
               dataProviderArgsEx.Action(args.ChromatogramPackage);
               return;
            }
            if(args.Name != _lastAsked)
               return;
            DataProcessing.CheckReport(args.ChromatogramPackage.Chromatogram);
            args.ChromatogramPackage.Chromatogram.SetInRecord(false);
            var loadOptions = dataProviderArgsEx?.LoadOptions ?? LoadOptions.Full;
            switch(loadOptions)
            {
               case LoadOptions.OnlyGraduations:
                  lock(LockObject)
                  {
                     GuiUtils.InvokeInGui(() => ChromatogramPackage.Chromatograms = args.ChromatogramPackage.Chromatograms);
                  }
                  break;
               case LoadOptions.OnlyChromatograms:
                  ChromatogramPackage.Chromatograms = args.ChromatogramPackage.Chromatograms;
                  break;
               default:
                  SetMSDSearchResult(args.MSDSearchResult, true);
                  SetChromatogramPackage(args.ChromatogramPackage, args.MSDData as IMSData, args.Channels3D, false);
                  break;
            }
         }
         finally
         {
            _isFree.Set();
         }
      }

      private void AsyncLoad(string name, LoadOptions options)
      {
         _isFree.Reset();
         Utils.BeginInvoke(
               () =>
                  {
                     var activeConnection = ActiveConnectionWriter;
                     lock(LockObject)
                     {
                        if(activeConnection != null)
                        {
                           if(Utils.IsSame(activeConnection.RecordPackageId, name))
                           {
                              IsSyncWithActiveConnection = true;
                              SetChromatogramPackageFromWriter(activeConnection);
                              GuiUtils.SetCursors(Cursors.Arrow);
                              return;
                           }
                           if(!String.IsNullOrEmpty(activeConnection.RecordPackageId))
                              IsSyncWithActiveConnection = false;
                        }
                     }
                     DataProvider.AsyncLoad(name, new DataProviderArgsEx(this, options));
                  });
      }

      private void NavigationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         bool isMethod = e.PropertyName == "MethodId";
         if(e.PropertyName != "Current" && !isMethod)
            return;
         var name = isMethod ? Navigation.MethodId : Navigation.Current;
         if(isMethod && name == null)
            return;
         var projectProvider = ProjectProvider;
         var newParam = isMethod ? name : projectProvider.ConvertToDataProviderString(name);
         if(Utils.IsSame(newParam, ChromatogramName))
            return;
         if(!String.IsNullOrEmpty(newParam))
         {
            SavePackage(null, false);
            GuiUtils.SetCursors(Cursors.Wait);
            _lastAsked = newParam;
            AsyncLoad(newParam, LoadOptions.Full);
         }
         else
         {
            SetMSDSearchResult(null, true);
            SetChromatogramPackage(null, null, null, false, true);
         }
      }

      private void SaveProjectSettings()
      {
         using(SecureUser.TryImpersonate())
            CommonClasses.Storage.ProjectStorage.Save();
      }

      private void LoadProjectSettings(string name)
      {
         CommonClasses.Storage.ProjectStorage.Load(ProjectProvider.GetConfigFileName(name));
         StorageUI.ProjectSettings.ClearCache();
      }

      private void SubscribeToMethods(IProjectProvider projectProvider)
      {
         var notifyPropertyChanged = projectProvider as System.ComponentModel.INotifyPropertyChanged;
         if(notifyPropertyChanged != null)
         {
            notifyPropertyChanged.PropertyChanged -= PropChangedPropertyChanged;
            notifyPropertyChanged.PropertyChanged += PropChangedPropertyChanged;
         }
         var methods = projectProvider.Methods as INotifyCollectionChanged;
         if(methods == null)
            return;
         methods.CollectionChanged -= MethodsChanged;
         methods.CollectionChanged += MethodsChanged;
      }

      private void PropChangedPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         if(e.PropertyName == CMethods)
            OnMethodsChanged();
      }

      private void MethodsChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         OnMethodsChanged();
      }

      private void OnMethodsChanged()
      {
         FillTheseMenu(_ToMethods, _RecentMethods, _MethodMenu);
      }
      private void ProjectProviderOpened(object sender, ProjectOpenedEventArgs args)
      {
         var projectProvider = sender as IProjectProvider;
         if(projectProvider == null)
            return;
         var isNew = !args.IsSame;
         var nav = Navigation;

         if(isNew)
         {
            SaveProjectSettings();
            LoadProjectSettings(projectProvider.Name);
            ProjectName = projectProvider.Name;
            SubscribeToMethods(projectProvider);
            UpdatePassportWindow();
            if(nav != null)
            {
               nav.Dispose();
               nav = null;
            }
         }
         if(nav == null)
         {
            Navigation = new Navigation(ProjectProvider.Chromatograms);
            Navigation.PropertyChanged += NavigationPropertyChanged;
            Navigation.Updated += (o, eventArgs) => RefreshNavigation();
            Navigation.UserStartMove += (o, arg) =>
               {
                  var cLogChangeResult = CheckLogChange();
                  arg.CanMove = cLogChangeResult != LogChangeResult.Cancel;
                  if(cLogChangeResult == LogChangeResult.DontSave)
                  {
                     var package = ChromatogramPackage;
                     if(package != null)
                        package.Chromatogram.Provider = null;
                  }
                  if(!arg.CanMove)
                     return;
                  UserMovedFromRecord();
                  GuiUtils.Refresh(LockWithActiveConnection);
                  GuiUtils.FocusCostyl();
                  Analytic31.UserControls.Classes.UserControlClasses.UpdateItemsPassportWindow(PassportWindow);
               };
         }
         if(true.Equals(args.Param))
         {
            SetMSDSearchResult(null, true);
            SetChromatogramPackage(null, null, null, false, false);
         }
         if(projectProvider.IsMethod(args.OriginalString))
            Navigation.MoveToMethod(args.OriginalString);
         else
         {
            var navigationString = projectProvider.ConvertToNavigationString(args.OriginalString);
            Navigation.MoveToLastName(navigationString);
         }
         if(isNew)
            RefreshProjectDependMenu();
         RefreshNavigation();
      }
      private void RefreshProjectDependMenu()
      {
         GuiUtils.Invoke(()=>FillTheseMenu(_ForProjectManagement, _ProjectManagement, _ToMethods, _RecentMethods, _MethodMenu));
      }

      public void Open(string projectOrChromatogramName)
      {
         if(Utils.IsSame(ChromatogramName, projectOrChromatogramName))
            return;
         if(ProjectProvider.IsMethod(projectOrChromatogramName) && !UserRights.EditMethod)
         {
            GuiUtils.ShowAutoCloseWarningMessageBox(UserRights.EditMethodDenied);
            return;
         }
         var logResult = CheckLogChange();
         if(logResult == LogChangeResult.Cancel)
            return;
         lock(LockObject)
            IsSyncWithActiveConnection = false;
         if(logResult == LogChangeResult.Save)
            SavePackage();
         CloseMSDWindowEdit();
         ProjectProvider.Open(projectOrChromatogramName, true);
      }
      public void OpenOrMove(string projectOrChromatogramName)
      {
         if(Utils.IsSame(ChromatogramName, projectOrChromatogramName))
            return;
         if(ProjectProvider.IsSameProject(projectOrChromatogramName))
            Navigation.MoveToLastName(ProjectProvider.ConvertToNavigationString(projectOrChromatogramName));
         else 
            Open(projectOrChromatogramName);
      }

      private SaveParam GetCurrentSaveParam(object param)
      {
         var askFormat = CommonCommandParam.Force.Equals(param);
         return new SaveParam
                   {
                      SaveMSDSearchResult = IsMSDSearchResultChanged || askFormat,
                      SavePackage = IsChromatogramPackageChanged || askFormat,
                      AskFormat = askFormat
                   };
      }
   }
}
