/*
 * Provides an IAnalytic31ViewGui whose members almost all do nothing: the interface methods have
 * empty bodies, CreateDataProvider returns null, and the properties only hold values. Two members
 * do real work. Assigning ChromatogramPackage stores the package and passes its chromatogram to
 * the single GraduationLevelController exposed by Controller. Reading ProjectViewer the first time
 * builds a project viewer whose DataContext is this object, so values set here, such as
 * ActiveChannel or SelectedPeak, are what that viewer's bindings read.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.OutDatedUserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.ViewModel;
using Welnovel.Chromatogram.Model;
using System.Windows;
namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public partial class DemoAnalytic : IAnalytic31ViewGui
    {
        /// <summary>
        /// Created once; setting ChromatogramPackage hands its chromatogram to this same
        /// controller.
        /// </summary>
        private readonly GraduationLevelController _controller = new GraduationLevelController();
        /// <summary>
        /// Stays null until the ChromatogramPackage setter first runs, so the getter returns null
        /// before then.
        /// </summary>
        private ChromatogramPackage _chromatogramPackage;
        /// <summary>
        /// Cache behind the ProjectViewer property, filled by CreateProjectView on first read and
        /// not cleared anywhere in this class.
        /// </summary>
        private IAnalytic31ProjectViewer _projectViewer;

        /// <summary>
        /// Every read returns the same readonly instance, so a caller holding it sees each
        /// chromatogram later pushed in through ChromatogramPackage.
        /// </summary>
        public GraduationLevelController Controller
        {
            get { return _controller; }
        }

        public ChromatogramPackage ChromatogramPackage
        {
            get { return _chromatogramPackage; }
            // The value must not be null, since its Chromatogram is read right away and a null
            // package throws.
            set
            {
                _chromatogramPackage = value;
                // The field is assigned before the controller is updated, so after a successful
                // set the getter and the controller's chromatogram refer to the same package's
                // data.
                _controller.Chromatogram = value.Chromatogram;
            }
        }

        /// <summary>
        /// Plain auto-properties with public setters; the class keeps whatever is assigned and does
        /// nothing else with these values.
        /// </summary>
        public Channel ActiveChannel { get; set; }
        public Channel SpectrChannel { get; set; }

        public bool IsSyncWithActiveConnection { get; private set; }
        public Navigation Navigation { get; private set; }

        public ConnectionWrapper ActiveConnection { get; private set; }
        public bool HaveMsdData { get; private set; }
        public object MSDData { get; private set; }
        public List<FixChannel3D> Channels3D { get; private set; }
        public FixChannel3D Active3DChannel { get; set; }
        public string OpenedProjectId { get; private set; }
        public string ChromatogramName { get; private set; }
        public ViewType ViewType { get; set; }
        public string SelectedExtensionId { get; set; }
        public bool IsSingleChannelView { get; set; }
        public IEnumerable<ExtensionInfo> ExtensionInfos { get; private set; }
        public bool ShowRecIndicator { get; private set; }
        public IEnumerable<string> FavoriteMethods { get; private set; }
        public bool InRecord { get; private set; }
        public double Marker { get; private set; }
        public Peak SelectedPeak { get; set; }
        public Peak[] SelectedPeaks { get; set; }
        public bool UseSmartReport { get; private set; }
        public bool IsAnalyticReturn { get; private set; }
        public string StoredExtensionId { get; private set; }
        public IDataStore DataStore { get; private set; }
        public IAnalytic31ProjectViewer GraduationProjectViewer { get; private set; }
        public IAnalytic31ProjectViewer GraduationProjectViewerEx { get; private set; }
        public RecentFiles RecentFiles { get; private set; }

        /// <summary>
        /// These interface members have empty bodies, so calls have no effect; ContinueAfterLoad
        /// never invokes the action it is given.
        /// </summary>
        public void ContinueAfterLoad(Action action, bool inGui = true)
        {
        }

        public void FillMenu(params UIElement[] items)
        {
        }

        public void SwapPeaks(Peak source, Peak dest)
        {
        }

        public void ShowGraduation()
        {
        }

        public void ReturnToAnalyticView(bool saveExtension)
        {
        }

        public void ShuffleSpecialPackage(Chromatogram.Model.Chromatogram chromatogram)
        {
        }

        public void ReturnToAnalyticView()
        {
        }

        public void ShuffleGradPackage(Chromatogram.Model.Chromatogram chromatogram)
        {
        }

        public void AppendChannel(Channel channel)
        {
        }

        public void CacheOpen(Chromatogram.Model.Chromatogram chromatogram)
        {
        }

        public IDataProvider CreateDataProvider()
        {
            // Always returns null, so a caller gets no provider object from this class.
            return null;
        }

        public void Open(string projectOrChromatogramName)
        {
        }

        public void OpenOrMove(string projectOrChromatogramName)
        {
        }

        public void ProcessIsAdded(string processId)
        {
        }

        public void RefreshOverrideCommands()
        {
        }

        public void SaveAsPreview(System.Drawing.Bitmap bitmap)
        {
        }

        public void SetPackageFromExtension(ChromatogramPackage package)
        {
        }

        public void OverrideCommands(IAnalytic31Command calc, IAnalytic31Command report)
        {
        }

        /// <summary>
        /// The viewer takes this object as DataContext, so its bindings read this object's
        /// properties. It is marked as set up before the selector grid is configured, and the
        /// selector id and resource key are passed exactly as written.
        /// </summary>
        private IAnalytic31ProjectViewer CreateProjectView()
        {
            // Template, Active and DataContext are set in the initializer, so they are in place
            // before Setuped runs on the next line.
            var view = new ProjectViewer
            {
                ProjectViewerTemplate = ProjectViewerTemplate.Normal,
                Active = true,
                DataContext = this
            };
            // Setuped is called before the flag is set, and both run before the data grid is
            // fetched for selector setup.
            view.Setuped();
            view.SetIsSetuped(true);
            // The grid is fetched from the view only after the two setup calls above.
            UserControlClasses.SetupChromatgramSelector(view.GetDataGrid(), "MainChromatogramSelector", "Resources.Analytic31View_CreateProjectView_Основная_выбиралка_хроматограмм");
            return view;
        }

        /// <summary>
        /// Built on first read and reused on every later read.
        /// </summary>
        public IAnalytic31ProjectViewer ProjectViewer
        {
            // The ?? returns the cached viewer when there is one, otherwise it assigns the newly
            // built viewer to the field and returns it in the same expression.
            get { return _projectViewer ?? (_projectViewer = CreateProjectView()); }
        }
    }
}
