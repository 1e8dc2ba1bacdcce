/*
 * Resolves the program's folders and settings files once, in the static constructor, from the
 * entry assembly location, the common application data folder and the Analytic3DataPath roots.
 * Data for each program goes under Welnovel plus the entry assembly name. The Analytic31 settings
 * file and user process folder use a fixed Welnovel\Analytic31 folder. Any exception is logged,
 * and properties not yet assigned by then stay null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
	public static class Paths
	{
		public const string RegWelnovelKey = @"HKEY_LOCAL_MACHINE\Software\Welnovel";
		public const string RegAnalytic31Key = RegWelnovelKey + @"\Analytic31";
		public const string RegAnalytic31ConsoleKey = RegWelnovelKey + @"\Analytic31Console";
		public const string RegAnalytic31Path = "Path";
		static Paths()
		{
			try
			{
				// GetEntryAssembly can return null when called from unmanaged code, and the
				// resulting exception lands in the catch.
				var assembly = Assembly.GetEntryAssembly();
				ExeFileName = assembly.Location;
				ExePath = Path.GetDirectoryName(ExeFileName);
				Extension = Path.Combine(ExePath, "Extension");
				var name = assembly.GetName().Name;
				var commonappdata = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel");
				// For an entry assembly named App this gives the common data folder plus
				// Welnovel\App, which then holds settings.xml and settings_view.xml.
				DataRoot = Path.Combine(commonappdata, name);
				Temp = Path.Combine(commonappdata, "Temp");
				// Reads Analytic3DataPath.Root, so that root must be available when this
				// constructor runs.
				SecureDataRoot = Path.Combine(Root, name);
				SecureCacheDataRoot = Path.Combine(SecureDataRoot, "Cache");
				SecurePluginDataRoot = Path.Combine(SecureDataRoot, "Plugins");
				var commonappdataForOneFirm = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Welnovel\\Analytic31";
				GlobalSettingsFileName = Path.Combine(DataRoot, "settings.xml");
				GlobalSettingsViewFileName = Path.Combine(DataRoot, "settings_view.xml");
				GlobalSettingsAnalytic31FileName = Path.Combine(commonappdataForOneFirm, "settings.xml");
				Analytic31UserProcessPath = Path.Combine(commonappdataForOneFirm, "UserProcess");
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		public static bool IsExePath(string path)
		{
			return IsSubPath(ExePath, path);
		}

		/// <summary>
		/// A case-insensitive prefix test on the raw strings, so C:\App also matches C:\App2\file.
		/// Empty or null input gives false.
		/// </summary>
		public static bool IsSubPath(string source, string subPath)
		{
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(subPath))
			{
				return false;
			}
			return subPath.StartsWith(source, true, CultureInfo.InvariantCulture);
		}

		public static string ExeFileName { get; private set; }
		public static string ExePath { get; private set; }

		/// <summary>
		/// These roots are read from Analytic3DataPath on every access rather than cached.
		/// </summary>
		public static string Projects
		{
			get { return Analytic3DataPath.Projects; }
		}

		public static string References
		{
			get { return Analytic3DataPath.References; }
		}

		public static string Reports
		{
			get { return Analytic3DataPath.Reports; }
		}

		public static string Root
		{
			get { return Analytic3DataPath.Root; }
		}

		public static string Templates
		{
			get { return Analytic3DataPath.Templates; }
		}

		public static string Extension
		{
			get;
			private set;
		}

		public static string DataRoot
		{
			get;
			private set;
		}

		public static string Temp
		{
			get;
			private set;
		}

		public static string SecureDataRoot { get; private set; }
		public static string SecurePluginDataRoot { get; private set; }
		public static string SecureCacheDataRoot { get; private set; }

		public static string GlobalSettingsFileName
		{
			get;
			private set;
		}
		public static string GlobalSettingsViewFileName
		{
			get;
			private set;
		}

		public static string GlobalSettingsAnalytic31FileName
		{
			get;
			private set;
		}

		public static string Analytic31UserProcessPath
		{
			get;
			private set;
		}
	}
}
