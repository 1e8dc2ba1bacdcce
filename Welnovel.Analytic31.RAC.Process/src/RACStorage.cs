/*
 * Manages the folder of user RAC set files and the list of sources offered for choice.
 * RACDataStorage.Refresh rebuilds that list as a permanent default source followed by one source
 * per .txt file in the folder. Create writes a new file under a free name and Delete removes one,
 * while RACDataSource renames or saves its own file. File access runs inside Utils.TryImpersonate,
 * and rename and save failures are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.RAC.Process.Properties;

namespace Welnovel.Analytic31.RAC.Process
{
	public class RACDataStorage : BasePropertyChanged
	{
		private static RACDataStorage _instance;

		public static RACDataStorage Instance
		{
			get { return _instance ?? (_instance = new RACDataStorage()); }
		}

		private RACDataStorage(){}

		public const string Ext = ".txt";

		private static string _racPaths;
		/// <summary>
		/// Путь к папке где хранятся RAC
		/// </summary>
		public static string RACPaths
		{
			// Built once from SecurePluginDataRoot and the plugin ID, then cached.
			get { return _racPaths ?? (_racPaths = Path.Combine(Paths.SecurePluginDataRoot, Process.ID)); }
		}

		/// <summary>
		/// Создаёт папку RAC, если её нет
		/// </summary>
		public static void CheckRACPaths()
		{
			var path = RACPaths;
			using (Utils.TryImpersonate())
			{
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
			}
		}

		private RACDataSource[] _racDataSources;

		public void Refresh()
		{
			var list = new List<RACDataSource>();
			// IsPermanent must be set before Name, because the Name setter renames the file of a
			// non-permanent source and this source has no file.
			var defaultDataSource = new RACDataSource(null)
			{
				IsPermanent = true,
				Name = Resources.RACDataStorage_Refresh_По_умолчанию
			};
			list.Add(defaultDataSource);

			var path = RACPaths;
			if (Directory.Exists(path))
			{
				var files = Directory.EnumerateFiles(path, "*" + Ext);
				foreach (var file in files)
				{
					list.Add(new RACDataSource(file));
				}
			}
			RACDataSources = list.ToArray();
		}

		public RACDataSource[] RACDataSources
		{
			get { return _racDataSources; }
			private set
			{
				_racDataSources = value;
				OnPropertyChanged("RACDataSources");
			}
		}

		/// <summary>
		/// Example: "Base" gives Base.txt, or Base(1).txt, Base(2).txt and so on while those exist.
		/// </summary>
		internal static string GetFileName(string fileNameBase)
		{
			var fileName = Path.Combine(RACPaths, Utils.MakeFileNameValid(fileNameBase));
			var fileNameFull = fileName + Ext;
			int i = 1;
			while (File.Exists(fileNameFull))
			{
				fileNameFull = string.Format("{0}({1}){2}", fileName, i++, Ext);
			}
			return fileNameFull;
		}

		public void Create(string name, string text)
		{
			using (Utils.TryImpersonate())
			{
				// The free name is chosen before the folder is created, and the source list
				// changes only on the next Refresh.
				var fileName =  GetFileName(name);
				CheckRACPaths();
				File.WriteAllText(fileName, text, Encoding.UTF8);
			}
		}

		public void Delete(string fileName)
		{
			using (Utils.TryImpersonate())
			{
				File.Delete(fileName);
			}
		}
	}

	public class RACDataSource : BasePropertyChanged
	{
		private string _name;

		public RACDataSource(string fileName)
		{
			// A null file name marks the default source, and its Name stays null until it is set.
			FileName = fileName ?? string.Empty;
			SetName(FileName);
		}

		private void SetName(string fileName)
		{
			if(string.IsNullOrEmpty(fileName)) return;
			_name = Path.GetFileNameWithoutExtension(fileName);
		}

		public string Name
		{
			get { return _name; }
			set
			{
				Rename(value);
				OnPropertyChanged("Name");
			}
		}

		public string FileName { get; private set; }
		public bool IsPermanent { get; set; }

		private void Rename(string newName)
		{
			try
			{
				// Unchanged or empty names are ignored; a permanent source changes only its
				// display name.
				if (_name == newName || string.IsNullOrEmpty(newName)) return;
				if (IsPermanent)
				{
					_name = newName;
				}
				else
				{
					using (Utils.TryImpersonate())
					{
						var source = FileName;
						// The file moves to a free name derived from the new one, so the shown
						// name may gain a (1) suffix.
						FileName = RACDataStorage.GetFileName(newName);
						SetName(FileName);
						if (FileName != source)
							File.Move(source, FileName);
					}
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}

		public void Save(string text)
		{
			try
			{
				using (Utils.TryImpersonate())
					File.WriteAllText(FileName, text, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}
	}
}
