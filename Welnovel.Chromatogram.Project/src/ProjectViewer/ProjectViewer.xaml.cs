/*
 * Code-behind for a tree of ProjectNode items rooted at ProjectManager.Projects; it publishes the
 * chosen node as SelectedNode and raises SelectionChanged with its full path. Mouse and key
 * handlers drive RenamedDir, which holds the path of the node being renamed or null. SelectNode
 * selects a node from code by expanding its ancestors and marking the matching container selected.
 * It suppresses the SelectedNode write that the selection event would otherwise make. Containers
 * are found through GetTreeViewItem, so nodes whose containers have not been generated cannot be
 * reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public partial class ProjectViewer : INotifyPropertyChanged
  {
    private ProjectNode _projects;
    private Dispatcher _dispacher;
    private string _renamedDir;
    private string _selectedDir;
    private bool _blockEdit;
    private bool _blockChange;

    public ProjectNode Projects
    {
      get { return _projects; }
      private set
      {
        _projects = value;
        OnPropertyChanged("Projects");
      }
    }

    public ProjectViewer()
    {
      Projects = ProjectManager.Projects;

      InitializeComponent();

      _dispacher = Dispatcher.CurrentDispatcher;
    }

    public string RenamedDir
    {
      get { return _renamedDir; }
      private set
      {
        _renamedDir = value;
        OnPropertyChanged("RenamedDir");
      }
    }

    public static readonly DependencyProperty SelectedNodeProperty = DependencyProperty.Register("SelectedNode", typeof(ProjectNode), typeof(ProjectViewer), new PropertyMetadata(null));

    internal string SelectedDir
    {
      get { return _selectedDir; }
      private set
      {
        _selectedDir = value;
        OnPropertyChanged("SelectedDir");
      }
    }

    public ProjectNode SelectedNode
    {
      get { return (ProjectNode)GetValue(SelectedNodeProperty); }
      set { SetValue(SelectedNodeProperty, value); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private void tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Set by any double-click; it stays set until the next right-button release, which it then
      // swallows without starting a rename.
      _blockEdit = true;
    }

    private TreeViewItem GetTreeViewItem(ProjectNode item)
    {
      if (item == null)
        return null;

      // Ancestors below the root are stacked so the walk starts at the top level: for C under B
      // under the root, B is looked up in tree, then C in B's container.
      var stack = new Stack<ProjectNode>();

      var root = ProjectManager.Projects;
      while (item != null && item != root)
      {
        stack.Push(item);
        item = item.Parent;
      }

      if (!stack.Any())
        return null;

      var tvi = tree.ItemContainerGenerator.ContainerFromItem(stack.Pop()) as TreeViewItem;
      if (tvi == null)
        return null;

      while (stack.Any())
      {
        var node = stack.Pop();
        tvi = tvi.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
        if (tvi == null)
          return null;
      }

      return tvi;
    }

    private void tree_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var item = GetTreeViewItem(tree.SelectedItem as ProjectNode);
      if (item == null)
        return;

      // A double-click on a collapsed node with children expands it and marks the event handled.
      if (!item.IsExpanded && item.HasItems)
      {
        e.Handled = true;
        item.IsExpanded = true;
      }
    }

    private void TreeView_MouseUp(object sender, MouseButtonEventArgs e)
    {
      // Releasing any other button ends a rename; a right-button release starts one on the
      // selected node unless a double-click set _blockEdit.
      if (e.ChangedButton != MouseButton.Right)
      {
        RenamedDir = null;
        return;
      }

      if (_blockEdit)
      {
        _blockEdit = false;
        return;
      }

      var selected = SelectedNode;
      if (selected == null)
        return;

      RenamedDir = selected.FullPath;
    }

    private void TreeView_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Escape)
        RenamedDir = null;
    }

    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      var treeView = (TreeView) sender;
      var selected = treeView.SelectedItem as ProjectNode;
      if (selected == null)
        return;

      // During SelectNode this flag stops the handler from writing SelectedNode, which SelectNode
      // sets itself; SelectionChanged is still raised.
      if (!_blockChange)
        SelectedNode = treeView.SelectedItem as ProjectNode;

      OnChanged(selected.FullPath);
    }

    private bool Expand(ProjectNode project, ItemCollection items)
    {
      foreach (var item in items)
      {
        var projectNode = item as ProjectNode;
        if (projectNode != null)
        {
          var tvi = GetTreeViewItem(projectNode);
          if (tvi != null)
          {
            // The ancestor test needs the node's path as a proper prefix followed by a backslash,
            // so C:\P\A expands for C:\P\A\B but not for C:\P\AB; ExpandSubtree expands every
            // descendant too.
            if (projectNode.FullPath != project.FullPath &&
                project.FullPath.StartsWith(projectNode.FullPath) &&
                project.FullPath.Length > projectNode.FullPath.Length &&
                project.FullPath[projectNode.FullPath.Length] == '\\')
            {
              tvi.ExpandSubtree();
            }
            // This match ignores case, while the ancestor test above is case-sensitive.
            if (projectNode.FullPath.ToLower() == project.FullPath.ToLower())
            {
              tvi.IsSelected = true;
              return true;
            }
            if (tvi.HasItems && Expand(project, tvi.Items))
              return true;
          }
        }
      }

      return false;
    }

    public void SelectProject(string path)
    {
      if (string.IsNullOrEmpty(path))
        return;

      var projectNode = ProjectManager.Projects.FindNode(path);
      if(projectNode == null)
        return;

      SelectNode(projectNode, false);
    }

    public void SelectNode(ProjectNode project, bool edit)
    {
      _blockChange = true;
      Expand(project, tree.Items);
      SelectedNode = project;
      tree.Focus();
      SelectedDir = project.FullPath;
      // With edit true the node opens straight into rename mode; otherwise any rename in progress
      // is cancelled.
      RenamedDir = edit ? project.FullPath : null;
      _blockChange = false;
    }

    public event Action<object, string> SelectionChanged;

    private void OnChanged(string path)
    {
      var handler = SelectionChanged;
      if (handler != null)
        handler(this, path);
    }
  }
}
