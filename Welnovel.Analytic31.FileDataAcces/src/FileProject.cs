/*
 * Wraps a folder-based chromatogram project as an IProjectProvider. The constructor or Open builds
 * a Project through ProjectManager, and InternalCreateProject then wires up the favorites, the
 * method-collection notifications, the chromatogram counter and the standard samples before
 * raising Opened. Names move between provider strings, plain file paths and short names through
 * FileDataUtils, and most public members convert on the way in or out. Chromatogram numbers come
 * from a per-project record.ini guarded by a file mutex, so separate processes draw from one
 * counter. With an empty provider string the object stays fake and has no project, and members
 * that check for a missing project return null, 0 or false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.Helpers;

namespace Welnovel.Analytic31.FileDataAcces
{
	public class FileProject : IProjectProvider, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Favorites held in plain file-path form, because AddToFavorites and RemoveFromFavorites
		/// pass items through ConvertToNormal; its Changed event re-runs UpdateMethods.
		/// </summary>
		private Methods _favoriteMethods;
		private const string DefaultStoreName = "AutoCreatedRecordProject";
		private const string RecordInfoFileName = "record.ini";
		private const string SectionRecord = "Record";
		private const string KeyNumber = "Number";
		private Project _project;
		private const string CMethods = "Methods";
		/// <summary>
		/// Next chromatogram number to hand out; reset to the chromatogram count plus one on each
		/// open, and raised to the record.ini value in GetNewChromatogramNumber.
		/// </summary>
		private int _number = 1;
		private MethodOrder _methodOrder = MethodOrder.ByName;
		/// <summary>
		/// Provider strings of the files in the .standarts folder; Standarts returns this same
		/// list, so changes made through it land here.
		/// </summary>
		private readonly List<string> _standarts = new List<string>();

		/// <summary>
		/// Exceptions are logged and swallowed, so a failed open leaves the object without raising
		/// Opened.
		/// </summary>
		public FileProject(string providerString)
		{
			try
			{
				// An empty provider string gives a fake provider with no project, and Refresh
				// returns early for it.
				if (string.IsNullOrEmpty(providerString))
				{
					IsFake = true;
					return;
				}
				InternalCreateProject(string.IsNullOrEmpty(providerString) ? Path.Combine(Analytic3DataPath.Projects, DefaultStoreName) : FileDataUtils.GetFileNameFromProviderInfo(providerString), null, null);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		/// <summary>
		/// The project must exist before UpdateMethods runs, because relative favorite names are
		/// resolved inside it; name and param are only forwarded to Opened.
		/// </summary>
		private void InternalCreateProject(string path, string name, object param)
		{
			_project = ProjectManager.CreateProject(path);
			INotifyCollectionChanged notifyCollectionChanged = _project.Methods as INotifyCollectionChanged;
			_favoriteMethods = new Methods(MethodsType.Favorites);
			_favoriteMethods.Changed += UpdateMethods;
			// Populates FavoriteMethods at once instead of waiting for the first Changed event.
			UpdateMethods();
			if (notifyCollectionChanged != null)
			{
				// Removing the handler before adding it keeps one subscription even if the same
				// collection instance is wired again.
				notifyCollectionChanged.CollectionChanged -= ColChangedCollectionChanged;
				notifyCollectionChanged.CollectionChanged += ColChangedCollectionChanged;
			}
			// For example, a project holding 5 chromatograms starts numbering at 6.
			_number = _project.Chromatograms.Count + 1;
			// The default auto-created project's folder is marked hidden, under impersonation.
			if (_project.Name == "AutoCreatedRecordProject")
			{
				using (SecureUser.TryImpersonate())
				{
					new DirectoryInfo(_project.Path).Attributes |= FileAttributes.Hidden;
				}
			}
			// IsFake is cleared only once the project exists, and standards are loaded before
			// Opened so that handlers see them.
			IsFake = false;
			LoadStandarts();
			CallOpened(name, param, false);
		}

		/// <summary>
		/// Any change to the project's method collection is reported as a change of Methods.
		/// </summary>
		private void ColChangedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("Methods");
		}

		public bool IsFake { get; private set; }

		public string Name
		{
			get
			{
				if (_project == null)
				{
					return null;
				}
				return _project.Name;
			}
		}

		public string ProjectPath
		{
			get
			{
				if (_project == null)
				{
					return null;
				}
				return _project.Path;
			}
		}

		public string MethodsPath
		{
			get
			{
				if (_project == null)
				{
					return null;
				}
				return _project.PathMethods;
			}
		}

		public string ChromatogramsPath
		{
			get
			{
				if (_project == null)
				{
					return null;
				}
				return _project.PathChromatograms;
			}
		}

		public IEnumerable<string> FavoriteMethods { get; private set; }

		public event Action FavoriteMethodsChanged;

		/// <summary>
		/// Rebuilds FavoriteMethods as provider strings sorted by short name; null Items gives an
		/// empty sequence, and FavoriteMethodsChanged fires in both cases.
		/// </summary>
		private void UpdateMethods()
		{
			ICollection<string> items = _favoriteMethods.Items;
			if (items != null)
			{
				// Sorting uses the file name without extension, so a favorite stored as "a.mthx"
				// comes before "b.mthx".
				List<string> list = items.Select(name => ConvertToDataProviderString(name, true)).OrderBy(a => GetShortName(a)).ToList();
				IEnumerable<string> favoriteMethods = list;
				FavoriteMethods = favoriteMethods;
			}
			else
			{
				FavoriteMethods = Enumerable.Empty<string>();
			}
			Action favoriteMethodsChanged = FavoriteMethodsChanged;
			if (favoriteMethodsChanged != null)
			{
				favoriteMethodsChanged.Invoke();
			}
		}

		public void AddToFavorites(string item)
		{
			_favoriteMethods.Add(ConvertToNormal(item));
		}

		public void RemoveFromFavorites(string item)
		{
			_favoriteMethods.Remove(ConvertToNormal(item));
		}

		/// <summary>
		/// Provider string of the project folder; Refresh and ConvertToNavigationString compare
		/// names against it.
		/// </summary>
		public string Id
		{
			get
			{
				if (_project == null)
				{
					return null;
				}
				return FileDataUtils.GetProviderString(_project.Path);
			}
		}

		public bool IsMethod(string name)
		{
			return FileDataUtils.IsMethod(name);
		}

		public bool CheckCache(ChromatogramPackage chromatogramPackage, Func<bool> cancel)
		{
			return FileDataProvider.CheckCache(chromatogramPackage, cancel);
		}

		public void Refresh()
		{
			if (string.IsNullOrEmpty(Id) || IsFake)
			{
				return;
			}
			_project.UpdateFiles();
		}

		/// <summary>
		/// Takes the provider string of any file, finds the folder of the project holding it, and
		/// returns that project's short name.
		/// </summary>
		public string GetProjectName(string name)
		{
			return ProjectManager.GetShortProjectName(ProjectManager.GetProjectPath(FileDataUtils.GetFileNameFromProviderInfo(name)));
		}

		/// <summary>
		/// Opening a project creates its folder when it is missing.
		/// </summary>
		public bool Create(string name)
		{
			return Open(name, null);
		}

		/// <summary>
		/// The name is normalized to a provider string first, so both plain paths and provider
		/// strings are accepted.
		/// </summary>
		public bool Open(string name, object param)
		{
			bool result;
			try
			{
				name = FileDataUtils.GetProviderString(name);
				string path = FileDataUtils.GetFileNameFromProviderInfo(name);
				if (_project != null)
				{
					// Reopening the current project reloads nothing: Opened is raised with isSame
					// true and the method returns false.
					if (_project.IsSameProject(path))
					{
						CallOpened(name, param, true);
						return false;
					}
					// The old project is disposed before the new one is built; if building fails,
					// the catch marks the provider fake and _project stays null.
					_project.Dispose();
					_project = null;
				}
				InternalCreateProject(path, name, param);
				result = true;
			}
			catch (Exception ex)
			{
				IsFake = true;
				StaticLog.Log(ex, false);
				result = false;
			}
			return result;
		}

		public bool IsSameProject(string chromatogramId)
		{
			if (_project == null)
			{
				return false;
			}
			string path = FileDataUtils.GetFileNameFromProviderInfo(FileDataUtils.GetProviderString(chromatogramId));
			return _project.IsSameProject(path);
		}

		/// <summary>
		/// Opens the project of another provider by resolving its full project name.
		/// </summary>
		public bool Open(IProjectProvider projectProvider, object param)
		{
			return Open(FileDataUtils.GetProviderString(Project.GetFullProjectName(projectProvider.Name)), param);
		}

		public int LastNumber
		{
			get
			{
				return _number;
			}
		}

		/// <summary>
		/// Returns the current number and advances it, keeping record.ini one ahead so other
		/// processes on the same project continue from there.
		/// </summary>
		public int GetNewChromatogramNumber()
		{
			if (_project == null)
			{
				return 0;
			}
			string text;
			Mutex mutex;
			try
			{
				text = GetRecordInfoFileName();
				mutex = CommonClasses.Utils.CreateFileMutex(text, false);
				// If the file mutex is not acquired within one second, the local counter is used
				// and the file is left alone.
				if (!mutex.WaitOne(1000))
				{
					return _number++;
				}
				try
				{
					IniFile iniFile = new IniFile();
					if (File.Exists(text))
					{
						iniFile.Load(text);
						// Takes the larger of the file value and the local one; with 12 in the
						// file and 6 locally, 12 is returned, 13 is written and _number becomes
						// 13.
						_number = Math.Max(iniFile.GetInt("Record", "Number", _number), _number);
					}
					iniFile.SetInt("Record", "Number", _number + 1);
					iniFile.Save(text);
				}
				catch (Exception ex)
				{
					// File errors are logged and the local counter still supplies the number.
					StaticLog.Log(ex, false);
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
			catch (Exception ex2)
			{
				StaticLog.Log(ex2, false);
			}
			return _number++;
		}

		private string GetRecordInfoFileName()
		{
			return Path.Combine(GetConfigDirectory(Name), "record.ini");
		}

		/// <summary>
		/// A null projectName falls back to the current project's name; errors are logged and null
		/// is returned.
		/// </summary>
		public string GetConfigDirectory(string projectName)
		{
			try
			{
				return ProjectManager.GetConfigDirectory(projectName ?? Name);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
				return null;
			}
		}

		public string GetConfigFileName(string projectName)
		{
			// Returns null for a rooted path that ProjectManager does not recognize as a project;
			// otherwise the result is settings.xml inside the config directory.
			if (Path.IsPathRooted(projectName) && !ProjectManager.IsTrueProject(projectName))
			{
				return null;
			}
			return Path.Combine(GetConfigDirectory(projectName), "settings.xml");
		}

		public void RemoveStandartSample(string standartSample)
		{
			try
			{
				if (string.IsNullOrEmpty(standartSample))
				{
					return;
				}
				using (SecureUser.TryImpersonate())
				{
					// The file is deleted before the list entry is removed, so if deletion throws,
					// the entry stays listed.
					File.Delete(FileDataUtils.GetFileNameFromProviderInfo(standartSample));
				}
				Standarts.Remove(standartSample);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		public void AddStandartSample(ChromatogramPackage package, string standartSample)
		{
			try
			{
				// The name is made valid for the file system; if nothing is left, nothing is
				// saved.
				string text = CommonClasses.Utils.MakeFileNameValid(standartSample);
				if (string.IsNullOrEmpty(text))
				{
					return;
				}
				string standartsPath = StandartsPath;
				using (SecureUser.TryImpersonate())
				{
					if (!Directory.Exists(standartsPath))
					{
						FileSystem.CreateHiddenDirectory(standartsPath);
					}
					// Save returns the stored identifier, which is added to the list only once.
					string item = FileDataUtils.Save(package, Path.Combine(StandartsPath, text), DataFormat.Auto, false, false);
					if (!Standarts.Contains(item))
					{
						Standarts.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		public string GetChromatogramsDataProviderString()
		{
			if (_project == null)
			{
				return null;
			}
			return _project.PathChromatograms;
		}

		public string CreateMethodDataProviderString(string methodName)
		{
			if (_project == null)
			{
				return null;
			}
			// Methods carry the .mthx extension, so "Gas" becomes the provider string of
			// PathMethods\Gas.mthx.
			return FileDataUtils.GetProviderString(Path.ChangeExtension(Path.Combine(_project.PathMethods, methodName), ".mthx"));
		}

		/// <summary>
		/// For example, the provider string of "...\Run 3.chrx" gives "Run 3"; null or empty gives
		/// an empty string.
		/// </summary>
		public string GetShortName(string obj)
		{
			if (!string.IsNullOrEmpty(obj))
			{
				return Path.GetFileNameWithoutExtension(FileDataUtils.GetFileNameFromProviderInfo(obj));
			}
			return string.Empty;
		}

		public string ConvertToNavigationString(string name)
		{
			// The project's own id maps to its last chromatogram, or to null when there is none;
			// other names containing a backslash are cut down to their file name.
			if (Id == name)
			{
				if (!Chromatograms.Any())
				{
					return null;
				}
				return Chromatograms.Last();
			}
			else
			{
				if (string.IsNullOrEmpty(name))
				{
					return name;
				}
				if (name.Contains("\\"))
				{
					return Path.GetFileName(name);
				}
				return name;
			}
		}

		/// <summary>
		/// Resolution order: an existing provider string is returned as is, then an existing rooted
		/// file is wrapped, and anything else is resolved inside the project as a method or a
		/// chromatogram name.
		/// </summary>
		public string ConvertToDataProviderString(string name, bool isMethod)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (FileDataUtils.IsFileProviderString(name))
			{
				return name;
			}
			if (Path.IsPathRooted(name) && File.Exists(name))
			{
				return FileDataUtils.GetProviderString(name);
			}
			if (_project == null)
			{
				return null;
			}
			return FileDataUtils.GetProviderString(isMethod ? _project.GetFullMethodName(name) : _project.GetFullChromatogramName(name));
		}

		public string CorrectDataProviderString(string name)
		{
			if (string.IsNullOrEmpty(name) || _project == null)
			{
				return null;
			}
			// Unlike ConvertToDataProviderString, this always resolves inside the project after
			// removing the prefix, choosing the methods or chromatograms folder through IsMethod.
			return FileDataUtils.GetProviderString(IsMethod(name) ? _project.GetFullMethodName(CommonClasses.Utils.UnPrefix(name)) : _project.GetFullChromatogramName(CommonClasses.Utils.UnPrefix(name)));
		}

		public bool CheckExists(string name)
		{
			return !string.IsNullOrEmpty(name) && File.Exists(CommonClasses.Utils.UnPrefix(name));
		}

		public string ConvertToNormal(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			return FileDataUtils.GetFileNameFromProviderInfo(name);
		}

		public IList<string> Chromatograms
		{
			get
			{
				return _project.Chromatograms;
			}
		}

		public MethodOrder MethodOrder
		{
			get
			{
				return _methodOrder;
			}
			set
			{
				// An unchanged value raises nothing; otherwise Methods is notified as well,
				// because its order depends on this value.
				if (value.Equals(_methodOrder))
				{
					return;
				}
				_methodOrder = value;
				OnPropertyChanged("MethodOrder");
				OnPropertyChanged("Methods");
			}
		}

		/// <summary>
		/// Builds a new list on each read; the date orders put the newest first, and files whose
		/// dates cannot be read get default(DateTime), which sorts them last.
		/// </summary>
		public IList<string> Methods
		{
			get
			{
				switch (MethodOrder)
				{
					case MethodOrder.ByName:
						return _project.Methods.OrderBy((string fileName) => fileName).ToList();
					case MethodOrder.ByWriteDate:
						return _project.Methods.OrderByDescending(delegate(string fileName)
						{
							try
							{
								FileInfo fileInfo = new FileInfo(Path.Combine(_project.PathMethods, fileName));
								return fileInfo.LastWriteTime;
							}
							catch (Exception)
							{
								return default(DateTime);
							}
						}).ToList();
					case MethodOrder.ByCreateDate:
						return _project.Methods.OrderByDescending(delegate(string fileName)
						{
							try
							{
								FileInfo fileInfo = new FileInfo(Path.Combine(_project.PathMethods, fileName));
								return fileInfo.CreationTime;
							}
							catch (Exception)
							{
								return default(DateTime);
							}
						}).ToList();
					default:
						return _project.Methods.ToList();
				}
			}
		}

		internal string StandartsPath
		{
			get
			{
				return Path.Combine(_project.Path, ".standarts");
			}
		}

		/// <summary>
		/// The list is cleared first so that a reopen does not keep the previous project's entries;
		/// a missing folder leaves it empty.
		/// </summary>
		private void LoadStandarts()
		{
			try
			{
				_standarts.Clear();
				string standartsPath = StandartsPath;
				if (!Directory.Exists(standartsPath))
				{
					return;
				}
				foreach (string name in Directory.EnumerateFiles(standartsPath))
				{
					_standarts.Add(FileDataUtils.GetProviderString(name));
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		public IList<string> Standarts
		{
			get
			{
				return _standarts;
			}
		}

		public string ShowProjectDialog(object owner)
		{
			// A function set through OverrideShowProjectDialog replaces the built-in dialog, and
			// its result is converted without an empty check, while cancelling the built-in dialog
			// gives null.
			Func<object, string> overrideProjectDialog = OverrideProjectDialog;
			if (overrideProjectDialog != null)
			{
				return FileDataUtils.GetProviderString(overrideProjectDialog(owner));
			}
			string text = ProjectManager.ShowSelectProjectDialog(owner, ProjectPath);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return FileDataUtils.GetProviderString(text);
		}

		public void OverrideShowProjectDialog(Func<object, string> func)
		{
			OverrideProjectDialog = func;
		}

		public event OpenedDelegate Opened;

		/// <summary>
		/// Property notifications for the project's identity go out first, then Opened reports the
		/// open with the OriginalFoldersAndFiles storage type.
		/// </summary>
		private void CallOpened(string name, object param, bool isSame)
		{
			OnPropertyChanged("Name");
			OnPropertyChanged("Id");
			OnPropertyChanged("MethodsPath");
			OnPropertyChanged("ProjectPath");
			OnPropertyChanged("IsFake");
			OpenedDelegate opened = Opened;
			if (opened != null)
			{
				opened(this, new ProjectOpenedEventArgs(name, Id, ProjectStorageType.OriginalFoldersAndFiles, param, isSame));
			}
		}

		public void Dispose()
		{
			// A second call does nothing, because _project is cleared.
			if (_project != null)
			{
				_project.Dispose();
			}
			_project = null;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected Func<object, string> OverrideProjectDialog { get; private set; }
	}
}
