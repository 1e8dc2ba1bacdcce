/*
 * Presents a network computer as a tree node whose children are its readable shared folders. Scan
 * clears the list and raises Reset. It then lists the host's shares and adds a FoldersPresenter
 * for each share it can read, notifying through the GUI dispatcher for each item. GetPresenters
 * returns that list once the node is expanded.
 */
using System.DirectoryServices;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Properties;
using System.Windows;
using System.Management;
using System;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class NetworkFoldersPresenter : CollectionPresenter
	{
		private readonly DirectoryEntry _host;

		public NetworkFoldersPresenter(DirectoryEntry host)
		{
			_host = host;
		}
		readonly List<FoldersPresenter> _folders = new List<FoldersPresenter>();

		protected override void Scan()
		{
            try
            {
                _folders.Clear();
                // Dispatcher.Invoke runs synchronously on the GUI thread, so the Reset is
                // delivered before any new item.
                GuiDispatcher.Dispatcher.Invoke(DispatcherPriority.Normal, new PresenterCollectionChanged(ChangeCollection),
                                            System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
                foreach (var smnSharedFolder in new GetNetShares().EnumNetShares(Name))
                {
                    // Share names that contain $, such as administrative shares like C$, are
                    // skipped.
                    if (!smnSharedFolder.shi1_netname.Contains("$"))
                    {
                        try
                        {
                            var dir = new DirectoryInfo(string.Format("\\\\{0}\\{1}", Name, smnSharedFolder.shi1_netname));
                            // Listing the files probes access, and a share that cannot be read is
                            // dropped.
                            dir.GetFiles();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        var m = new FoldersPresenter(string.Format("\\\\{0}\\{1}", Name, smnSharedFolder.shi1_netname));
                        _folders.Add(m);
                        GuiDispatcher.Dispatcher.Invoke(DispatcherPriority.Normal, new PresenterCollectionChangedNewItem(ChangeCollectionNewItem), m);
                    }
                }
            }
            catch(Exception e)
            {
                global::Welnovel.Converter.Logger.EventsLogger.Current.ErrorMessage(this, e, "{3EA95768-6525-446D-834C-0EB2BDF14DBB}", false);  
            }
			// Runs even when enumeration fails, after the error has been logged.
			base.Scan();

		}

		override public string Path
		{
			get
			{
				if (_host != null)
					return _host.Path;
				else
					return null;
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
            try
            {
                return _host.Name;
            }
            catch(Exception)
            {
                // If the entry's name cannot be read, a fixed placeholder string is shown instead.
                return "Запаролено";
            }
		}

		protected override BitmapImage GetImage()
		{
			return IconToBitmapImage(ControlsResources.networkcomputer);
		}

		protected override IEnumerable<Presenter> GetPresenters()
		{
            if(IsExpanded)
            {
                foreach (var m in _folders)
                    yield return m;
            }
            else
            {
                // While the node is collapsed, it returns the same "*" placeholder as
                // FoldersPresenter.
                yield return new FilePresenter("*");
            }
		}
	}
}
