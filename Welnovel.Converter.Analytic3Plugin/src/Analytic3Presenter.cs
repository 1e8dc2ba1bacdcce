/*
 * Builds the root tree node listing the projects held by ProjectManager, with one
 * Analytic3ProjectPresenter per project node, and keeps Projects and Cache in step with later
 * changes. GetPresenters subscribes to the project collection and rebuilds the list when its size
 * differs, while ProjectsCollectionChanged applies additions and removals on the GUI dispatcher.
 * ChangeCollection records a path that the next rebuild marks as selected. GetProjectPresenter
 * finds a project presenter by path, descending through nested folder presenters with
 * IsSubDirectory and retrying through TryGetPresenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;
using Welnovel.Converter.Analytic3Plugin.Properties;
using System.Windows.Threading;

namespace Welnovel.Converter.Analytic3Plugin
{
  class Analytic3Presenter : ProjectsManagerPresenter
  {
    #region Fields

    /// <summary>
    /// Set by ChangeCollection and compared case-insensitively with each project's FullPath when
    /// GetPresenters rebuilds the list.
    /// </summary>
    private string _selectedPath;

    #endregion

    #region .Ctor

    public Analytic3Presenter()
    {
    }

    #endregion

    #region Event handlers

    private void ProjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Invoke blocks the caller until Projects, Cache and the change notifications have been
      // updated on the GUI dispatcher.
      GuiDispatcher.Invoke(new Action(() =>
      {
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            // OfType skips items that are not ProjectNode, and ProjectId is set to the node's
            // FullPath.
            foreach (var newPresenter in e.NewItems.OfType<ProjectNode>().Select(newItem => new Analytic3ProjectPresenter(newItem, this) { ProjectId = newItem.FullPath }))
            {
              Cache.Add(newPresenter);
              Projects.Add(newPresenter);
              ChangeCollectionNewItem(newPresenter);
            }
            break;
          case NotifyCollectionChangedAction.Remove:
            foreach (var oldPresenter in e.OldItems.OfType<ProjectNode>().Select(oldItem => this.FirstOrDefault(p => p.Path == oldItem.FullPath)))
            {
              // The delete notification comes before Cache.Remove, so Cache.IndexOf still finds
              // the presenter's position.
              if (oldPresenter != null)
                ChangeCollectionDeleteItem(oldPresenter, Cache.IndexOf(oldPresenter));
              Cache.Remove(oldPresenter);
              Projects.Remove((ProjectPresenter)oldPresenter);
            }
            break;
          // Replace, Move and Reset leave the lists unchanged, and any other action value throws.
          case NotifyCollectionChangedAction.Replace:
          case NotifyCollectionChangedAction.Move:
          case NotifyCollectionChangedAction.Reset:
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }), DispatcherPriority.Normal);
    }

    private void ProjectFolderChanged(object sender, FileSystemEventArgs e)
    {
    }

    #endregion

    #region Overrides 

    /// <summary>
    /// Gets or sets the path.
    /// </summary>
    /// <value>The path.</value>
    public override string Path
    {
      get
      {
        // Root lookups in GetProjectPresenter compare with ProjectManager.ProjectsPath, not with
        // this value.
        return "{A72FBDD5-1A82-46D7-842E-45E86DB606B5}";
      }

      set
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Sets the name.
    /// </summary>
    /// <param name="value">The value.</param>
    protected override void SetName(string value)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>Name</returns>
    protected override string GetName()
    {
      return Resources.Projects;
    }

    protected override BitmapImage GetImage()
    {
      return IconToBitmapImage(Resources.anlprojects);
    }

    protected override IEnumerable<Presenter> GetPresenters()
    {
      var projs = ProjectManager.Projects.NextNodes;
      // The handler is detached before it is attached, so it stays subscribed only once.
      projs.CollectionChanged -= ProjectsCollectionChanged;
      projs.CollectionChanged += ProjectsCollectionChanged;
      var projects = projs.ToList();
      // Rebuilding happens only when the counts differ, so with 3 presenters and 3 nodes the
      // existing presenters are returned as they are, even if the nodes changed.
      if (Projects.Count != projects.Count())
      {
        CloseProjects();
        foreach (var project in projects)
        {
          var presenter = new Analytic3ProjectPresenter(project, this) { ProjectId = project.FullPath };
          if (string.Equals(_selectedPath, project.FullPath, StringComparison.InvariantCultureIgnoreCase))
          {
            presenter.IsSelected = true;
          }
          Projects.Add(presenter);
        }
      }
      return Projects;
    }

    protected override string GetId()
    {
      return Analytic3Consts.ID;
    }

    protected override void DeleteProject(string projectPath)
    {
      try
      {
        // A missing folder is skipped, and any failure during recursive deletion is logged but not
        // rethrown.
        if (Directory.Exists(projectPath))
        {
          new DirectoryInfo(projectPath).Delete(true);
        }
      }
      catch (Exception ex)
      {
        EventsLogger.Error(this, ex, "{2F2A8268-8860-4BDD-B91C-4E810B67E076}");
      }
    }

    #endregion

    public void ChangeCollection(NotifyCollectionChangedAction action, string selectedPath)
    {
      // The path is stored after the base call, so the selection takes effect the next time
      // GetPresenters rebuilds the list.
      ChangeCollection(action);
      _selectedPath = selectedPath;
    }

    public override ProjectPresenter GetProjectPresenter(string path)
    {
      // A path naming an existing file yields null, and any other path is searched downward from
      // this root.
      return File.Exists(path) ? null : GetProjectPresenter(this, path);
    }

    /// <summary>
    /// Ищет презентер проекта по полному имени файла в ProjectId
    /// </summary>
    private Analytic3ProjectPresenter GetProjectPresenter(CollectionPresenter colPresenter, string path)
    {
      if (string.IsNullOrEmpty(path))
        return null;
      //Если презентер свернут, то разворачиваем его
      if (!colPresenter.IsExpanded)
        colPresenter.IsExpanded = true;

      //Ищем папку с проектом
      Analytic3ProjectPresenter result = ((colPresenter == (this) && (System.IO.Path.GetDirectoryName(path) != ProjectManager.ProjectsPath))
        || ((colPresenter != (this)) && (System.IO.Path.GetDirectoryName(path) != colPresenter.Path)))
          ? null
          : TryGetPresenter(colPresenter, presenter => string.Equals(presenter.Path, path, StringComparison.InvariantCultureIgnoreCase));

      //Если она нашлась, то возращаем ответ
      if (result != null)
        return result;

      //Ищем родительскую папку
      var parentPresenter = TryGetPresenter(colPresenter, presenter => IsSubDirectory(path, presenter.Path));

      // No child is an ancestor of path, so the project is not under this presenter.
      if (parentPresenter == null)
        return null;

      // With ProjectsPath C:\Projects and path C:\Projects\Group\Proj, the root finds no direct
      // match because the parent folder differs. It then picks the ancestor child
      // C:\Projects\Group and recurses, and there the parent folder equals that child's Path, so
      // the case-insensitive match succeeds.
      result = GetProjectPresenter(parentPresenter, path);

      return result;
    }

    /// <summary>
    /// Возвращает true, если dir содержит subDir как подкаталог (пусть и много уровней вложенности до subDir)
    /// </summary>
    private static bool IsSubDirectory(string subDir, string dir)
    {
      bool result = false;
      try
      {
        // Walks up from subDir one Parent at a time, comparing full paths with exact string
        // equality. For C:\A\B\C against C:\A, the second step matches.
        DirectoryInfo subD = new DirectoryInfo(subDir);
        DirectoryInfo d = new DirectoryInfo(dir);
        while (subD.Parent != null)
        {
          if (subD.Parent.FullName == d.FullName)
          {
            result = true;
            break;
          }
          else
            subD = subD.Parent;
        }
      }
      catch
      {
      }
      // Any exception while building or walking the paths is swallowed and yields false.
      return result;
    }

    /// <summary>
    /// Более безопасно (при ошибке перезаполняет кеш) ищет презентер в колекции.
    /// </summary>
    private static Analytic3ProjectPresenter TryGetPresenter(CollectionPresenter colPResenter, Predicate<Presenter> predicate)
    {
      Analytic3ProjectPresenter result = null;
      // The search runs at most twice, with a cache reset after each miss, so two misses mean two
      // resets and null. A match that is not an Analytic3ProjectPresenter counts as a miss.
      for (int i = 0; ((i < 2) && ((result = colPResenter.FirstOrDefault(p => predicate(p)) as Analytic3ProjectPresenter) == null)); i++)
      {
        colPResenter.ResetCache();
      }
      return result;
    }
  }
}
