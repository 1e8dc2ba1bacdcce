/*
 * Presents a project tree node and its child nodes as nested presenters. It mirrors the node's
 * NextNodes collection into the presenter cache and raises matching collection notifications.
 * Child presenters are created recursively, one per child node. Renaming the node drops the loaded
 * project and refreshes Name and Path, and the project itself is an Analytic3Project opened on the
 * node's full path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Media.Imaging;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Analytic3Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin
{
    /// <summary>
    /// Представляет презентер проекта для Analytic 3.
    /// </summary>
    public class Analytic3ProjectPresenter : ProjectPresenter
    {
        /// <summary>
        /// Source of Name and Path. The constructor subscribes to this node's property changes and
        /// child-collection changes.
        /// </summary>
        private readonly ProjectNode _projectNode;

        #region Конструкторы

        public Analytic3ProjectPresenter(ProjectNode projectNode, CollectionPresenter parent)
            : base(projectNode.FullPath, parent)
        {
            _projectNode = projectNode;
            _projectNode.PropertyChanged += NodePropertyChanged;
            _projectNode.NextNodes.CollectionChanged += NodeCollectionChanged;
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Add appends one presenter per new node and reports its cache index. Remove matches
        /// cached presenters to removed nodes by path. Every other action rebuilds the cache and
        /// reports a reset.
        /// </summary>
        private void NodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newnodes = e.NewItems == null ? null : e.NewItems.OfType<ProjectNode>().ToArray();
            var oldnodes = e.OldItems == null ? null : e.OldItems.OfType<ProjectNode>().ToArray();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (newnodes == null) return;
                    foreach (var node in newnodes)
                    {
                        var p = new Analytic3ProjectPresenter(node, this);
                        Cache.Add(p);
                        ChangeCollection(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { p }, Cache.IndexOf(p)));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (oldnodes == null) return;
                    // Matching is by FullPath, so every cached presenter whose Path equals a
                    // removed node's path is dropped.
                    var removed = (from oldNode in oldnodes
                                   from presenter in Cache
                                   where oldNode.FullPath == presenter.Path
                                   select presenter).ToArray();
                    foreach (var p in removed)
                    {
                        // The index is read before removal, so the notification carries the
                        // presenter's former position.
                        var index = Cache.IndexOf(p);
                        Cache.Remove(p);
                        ChangeCollection(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { p }, index));
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    ResetCache();
                    ChangeCollection(NotifyCollectionChangedAction.Reset);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Only a Name change matters here. Clearing Project discards the loaded project, and
        /// ProjectId follows the node's new full path.
        /// </summary>
        private void NodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Name") return;
            Project = null;
            ProjectId = _projectNode.FullPath;
            ChangeProperty("Name");
            ChangeProperty("Path");
        }
        #endregion

        /// <summary>
        /// The setter ignores values, because the path is always read from the node.
        /// </summary>
        public override string Path { get { return _projectNode.FullPath; } set { } }

        protected override void SetName(string value)
        {
            // Rename failures are logged rather than thrown.
            try { _projectNode.Name = value; }
            catch (Exception e) { EventsLogger.Error(this, e, "043E538C-7B2A-4C4F-9CA8-D3610DABA2B4"); }
        }
        protected override string GetName()
        {
            return _projectNode.Name;
        }

        #region Расширения

        protected override BitmapImage GetImage()
        {
            return IconToBitmapImage(Properties.Resources.project);
        }

        protected override ProjectBase GetProjectInstance(string path)
        {
            return new Analytic3Project(path);
        }

        protected override IEnumerable<Presenter> GetPresenters()
        {
            // Yields a fresh presenter for each child node every time the sequence is enumerated.
            return _projectNode.NextNodes.Select(pn => new Analytic3ProjectPresenter(pn, this));
        }

        #endregion
    }
}
