/*
 * Bundles a FileProject and a FileDataProvider, both created in the constructor from one provider
 * string, into an IDataStore. Saves into the project go through the data provider with the
 * project's chromatograms path as target, either asynchronously or synchronously. SaveAsDialog
 * lets the user pick a target file and, for methods, reshapes the package before saving it.
 * Project settings are loaded once from the project's settings file and then cached.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Model.Properties;
using Welnovel.Chromatogram.Project;
using Microsoft.Win32;

namespace Welnovel.Analytic31.FileDataAcces
{
	public class FileStore : IDataStore
	{
		/// <summary>
		/// Filled on the first GetProjectSettings call; nothing here clears it.
		/// </summary>
		private ProjectSettings _projectSettings;

		public void AddToProject(ChromatogramPackage package)
		{
			DataProvider.AsyncSave(package, null, new SaveParam(ProjectProvider.GetChromatogramsDataProviderString(), true, true));
		}

		public FinishedDataProviderArgs AddToProjectSync(ChromatogramPackage package)
		{
			return DataProvider.Save(package, null, new SaveParam(ProjectProvider.GetChromatogramsDataProviderString(), true, true));
		}

		/// <summary>
		/// Gives each program its own folder under the templates root and creates it if missing;
		/// errors are logged and null is returned.
		/// </summary>
		public string GetReportTemplatePath(string program)
		{
			try
			{
				using (SecureUser.TryImpersonate())
				{
					string text = Path.Combine(Analytic3DataPath.Templates, program);
					if (!Directory.Exists(text))
					{
						Directory.CreateDirectory(text);
					}
					return text;
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Returns false for a null package or a dialog that did not return true, and true after a
		/// save.
		/// </summary>
		public bool SaveAsDialog(object owner, ChromatogramType type, ChromatogramPackage package)
		{
			if (package == null)
			{
				return false;
			}
			// The cast relies on the constructor having set a FileProject.
			FileProject fileProject = (FileProject)ProjectProvider;
			// The dialog starts in the methods or chromatograms folder, and it prompts before
			// overwriting only for non-method saves.
			SaveFileDialog saveDialog = GetDefaultSaveDialog((type == ChromatogramType.Method) ? fileProject.MethodsPath : fileProject.ChromatogramsPath, type != ChromatogramType.Method);
			bool? dialogResult;
			using (SecureUser.TryImpersonate())
			{
				dialogResult = saveDialog.ShowDialog(owner as Window);
				if (!(dialogResult.GetValueOrDefault() && dialogResult.HasValue))
				{
					return false;
				}
				string fileName = saveDialog.FileName;
				string unPrefixedFileName = fileName;
				if (type == ChromatogramType.Method)
				{
					// The path is rebuilt through DalreLia; when the rebuilt name differs from the
					// chosen one, the file at the chosen path is deleted after the save.
					fileName = DalreLia.BuildNewMethodNameFromFilePath(fileName);
					Welnovel.Chromatogram.Model.Chromatogram chromatogram = null;
					// A copy of a calibration run is taken before its flags change, and that
					// copy is added back to the package collection.
					if (package.Chromatogram.Purpose == ChromatogramPurpose.Calibration)
					{
						chromatogram = Serializer.DeepClone(package.Chromatogram);
					}
					// A chromatogram becoming a method gets its number multiplied by 1000, for
					// example 7 becomes 7000.
					if (!package.Chromatogram.IsMethod)
					{
						package.Chromatogram.Number *= 1000;
						package.Chromatogram.IsMethod = true;
					}
					// The clone keeps its Calibration purpose and goes into the collection, while
					// the saved chromatogram becomes Analysis.
					if (package.Chromatogram.Purpose == ChromatogramPurpose.Calibration)
					{
						package.AddToCollection(chromatogram, true);
					}
					package.Chromatogram.Purpose = ChromatogramPurpose.Analysis;
				}
				package.Chromatogram.AnalyseDate = package.Chromatogram.AnalyseDate.AddTicks(1L);
				DataProvider.Save(package, null, new SaveParam(fileName));
				if (unPrefixedFileName != fileName)
				{
					File.Delete(unPrefixedFileName);
				}
				return true;
			}
		}

		private SaveFileDialog GetDefaultSaveDialog(string initialPath, bool overwritePromt)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = string.Format(Resources.FileStore_GetDefaultSaveDialog_Хроматограммы___0____0__Методы___1____1_, "*.chrx", "*.mthx");
			// FilterIndex 2 selects the second filter pair of the formatted resource string.
			saveFileDialog.FilterIndex = 2;
			saveFileDialog.AddExtension = true;
			saveFileDialog.InitialDirectory = initialPath;
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.OverwritePrompt = overwritePromt;
			// Sets the UI culture to the thread's current culture, so both match.
			Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
			return saveFileDialog;
		}

		public IProjectProvider ProjectProvider { get; private set; }

		public IDataProvider DataProvider { get; private set; }

		public ProjectSettings GetProjectSettings()
		{
			if (_projectSettings == null)
			{
				UniversalStorage universalStorage = new UniversalStorage();
				universalStorage.Load(ProjectProvider.GetConfigFileName(ProjectProvider.Name));
				_projectSettings = new ProjectSettings(universalStorage);
			}
			return _projectSettings;
		}

		[Localizable(false)]
		public string GetJournalName(string chromatogramId)
		{
			string fileNameFromProviderInfo = FileDataUtils.GetFileNameFromProviderInfo(chromatogramId);
			if (!ProjectManager.IsTrueProject(fileNameFromProviderInfo))
			{
				return null;
			}
			return Path.Combine(ProjectManager.GetFullProjectName(ProjectManager.GetProjectPath(fileNameFromProviderInfo)), ".audit", "journal.txt");
		}

		public FileStore(string providerString)
		{
			ProjectProvider = new FileProject(providerString);
			DataProvider = new FileDataProvider();
		}
	}
}
