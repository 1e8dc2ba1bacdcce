/*
 * Wraps a reference package for the dialog, tracking its name, its unsaved-change flag, its
 * signature state and the tabs that show its data. Events from a ChangeTracker over the package,
 * and changes to Name, go through OnChanged, which sets IsChanged and forwards the Changed event.
 * Package TableNames notifications keep the tab list in step with the package's tables. DataTabs
 * is built lazily and cached until ResetTabs clears it. Saving and signing go through a
 * ReferenceManager for the given folder, and a signed reference is saved under a new copy name
 * instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Welnovel.Reference.Dialog.Properties;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog.Helpers
{
	internal class ReferenceWrapper : INotifyPropertyChanged
	{
		/// <summary>
		/// Placeholder name that the Name setter refuses to store, so the previous name is kept.
		/// </summary>
		internal static string NewReferenceItem = Welnovel.Reference.Dialog.Properties.Resources.ReferenceWrapper_NewReferenceItem;
		private readonly Func<bool> _referenceVerifier;
		private IEnumerable<TabData> _dataTabs;
		private readonly ChangeTracker _changeTracker;
		private string _name;
		private bool _isChanged;
		private readonly ReferenceManager _referenceManager;
		private readonly List<string> _tableOrder;

		public ReferenceWrapper(string name, ReferencePackage package, string folder = null, Func<bool> referenceVerifier = null, List<string> tableOrder = null)
		{
			_referenceVerifier = referenceVerifier;
			_referenceManager = new ReferenceManager(folder);
			Name = name;
			Package = package;
			Package.PropertyChanged -= PackagePropertyChanged;
			Package.PropertyChanged += PackagePropertyChanged;
			_changeTracker = new ChangeTracker(Package, null, 50);
			_changeTracker.Changed += TrackerChanged;
			// Setting Name above already called OnChanged; this clears the flag for the freshly
			// wrapped package.
			IsChanged = false;
			_tableOrder = tableOrder ?? new List<string>();
		}

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void PackagePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "TableNames")
			{
				// The tab list holds one components tab plus one tab per table, so with three
				// tables four tabs are expected; any other count means tables were added or
				// removed, and the tabs are rebuilt.
				if (DataTabs.Count() - 1 != Package.TableNames.Count())
				{
					ResetTabs();
					return;
				}
				foreach (var dataTab in DataTabs.Where(dt => dt is ExTableTabData))
				{
					// A table tab with an empty name has its table removed from the package.
					if (string.IsNullOrEmpty(dataTab.Name))
					{
						Package.RemoveTable(dataTab.Name);
					}
					else
					{
						var package = Package.GetTable(dataTab.Name);
						// A named tab with no table in the package forces a rebuild, and the loop
						// stops because the old list is discarded.
						if (package == null)
						{
							ResetTabs();
							break;
						}
						// Points the tab at the package's current table object.
						if (dataTab.Data != package)
						{
							dataTab.Data = package;
						}
					}
				}
			}
		}

		private void TrackerChanged(object sender, EventArgs args)
		{
			// When an Extra's Value changes, each component whose Extras collection holds that
			// exact instance raises "Item[]" on the collection so indexer bindings refresh; every
			// tracked change is then forwarded to OnChanged.
			var extra = sender as Extra;
			if (extra != null)
			{
				var eventArgs = args as PropertyChangedEventArgs;
				if (eventArgs != null && eventArgs.PropertyName == "Value")
				{
					foreach (var extras in Package.Components.SelectMany(component => component.Extras, (component, ex) => new { component, ex }).Where(b => ReferenceEquals(b.ex, extra)).Select(b => b.component.Extras))
					{
						extras.RaisePropertyChanged("Item[]");
					}
				}
			}
			OnChanged(sender, args);
		}

		public bool IsChanged
		{
			get { return _isChanged; }
			set { _isChanged = value; PropertyChanged.Raise(this, () => IsChanged); }
		}

		public string Name
		{
			get { return _name; }
			// Notifications fire and the wrapper is marked changed even when the placeholder value
			// is rejected.
			set { if (value != NewReferenceItem) { _name = value; } PropertyChanged.Raise(this, () => Name); OnChanged(this, new PropertyChangedEventArgs("Name")); }
		}

		public string FileName
		{
			get { return _referenceManager.ReferenceNameToFullPath(Name); }
		}

		public ReferencePackage Package { get; private set; }

		public List<string> TableOrder
		{
			get { return _tableOrder; }
		}

		public IEnumerable<TabData> DataTabs
		{
			get
			{
				if (_dataTabs == null)
				{
					// Tab order is components first, then tables from the order list, then the
					// remaining tables. For order [B, X] and tables [A, B] this gives Components,
					// B, A; X is skipped because the package has no such table.
					var tabs = new List<TabData>
					           	{
					           		new ComponentsTabData
					           			{
					           				Name = Resources.ReferenceWrapper_Components,
					           				Data = Package.Components,
					           				Package = Package
					           			}
					           	};
					foreach (var tableName in _tableOrder)
					{
						if (Package.TableNames.FirstOrDefault(t => t == tableName) != null)
						{
							tabs.Add(new ExTableTabData
							         	{
							         		Name = tableName,
							         		Data = Package.GetTable(tableName),
							         		Package = Package
							         	});
						}
					}
					// Matching is by name, so a table named like an existing tab, the components
					// tab included, gets no tab of its own.
					tabs.AddRange(Package.TableNames.Where(t => !tabs.Any(tab => tab.Name == t)).Select(tableName => new ExTableTabData
					                                                                                                    	{
					                                                                                                    		Name = tableName,
					                                                                                                    		Data = Package.GetTable(tableName),
																																Package = Package
					                                                                                                    	}));
					_dataTabs = tabs;
				}
				return _dataTabs;
			}
		}

		public void ResetTabs()
		{
			_dataTabs = null;
			PropertyChanged.Raise(this, () => DataTabs);
		}

		/// <summary>
		/// For an unsigned reference, saves to Name's path and returns the bare Name. For a signed
		/// one, saves to a copy and returns that copy's full path.
		/// </summary>
		public string Serialize()
		{
			var name = Name;
			if (IsSigned)
			{
				var newName = Name + Resources.ReferenceWrapper_Copy;
				var index = 1;
				// Invalid characters are stripped from the first copy name; while that name is
				// taken, names built from the copy-index format are tried, counting up from 1.
				newName = CorrectFileName(newName);
				while (_referenceManager.ReferenceNames.Contains(newName))
				{
					newName = Name + string.Format(Resources.ReferenceWrapper_CopyIndex, index);
					index++;
				}
                MessageBox.Show(string.Format(Resources.ReferenceWrapper_SaveReferenceAS, newName, Name), Resources.ReferenceWrapper_SaveReferenceCopy, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                newName = _referenceManager.ReferenceNameToFullPath(newName);
				Package.Serialize(newName);
				name = newName;
			}
			else
			{
				Package.Serialize(_referenceManager.ReferenceNameToFullPath(Name));
			}
			IsChanged = false;
			PropertyChanged.Raise(this, () => IsSigned);
			return name;
		}

		public static string CorrectFileName(string fileName)
		{
			var invalidChars = Path.GetInvalidFileNameChars();
			// Removes every occurrence of each invalid file-name character in turn, so "a/b"
			// becomes "ab".
			return invalidChars.Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
		}

		public string Serialize(string fileName)
		{
			// An existing file at the target is loaded and checked; if it verifies as signed, the
			// user is warned, nothing is written, IsChanged stays as it was, and the path is still
			// returned.
			if (File.Exists(fileName))
			{
				var name = _referenceManager.FullPathToReferenceName(fileName);
				var wrapper = new ReferenceWrapper(name, _referenceManager.GetReference(fileName), null, () => _referenceManager.VerifyReference(name));
				if (wrapper.IsSigned)
				{
					MessageBox.Show(string.Format(Resources.ReferenceWrapper_IsSigned_CanNotSave, fileName));
					return fileName;
				}
			}
			Package.Serialize(fileName);
			IsChanged = false;
			return fileName;
		}

		public bool IsSigned
		{
			get
			{
				// Uses the injected verifier if one was given; any exception during verification
				// counts as unsigned.
				try
				{
					return _referenceVerifier == null ? _referenceManager.VerifyReference(Name) : _referenceVerifier();
				}
				catch
				{
					return false;
				}
			}
		}

		public void Sign(X509Certificate certificate)
		{
			// The package is saved before the file for Name is signed.
			Serialize();
			_referenceManager.SignReference(Name, certificate);
			PropertyChanged.Raise(this, () => IsSigned);
		}

		public event EventHandler Changed;

		protected virtual void OnChanged(object sender, EventArgs e)
		{
			// Every change marks the wrapper unsaved before subscribers hear of it; copying the
			// delegate to a local keeps an unsubscribe between the check and the call from making
			// it null.
			IsChanged = true;
			var changed = Changed;
			if (changed != null)
			{
				changed(sender, e);
			}
		}
	}
}
