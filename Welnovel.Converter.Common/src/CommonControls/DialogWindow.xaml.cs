/*
 * Runs a dialog for browsing projects and their chromatograms. A file-system tree picks a project,
 * and that project's chromatograms appear in a filtered, sorted grid. Commands open, add, copy,
 * paste, delete, convert, send or save the selection. Copy and drag serialize the selection into
 * _chromatorgamBuffers and hand out one shared ConverterDataObject; that object builds its text or
 * file-drop content only when a consumer asks for it. Paste and drop both go through CheckDrop,
 * which feeds buffers or extension-grouped file lists to ConvertionManager. Opening into a
 * different project type first converts the selection and closes the window only from the
 * ConvertionFinished handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Welnovel.Converter.Common.Properties;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to DmConverter. Its change callback does nothing, so the mode is read on Loaded
        /// and inside the visibility and can-execute checks rather than pushed when it changes.
        /// </summary>
        public static readonly DependencyProperty DialogModeProperty =
            DependencyProperty.Register("DialogMode", typeof(DialogMode),
            typeof(DialogWindow), new PropertyMetadata(DialogMode.DmConverter, DialogModeChanged));

        /// <summary>
        /// Holds an arbitrary control with a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty ExternalControlProperty =
            DependencyProperty.Register("ExternalControl", typeof(Control), typeof(DialogWindow), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to true. In DmOpenManager mode it decides whether Open (single) or Add
        /// (multiple) is visible, and it tightens the selection-count rules in
        /// OpenCommandCanExecute.
        /// </summary>
        public static readonly DependencyProperty IsSingleChromatogramNeededProperty =
            DependencyProperty.Register("IsSingleChromatogramNeeded", typeof(bool), typeof(DialogWindow),
            new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false. Any change runs MethodFilterEnabledChanged, which forces
        /// cbxMethodFilter to index 2. When true and the project type matches, Open needs exactly
        /// one selected row.
        /// </summary>
        public static readonly DependencyProperty IsMethodFilterEnabledProperty =
            DependencyProperty.Register("IsMethodFilterEnabled", typeof(bool), typeof(DialogWindow),
            new PropertyMetadata(false, MethodFilterEnabledChanged));

        /// <summary>
        /// Active grid filters. Each key is a column-header resource string or the literal
        /// "Method"; each value is the text chosen in that filter's combo. ClearFilters keeps the
        /// "Method" entry unless the method combo sits at index 0.
        /// </summary>
        private readonly Dictionary<string, string> _filters = new Dictionary<string, string>();
        /// <summary>
        /// Project shown in the grid, taken from the grid's DataContext in
        /// GrdChromatogramsDataContextChanged. Replaced by the converted project when Open converts
        /// across project types.
        /// </summary>
        private ProjectBase _project;
        /// <summary>
        /// Presenter of the project last chosen in the tree. Its Parent is used to delete the
        /// project, and its project is closed when another presenter replaces it.
        /// </summary>
        private ProjectPresenter _projectPresenter;

        /// <summary>
        /// Set only by conversions. When non-null it takes precedence over the grid selection in
        /// the Chromatograms property.
        /// </summary>
        private string[] _chromatograms;
        /// <summary>
        /// One instance serves both the clipboard and drag data. Its events produce content lazily
        /// from _chromatorgamBuffers at the moment a target requests a format.
        /// </summary>
        private readonly ConverterDataObject _converterDataObject = new ConverterDataObject();

        /// <summary>
        /// Sort column and direction captured when the grid's DataContext changes, then reapplied
        /// in DataGridItemsSourceChanged so the next project's view keeps the same order.
        /// </summary>
        private SortDirectionBundle _tempSortDirection;
        private string _selectedChromatogramsBuffer;
        /// <summary>
        /// Serialized selection text written by SerializeSelectedChromatograms. It is served as-is
        /// for text requests and deserialized again for file-drop requests.
        /// </summary>
        private string _chromatorgamBuffers;

        public DialogWindow()
        {
            InitializeComponent();
            // Subscribing here lets the data object compute its formats on demand instead of at
            // copy or drag time.
            _converterDataObject.OnGetFilesData += OnDataObjectGetFilesData;
            _converterDataObject.OnGetTextData += OnDataObjectGetTextData;
        }

        /// <summary>
        /// Returns the last serialized buffer as StringFormat text. This is null if nothing has
        /// been serialized yet.
        /// </summary>
        private void OnDataObjectGetTextData(object sender, GetDataEventArgs eventargs)
        {
             var dataObject = new DataObject(
                DataFormats.StringFormat, _chromatorgamBuffers);
             eventargs.Data = dataObject;
        }

        private ProjectBase Project
        {
            get
            {
                return DataContext as ProjectBase;
            }
        }

        public IEnumerable<string> ChromatogramsToSelect { private get; set; }

        /// <summary>
        /// Answers a file-drop request. It empties the temp folder, converts the buffered
        /// chromatograms into a project there on a separate thread while this thread blocks, then
        /// offers every file that shares a base name with a converted chromatogram.
        /// </summary>
        private void OnDataObjectGetFilesData(object sender, GetDataEventArgs eventargs)
        {
            // The folder is the temp path plus the entry assembly name, and each request reuses
            // it, so the previous request's files are deleted first.
            var tempProjectPath =
                Path.Combine(Path.GetTempPath(),
                Assembly.GetEntryAssembly().GetName().Name);
            if(Directory.Exists(tempProjectPath))
            {
                // Files are deleted one by one. A file that cannot be deleted is logged and
                // skipped so the rest still go, and subdirectories themselves are left in place.
                foreach(var file in Directory.GetFiles(tempProjectPath, "*.*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch(Exception exception)
                    {
                        EventsLogger.Current.ErrorMessage(this, exception, "{27C4C423-92A4-49F3-9E1E-4999E17124B3}");
                    }
                }
            }
            // With no serialized selection, Data is left unset and the target receives no file
            // list.
            if(string.IsNullOrEmpty(_chromatorgamBuffers))
                return;

            // This deserialization serves only as a null check; the worker deserializes the same
            // text again for the actual conversion.
            var chromatogramBuffers =
                ChromatogramsBufferSerializer.Deserialize(_chromatorgamBuffers);

            if (chromatogramBuffers == null)
                return;

            ProjectBase project = null;
            // Signaled on every exit path of the worker, including the finally block. WaitOne
            // below therefore returns after early returns and exceptions too.
            var isConverted = new ManualResetEvent(false);
            // The conversion runs on a new thread in an STA apartment, as the last argument
            // requests, while the calling thread waits on isConverted.
            ThreadHelper.StartThread(
                () =>
                {
                    try
                    {
                        // The user picks the target format here. A null result means no converter
                        // was chosen, so no file data is offered.
                        var converter = DialogCheckFormat.Execute();
                        if(converter == null)
                        {
                            isConverted.Set();
                            return;
                        }
                        Directory.CreateDirectory(tempProjectPath);
                        project = converter.GetProjectByPath(tempProjectPath);
                        if(project == null)
                        {
                            isConverted.Set();
                            return;
                        }
                        var expConvertionResult =
                            ConvertionManager.Instance.Convert(project,
                                ChromatogramsBufferSerializer.Deserialize(_chromatorgamBuffers));
                        if(expConvertionResult == null)
                        {
                            isConverted.Set();
                            return;
                        }
                        // Blocks the worker until the conversion finishes. A recorded
                        // ConvertionError discards the project so that no partially converted
                        // output is listed.
                        expConvertionResult.IsConvertionFinished.WaitOne();
                        if (expConvertionResult.ConvertionError != null)
                            project = null;
                        isConverted.Set();
                    }
                    catch
                    {
                        // Nothing is supplied from a conversion that failed part way.
                        project = null;
                        throw;
                    }
                    finally
                    {
                        isConverted.Set();
                    }
                }, "OnDataObjectGetFilesData", true, ApartmentState.STA);
            // The drop request does not complete until the worker has signaled.
            isConverted.WaitOne();
            if (project == null)
                return;
            var dropFilesList = new StringCollection();
            project.ChromatogramsExt.GetEnumerator();
            
            // Waits until the project has finished loading before its chromatograms are
            // enumerated.
            project.Initialized.WaitOne();
            
            // For each chromatogram, every file in its directory matching "name.*" is added. For
            // example, run1.dat and run1.idx both match "run1.*". Paths are upper-cased with the
            // invariant culture.
            foreach(var chromatogram in project.ChromatogramsExt)
            {
                var fileName = Path.GetFileNameWithoutExtension(chromatogram.Path);
                var projectPath = Path.GetDirectoryName(chromatogram.Path);
                if(projectPath != null)
                foreach (var file in Directory.GetFiles(projectPath, string.Format("{0}.*", fileName)))
                    dropFilesList.Add(file.ToUpper(CultureInfo.InvariantCulture));
            }
            var dataObject = new DataObject();
            // If no files were found, Data stays unset rather than receiving an empty drop list.
            if(dropFilesList.Count == 0) return;
            dataObject.SetFileDropList(dropFilesList);
            eventargs.Data = dataObject;
        }

        /// <summary>
        /// Built with "as", so a selected item that is not a ChromatogramBase appears as a null
        /// entry rather than being dropped.
        /// </summary>
        public IEnumerable<ChromatogramBase> SelectedChromatograms
        {
            get
            {
                var list = grdChromatograms.SelectedItems.Cast<object>();
                return list.Select(selectedItem => selectedItem as ChromatogramBase).ToList();
            }
        }

        public DialogMode DialogMode
        {
            get { return (DialogMode)GetValue(DialogModeProperty); }
            set { SetValue(DialogModeProperty, value); }
        }

        public Control ExternalControl
        {
            get { return (Control)GetValue(ExternalControlProperty); }
            set { SetValue(ExternalControlProperty, value); }
        }

        private static void DialogModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Null when no project is shown in the grid.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                if (_project != null)
                    return _project.Path;
                return null;
            }
        }

        public string ChromatogramPath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void ChangeProperty(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSingleChromatogramNeeded
        {
            get { return (bool)GetValue(IsSingleChromatogramNeededProperty); }
            set { SetValue(IsSingleChromatogramNeededProperty, value); }
        }

        /// <summary>
        /// Closes the grid's project, then the projects of every plugin whose Root is a
        /// ProjectsManagerPresenter, and finally persists the settings.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {

            if (_project != null)
                _project.Close();
            foreach(var converterPlugin in PluginsManager.Instance.Plugins)
            {
                var projectManagerPresenter = converterPlugin.Root as ProjectsManagerPresenter;
                if (projectManagerPresenter != null)
                    projectManagerPresenter.CloseProjects();
            }
            Settings.Default.Save();
        }

        /// <summary>
        /// Index 0 of the method combo means the method filter is off, so every filter is removed.
        /// Otherwise every key except "Method" is removed, so the chromatogram/method split
        /// survives a change of project or column filter.
        /// </summary>
        private void ClearFilters()
        {
            if (cbxMethodFilter.SelectedIndex == 0)
            {
                _filters.Clear();
                return;
            }
            var filtersForClearing =
                _filters.Where(filter => filter.Key != "Method").Select(filter => filter.Key).ToList();
            foreach (var filterForClearing in filtersForClearing)
            {
                _filters.Remove(filterForClearing);
            }
        }

        /// <summary>
        /// Choosing a file in the tree sets ChromatogramPath directly, without going through the
        /// grid.
        /// </summary>
        private void ControlTreeFileSystemFileChanged(object sender, TreeFileSystemEventArgs e)
        {
            ChromatogramPath = e.Path;
        }

        private void ControlTreeFileSystemFolderChanged(object sender, TreeFileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Ignores events whose presenter is not a ProjectPresenter. The previous presenter's
        /// project is closed before it is replaced, so at most one tree-selected project stays open
        /// through this path.
        /// </summary>
        private void FileSystem_OnProjectChanged(object sender, TreeFileSystemEventArgs e)
        {
            var projPresenter = e.Presenter as ProjectPresenter;
            if (projPresenter == null)
                return;
            if (_projectPresenter != null)
                _projectPresenter.Project.Close();
            _projectPresenter = projPresenter;
        }

        private void FileSystem_OnProjectsManagerChanged(object sender, TreeFileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Open is allowed only when its button is visible and a project is present. With
        /// IsOnlyThisProject, the project must match InitialProjectPath, and the selection count
        /// must fit the rules below. Once retVal becomes false, later checks can never set it back
        /// to true.
        /// </summary>
        private bool OpenCommandCanExecute(object obj)
        {
            if (OpenCommandVisibility(null) == Visibility.Collapsed)
                return false;
            if (_project == null)
                return false;
            bool retVal = true;
            // The paths are compared upper-cased, so "C:\Data\P" and "c:\data\p" count as the same
            // project.
            if (IsOnlyThisProject && InitialProjectPath.ToUpper() != _project.Path.ToUpper())
            {
                retVal = false;
            }
            // A negative ProjectTypeId accepts any project type. For type 3 with single mode, zero
            // or one selected row passes, for example when the project is opened without a
            // chromatogram; other types need exactly one row.
            if (_project.ProjectTypeId == ProjectTypeId || ProjectTypeId < 0)
            {
                if(IsSingleChromatogramNeeded)
                {
                    if(ProjectTypeId == 3)
                    {
                        if(grdChromatograms.SelectedItems.Count >1 )
                        retVal = false;
                    }
                    else
                    {
                            if (grdChromatograms.SelectedItems.Count != 1)
                        retVal = false;
                    }
                }
                if (IsMethodFilterEnabled)
                {
                    if (grdChromatograms.SelectedItems.Count != 1)
                        retVal = false;
                }
            }
            else
            {
                // A type mismatch means a conversion will run, and that path requires exactly one
                // selected chromatogram.
                if (grdChromatograms.SelectedItems.Count != 1)
                    retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Records the source project and selection first. When the project type differs, it
        /// converts into a new project of ProjectTypeId and leaves closing to the
        /// ConvertionFinished handler; otherwise it closes at once with the selected path.
        /// </summary>
        private void OpenCommandExecute(object obj)
        {
            OriginalProjectPath = ProjectPath;
            OriginalChromatograms = grdChromatograms.SelectedItem == null
                ? null
                : new[] {((ChromatogramBase) grdChromatograms.SelectedItem).Path};
            if(_project.ProjectTypeId != ProjectTypeId)
            {
                // ProjectTypeId doubles as the plugin id of the target project plugin.
                var newProject = PluginsManager.Instance.GetPluginById(ProjectTypeId) as IBasicProjectPlugin;
                if(newProject == null)
                    return;
                var targetProject =
                    newProject.CreateProject(
                        Path.GetFileNameWithoutExtension(_project.Path));
                // Convert is called with only the target project, the same form paste uses for
                // clipboard text, so the selection is placed on the clipboard first.
                SelectedChromatogramsToBuffer();
                var expConvertionResult = ConvertionManager.Instance.Convert(targetProject);
                // The handlers are attached after Convert returns, and the window stays open until
                // this event fires.
                expConvertionResult.ConvertionFinished += (b, c) =>
                {
                    DialogResult = !(ChromatogramPath == "");
                    _project.Close();
                    targetProject.Close();
                    Close();
                };
                // Each converted chromatogram replaces _project, ChromatogramPath and
                // _chromatograms. With one selected row, the final values describe that single
                // chromatogram.
                expConvertionResult.ChromatogramConverted += (sender, e) =>
                {
                    _project = targetProject;
                    ChromatogramPath = ((ChromatogramBase) sender).Path;
                    _chromatograms = new [] { ChromatogramPath };
                };
                return;
            }
            // DialogResult is true unless both paths equal the empty string. A null
            // ChromatogramPath also compares unequal to "" and yields true.
            if (grdChromatograms.SelectedItem != null)
                ChromatogramPath = ((ChromatogramBase)grdChromatograms.SelectedItem).Path;
            DialogResult = ProjectPath != "" || ChromatogramPath != ""
                ? true
                : false;
            _project.Close();
            Close();
        }

        /// <summary>
        /// Multi-selection counterpart of OpenCommandExecute, called by Add. It converts only when
        /// ProjectTypeId is positive and differs from the project's type, and it collects every
        /// converted path instead of keeping just the last one.
        /// </summary>
        private void PrepareChromatogramOpening()
        {
            OriginalProjectPath = ProjectPath;
            OriginalChromatograms =
                grdChromatograms.SelectedItems.Cast<ChromatogramBase>().Select(ch => ch.Path).ToArray();
            if (_project.ProjectTypeId != ProjectTypeId && ProjectTypeId > 0)
            {
                // Filled by ChromatogramConverted and copied to _chromatograms on finish.
                // DialogResult is true only when at least one chromatogram was converted.
                var pchromatograms = new List<string>();
                var newProject = PluginsManager.Instance.GetPluginById(ProjectTypeId) as IBasicProjectPlugin;
                if (newProject == null)
                    return;
                var targetProject =
                    newProject.CreateProject(
                        Path.GetFileNameWithoutExtension(_project.Path));
                SelectedChromatogramsToBuffer();
                var expConvertionResult = ConvertionManager.Instance.Convert(targetProject);
                expConvertionResult.ConvertionFinished += (b, c) =>
                {
                    _chromatograms = pchromatograms.ToArray();
                    DialogResult = _chromatograms.Any() ? true : false;
                    _project.Close();
                    targetProject.Close();
                    _project = targetProject;
                    Close();
                };
                expConvertionResult.ChromatogramConverted += (sender, e) =>
                {
                    pchromatograms.Add(((ChromatogramBase)sender).Path);
                };
            }
            else
            {
                if (grdChromatograms.SelectedItem != null)
                    ChromatogramPath = ((ChromatogramBase)grdChromatograms.SelectedItem).Path;
                DialogResult = ProjectPath != "" || ChromatogramPath != ""
                ? true : false;
                _project.Close();
                Close();
            }
        }

        /// <summary>
        /// Source selection paths captured before opening, so the caller still knows them after a
        /// conversion has replaced _project.
        /// </summary>
        public string[] OriginalChromatograms
        {
            get;
            set;
        }

        /// <summary>
        /// Source project path captured before opening, alongside OriginalChromatograms.
        /// </summary>
        public string OriginalProjectPath
        {
            get;
            set;
        }

        /// <summary>
        /// Open is visible only in DmOpenManager mode with single selection; AddCommandVisibility
        /// covers the multi-selection case in the same mode.
        /// </summary>
        private Visibility OpenCommandVisibility(object obj)
        {
            if (DialogMode == DialogMode.DmOpenManager && IsSingleChromatogramNeeded)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Add needs a project and at least one selected row, under the same IsOnlyThisProject path
        /// rule as Open.
        /// </summary>
        private bool AddCommandCanExecute(object obj)
        {
            if (IsOnlyThisProject && _project != null && InitialProjectPath.ToUpper() != _project.Path.ToUpper())
            {
                return false;
            }
            return _project != null && grdChromatograms.SelectedItems.Count > 0;
        }

        private void AddCommandExecute(object obj)
        {
            PrepareChromatogramOpening();
        }

        private Visibility AddCommandVisibility(object obj)
        {
            if (DialogMode == DialogMode.DmOpenManager && !IsSingleChromatogramNeeded)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Enabled only while a plugin named "Analytic30" is loaded.
        /// </summary>
        private bool CreateProjectCommandCanExecute(object obj)
        {
            return PluginsManager.Instance.Plugins.Any(pl => pl.Name == "Analytic30");
        }

        private void CreateProjectCommandExecute(object obj)
        {
            var pluginWithProject =
                PluginsManager.Instance.Plugins.FirstOrDefault(pl => pl.Name == "Analytic30") as IBasicProjectPlugin;
            if (pluginWithProject == null)
                return;
            // Creates a project with an empty name, expands the tree for type 3, then expands down
            // to the new project's path.
            var project = pluginWithProject.CreateProject("");
            fileSystem.ExpandProjectsManagerPresenterForOpenDialog(3);
            fileSystem.ExpandPath(project.Path, true);
        }

        private Visibility CreateProjectCommandVisibility(object obj)
        {
            return Visibility.Visible;
        }

        private bool FindCommandCanExecute(object obj)
        {
            return false;
        }

        private void FindCommandExecute(object obj)
        {
        }

        private bool SelectAllCommandCanExecute(object obj)
        {
            return true;
        }

        private void SelectAllCommandExecute(object obj)
        {
            // Selects every row, since each row consists of cells.
            grdChromatograms.SelectAllCells();
        }

        private bool CutCommandCanExecute(object obj)
        {
            return true;
        }

        private void CutCommandExecute(object obj)
        {
        }

        private bool CopyCommandCanExecute(object obj)
        {
            return grdChromatograms != null && grdChromatograms.SelectedItems.Count > 0;
        }

        private void CopyCommandExecute(object obj)
        {
            SelectedChromatogramsToBuffer();
        }

        /// <summary>
        /// Text on the clipboard must deserialize into buffers whose PluginId is non-empty and
        /// resolves to a loaded plugin. A file list must contain an extension that some plugin
        /// accepts. When text is present, the file list is never examined.
        /// </summary>
        private bool PasteCommandCanExecute(object obj)
        {
            if (_project == null)
                return false;
            if(!Clipboard.ContainsText() && !Clipboard.ContainsFileDropList())
                return false;
            if (Clipboard.ContainsText())
            {
                var buffers = ChromatogramsBufferSerializer.FromClipboard();
                if(buffers.Any(cb => string.IsNullOrEmpty(cb.PluginId)))
                    return false;
                return buffers.All(cb => PluginsManager.Instance.GetPluginById(cb.PluginId) != null);
            }
            if (Clipboard.ContainsFileDropList())
            {
                try
                {
                    var chromatogramPaths = Clipboard.GetFileDropList().Cast<string>().ToList();
                    if (!chromatogramPaths.Any()) 
                        return false;
                    var extensions =
                        PluginsManager.Instance.Plugins.Select(plugin => plugin.Extension).ToList();
                    // Takes each distinct file extension against each plugin's extension list,
                    // upper-cased. A plugin entry "*.abc" accepts a file ending ".ABC" because the
                    // entry contains ".ABC".
                    return chromatogramPaths.GroupBy(Path.GetExtension).Select(gr => gr.Key).ToList()
                        .SelectMany(ex1 => extensions, (ex1, ex) => new { ex, ex1 })
                        .Where(b => b.ex.Any(e => e.ToUpper().Contains(b.ex1.ToUpper())))
                        .Select(b => new { extension = b.ex, exten = b.ex1 }).Any();
                }
                catch (Exception)
                {
                    // Any failure reading the drop list makes paste unavailable instead of
                    // throwing.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clipboard text is converted into the current project. A clipboard file list is wrapped
        /// in a DataObject and handled like a drop, and both branches run if both formats are
        /// present.
        /// </summary>
        private void PasteCommandExecute(object obj)
        {
            if (Clipboard.ContainsText())
            {
                ConvertionManager.Instance.Convert(_project);
            }
            if(Clipboard.ContainsFileDropList())
            {
                var dataObject = new DataObject();
                dataObject.SetFileDropList(Clipboard.GetFileDropList());
                CheckDrop(_project, dataObject);
            }
        }

        private bool DeleteCommandCanExecute(object obj)
        {
            return grdChromatograms != null && grdChromatograms.SelectedItems.Count > 0;
        }

        private void DeleteCommandExecute(object obj)
        {
            // The prompt defaults to No, and any answer other than Yes aborts before anything is
            // deleted.
            if (MessageBox.Show(Properties.Resources.DialogWindow_DeleteCommandExecute_DeleteChromatograms, Properties.Resources.DialogWindow_DeleteCommandExecute_DeletingChromatograms, 
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) !=MessageBoxResult.Yes)
                return;

            if (_project == null)
                return;

            var list = grdChromatograms.SelectedItems.Cast<ChromatogramBase>().ToList();
            _project.DeleteChromatograms(list);
        }

        private bool ConvertCommandCanExecute(object obj)
        {
            return grdChromatograms != null && grdChromatograms.SelectedItems.Count > 0;
        }

        private void ConvertCommandExecute(object obj)
        {
            // The convert dialog gets the plain ">"-joined text form on a cleared clipboard, not
            // the serialized buffer.
            SelectedChromatogramsToTextBuffer();
            DialogConvert.Execute();
        }

        private bool SendCommandCanExecute(object obj)
        {
            return grdChromatograms != null && grdChromatograms.SelectedItems.Count > 0;
        }

        private void SendCommandExecute(object obj)
        {
            // Send receives the shared data object, so it can ask for text or files as it needs
            // them.
            SelectedChromatogramsToBuffer();
            DialogSend.Execute();
        }

        private bool HelpCommandCanExecute(object obj)
        {
            return true;
        }

        private void HelpCommandExecute(object obj)
        {
        }

        /// <summary>
        /// True when none of the platform's invalid file-name characters occur, which includes path
        /// separators.
        /// </summary>
        private static bool IsFileNameValid(IEnumerable<char> fileName)
        {
            return Path.GetInvalidFileNameChars().All(chr => !fileName.Contains(chr));
        }

        /// <summary>
        /// Save needs a type-3 project and a non-empty name that stays valid with ".tst" appended.
        /// </summary>
        private bool SaveCommandCanExecute(object obj)
        {
            if (_project == null)
                return false;
            if (tbxChromatogramName.Text == "")
                return false;
            if (_project.ProjectTypeId != 3)
                return false;
            return IsFileNameValid(tbxChromatogramName.Text + ".tst");
        }

        private void SaveCommandExecute(object obj)
        {
        }

        private Visibility SaveCommandVisibility(object obj)
        {
            // Save is visible only in DmSaveManager mode.
            if (DialogMode != DialogMode.DmSaveManager)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }


        /// <summary>
        /// Both the project and its tree presenter are needed, because deletion goes through the
        /// presenter's parent.
        /// </summary>
        private bool DeleteProjectCommandCanExecute(object obj)
        {
            return _project != null && _projectPresenter != null;
        }

        private void DeleteProjectCommandExecute(object obj)
        {
            if (MessageBox.Show(string.Format(Properties.Resources.DialogWindow_DeleteProjectCommandExecute_DeleteProject, _project.Path),
            Properties.Resources.DialogWindow_DeleteProjectCommandExecute_ProjectDeleting, 
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;
            // The project is closed before its manager deletes it by path.
            _project.Close();
            ((ProjectsManagerPresenter)_projectPresenter.Parent).DeleteProjectByPath(_project.Path);
        }
     
        private bool CancelCommandCanExecute(object obj)
        {
            return true;
        }

        private void CancelCommandExecute(object obj)
        {
            Close();
        }

        /// <summary>
        /// Shown only for plugins whose projects are folders, and only when at least one row is
        /// selected.
        /// </summary>
        private bool ShowInExplorerCommandCanExecute(object obj)
        {
            if (_project == null)
                return false;
            var plugin = PluginsManager.Instance.GetPluginById(_project.Id);
            if (plugin == null)
                return false;
            return plugin.IsFolderProject && grdChromatograms.SelectedItems.Count > 0;
        }

        private void ShowInExplorerCommandExecute(object obj)
        {
            // Explorer receives "/select," plus the comma-joined paths. Chromatograms returns
            // converted paths when set, otherwise the current selection.
            Process.Start("explorer.exe", "/select," + string.Join(",", Chromatograms));
        }

        /// <summary>
        /// Joins the project Id, the project path and each selected path with "&gt;", for example
        /// "7&gt;C:\P&gt;C:\P\a.x".
        /// </summary>
        private string SelectedChromatogramsToString()
        {
            var list = new List<string>{_project.Id, _project.Path};
            list.AddRange(grdChromatograms.SelectedItems.Cast<ChromatogramBase>().Select(item => item.Path));
            return string.Join(">", list);
        }

        /// <summary>
        /// Groups the selected rows by PluginId, one buffer per plugin. ProjectPath is overwritten
        /// on each item, so the last row in each group decides it.
        /// </summary>
        private void SerializeSelectedChromatograms()
        {
            var chromatogramBuffers = new ChromatogramBuffers();
            foreach (var chroms in
                from item in grdChromatograms.SelectedItems.OfType<ChromatogramBase>()
                group item by item.PluginId)
            {
                var chromatogramBuffer = new ChromatogramBuffer();
                foreach(var chrom in chroms)
                {
                    chromatogramBuffer.Chromatograms.Add(chrom.Path);
                    chromatogramBuffer.PluginId = chrom.PluginId;
                    chromatogramBuffer.ProjectPath = chrom.ProjectPath;
                }
                chromatogramBuffers.Add(chromatogramBuffer);
            }
            _chromatorgamBuffers =
                ChromatogramsBufferSerializer.Serialize(chromatogramBuffers);
        }

        /// <summary>
        /// Only the buffer text is produced now; the clipboard holds the shared object, whose
        /// formats are computed when a consumer reads them.
        /// </summary>
        private void SelectedChromatogramsToBuffer()
        {
            SerializeSelectedChromatograms();
            Clipboard.SetDataObject(_converterDataObject);
        }



        private void SelectedChromatogramsToTextBuffer()
        {
            // Clearing first ensures that only the text form remains on the clipboard.
            Clipboard.Clear();
            Clipboard.SetText(SelectedChromatogramsToString());
        }

        /// <summary>
        /// A row is accepted only if it is a ChromatogramBase and passes every filter. A column
        /// filter whose value is the "All" resource lets every row through. The "Method" filter
        /// restricts rows only for its two literal combo texts, and any other value leaves rows
        /// unchanged.
        /// </summary>
        private void CollectionViewSourceFilter(object sender, FilterEventArgs e)
        {
            var availableFilter = true;
            var chromatogram = e.Item as ChromatogramBase;
            if (chromatogram == null)
                availableFilter = false;
            if (chromatogram != null)
            {
                foreach (var filter in _filters)
                {
                    if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_SampleColumn)
                    {
                        if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Sample != filter.Value)
                            availableFilter = false;
                    }
                    else if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_AnalystColumn)
                    {
                        if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Analyst != filter.Value)
                            availableFilter = false;
                    }
                    else if (filter.Key == Properties.Resources.DialogWindow_GrdChromatograms_PurposeColumn)
                    {
                        if (filter.Value != Properties.Resources.DialogWindow_CollectionViewSourceFilter_All && chromatogram.Purpose != filter.Value)
                            availableFilter = false;
                    }
                    else if (filter.Key == "Method")
                    {
                        if (filter.Value == "Хроматограмма")
                            availableFilter = availableFilter && !chromatogram.IsMethod;
                        if (filter.Value == "Метод")
                            availableFilter = availableFilter && chromatogram.IsMethod;
                    }
                }
            }
            e.Accepted = availableFilter;
        }

        private void CbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's Tag names the column its filter applies to and serves as the key in
            // _filters.
            var tag = (string) ((ComboBox) sender).Tag;
            if (((ComboBox) sender).SelectedItem == null)
                return;
            // Removing the other column filters first means only one column filter, plus the
            // method filter, is active at a time.
            ClearFilters();
            _filters[tag] = (string)((ComboBox)sender).SelectedItem;
            if (grdChromatograms.ItemsSource == null)
                return;
            // A collection view refuses Refresh while an edit transaction is open, so pending
            // edits are cancelled before refreshing.
            grdChromatograms.CancelEdit();
            grdChromatograms.CancelEdit();
            CollectionViewSource.GetDefaultView(grdChromatograms.ItemsSource).Refresh();
        }

        /// <summary>
        /// A new DataContext means a new project. The sort of any column that already has a
        /// direction is saved for DataGridItemsSourceChanged, and the initial selection is then
        /// restored.
        /// </summary>
        private void GrdChromatogramsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement)
                _project = (sender as FrameworkElement).DataContext as ProjectBase;
            ClearFilters();
            var sortedDefaultColumn = grdChromatograms.Columns.Where(dataGridColumn => dataGridColumn.SortDirection.HasValue)
                .FirstOrDefault();
            if (sortedDefaultColumn != null)
                _tempSortDirection = new SortDirectionBundle
                {
                    ColumnName = sortedDefaultColumn.SortMemberPath,
                    SortDirection = sortedDefaultColumn.SortDirection.GetValueOrDefault()
                };
            SelectInitialChromatogram();
        }

        /// <summary>
        /// Waits for the project's initialization on a pool thread, then selects rows on the UI
        /// thread at ApplicationIdle priority, once the grid has had time to fill.
        /// </summary>
        private void SelectInitialChromatogram()
        {
            if(_project == null)
                return;
            ThreadHelper.QueueUserWorkItem(() =>
            {
                _project.Initialized.WaitOne();
                GuiDispatcher.Invoke(new Action(SelectChromatograms), DispatcherPriority.ApplicationIdle);
            });
        }

        private void SelectChromatograms()
        {
            if (InitialChromatogramsPath != null)
            {
                // Selects every grid row whose Path appears in InitialChromatogramsPath.
                var initialChromatogramsList = InitialChromatogramsPath.ToList();
                var initialChromatograms =
                    grdChromatograms.Items.OfType<ChromatogramBase>().Where(chromatogram => initialChromatogramsList.Contains(chromatogram.Path));
                foreach (var initialChromatogram in initialChromatograms)
                {
                    grdChromatograms.SelectedItems.Add(initialChromatogram);
                }
            }
            // Scrolling is queued behind the selection changes. It scrolls to the last selected
            // row or, with none selected, to the last item in the view.
            GuiDispatcher.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (grdChromatograms.SelectedItems.Count > 0)
                    grdChromatograms.ScrollIntoView(grdChromatograms.SelectedItems.OfType<ChromatogramBase>().Last());
                else
                {
                    var collectionView = CollectionViewSource.GetDefaultView(grdChromatograms.ItemsSource);
                    if (collectionView == null)
                        return;
                    collectionView.MoveCurrentToLast();
                    if (collectionView.CurrentItem != null)
                        grdChromatograms.ScrollIntoView(collectionView.CurrentItem);
                }
            }));   
        }

        /// <summary>
        /// When non-null, GrdChromatogramsSelectionChanged keeps this list in step with the latest
        /// non-empty selection.
        /// </summary>
        public List<string> InitialChromatogramsPath { get; set; }

        public string InitialProjectPath { get; set; }

        private void WndMainLoaded(object sender, RoutedEventArgs e)
        {
            // Save mode disables the grid and hides the path box. Calling GrdChromatogramsLoaded
            // here sets up the sort hooks even if the grid's own Loaded has not yet run.
            grdChromatograms.IsEnabled = DialogMode != DialogMode.DmSaveManager;
            GrdChromatogramsLoaded(grdChromatograms, new RoutedEventArgs());
            tbxChromatogramPath.Visibility = DialogMode != DialogMode.DmSaveManager
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void FileSystemLoaded(object sender, RoutedEventArgs e)
        {
            // With no initial chromatograms, the tree only expands the manager for ProjectTypeId.
            if (InitialChromatogramsPath == null || !InitialChromatogramsPath.Any())
            {
                fileSystem.ExpandProjectsManagerPresenterForOpenDialog(ProjectTypeId);
                return;
            }
            var file = InitialChromatogramsPath[0];
            // The target path is InitialProjectPath or, failing that, the directory of the first
            // initial chromatogram.
            var path = string.IsNullOrEmpty(InitialProjectPath)
                ? string.IsNullOrWhiteSpace(file)
                    ? null
                    : Path.GetDirectoryName(file)
                : InitialProjectPath;
            // The "localhost:" prefix is stripped only for the existence check. The path passes if
            // it exists as either a directory or a file.
            if (string.IsNullOrEmpty(path) || (!Directory.Exists(path.Replace("localhost:", "")) &&
                !File.Exists(path.Replace("localhost:", ""))))
            {
                fileSystem.ExpandProjectsManagerPresenterForOpenDialog(ProjectTypeId);
                return;
            }
            if (DialogMode == DialogMode.DmSaveManager)
               tbxChromatogramName.Text = Path.GetFileName(InitialChromatogramsPath[0]);
            fileSystem.SetProjectSelected(InitialProjectPath ?? path);
        }

        public string[] Chromatograms
        {
            get { return _chromatograms ?? GetChromatograms(); }
        }

        /// <summary>
        /// Save mode returns just ChromatogramPath; the other modes return the selected rows'
        /// paths.
        /// </summary>
        protected string[] GetChromatograms()
        {
            if (DialogMode == DialogMode.DmSaveManager)
                return new[]{ChromatogramPath};
            var list = grdChromatograms.SelectedItems.Cast<ChromatogramBase>();
            return list.Select(chromatogram => chromatogram.Path).ToArray();
        }

        public object DialogParameter { get; set; }

        private void MethodFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Method combo items are ComboBoxItems, so their Content text becomes the "Method"
            // filter value before the view is refreshed.
            _filters["Method"] = ((ComboBoxItem)((ComboBox)sender).SelectedItem).Content.ToString();
            if (grdChromatograms.ItemsSource == null)
                return;
            CollectionViewSource.GetDefaultView(grdChromatograms.ItemsSource).Refresh();
        }

        private static void MethodFilterEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DialogWindow)d).cbxMethodFilter.SelectedIndex = 2;
        }

        public bool IsMethodFilterEnabled
        {
            get
            {
                return (bool)GetValue(IsMethodFilterEnabledProperty);
            }
            set
            {
                SetValue(IsMethodFilterEnabledProperty, value);
            }
        }

        public int ProjectTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// Index 0 of cbxChromatogramName means saving as a method; setting false selects index 1.
        /// </summary>
        public bool IsSaveAsMethod
        {
            get
            {
                return cbxChromatogramName.SelectedIndex == 0;
            }
            set
            {
                cbxChromatogramName.SelectedIndex = value ? 0 : 1;
            }
        }
        
        public bool IsOnlyThisProject
        {
            get;
            set;
        }

        /// <summary>
        /// Every time the drop-down opens, its items are rebound asynchronously through
        /// FilterConverter. The source is the combo's DataContext and the parameter is its parent's
        /// DataContext, so the list reflects the current data.
        /// </summary>
        private void CbFilterDropDownOpened(object sender, EventArgs e)
        {
            if (_project == null)
                return;
            var leftGridCombo = sender as ComboBox;
            if (leftGridCombo == null)
                return;
            var binding = new Binding
            {
                Source = leftGridCombo.DataContext,
                Converter = new FilterConverter(),
                ConverterParameter = ((FrameworkElement)leftGridCombo.Parent).DataContext,
                IsAsync = true
            };
            leftGridCombo.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        private void PurposeChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty RemovedItems marks the initial selection, so only a real change of purpose
            // is applied.
            if (e.RemovedItems.Count == 0)
                return;
            var purposeCombo = sender as ComboBox;
            if (purposeCombo == null)
                return;
            var selectedIndex = purposeCombo.SelectedIndex;
            // Each selected chromatogram gets AvailablePurposes at the chosen index. If its
            // Passport has a Purpose property, that index is written there by reflection before
            // UpdateSource runs.
            foreach (var chromatogram in grdChromatograms.SelectedItems.Cast<ChromatogramBase>() )
            {
                var type = chromatogram.Passport.GetType();
                chromatogram.Purpose = chromatogram.AvailablePurposes[selectedIndex];
                var property = type.GetProperty("Purpose");
                if (property == null) continue;
                property.SetValue(chromatogram.Passport, selectedIndex, null);
                chromatogram.UpdateSource();
            }
        }

        private void GrdChromatogramsLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender  as DataGrid;
            if(grid == null)
                return;
            // Removing before adding keeps the handler registered once, even though both Loaded
            // and WndMainLoaded call this method.
            var dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty,
                typeof(DataGrid));
            if (dpd != null)
            {
                dpd.RemoveValueChanged(grid, DataGridItemsSourceChanged);
                dpd.AddValueChanged(grid, DataGridItemsSourceChanged);
            }
            var collectionViewSource = CollectionViewSource.GetDefaultView(grid.ItemsSource);
            if (collectionViewSource == null)
                return;
            // Rebuilds the view's sort from the first column that shows a sort direction, then
            // refreshes.
            collectionViewSource.SortDescriptions.Clear();
            var sortedDefaultColumn = grid.Columns.Where(clmn => clmn.SortDirection.HasValue).FirstOrDefault();
            if (sortedDefaultColumn != null)
                collectionViewSource.SortDescriptions.Add(new SortDescription(sortedDefaultColumn.SortMemberPath,
                    sortedDefaultColumn.SortDirection.GetValueOrDefault()));
            collectionViewSource.Refresh();
        }

        /// <summary>
        /// A new ItemsSource comes with a view that has no sort descriptions. The saved sort is
        /// reapplied, and the column's arrow is restored to match.
        /// </summary>
        private void DataGridItemsSourceChanged(object sender, EventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
                return;
            var collectionViewSource = CollectionViewSource.GetDefaultView(grid.ItemsSource);
            if (collectionViewSource == null)
                return;
            collectionViewSource.SortDescriptions.Clear();
            if(_tempSortDirection != null)
            {
                collectionViewSource.SortDescriptions.Add(new SortDescription(_tempSortDirection.ColumnName, _tempSortDirection.SortDirection));
                var column = grid.Columns.Where(column1 => column1.SortMemberPath == _tempSortDirection.ColumnName).FirstOrDefault();
                if (column != null)
                    column.SortDirection = _tempSortDirection.SortDirection;
            }
        }

        private void ConvertCancelButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            // The cancel button's DataContext is the running ChromatogramsConverter, so the click
            // cancels that conversion.
            var chromConverter = button.DataContext as ChromatogramsConverter;
            if (chromConverter == null)
                return;
            chromConverter.Cancel();
        }

        /// <summary>
        /// At drag start, the selection is prepared as text and as the serialized buffer. The
        /// shared object is returned so the drop target can choose a format.
        /// </summary>
        private void GrdChromatogramsOnGetDragData(object sender, GetDataEventArgs eventargs)
        {
            _selectedChromatogramsBuffer = SelectedChromatogramsToString();
            SerializeSelectedChromatograms();
            eventargs.Data = _converterDataObject;
        }

        private void CheckDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // The effect stays None unless string or file-drop data is present. A failure,
                // such as e.Data not being a DataObject, is logged with the effect left at None.
                e.Effects = DragDropEffects.None;
                var dataObject = e.Data;
                var stringObj = ((DataObject) dataObject);
                if (stringObj.GetDataPresent(DataFormats.StringFormat))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                if (stringObj.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
            catch (Exception exception)
            {
                EventsLogger.Current.ErrorMessage(this, exception, "{33E5AFD6-54D4-4EE2-BFEB-4CD8BCF4AD23}");
            }
        }

        private void GrdChromatogramDrop(object sender, DragEventArgs e)
        {
            var stringObj = ((DataObject) e.Data);
            CheckDrop(_project, stringObj);
        }

        /// <summary>
        /// String data is deserialized into buffers and converted into project. File drops are
        /// grouped by extension and looked up as "*"+extension, and only plugins with folder
        /// projects are used. Each extension becomes one buffer, with its project path taken from
        /// the first file's directory. Any exception is logged and not rethrown.
        /// </summary>
        private void CheckDrop(ProjectBase project, DataObject dataObject)
        {
            try
            {
                if (dataObject == null)
                    return;
                if (project == null)
                    return;
                if (dataObject.GetDataPresent(DataFormats.StringFormat))
                {
                    var chromatogramBuffers = ChromatogramsBufferSerializer
                        .Deserialize((string) dataObject.GetData(DataFormats.StringFormat));
                    ConvertionManager.Instance.Convert(project, chromatogramBuffers);
                }
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    var directories = dataObject.GetFileDropList().Cast<string>().ToList();
                    var directoriesByExtension =
                        directories.GroupBy(Path.GetExtension);
                    foreach (var extension in directoriesByExtension)
                    {
                        var plugin = PluginsManager.Instance
                           .GetPluginByExtension("*" + extension.Key);
                        if(plugin != null && plugin.IsFolderProject)
                        {
                            var projSource = extension.ToList();
                            var bufferList = new ChromatogramBuffer
                            {
                                PluginId = plugin.Id,
                                ProjectPath = Path.GetDirectoryName(projSource[0])
                            };
                            bufferList.Chromatograms.AddRange(projSource);
                            ConvertionManager.Instance.Convert(project,  new ChromatogramBuffers { bufferList});
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EventsLogger.Current.ErrorMessage(this, exception, "{02065F13-100F-4A35-A4EE-3B6E5AAEEE6E}");
            }
        }

        /// <summary>
        /// A drop on a tree node targets that node's project, not the project shown in the grid.
        /// </summary>
        private void OnProjectDrop(object sender, DragEventArgs e)
        {
            var dataObject = ((DataObject)e.Data);
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            var projPresenter = element.DataContext as ProjectPresenter;
            if (projPresenter == null)
                return;
            var project = projPresenter.Project;
            CheckDrop(project, dataObject);
        }

        private void GrdChromatogramsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection is ignored, so deselecting does not erase the list. Otherwise the
            // existing list is refilled in place with the selected paths.
            if (grdChromatograms.SelectedItems.Count < 1)
                return;
            if (InitialChromatogramsPath == null)
                return;
            InitialChromatogramsPath.Clear();
            foreach (var chromatogram in grdChromatograms.SelectedItems.Cast<ChromatogramBase>())
            {
                InitialChromatogramsPath.Add(chromatogram.Path);
            }
        }
    }
}
