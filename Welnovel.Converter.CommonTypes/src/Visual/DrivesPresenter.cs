/*
 * Lists the computer's drives as one root node of the folder tree and keeps that list current. A
 * single lazily created instance owns two WMI watchers that report logical disks appearing or
 * disappearing. Each report restarts a one-shot timer, and when the timer fires the cached
 * children are dropped and a Reset is raised on the GUI dispatcher. The watchers are stopped and
 * disposed on application exit or on finalization.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using Welnovel.Converter.CommonTypes.Properties;
using System.IO;
using System.Management;
using System.Threading;

using System.Collections.Specialized;
using System.Windows.Threading;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class DrivesPresenter : CollectionPresenter
	{
		private Timer _refreshTimer;
		private ManagementEventWatcher _addFlashWatcher;
		private ManagementEventWatcher _deleteFlashWatcher;
		private static DrivesPresenter _instance;
		private DrivesPresenter()
		{
			// Created with no due time, so the timer stays idle until WatcherEventArrived arms it.
			_refreshTimer = new Timer(state => Refresh());
			if (Application.Current != null)
			{
				Application.Current.Exit += AppExit;
			}
			SetupFlashEvent();
		}
		public static DrivesPresenter Instance
		{
			get { return _instance ?? (_instance = new DrivesPresenter()); }
		}

		~DrivesPresenter()
		{
			AppExit(null, null);
		}

		private void AppExit(object sender, ExitEventArgs e)
		{
			if(_addFlashWatcher != null)
			{
				try
				{
					_addFlashWatcher.EventArrived -= WatcherEventArrived;
					_addFlashWatcher.Stop();
					_addFlashWatcher.Dispose();
				}
				catch
				{
				}
			}
			if (_deleteFlashWatcher != null)
			{
				try
				{
					_deleteFlashWatcher.EventArrived -= WatcherEventArrived;
					_deleteFlashWatcher.Stop();
					_deleteFlashWatcher.Dispose();
				}
				catch
				{
				}
			}
		}
		private void SetupFlashEvent()
		{
			try
			{
				// WITHIN 1 makes WMI poll for logical disk changes every second; any failure here
				// is swallowed, leaving the list without automatic refresh.
				WqlEventQuery insertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 1 WHERE TargetInstance ISA \"Win32_LogicalDisk\"");
                _addFlashWatcher= new ManagementEventWatcher(insertQuery);
                _addFlashWatcher.EventArrived += WatcherEventArrived;
                _addFlashWatcher.Start();
                // build query that looks for volume removal and monitors events
                WqlEventQuery removeQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 1 WHERE TargetInstance ISA \"Win32_LogicalDisk\"");
				_deleteFlashWatcher = new ManagementEventWatcher(removeQuery);
                _deleteFlashWatcher.EventArrived += WatcherEventArrived;
                _deleteFlashWatcher.Start();
            }
			catch
			{
			}
		}
		private void WatcherEventArrived(object sender, System.Management.EventArrivedEventArgs e)
		{
			try
			{
				// Restarts a single 2000 ms countdown with no period, so a burst of insert or
				// remove events gives one refresh two seconds after the last event.
				_refreshTimer.Change(2000, 0);
			}
			catch
			{

			}
		}

		private void Refresh()
		{
			// The timer fires on a thread-pool thread, so the cache reset and notification are
			// sent to the GUI dispatcher.
			Helpers.GuiDispatcher.Invoke(() =>
			{
				ResetCache();
				ChangeCollection(NotifyCollectionChangedAction.Reset);
			});
		}

		override public string Path
		{
			// PresenterToEnabledConverter treats this fixed value as always enabled.
			get { return "MyComputer"; }
			set { throw new NotImplementedException(); }
		}

		protected override void SetName(string value)
		{
			throw new NotImplementedException();
		}

		protected override string GetName()
		{
			return Resources.MyComputer;
		}

		protected override BitmapImage GetImage()
		{
			return IconToBitmapImage(ControlsResources.networkcomputer);
		}

		protected override IEnumerable<Presenter> GetPresenters()
		{
			// Drives whose root directory does not exist, such as a drive with no media, are left
			// out.
			return
				DriveInfo.GetDrives().Where(drive => new DirectoryInfo(drive.Name).Exists).
					Select(drive => new DrivePresenter(drive.Name));
		}
	}
}
