/*
 * Root node that lists plugin roots, the shared drives node and a network groups node, each let in
 * through the PresenterFilter event. GetProject walks these children to find and select a project
 * by path. Path and name are fixed: Path is "MyComputer", the name is empty, and both setters
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public class MyComputerPresenter : CollectionPresenter
    {
        private string _filter;
        private DrivesPresenter _drivesPresenter;
        private NetworkGroupsPresenter _networkGroupsPresenter;

        public override string Path
        {
            get
            {
                return "MyComputer";
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        protected override void SetName(string value)
        {
            throw new NotImplementedException();
        }

        protected override string GetName()
        {
            return "";
        }

        protected override System.Windows.Media.Imaging.BitmapImage GetImage()
        {
            return IconToBitmapImage(ControlsResources.networkcomputer);
        }

        /// <summary>
        /// Returns null for a null or empty path. Otherwise it asks each projects manager child in
        /// turn and stops at the first one that knows the path. That presenter is marked selected,
        /// and its Project, created on first read, is returned.
        /// </summary>
        public ProjectBase GetProject(string projectPath)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                return null;
            }

            foreach (Presenter presenter in this)
            {
                if (presenter is ProjectsManagerPresenter)
                {
                    ProjectPresenter projectPresenter = (presenter as ProjectsManagerPresenter).GetProjectPresenter(projectPath);
                    if (projectPresenter != null)
                    {
                        projectPresenter.IsSelected = true;
                        return projectPresenter.Project;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reuses the shared DrivesPresenter.Instance, fetched on first use.
        /// </summary>
        private DrivesPresenter DrivesPresenter
        {
            get
            {
                return _drivesPresenter ?? (_drivesPresenter = Welnovel.Converter.CommonTypes.Visual.DrivesPresenter.Instance);
            }
        }

        /// <summary>
        /// One network node per root, created on first use and kept, so its scanned hosts survive
        /// cache rebuilds.
        /// </summary>
        private NetworkGroupsPresenter NetworkGroupsPresenter
        {
            get
            {
                return _networkGroupsPresenter ?? (_networkGroupsPresenter = new NetworkGroupsPresenter());
            }
        }

        protected override IEnumerable<Presenter> GetPresenters()
        {
            return EnumeratePresenters();
        }

        /// <summary>
        /// Plugin roots come first in PluginsManager order, then drives, then network. Plugins
        /// without a Root are skipped.
        /// </summary>
        private IEnumerable<Presenter> EnumeratePresenters()
        {
            foreach (var plugin in PluginsManager.Instance.Plugins.Where(plugin => plugin.Root != null && RaisePresenterFilter(plugin.Root)))
            {
                yield return plugin.Root;
            }

            if (RaisePresenterFilter(DrivesPresenter))
            {
                yield return DrivesPresenter;
            }

            if (RaisePresenterFilter(NetworkGroupsPresenter))
            {
                yield return NetworkGroupsPresenter;
            }
        }

        public event Predicate<Presenter> PresenterFilter;

        /// <summary>
        /// With no subscribers every presenter is shown. With several subscribers the multicast
        /// call returns only the last handler's result.
        /// </summary>
        protected virtual bool RaisePresenterFilter(Presenter presenter)
        {
            return PresenterFilter == null || PresenterFilter(presenter);
        }
    }
}
