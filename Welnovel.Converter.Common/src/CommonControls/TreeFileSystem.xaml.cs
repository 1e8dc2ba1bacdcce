/*
 * Hosts the file-system and project tree of a converter screen. Tree selection is turned into
 * FileChanged, FolderChanged, ProjectChanged and ProjectsManagerChanged events, and
 * SelectedProject is kept in step with the selected item. The public helpers walk the
 * MyComputerPresenter set as the tree's DataContext to expand, select or focus nodes by path.
 * ScreenIndex decides whether those helpers set IsSelected or IsSelected1. ItemSelected records
 * the last selected TreeViewItem in SelectedContainer, and ExpandPath later focuses that
 * container. Drag and drop and the copy, paste and delete commands act on real files and folders
 * through the Visual Basic FileSystem helpers, which show the shell's progress and confirmation
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Common.Extension;
using UserControl = System.Windows.Controls.UserControl;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using Application = System.Windows.Application;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for TreeFileSystem.xaml
    /// </summary>
    public partial class TreeFileSystem : UserControl
    {
        /// <summary>
        /// Дерево на экране
        /// </summary>
        public static readonly DependencyProperty TreeProperty = DependencyProperty.Register(
            "Tree", typeof(TreeView), typeof(TreeFileSystem));
        
        /// <summary>
        /// Holds ConverterTree once the constructor has run, so outside code can reach the TreeView
        /// through a bindable property.
        /// </summary>
        public TreeView Tree
        {
            get { return (TreeView)GetValue(TreeProperty); }
            set { SetValue(TreeProperty, value); }
        }

        /// <summary>
        /// Номер окна для соотнесения
        /// </summary>
        public static readonly DependencyProperty ScreenIndexProperty = DependencyProperty.Register(
            "ScreenIndex", typeof(int), typeof(TreeFileSystem), new PropertyMetadata(default(int)));

        /// <summary>
        /// Zero makes SetProjectSelected and ExpandPath select through IsSelected, and any other
        /// value through IsSelected1; the default is 0.
        /// </summary>
        public int ScreenIndex
        {
            get { return (int)GetValue(ScreenIndexProperty); }
            set { SetValue(ScreenIndexProperty, value); }
        }


        public TreeFileSystem()
        {
            InitializeComponent();

            // Must come after InitializeComponent, because ConverterTree exists only once the
            // markup has been loaded.
            Tree = ConverterTree;
        }
        
        /// <summary>
        /// Created once per control and never replaced; PresenterFilter handlers are attached to
        /// this instance.
        /// </summary>
        private readonly MyComputerPresenter _computerPresenter = new MyComputerPresenter();

        public MyComputerPresenter ComputerPresenter
        {
            get { return _computerPresenter; }
        }

        public static readonly DependencyProperty SelectedProjectProperty = DependencyProperty.Register("SelectedProject", typeof (ProjectBase), typeof (TreeFileSystem), new PropertyMetadata(default(ProjectBase)));

        /// <summary>
        /// Set by TreeViewSelectedItemChanged. For file and folder nodes it is resolved from the
        /// path; for project nodes it is the node's own project. Selecting any other kind of item
        /// leaves it unchanged.
        /// </summary>
        public ProjectBase SelectedProject
        {
            get
            {
                return (ProjectBase) GetValue(SelectedProjectProperty);
            }
            set { SetValue(SelectedProjectProperty, value); }
        }


        /// <summary>
        /// The type checks are independent, so an item matching more than one presenter type raises
        /// every matching event. Whenever the new item is neither a manager node nor a project
        /// node, ProjectsManagerChanged and ProjectChanged are both raised with a null presenter,
        /// which tells listeners that nothing of that kind is selected. A null new value raises
        /// nothing at all. For example, selecting a folder raises FolderChanged first and then the
        /// two null events.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null)
                return;

            var file = e.NewValue as FilePresenter;
            if (file != null)
            {
                InvokeFileChanged(new TreeFileSystemEventArgs(file.Path, "", e.NewValue as Presenter));
                SelectedProject = GetProjectByPath(file.Path);
            }
            var folder = e.NewValue as FoldersPresenter;
            if (folder != null)
            {
                InvokeFolderChanged(new TreeFileSystemEventArgs(folder.Path, "", e.NewValue as Presenter));
                SelectedProject = GetProjectByPath(folder.Path);
            }
            var project = e.NewValue as ProjectPresenter;
            if (project != null)
            {
                InvokeProjectChanged(new TreeFileSystemEventArgs(project.Path, project.Project.ProjectId, e.NewValue as Presenter));
                SelectedProject = project.Project;
            }

            if (e.NewValue is ProjectsManagerPresenter)
            {
                InvokeProjectsManagerChanged(new TreeFileSystemEventArgs("", "", e.NewValue as Presenter));
            }
            if (!(e.NewValue is ProjectsManagerPresenter) && !(e.NewValue is ProjectPresenter))
            {
                InvokeProjectsManagerChanged(new TreeFileSystemEventArgs("", "", null));
                InvokeProjectChanged(new TreeFileSystemEventArgs("", "", null));
            }
        }

        /// <summary>
        /// An existing file goes to the plugin registered for its extension, and the result is null
        /// when no such plugin exists. Any other path, including a missing file, gets a
        /// MultiProject built over every plugin flagged IsFolderProject, each asked for a project
        /// at that path. That list is a deferred LINQ query and is not evaluated here.
        /// </summary>
        private ProjectBase GetProjectByPath(string path)
        {
            if (File.Exists(path))
            {
                var pl = PluginsManager.Instance.GetPluginByExtension(Path.GetExtension(path));
                if (pl != null)
                    return pl.GetProjectByPath(path);
                return null;
            }
            var list = PluginsManager.Instance.Plugins.Where(pl => pl.IsFolderProject).Select(pl => pl.GetProjectByPath(path));
            return new MultiProject(path, list);

        }
        /// <summary>
        /// Signature shared by the four selection events; the args carry a path, a project id
        /// (empty except for project nodes) and the selected presenter.
        /// </summary>
        public delegate void TreeFileSystemEventHandler(object sender, TreeFileSystemEventArgs e); 

        public event TreeFileSystemEventHandler FolderChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot lead to a null invocation. The other Invoke and Raise methods
        /// follow the same pattern.
        /// </summary>
        public void InvokeFolderChanged(TreeFileSystemEventArgs e)
        {
            var handler = FolderChanged;

            if (handler != null)
                handler(this, e);
        }

        public event TreeFileSystemEventHandler FileChanged;

        public void InvokeFileChanged(TreeFileSystemEventArgs e)
        {
            var handler = FileChanged;

            if (handler != null)
                handler(this, e);
        }
        
        public event TreeFileSystemEventHandler ProjectChanged;

        public void InvokeProjectChanged(TreeFileSystemEventArgs e)
        {
            var handler = ProjectChanged;

            if (handler != null)
                handler(this, e);
        }

        public event TreeFileSystemEventHandler ProjectsManagerChanged;

        public void InvokeProjectsManagerChanged(TreeFileSystemEventArgs e)
        {
            var handler = ProjectsManagerChanged;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// When the project-name box becomes visible it is re-enabled, focused and has all of its
        /// text selected, so typing replaces the old name. Hiding the box does nothing.
        /// </summary>
        private void TbxProject_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((bool)e.NewValue)) return;
            ((TextBox)sender).IsEnabled = true;
            ((TextBox)sender).Focus();
            ((TextBox)sender).SelectionStart = 0;
            ((TextBox)sender).SelectionLength = ((TextBox)sender).Text.Length;
        }

        /// <summary>
        /// Return disables the box, which ends editing, and marks the key handled so it is not
        /// routed further; other keys pass through untouched.
        /// </summary>
        private void TbxProject_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            ((TextBox) sender).IsEnabled = false;
            e.Handled = true;
        }
        /// <summary>
        /// Раскрыть раздел Менеджера для упаковки проекта выбранного типа при открытии диалога выбора проекта
        /// </summary>
        /// <param name="projectTypeId">Id типа проекта</param>
        public void ExpandProjectsManagerPresenterForOpenDialog(int projectTypeId)
        {
            // Only top-level manager nodes and their direct child projects are checked. The first
            // manager holding a project of the given type id is expanded and the search stops.
            // Nothing happens when there is no match or when the DataContext is not a
            // MyComputerPresenter.
            var presenter = ConverterTree.DataContext as MyComputerPresenter;
            if (presenter == null)
                return;

            foreach (var item in presenter)
            {
                var managerPresenter = item as ProjectsManagerPresenter;
                if (managerPresenter == null)
                    continue;

                foreach (ProjectPresenter project in managerPresenter)
                {
                    if (project == null)
                        continue;

                    if (project.Project.ProjectTypeId == projectTypeId)
                    {
                        managerPresenter.IsExpanded = true;   
                   
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Выделить элемент в дереве для загрузки проекта
        /// </summary>
        /// <param name="projectPath"></param>
        /// <returns></returns>
        public ProjectBase SetProjectSelected(string projectPath)
        {
            // Returns a project only when a manager node holds a project at this path; every other
            // outcome returns null.
            var presenter = ConverterTree.DataContext as MyComputerPresenter;
            if (presenter == null)
                return null;
            // Снятие выделения со всех проектов
            if (string.IsNullOrEmpty(projectPath))
            {
                // A null or empty path clears IsSelected on every project under every manager
                // node, nested ones included.
                foreach (var item in presenter.OfType<ProjectsManagerPresenter>())
                {
                    DeselectProjects(item.OfType<ProjectPresenter>());
                }
                return null;
            }
            // Top-level items are visited in order. A manager node has its projects deselected and
            // is then searched by path. On a hit, the project is marked selected for this screen
            // and returned; otherwise the loop moves on.
            foreach (var item in presenter)
            {
                var managerPresenter = item as ProjectsManagerPresenter;
                // Поиск в Менеджере с выделенным проектом по его пути
                if (managerPresenter != null)
                {
                    DeselectProjects(managerPresenter.OfType<ProjectPresenter>());
                    var project = managerPresenter.GetProjectPresenter(projectPath);
                    if (project == null) continue;

                    if (ScreenIndex == 0)
                        project.IsSelected = true;
                    else project.IsSelected1 = true;

                    return project.Project;
                }
                // Если проект прикреплен из проводника
                if (Directory.Exists(projectPath))
                {
                    // A path naming an existing directory is walked down the drives node. The
                    // drive whose Path equals the path root is expanded, then each path segment is
                    // matched by folder name one level at a time, expanding as the walk goes, and
                    // the last folder found is selected. For example, D:\Books\Novel leaves
                    // Books\Novel once the root is removed, which splits into Books and then
                    // Novel. A missing level, including the empty segment left by a trailing
                    // backslash, returns null at once.
                    var drives = item as DrivesPresenter;
                    // Поиск проекта в проводнике
                    if (drives != null)
                    {
                        drives.IsExpanded = true;
                        var drive = drives.OfType<DrivePresenter>().FirstOrDefault(d => d.Path == Path.GetPathRoot(projectPath));
                        if (drive == null) return null;
                        drive.IsExpanded = true;
                        ConverterTree.Focus();
                        var folders = projectPath.Replace(Path.GetPathRoot(projectPath), "").Split("\\".ToCharArray());
                        FoldersPresenter currentFolder = drive;
                        foreach (var f in folders)
                        {
                            currentFolder = currentFolder.OfType<FoldersPresenter>().FirstOrDefault(folder => Path.GetFileName(folder.Path) == f);
                            if (currentFolder == null) return null;
                            currentFolder.IsExpanded = true;
                        }
                        // The folder is selected, but the loop keeps going, so this branch still
                        // ends with null.
                        if (ScreenIndex == 0)
                            currentFolder.IsSelected = true;
                        else currentFolder.IsSelected1 = true;

                    }

                }
            }
            return null;
        }
        // Снятие выделения со всех проектов
        private static void DeselectProjects(IEnumerable<ProjectPresenter> projects)
        {
            // Recurses into child project nodes so projects at any depth are cleared; only
            // IsSelected is reset.
            foreach (var project in projects)
            {
                project.IsSelected = false;
                DeselectProjects(project.OfType<ProjectPresenter>());
            }
        }

        /// <summary>
        /// Looks up the first presenter whose Path equals the given path. A collection node is
        /// expanded, and a project node is selected for this screen; a node of both kinds gets
        /// both. For a project node, SelectedContainer is then focused on a later dispatcher pass.
        /// When edit is set, the Tag of that container's first TextBox and first TextBlock becomes
        /// "true" and its first ProgressBar is reset to 0.
        /// </summary>
        public void ExpandPath(string path, bool edit = false)
        {
            var presenter = ConverterTree.DataContext as MyComputerPresenter;
            if (presenter == null)
                return;
            var expandElem = GetPresenterByPath(presenter, path);
            if (expandElem == null)
                return;
            if (expandElem is CollectionPresenter)
                ((CollectionPresenter) expandElem).IsExpanded = true;
            if (expandElem is ProjectPresenter)
            {
                // The flag must match the one the XAML trigger binds for this screen.
                if (ScreenIndex == 0)
                    ((ProjectPresenter) expandElem).IsSelected = true;
                else ((ProjectPresenter) expandElem).IsSelected1 = true;
                // Runs layout now so the containers bound to the flags just changed exist and are
                // updated before SelectedContainer is checked. The dispatched work runs at Input
                // priority, after pending render and loaded work.
                Tree.UpdateLayout();
                if (SelectedContainer != null)
                    GuiDispatcher.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() =>
                        {
                            SelectedContainer.Focus();
                            if (edit)
                            {
                                var textBox = SelectedContainer.FindVisualChildren<TextBox>().FirstOrDefault();
                                var textBlock = SelectedContainer.FindVisualChildren<TextBlock>().FirstOrDefault();
                                var progressBar = SelectedContainer.FindVisualChildren<ProgressBar>().FirstOrDefault();
                                if (textBlock != null && textBox != null)
                                {
                                    textBox.Tag = "true";
                                    textBlock.Tag = "true";
                                    progressBar.Value = 0;
                                }
                                   
                            }
                        }));
            }
        }

        /// <summary>
        /// Depth-first, pre-order search. The parent itself is tested first, then its children in
        /// order, and the first hit is returned. Paths are compared with plain string equality, so
        /// C:\a and c:\A do not match.
        /// </summary>
        private Presenter GetPresenterByPath(Presenter parent, string path)
        {
            if (parent.Path == path)
            {
                return parent;
            }
            var collection = parent as CollectionPresenter;
            if (collection != null)
            {
                foreach (Presenter presenter in collection)
                {
                    var child = GetPresenterByPath(presenter, path);
                    if (child != null)
                        return child;
                }
            }
            return null;
        }
        #region Drag and drop

        /// <summary>
        /// Forwards the project area's DragOver, with its original sender and args, to
        /// OnProjectDragOver; ProjectDrop does the same for OnProjectDrop.
        /// </summary>
        private void ProjectDragOver(object sender, DragEventArgs e)
        {
            RaiseOnProjectDragOver(sender, e);
        }

        private void ProjectDrop(object sender, DragEventArgs e)
        {
            RaiseOnProjectDrop(sender, e);
        }

        /// <summary>
        /// This control sets no drag effects and performs no drop for project elements; subscribers
        /// to these two events must do both.
        /// </summary>
        public event DragEventHandler  OnProjectDragOver;

        public void RaiseOnProjectDragOver(object sender, DragEventArgs e)
        {
            DragEventHandler handler = OnProjectDragOver;
            if (handler != null) handler(sender, e);
        }

        public event DragEventHandler  OnProjectDrop;

        public void RaiseOnProjectDrop(object sender, DragEventArgs e)
        {
            DragEventHandler handler = OnProjectDrop;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Any mouse move with the left button held starts a copy drag carrying the item's path as
        /// a file-drop list, the same format FolderDrop and paste read. DoDragDrop does not return
        /// until the drag ends.
        /// </summary>
        private void FileMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
                return;

            var fe = sender as FrameworkElement;
            if (fe == null) return;

            var file = fe.DataContext as Presenter;
            if (file == null) return;

            DataObject dragData = new DataObject();
            dragData.SetFileDropList(new StringCollection() { file.Path });
            DragDrop.DoDragDrop(fe, dragData, DragDropEffects.Copy);
        }


        /// <summary>
        /// Copy is offered only for file-drop data. The cast to DataObject throws for other
        /// IDataObject implementations, and the catch turns that into None.
        /// </summary>
        private void FolderDragOver(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                if (((DataObject)e.Data).GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
            catch (Exception)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Dropping onto any presenter copies each dropped path into the target's Path under its
        /// own name: existing files through CopyFile and directories through CopyDirectory. For
        /// example, C:\x\a.txt dropped on D:\Books becomes D:\Books\a.txt. AllDialogs shows the
        /// shell's progress and overwrite prompts. An exception on one item, a user cancel
        /// included, is swallowed so the remaining items are still copied.
        /// </summary>
        private void FolderDrop(object sender, DragEventArgs e)
        {
            DataObject data = e.Data as DataObject;
            if (data == null || !data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var frameworkElement = sender as FrameworkElement;

            if (frameworkElement == null)
                return;

            var folderDestination = frameworkElement.DataContext as Presenter;
            if (folderDestination == null)
                return;
            data.GetFileDropList();

            data.GetData("AsyncFlag");
            foreach (var file in data.GetFileDropList())
            {
                try
                {

                    if (File.Exists(file))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(file, Path.Combine(folderDestination.Path, Path.GetFileName(file) ?? ""),
                                                                  Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                    }
                    // If File is Directory -> use CopyDirectory to Physical part.
                    if (Directory.Exists(file))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(file, Path.Combine(folderDestination.Path, Path.GetFileName(file) ?? ""),
                                                                       Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Copy is always enabled; the executed handler itself returns quietly when it finds no
        /// presenter.
        /// </summary>
        private void FileCommandCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Puts the path of the item under the context menu on the clipboard as a file-drop list,
        /// which paste and other applications can read.
        /// </summary>
        private void FileCommandCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu == null)
                return;
            var fe = contextMenu.PlacementTarget as FrameworkElement;
            if (fe == null)
                return;
            var file = fe.DataContext as Presenter;
            if (file == null)
                return;
            var dragData = new DataObject();
            dragData.SetFileDropList(new StringCollection { file.Path });
            
            Clipboard.SetDataObject(dragData);
        }

        /// <summary>
        /// Starts false so every early return leaves paste disabled. It is enabled only when the
        /// menu's target is a folder node, drives included since a drive node is used as a
        /// FoldersPresenter, and the clipboard holds file-drop data.
        /// </summary>
        private void FileCommandPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var contextMenu = sender as ContextMenu;
            if (contextMenu == null)
                return;
            var fe = contextMenu.PlacementTarget as FrameworkElement;
            if (fe == null)
                return;
            var data = Clipboard.GetDataObject();
            if (data == null)
                return;

            e.CanExecute = (fe.DataContext is FoldersPresenter) && data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// Follows the same copy rules as FolderDrop, but only onto folder nodes and reading from
        /// the clipboard. If the file-drop data does not come back as an IList&lt;string&gt;,
        /// nothing is pasted.
        /// </summary>
        private void FileCommandPasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu == null)
                return;
            var fe = contextMenu.PlacementTarget as FrameworkElement;
            if (fe == null)
                return;
            var folderDestination = fe.DataContext as FoldersPresenter;
            if (folderDestination == null)
                return;
            var data = Clipboard.GetDataObject();
            if (data == null)
                return;
            if (!data.GetDataPresent(DataFormats.FileDrop))
                return;

            data.GetData(DataFormats.FileDrop);

            Clipboard.GetData("AsyncFlag");

            var list = data.GetData(DataFormats.FileDrop) as IList<string>;

            if (list == null)
                return;
            foreach (var file in list)
            {
                try
                {

                    if (File.Exists(file))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(file, Path.Combine(folderDestination.Path, Path.GetFileName(file)),
                                                                  Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                    }
                    // If File is Directory -> use CopyDirectory to Physical part.
                    if (Directory.Exists(file))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(file, Path.Combine(folderDestination.Path, Path.GetFileName(file)),
                                                                       Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Delete is always enabled; the executed handler checks what the path points to.
        /// </summary>
        private void FileCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Sends the item under the menu to the Recycle Bin, whether it is a file or a directory,
        /// showing the shell's confirmation dialogs. Unlike the copy handlers, no exception is
        /// caught here.
        /// </summary>
        private void FileCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu == null)
                return;
            var fe = contextMenu.PlacementTarget as FrameworkElement;
            if (fe == null)
                return;

            var filePresenter = fe.DataContext as Presenter;
            if (filePresenter == null)
                return;

            if (File.Exists(filePresenter.Path))
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(filePresenter.Path,
                                                                   Microsoft.VisualBasic.FileIO.UIOption.AllDialogs,
                                                                   Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                
            }

            if (Directory.Exists(filePresenter.Path))
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(filePresenter.Path,
                                                                         Microsoft.VisualBasic.FileIO.UIOption.AllDialogs,
                                                                         Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                
            }

        }
        #endregion
        

        /// <summary>
        /// Casts OriginalSource directly, so this handler expects to be attached only where a
        /// TreeViewItem raises the Selected event.
        /// </summary>
        private void ItemSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)e.OriginalSource;
            
            SelectedContainer = item;
        }

        /// <summary>
        /// Holds the last container reported by ItemSelected; ExpandPath reads it to focus the item
        /// and start editing. It is not cleared when the selection moves away.
        /// </summary>
        protected TreeViewItem SelectedContainer { get; private set; }
 
        private void ItemExpanded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Add and remove are forwarded to the owned MyComputerPresenter, so the handlers are
        /// stored on that object rather than on this control.
        /// </summary>
        public event Predicate<Presenter> PresenterFilter
        {
            add { _computerPresenter.PresenterFilter += value; }
            remove { _computerPresenter.PresenterFilter -= value; }
        }
    }
}
