/*
 * Declares the contracts that the analysis views, data stores, data and project providers,
 * spectrometer writers and chromatogram selectors are built against, plus two delegates. A view
 * reaches storage through IAnalytic31View.DataStore, and that store exposes an IDataProvider and
 * an IProjectProvider; IDataStoreFactory builds both from a provider string. Synchronous loads and
 * saves return a FinishedDataProviderArgs, and the Loaded and Saved events carry the same type
 * through DataAction. The small control interfaces each add one capability on top of
 * IAnalytic31ViewControl.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    using Chromatogram.Model;
    using Chromatogram.Model.Helpers;
    using PDA;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Like the unsubscribe, update and redraw contracts below, this adds one method to
    /// IAnalytic31ViewControl, so a control can implement any combination of these capabilities.
    /// </summary>
    public interface IAnalytic31RefreshControl : IAnalytic31ViewControl
    {
        void Refresh();
    }

    /// <summary>
    /// View that can switch into graduation, middle or special modes.
    /// </summary>
    public interface IAnalytic31SpecialView : IAnalytic31View, IView
    {
        void OnColumnHandlerVisibleChanged(object param);

        /// <summary>
        /// The three mode flags are separate, get-only properties; nothing in the contract stops
        /// more than one from being true at once.
        /// </summary>
        bool IsGraduationMode { get; }

        bool IsMiddleMode { get; }

        bool IsSpecialMode { get; }
    }

    public interface IAnalytic31UnSubscribe : IAnalytic31ViewControl
    {
        void UnSubscribe();
    }

    public interface IAnalytic31UpdateControl : IAnalytic31ViewControl
    {
        /// <summary>
        /// BeginUpdate and EndUpdate are declared as a pair, but the interface itself does not
        /// enforce that calls to them are matched.
        /// </summary>
        void BeginUpdate();
        void EndUpdate();
    }

    /// <summary>
    /// The main analysis view: it opens projects or chromatograms, manages channels, peaks and
    /// extensions, and exposes the data store.
    /// </summary>
    public interface IAnalytic31View : IView
    {
        void AppendChannel(Channel channel);
        void CacheOpen(Chromatogram chromatogram);
        /// <summary>
        /// Returns the same IDataProvider contract that DataStore.DataProvider exposes.
        /// </summary>
        IDataProvider CreateDataProvider();
        /// <summary>
        /// Open and OpenOrMove each take a single string that may name either a project or a
        /// chromatogram.
        /// </summary>
        void Open(string projectOrChromatogramName);
        void OpenOrMove(string projectOrChromatogramName);
        void ProcessIsAdded(string processId);
        void RefreshOverrideCommands();
        void ReturnToAnalyticView(bool saveExtension);
        void SaveAsPreview(Bitmap bitmap);
        void SetPackageFromExtension(ChromatogramPackage package);
        void ShowGraduation();
        void ShuffleSpecialPackage(Chromatogram chromatogram);
        void SwapPeaks(Peak source, Peak dest);

        /// <summary>
        /// ActiveChannel and SpectrChannel are independent settable properties of the same Channel
        /// type.
        /// </summary>
        Channel ActiveChannel { get; set; }

        Channel SpectrChannel { get; set; }
        bool IsSyncWithActiveConnection { get; }

        GraduationLevelController Controller { get; }

        bool HaveMsdData { get; }

        object MSDData { get; }

        List<FixChannel3D> Channels3D { get; }

        FixChannel3D Active3DChannel { get; set; }

        string OpenedProjectId { get; }

        string ChromatogramName { get; }

        ViewType ViewType { get; set; }

        string SelectedExtensionId { get; set; }

        bool IsSingleChannelView { get; set; }

        IEnumerable<ExtensionInfo> ExtensionInfos { get; }

        bool ShowRecIndicator { get; }

        IEnumerable<string> FavoriteMethods { get; }

        bool InRecord { get; }

        double Marker { get; }

        /// <summary>
        /// The single selection and the array of selected peaks are separate properties; the
        /// contract does not keep them in step.
        /// </summary>
        Peak SelectedPeak { get; set; }

        Peak[] SelectedPeaks { get; set; }

        bool UseSmartReport { get; }

        bool IsAnalyticReturn { get; }

        string StoredExtensionId { get; }

        IDataStore DataStore { get; }

        RecentFiles RecentFiles { get; }
    }

    public interface IAnalyticRecordRedrawControl : IAnalytic31ViewControl
    {
        void Redraw(bool inRecord);
    }

    public interface IChromatogramInfo
    {
        DateTime DateTime { get; }

        string Id { get; }

        bool IsAdditionInfoValid { get; }

        int Number { get; }

        string OperatorName { get; }

        ChromatogramPurpose Purpose { get; }

        string SampleName { get; }

        string SamplingPlace { get; }

        double Volume { get; }
    }

    /// <summary>
    /// Loads and saves chromatogram packages synchronously or asynchronously; the events mark the
    /// start and end of each operation.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// args defaults to null here but has no default in AsyncLoad.
        /// </summary>
        FinishedDataProviderArgs Load(string providerInfo, DataProviderArgs args = null);
        /// <summary>
        /// Has no return value; the result is carried by the Loaded event as a
        /// FinishedDataProviderArgs.
        /// </summary>
        void AsyncLoad(string providerInfo, DataProviderArgs args);
        /// <summary>
        /// Both Save overloads take AddData and SaveParam; this one also takes the package to save,
        /// while the overload below takes none.
        /// </summary>
        FinishedDataProviderArgs Save(ChromatogramPackage chromatogramPackage, AddData addData, SaveParam param);
        void AsyncSave(ChromatogramPackage chromatogramPackage, AddData addData, SaveParam param);
        FinishedDataProviderArgs Save(AddData addData, SaveParam param);
        void AsyncSave(AddData addData, SaveParam param);

        /// <summary>
        /// BeforeLoad and BeforeSave use StartAction, while Loaded and Saved use the DataAction
        /// delegate declared at the end of this file.
        /// </summary>
        event StartAction BeforeLoad;
        event StartAction BeforeSave;
        event DataAction Loaded;
        event DataAction Saved;
        /// <summary>
        /// These extra operations are keyed by the same providerInfo string that Load takes.
        /// </summary>
        void SavePDAChannels(string providerInfo, List<FixChannel3D> channels);
        void SavePreview(string providerInfo, Bitmap bitmap);
        bool CheckPreview(string providerInfo);
        Bitmap LoadPreview(string providerInfo);
        object LoadMSDData(string providerInfo);
    }

    /// <summary>
    /// Access point for project and data storage, combining the data and project providers.
    /// </summary>
    public interface IDataStore
    {
        void AddToProject(ChromatogramPackage package);
        /// <summary>
        /// The synchronous form returns a FinishedDataProviderArgs, whereas AddToProject returns
        /// nothing.
        /// </summary>
        FinishedDataProviderArgs AddToProjectSync(ChromatogramPackage package);

        IDataProvider DataProvider { get; }
        IProjectProvider ProjectProvider { get; }

        string GetReportTemplatePath(string program);
        bool SaveAsDialog(object owner, ChromatogramType type, ChromatogramPackage package);
        ProjectSettings GetProjectSettings();
        string GetJournalName(string chromatogramId);
    }

    /// <summary>
    /// Creates data stores and providers from a provider string, after CheckSupport confirms the
    /// string is supported.
    /// </summary>
    public interface IDataStoreFactory
    {
        /// <summary>
        /// Reports whether a provider string is supported, which the create methods below rely on.
        /// </summary>
        bool CheckSupport(string providerString);
        IDataStore CreateDataStore(string providerString);
        /// <summary>
        /// Overload that receives an existing IDataProvider instead of creating one from nothing.
        /// </summary>
        IDataProvider CreateDataProvider(IDataProvider provider);
        IDataProvider CreateDataProvider();
        string CleanString(string providerString);
    }

    /// <summary>
    /// Implementations must be disposed, as this interface extends IDisposable.
    /// </summary>
    public interface IGlobalCommunication : IDisposable
    {
        void Send(string key, string value);
    }

    /// <summary>
    /// IMarker adds an OnMarker event to the settable Marker sequence of IMarkerBase.
    /// </summary>
    public interface IMarker : IMarkerBase
    {
        event MarkerEvent OnMarker;
    }

    public interface IMarkerBase
    {
        IEnumerable<INumberAdapter> Marker { get; set; }
    }

    public interface IMSDEmulator
    {
        int GetMsdScanCount();
        void Start();
        void Stop();

        bool IsEnable { get; set; }

        string SourceFileName { get; set; }

        string FileName { get; }

        void SetAnalysisTime(double time);
        bool GetIsMsdExists();
    }

    /// <summary>
    /// Records spectrometer data for a chromatogram. InitData comes before StartRecord, and
    /// FinishProcess ends a recording.
    /// </summary>
    public interface IMsdWriter
    {
        /// <summary>
        /// Takes the spectrometer info, the chromatogram and a file name together;
        /// SetRecordChromatogram can change the chromatogram later.
        /// </summary>
        void InitData(MSDInfo msdInfo, Chromatogram chromatogram, string fileName);
        void StartRecord();
        void SetNewCount(int newCount);
        void FinishProcess();
        void ResetMSDChannelBuilder();
        void SetRecordChromatogram(Chromatogram chromatogram);
        object GetMSDData();

        /// <summary>
        /// Unlike the Loaded event of IDataProvider, this one is a parameterless Action.
        /// </summary>
        event Action Loaded;

        bool HaveMSData { get; }
        A4MSD.SearchResult.MSDSearchResult MSDSearchResult { get; }

        void SetMSDSearchResult(A4MSD.SearchResult.MSDSearchResult msdSearchResult);
    }

    /// <summary>
    /// Project operations, including conversion between names and data provider or navigation
    /// strings, favorites and standard samples.
    /// </summary>
    public interface IProjectProvider : IDisposable
    {
        void AddStandartSample(ChromatogramPackage package, string standartSample);
        void AddToFavorites(string item);
        bool CheckCache(ChromatogramPackage chromatogramPackage, Func<bool> cancel);
        bool CheckExists(string name);
        bool Create(string name);
        string GetChromatogramsDataProviderString();
        string GetConfigDirectory(string projectName);
        string GetConfigFileName(string projectName);
        string CorrectDataProviderString(string name);
        /// <summary>
        /// Builds a provider string for a method, whereas ConvertToDataProviderString does so for
        /// chromatograms unless isMethod is true.
        /// </summary>
        string CreateMethodDataProviderString(string methodName);
        string ConvertToDataProviderString(string name, bool isMethod = false);
        string ConvertToNavigationString(string name);
        string ConvertToNormal(string name);

        void Refresh();

        string GetProjectName(string name);
        string GetShortName(string obj);
        /// <summary>
        /// The Func takes an object and returns a string, matching the signature of
        /// ShowProjectDialog.
        /// </summary>
        void OverrideShowProjectDialog(Func<object, string> func);
        void RemoveFromFavorites(string item);
        void RemoveStandartSample(string standartSample);
        bool IsMethod(string name);

        bool IsFake { get; }

        bool IsSameProject(string chromatogramId);
        IList<string> Chromatograms { get; }
        IList<string> Methods { get; }

        string Id { get; }

        IEnumerable<string> FavoriteMethods { get; }

        /// <summary>
        /// GetNewChromatogramNumber is a method, while LastNumber is a get-only property.
        /// </summary>
        int GetNewChromatogramNumber();
        int LastNumber { get; }

        MethodOrder MethodOrder { get; set; }
        string Name { get; }
        /// <summary>
        /// Open accepts either a name or another IProjectProvider, each with an untyped param.
        /// </summary>
        bool Open(string name, object param);
        bool Open(IProjectProvider projectProvider, object param);
        event OpenedDelegate Opened;
        IList<string> Standarts { get; }

        event Action FavoriteMethodsChanged;

        string ShowProjectDialog(object owner);
    }

    public interface IRegisterable
    {
        void Register(UniversalStorage storage, string id);
    }

    /// <summary>
    /// Chromatogram selector bound to a data source, which reports selection changes through
    /// Changed.
    /// </summary>
    public interface ISelectorChromatogram
    {
        void ClearAllBinding();
        /// <summary>
        /// Takes a data source together with a path and a project path for binding.
        /// </summary>
        void BindChromatograms(object source, string path, string projectPath);
        object GetDataGrid();

        event ChangedEventHandler Changed;

        event EventHandler SelectorMouseUp;
        /// <summary>
        /// Two independent settable checking flags are exposed.
        /// </summary>
        bool IsCheckingActive { get; set; }

        bool IsCheckingActive2 { get; set; }

        bool SingleSelectionMode { get; set; }

        string ProjectId { get; set; }

        /// <summary>
        /// Selected ids can be set, while the matching info objects are get-only.
        /// </summary>
        IEnumerable<string> SelectedChromatogramsId { get; set; }

        IEnumerable<IChromatogramInfo> SelectedChromatogramsInfo { get; }
    }

    /// <summary>
    /// Passes the selector itself, so one handler can tell apart the several selectors it is
    /// attached to.
    /// </summary>
    public delegate void ChangedEventHandler(ISelectorChromatogram selector);

    /// <summary>
    /// Carries the sender and the same FinishedDataProviderArgs type that synchronous Load and Save
    /// return.
    /// </summary>
    public delegate void DataAction(object sender, FinishedDataProviderArgs args);
}
