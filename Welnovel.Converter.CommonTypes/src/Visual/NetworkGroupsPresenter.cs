/*
 * Network browsing node. When expanded, its background Scan lists every domain or workgroup under
 * the WinNT directory provider and each computer in it. Hosts are kept in _hosts and announced one
 * at a time as added NetworkFoldersPresenter children. While collapsed, the node offers a single
 * placeholder child.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Properties;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public class NetworkGroupsPresenter : CollectionPresenter
    {
        /// <summary>
        /// Computers found by the latest scan; cleared at the start of each scan.
        /// </summary>
        private readonly List<DirectoryEntry> _hosts = new List<DirectoryEntry>();

        protected override void Scan()
        {
            try
            {
                _hosts.Clear();
                ResetCache();
                // Invoke blocks the scan thread until the UI has handled the Reset, so views drop
                // the old hosts before new ones arrive.
                GuiDispatcher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new PresenterCollectionChanged(ChangeCollection), System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
                var entry = new DirectoryEntry("WinNT:");
                foreach (DirectoryEntry domain in entry.Children)
                {
                    DirectoryEntry domain1 = new DirectoryEntry("WinNT://" + domain.Name);
                    DirectoryEntries computers = domain1.Children;
                    // Limits the domain's children to entries of the Computer schema class.
                    computers.SchemaFilter.Add("Computer");
                    foreach (DirectoryEntry computer in computers)
                    {
                        _hosts.Add(computer);
                        // Each host is announced with its own new presenter and the cache is not
                        // touched here, so a later rebuild creates fresh presenters from _hosts.
                        GuiDispatcher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new PresenterCollectionChangedNewItem(ChangeCollectionNewItem), new NetworkFoldersPresenter(computer));
                    }
                }
            }
            catch (Exception exception)
            {
                // Enumeration errors are logged and end the scan. Hosts found before the error
                // stay listed.
                Welnovel.Converter.Logger.EventsLogger.Current.ErrorMessage(this, exception, "{E8660A4D-5064-4593-BEDC-6D1282F2470E}", false);
            }

            // Runs after both success and failure, so IsThreadWorking clears.
            base.Scan();
        }

        public override string Path
        {
            get
            {
                return "Network Group";
            }
            set
            {
            }
        }

        protected override void SetName(string value)
        {
        }

        protected override string GetName()
        {
            return Welnovel.Converter.CommonTypes.Properties.Resources.NetworkGroupsPresenter_Name;
        }

        protected override System.Windows.Media.Imaging.BitmapImage GetImage()
        {
            return IconToBitmapImage(ControlsResources.network);
        }


        /// <summary>
        /// Collapsed, the node yields one FilePresenter("*"). Expanded, it yields one presenter per
        /// host gathered so far, which can be a partial list while a scan is still running.
        /// </summary>
        protected override IEnumerable<Presenter> GetPresenters()
        {
            if (!IsExpanded)
            {
                yield return new FilePresenter("*");
            }

            if (IsExpanded)
            {
                foreach (DirectoryEntry host in _hosts)
                {
                    yield return new NetworkFoldersPresenter(host);
                }
            }
        }
    }
}
