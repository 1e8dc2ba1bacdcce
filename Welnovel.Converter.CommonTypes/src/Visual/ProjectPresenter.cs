/*
 * Node for one project file or folder. It keeps the path and the parent node, builds the
 * ProjectBase lazily through the derived GetProjectInstance, and exposes selection flags that
 * raise PropertyChanged. It has no children of its own.
 */
using System.Collections.Generic;
using System.IO;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public abstract class ProjectPresenter : CollectionPresenter
    {
        private bool _isSelected;
        protected CollectionPresenter _parent;

        private ProjectBase _project;
        private string _path;
        private bool _isSelected1;

        protected abstract ProjectBase GetProjectInstance(string path);

        public CollectionPresenter Parent
        {
            get
            {
                return _parent;
            }
        }

        public override string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public string ProjectId { get; set; }

        public ProjectBase Project
        {
            get
            {
                lock (this)
                {
                    // The lock makes concurrent first reads create a single instance. The setter
                    // does not lock.
                    return _project ?? (_project = GetProjectInstance(Path));
                }
            }
            set
            {
                _project = value;
            }
        }

        protected ProjectPresenter(string path, CollectionPresenter parent)
        {
            _path = path;
            _parent = parent;
        }

        protected override string GetName()
        {
            // A path to an existing file gives its name without extension, so "D:\Books\Tale.wnp"
            // gives "Tale". Any other path gives its last segment with any extension kept.
            return File.Exists(Path) ? System.IO.Path.GetFileNameWithoutExtension(Path) : System.IO.Path.GetFileName(Path);
        }

        /// <summary>
        /// CollectionPresenter.Update and MyComputerPresenter.GetProject set this to mark the
        /// chosen project.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                ChangeProperty("IsSelected");
            }
        }

        public bool IsSelected1
        {
            get
            {
                return _isSelected1;
            }
            set
            {
                _isSelected1 = value;
                ChangeProperty("IsSelected1");
            }
        }

        /// <summary>
        /// No children: Cache turns this null into an empty list.
        /// </summary>
        protected override IEnumerable<Presenter> GetPresenters()
        {
            return null;
        }
    }
}
