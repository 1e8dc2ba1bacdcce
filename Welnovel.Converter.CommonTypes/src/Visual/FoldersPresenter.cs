/*
 * Presents one directory as a tree node. Its children are its subfolders and, unless the node is
 * limited to folders, the files that match the plugins' extensions. GetPresenters builds the
 * children only once the node is expanded; before that it returns a single placeholder child. A
 * FileSystemWatcher on the directory keeps the cached children in step with creations, deletions
 * and renames. The folders-only flag is copied to every child folder.
 */
using System;
using System.Management;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using Welnovel.Converter.CommonTypes.Properties;
using System.IO;
using System.Threading;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Converter.CommonTypes.CommonPlugins;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class FoldersPresenter : CollectionPresenter
	{
		private readonly FileSystemWatcher _fileWatcher;
		private readonly DirectoryInfo _dirInfo;
		private Filter[] _fileFilter;
		private bool _isFoldersOnly;

		private bool _isSelected = false;
		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; ChangeProperty("IsSelected"); }
		}


		/// <summary>
		/// If the path cannot be opened or watched, the error is logged and the node has no
		/// watcher; _dirInfo stays null if the path itself is rejected.
		/// </summary>
		public FoldersPresenter(string path)
		{
			try
			{
				_dirInfo = new DirectoryInfo(path);
				_fileWatcher = new FileSystemWatcher(path);
				_fileWatcher.Created += DirChanged;
				_fileWatcher.Deleted += DirChanged;
				_fileWatcher.Renamed += DirChanged;
				_fileWatcher.EnableRaisingEvents = true;
			}
			catch (Exception exc)
			{
				EventsLogger.Error(this, exc, "{C8C6125F-2E47-4374-977C-CBEAE38F6030}");
			}
		}

		/// <summary>
		/// Runs on the watcher's thread, not the GUI thread; every exception, including one for an
		/// unexpected change type, is logged, not thrown.
		/// </summary>
		private void DirChanged(object sender, FileSystemEventArgs e)
		{
			try
			{
				switch (e.ChangeType)
				{
					case WatcherChangeTypes.Created:
						if (Directory.Exists(e.FullPath))
						{
							var dir = new FoldersPresenter(e.FullPath) {IsFoldersOnly = this.IsFoldersOnly};
							Cache.Add(dir);
							ChangeCollectionNewItem(dir);
						}
						else
						{
							// A new file is shown only if its extension equals some filter pattern
							// with the asterisks removed: C:\d\a.txt has extension .txt, which
							// matches *.txt.
							if(IsFoldersOnly || FileFilter.All(ff => System.IO.Path.GetExtension(e.FullPath) != ff.Pattern.Replace("*", ""))) return;
							var file = new FilePresenter(e.FullPath);
							Cache.Add(file);
							ChangeCollectionNewItem(file);
						}
						break;
					case WatcherChangeTypes.Deleted:
						var p = Cache.FirstOrDefault(pp => pp.Path == e.FullPath);
						if (p == null) return;
						// The index is read before removal, so the notification reports the
						// position the item held.
						var index = Cache.IndexOf(p);
						Cache.Remove(p);
						ChangeCollectionDeleteItem(p, index);
						break;
					case WatcherChangeTypes.Renamed:
						// A rename removes the entry under the old path, then is handled as the
						// creation of the new path.
						var old = Cache.FirstOrDefault(pp => pp.Path == ((RenamedEventArgs)e).OldFullPath);
						if (old != null)
						{
							var oldIndex = Cache.IndexOf(old);
							Cache.Remove(old);
							ChangeCollectionDeleteItem(old, oldIndex);
						}
						goto case WatcherChangeTypes.Created;
					case WatcherChangeTypes.Changed:
					case WatcherChangeTypes.All:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			catch (Exception exc)
			{
				EventsLogger.Error(this, exc, "{5D8BB6F5-3D27-4745-A781-D798F0CFE9C0}");
			}
		}

		override public string Path
		{
			get
			{
				if (_dirInfo == null)
				{
					return "";
				}
				else
				{
					return _dirInfo.FullName;
				}
			}
			set
			{
				;
			}
		}

		private Timer _refreshTimer;

		private void Refresh()
		{
			Helpers.GuiDispatcher.Invoke(() =>
			{
				ResetCache();
				ChangeCollection(NotifyCollectionChangedAction.Reset);
			});
		}

		protected override IEnumerable<Presenter> GetPresenters()
		{
			// Until the node is expanded, a single "*" placeholder stands in for the children, so
			// the node has a child without the directory being read.
			if (IsExpanded)
			{
				DirectoryInfo[] dirs = _dirInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
				foreach (DirectoryInfo dir in dirs)
				{
					// Hidden, system and encrypted folders are skipped; for files only the hidden
					// flag is checked.
					if (dir.Attributes.HasFlag(FileAttributes.Hidden) || dir.Attributes.HasFlag(FileAttributes.System) || dir.Attributes.HasFlag(FileAttributes.Encrypted)) continue;
					yield return new FoldersPresenter(dir.FullName) { IsFoldersOnly = IsFoldersOnly };
				}
				if (!IsFoldersOnly)
				{
					
					foreach (var ft in FileFilter)
					{
						var files = _dirInfo.GetFiles(ft.Pattern);
						foreach (FileInfo file in files)
						{
							if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) continue;
							yield return new FilePresenter(file.FullName);
						}
					}
				}


			}
			else
			{
				yield return new FilePresenter("*");
			}
		} //метод список зполняет

		protected override void SetName(string value)
		{
			throw new NotImplementedException();
		}

		protected override string GetName()
		{
			return _dirInfo.Name;
		}

		protected override BitmapImage GetImage()
		{
			return IconToBitmapImage(ControlsResources.folder);

		}

		public BitmapImage OpenedImage
		{
			get
			{
				return IconToBitmapImage(ControlsResources.openedFolder);
			}
		}

		public Filter[] FileFilter
		{
			get
			{
				if (_fileFilter == null)
				{
					// Built once on first use from the first extension of each plugin, in plugin
					// order: three plugins give three filters.
					_fileFilter = new Filter[PluginsManager.Instance.Plugins.Count()];
					for (var i = 0; i < PluginsManager.Instance.Plugins.Count(); i++)
					{
						_fileFilter[i] = new Filter() { Pattern = PluginsManager.Instance.Plugins[i].Extension[0] };
					}
				}
				return _fileFilter;
			}
			set
			{
				_fileFilter = value;
				// Raises Reset without calling ResetCache, unlike the IsFoldersOnly setter.
				ChangeCollection(NotifyCollectionChangedAction.Reset);
			}
		}

		public bool IsFoldersOnly
		{
			get { return _isFoldersOnly; }
			set
			{
				_isFoldersOnly = value;
				ResetCache();
				ChangeCollection(NotifyCollectionChangedAction.Reset);
			}
		}

		private bool _isSelected1;
		public bool IsSelected1
		{
			get { return _isSelected1; }
			set { _isSelected1 = value; ChangeProperty("IsSelected1"); }
		}
	}
}
