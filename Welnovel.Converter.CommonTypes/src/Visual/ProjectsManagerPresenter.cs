/*
 * Node that groups projects of one kind. Derived classes supply its Id, the child project
 * presenters and the deletion itself. It closes tracked projects, asks before deleting, and finds
 * a project presenter by path, expanding itself when one is found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Converter.CommonTypes.Properties;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public abstract class ProjectsManagerPresenter : CollectionPresenter
    {
        protected abstract string GetId();
        protected abstract void DeleteProject(string projectPath);

        private readonly List<ProjectPresenter> _projects = new List<ProjectPresenter>();
        protected List<ProjectPresenter> Projects
        {
            get
            {
                return _projects;
            }
        }

        public string Id
        {
            get
            {
                return GetId();
            }
        }

        /// <summary>
        /// Reading Project creates the instance if it was never opened, so every tracked entry gets
        /// closed. The list is emptied afterwards.
        /// </summary>
        public void CloseProjects()
        {
            foreach (var projectPresenter in Projects)
            {
                projectPresenter.Project.Close();    
            }
            Projects.Clear();
        }

        /// <summary>
        /// Shows a modal Yes/No prompt with the file name, and only a Yes answer reaches
        /// DeleteProject.
        /// </summary>
        public void DeleteProjectByPath(string projectPath)
        {
            if (MessageBox.Show(string.Format(Resources.ProjectsManagerPresenter_DeleteProject, System.IO.Path.GetFileName(projectPath)), Resources.ProjectsManagerPresenter_DeletingProject, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeleteProject(projectPath);
            }
        }

        private bool _isInitialized = true;
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            private set
            {
                _isInitialized = value;
                ChangeProperty("IsInitialized");
            }
        }

        /// <summary>
        /// Searches a fresh GetPresenters sequence, not the cache, and compares paths
        /// case-insensitively. A match on a collapsed node sets IsExpanded, which resets the cache,
        /// starts a scan and raises a Reset.
        /// </summary>
        public virtual ProjectPresenter GetProjectPresenter(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            
            ProjectPresenter presenter = GetPresenters().OfType<ProjectPresenter>().FirstOrDefault(p => string.Equals(p.Path, path, System.StringComparison.InvariantCultureIgnoreCase));
            if (presenter != null && !IsExpanded)
            {
                IsExpanded = true;
            }
            return presenter;
        }
    }
}
