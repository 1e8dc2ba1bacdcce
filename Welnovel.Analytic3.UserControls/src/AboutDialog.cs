/*
 * Provides static licensing, about-box and launcher helpers for the host application. The static
 * constructor reads two application paths from HKLM and resets the trial and WMI state. Check
 * loads hardware data once through InitHardware, then either reports a WMI failure in a message
 * box or verifies the product and its support products against LicenseManager, falling back to the
 * WindowAbout dialog through Show when none verifies. Check records IsRegistered and DaysLeft,
 * which MakeTrialCaption later reads, so Check must run before the caption is built. Title and
 * version text come from the entry assembly's resources or attributes, and the Run methods start
 * external processes from the stored paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Welnovel.AboutDialogM.Properties;
using Welnovel.Cryptography;
using Microsoft.Win32;
using LicenseManager = Welnovel.Cryptography.LicenseManager;

namespace Welnovel.Analytic3.UserControls
{

    public static class AboutDialog
    {
        /// <summary>
        /// Receives every line written through Log, prefixed with "AD="; with no subscriber,
        /// logging does nothing.
        /// </summary>
        public static event Action<string> OnLog;

        public static void Log([Localizable(false)]string text)
        {
            if (OnLog != null)
                OnLog("AD="+text);
        }

        /// <summary>
        /// Logs the exception's full ToString text, which includes the stack trace and any inner
        /// exceptions.
        /// </summary>
        public static void Log(Exception ex)
        {
            Log(ex.ToString());
        }

        /// <summary>
        /// Holds the exception from an unexpected failure in InitHardware; Check appends its text
        /// to the Unknown-error message.
        /// </summary>
        static Exception Exception { get; set; }
        /// <summary>
        /// Runs once before the class is first used: clears WmiError, sets DaysLeft to -1 and
        /// caches both registry paths, storing an empty string when a value is missing or
        /// unreadable, so the path properties are empty rather than null.
        /// </summary>
        static AboutDialog()
        {
            Log(@"...AboutDialog");
            WmiError = WmiError.None;
            _daysLeft = -1;

            object value = GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Spectrum", "Path");
            SpectrumLabPath = value == null
                ? string.Empty
                : value.ToString();

            value = GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Browser", "AppProgram");
            BrowserPath = value == null
                ? string.Empty
                : value.ToString();

            HideWordWelnovel = false;

            Log(@"AboutDialog");
        }

        /// <summary>
        /// Check resets this to false on each call and sets it to true only when the main product
        /// or a support product verifies.
        /// </summary>
        public static bool IsRegistered { get; internal set; }

        /// <summary>
        /// A value of -1 means no trial limit is known: the license has no day count, no entry
        /// matches the product, or Check has not run. Any other value is the number of days
        /// remaining, as computed in Check.
        /// </summary>
        static int _daysLeft;
        public static int DaysLeft
        {
            get
            {
                return _daysLeft;
            }
            internal set
            {
                _daysLeft = value;
            }
        }

        public static bool HideWordWelnovel { get; set; }
        /// <summary>
        /// When true, GetBrush skips VerifyHelper and every listed file gets the normal brush.
        /// </summary>
        public static bool IgnoreVerifyDll { get; set; }
        /// <summary>
        /// When true, a failed license check returns false without opening the about dialog.
        /// </summary>
        public static bool DoNotShowCheckDialog { get; set; }

        /// <summary>
        /// Returns the named value under subkey, or null when the subkey or value is absent or any
        /// exception is thrown; the finally block logs completion on every path.
        /// </summary>
        static object GetSafeRegistryValue(RegistryKey key, string subkey, string valueName)
        {
            try
            {
                Log(string.Format(@"...GetSafeRegistryValue {0} {1}", subkey, valueName));
                object result = null;
                using (key)
                {
                    using (RegistryKey subKey = key.OpenSubKey(subkey))
                    {
                        if (subKey != null)
                        {
                            result = subKey.GetValue(valueName);
                        }
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                Log(string.Format(@"GetSafeRegistryValue {0} {1}", subkey, valueName));
            }
        }

        /// <summary>
        /// Set by the first InitHardware call; it stays None unless the hardware data could not be
        /// read.
        /// </summary>
        public static WmiError WmiError { get; private set; }
        /// <summary>
        /// Null until InitHardware runs; after that it is either an empty array (after a failure)
        /// or the data LicenseManager returned.
        /// </summary>
        public static byte[] Hardware { get; private set; }

        /// <summary>
        /// Caches one ResourceManager per assembly, so the type scan in GetResourceManager runs at
        /// most once for each assembly.
        /// </summary>
        static Dictionary<Assembly, ResourceManager> _resourceManagerDic = new Dictionary<Assembly, ResourceManager>();

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        static ResourceManager GetResourceManager(Assembly assembly)
        {
            if (_resourceManagerDic.ContainsKey(assembly))
                return _resourceManagerDic[assembly];

            // Uses the full name of the first type ending in ResourceId as the resource base name.
            // If no type matches, the assembly's simple name plus ResourceId is used instead, e.g.
            // App.Properties.Resources for an assembly named App.
            Type[] types = assembly.GetTypes();
            Type resourcesType = null;
            foreach (Type type in types)
            {
                string fullName = type.FullName;
                if (!string.IsNullOrEmpty(fullName))
                {
                    if (fullName.EndsWith(ResourceId))
                    {
                        resourcesType = type;
                        break;
                    }
                }
            }
            string id = resourcesType == null
                ? assembly.GetName().Name + ResourceId
                : resourcesType.FullName;

            ResourceManager result = new ResourceManager(id, assembly);
            _resourceManagerDic[assembly] = result;
            return result;
        }

        /// <summary>
        /// Fallback returned by the four environment properties when their query throws.
        /// </summary>
        public const string DefaultEnviromentString = "Неизвестно";
        /// <summary>
        /// Prefers the Program string from the assembly's resources. A missing or empty string
        /// becomes an exception, so the inner catch falls back to the first AssemblyTitleAttribute,
        /// or to the file name when there is none. If that fallback also fails (for example with a
        /// null assembly), the result is an asterisk followed by the file name, or an asterisk
        /// alone.
        /// </summary>
        static string GetTitle(Assembly assembly)
        {
            try
            {
                try
                {
                    ResourceManager resourceManager = GetResourceManager(assembly);
                    string program = resourceManager.GetString("Program");
                    if (string.IsNullOrEmpty(program))
                    {
                        throw new Exception("Нет названия программы");
                    }
                    return program;
                }
                catch (Exception)
                {
                    object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
                    return !attributes.Any()
                        ? Path.GetFileName(assembly.Location)
                        : ((AssemblyTitleAttribute)attributes[0]).Title;
                }
            }
            catch (Exception)
            {
                return "*" + (assembly == null ? string.Empty : Path.GetFileName(assembly.Location));
            }
        }

        static string GetVersion(Assembly assembly)
        {
            try
            {
                object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
                return attributes.Any()
                    ? ((AssemblyFileVersionAttribute)attributes[0]).Version
                    : "~ 1.0.0.0";
            }
            catch (Exception)
            {
                return "~ 1.0.0.0";
            }
        }

        /// <summary>
        /// Returns null for files that have no file version string or cannot be read, so
        /// GetAllProjects can drop them.
        /// </summary>
        static System.Diagnostics.FileVersionInfo GetFileVersion(string fileName)
        {
            try
            {
                var result = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                return string.IsNullOrEmpty(result.FileVersion) ? null : result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the file cannot be loaded.
        /// </summary>
        static Assembly LoadAssembly(string fileName)
        {
            try
            {
                return Assembly.LoadFrom(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns WindowAbout.Red when verification is enabled and VerifyHelper.Verify rejects the
        /// file; otherwise returns WindowAbout.Normal.
        /// </summary>
        static Brush GetBrush(string fileName)
        {
            if (!IgnoreVerifyDll)
                if (!VerifyHelper.Verify(fileName, true))
                {
                    return WindowAbout.Red;
                }
            return WindowAbout.Normal;
        }

        /// <summary>
        /// Search patterns for GetAllProjects, which lists executables before libraries.
        /// </summary>
        public const string FileMaskDll = @"*.dll";
        public const string FileMaskExe = @"*.exe";
        /// <summary>
        /// Lists the files with a file version in the assembly's folder as Product rows, each with
        /// its filtered name, its version and a verification brush. An assembly location with no
        /// directory part yields an empty list. The Product query is built lazily, so GetBrush runs
        /// only when the caller enumerates the result.
        /// </summary>
        static IEnumerable<Product> GetAllProjects(Assembly assembly)
        {
            Log(string.Format(@"...GetAllProjects {0}", assembly.Location));
            try
            {
                string location = Path.GetDirectoryName(assembly.Location);
                if (string.IsNullOrEmpty(location))
                {
                    return new List<Product>();
                }
                var info = Directory.EnumerateFiles(location, FileMaskExe)
                    .AsEnumerable().Concat(
                        Directory.EnumerateFiles(location, FileMaskDll))
                        .Select(GetFileVersion).Where(info1 => info1 != null);

                var result = from _info in info
                    let fileName = _info.FileName
                    select new Product
                    {
                        Name = Filter(Path.GetFileName(_info.FileName)),
                        Version = _info.FileVersion,
                        Brush = GetBrush(fileName),
                    };
                return result;
            }
            catch (Exception)
            {
                return Enumerable.Empty<Product>();
            }
            finally
            {
                Log(String.Format(@"GetAllProjects {0}", assembly.Location));
            }
        }

        /// <summary>
        /// With HideWordWelnovel set, the "Welnovel." prefix is removed from displayed names. Any
        /// failure returns the name unchanged.
        /// </summary>
        static string Filter(string name)
        {
            try
            {
                return HideWordWelnovel
                    ? CommonAbout.ReplaceEx(name, "Welnovel.", string.Empty)
                    : name;
            }
            catch (Exception)
            {
                return name;
            }
        }

        /// <summary>
        /// The body runs only once. Hardware is set to an empty array before the read, so any later
        /// call returns early even when the read failed. Each failure type maps to a WmiError value
        /// that Check turns into a message: COMException gives WmiNotRunning,
        /// UnauthorizedAccessException gives AccesDenied, and anything else gives Unknown, with the
        /// exception kept.
        /// </summary>
        static void InitHardware()
        {
            Log("<InitHardware>");
            if (Hardware != null)
                return;

            Log("...InitHardware");
            Hardware = new byte[0];
            try
            {
                Hardware = Welnovel.Cryptography.LicenseManager.Hardware;
                return;
            }
            catch (COMException)
            {
                WmiError = WmiError.WmiNotRunning;
                return;
            }
            catch (UnauthorizedAccessException)
            {
                WmiError = WmiError.AccesDenied;
                return;
            }
            catch (Exception ex)
            {
                WmiError = WmiError.Unknown;
                Exception = ex;
                return;
            }
            finally
            {
                Log("InitHardware");
            }
        }

        /// <summary>
        /// Accepts either a single product string or a sequence whose first item is the main
        /// product and whose other items are support products; e.g. {"A","B","C"} checks A, with B
        /// and C as alternatives. An empty sequence passes a null main product. An empty string, or
        /// any other kind of value, returns false.
        /// </summary>
        [Localizable(false)]
        public static bool Check(object value, AdvancedAboutInfo advancedAboutInfo = null)
        {
            try
            {
                Log("...Check");
                var text = value as string;
                if (!string.IsNullOrEmpty(text))
                {
                    return Check(text, advancedAbout: advancedAboutInfo);
                }

                var collection = value as IEnumerable<string>;
                if (collection != null)
                {
                    var list = new List<string>();
                    string main = null;
                    var setMain = true;
                    foreach (var item in collection)
                    {
                        if (setMain)
                            main = item;
                        else
                            list.Add(item);
                        setMain = false;
                    }
                    return Check(main, list, advancedAboutInfo);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            finally
            {
                Log("Check");
            }
            return false;
        }

        /// <summary>
        /// Clears IsRegistered, then branches on the WMI state from InitHardware; any WMI error
        /// shows an error box and returns false. Otherwise the main product, or failing that any
        /// support product, must verify. If none does, the dialog is shown (unless
        /// DoNotShowCheckDialog is set) and its registration result is returned. Exceptions are
        /// logged and give false.
        /// </summary>
        [Localizable(false)]
        public static bool Check(string productText, IEnumerable<string> supportProducts = null, AdvancedAboutInfo advancedAbout = null)
        {
            try
            {
                Log("...Check(string productText");
                InitHardware();
                IsRegistered = false;
                string service = Resources.AboutDialog_ServiceStr;
                string message;
                switch (WmiError)
                {
                    case WmiError.WmiNotRunning:
                        message = Resources.AboutDialog_Service +
                                  service + Resources.AboutDialog_NotRunning;
                        break;
                    case WmiError.AccesDenied:
                        message = Resources.AboutDialog_ServiceNotAcces +
                                  service + Resources.AboutDialog_MaybeUser;
                        break;
                    case WmiError.Unknown:
                        message = Resources.AboutDialog_UnknownError +
                                  service + "." + (Exception == null ? string.Empty : "\\n\\n" + Exception);
                        break;
                    default:
                        if (!Welnovel.Cryptography.LicenseManager.Verify(productText))
                        {
                            bool haveOtherLicense = false;
                            if (supportProducts != null)
                            if (supportProducts.Any(supportProduct => Welnovel.Cryptography.LicenseManager.Verify(supportProduct)))
                            {
                                haveOtherLicense = true;
                            }
                            if (!haveOtherLicense)
                            {
                                if (DoNotShowCheckDialog) return false;
                                return Show(productText, supportProducts, advancedAbout);
                            }
                        }
                        IsRegistered = true;
                        // DaysLeft is read from the main product's license entry even when only a
                        // support product verified. With no entry, or with Days of zero or less,
                        // DaysLeft is -1.
                        var license = Welnovel.Cryptography.LicenseManager.Licenses.FirstOrDefault(a => a.Product == productText);
                        if (license != null)
                        {
                            if (license.Days > 0)
                            {
                                // Counts the days from today to the license date plus Days; e.g. a
                                // license dated 20 days ago with Days 30 gives 30 - 20 = 10.
                                DaysLeft = license.Date.AddDays(license.Days).Subtract(DateTime.Today).Days;
                            }
                            else
                            {
                                DaysLeft = -1;
                            }
                        }
                        else
                        {
                            DaysLeft = -1;
                        }
                        return true;
                }
                // Reached only from the three WMI error cases, because the default branch always
                // returns.
                MessageBox.Show(message, Resources.WindowAbout_Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            finally
            {
                Log("Check(string productText");
            }
            return false;
        }

        /// <summary>
        /// Appends the remaining-days text to the window title only when a trial limit is known
        /// (DaysLeft &gt;= 0); calling it twice appends the text twice. The noun form depends on
        /// the count: 1 uses AboutDialog_Day, 2 to 4 use AboutDialog_DayV1, and 0 or 5 and above
        /// keep AboutDialog_Days.
        /// </summary>
        public static void MakeTrialCaption(Window mainWindow)
        {
            Log("<MakeTrialCaption>");
            if (DaysLeft < 0)
                return;
            if (mainWindow == null)
                return;
            Log("...MakeTrialCaption");
            string day = Resources.AboutDialog_Days;
            switch (DaysLeft)
            {
                case 1:
                    day = Resources.AboutDialog_Day;
                    break;
            }
            if (DaysLeft > 1 && DaysLeft < 5)
            {
                day = Resources.AboutDialog_DayV1;
            }

            mainWindow.Title += string.Format(Resources.AboutDialog_Remain, DaysLeft, day);
            Log("MakeTrialCaption");
        }

        public static IntPtr ExternalHandle { get; set; }
        /// <summary>
        /// Builds a WindowAbout for the entry assembly, taking the title from
        /// advancedAboutInfo.Product when that object is given. Returns the dialog's IsRegistered
        /// after its AboutDialog call.
        /// </summary>
        public static bool Show(string productText = null, IEnumerable<string> supportProjects = null, AdvancedAboutInfo advancedAboutInfo = null)
        {
            Log("...Show");
            var aboutDialog = new WindowAbout();
            Assembly entryAssemblye = Assembly.GetEntryAssembly();
            aboutDialog.Product = advancedAboutInfo == null ? GetTitle(entryAssemblye) : advancedAboutInfo.Product;
            aboutDialog.Version = GetVersion(entryAssemblye);
            aboutDialog.ExternalHandle = ExternalHandle;
            Log(@"...Show2");
            aboutDialog.AboutDialog(productText, supportProjects, advancedAboutInfo);
            Log("Show");
            return aboutDialog.IsRegistered;
        }


        /// <summary>
        /// Formats the entry assembly's title and version through the AboutDialog_ProjectString
        /// resource, and recomputes it on every read.
        /// </summary>
        public static string ProjectString
        {
            get
            {
                Assembly entryAssemblye = Assembly.GetEntryAssembly();
                return string.Format(Resources.AboutDialog_ProjectString, GetTitle(entryAssemblye),
                                     GetVersion(entryAssemblye));
            }
        }

        public static string MachineName
        {
            get
            {
                try
                {
                    return Environment.MachineName;
                }
                catch (Exception)
                {
                    return DefaultEnviromentString;
                }
            }
        }

        public static string UserName
        {
            get
            {
                try
                {
                    return Environment.UserName;
                }
                catch (Exception)
                {
                    return DefaultEnviromentString;
                }
            }
        }

        public static string OsVersion
        {
            get
            {
                try
                {
                    // The x64 or x32 suffix follows the bitness of the operating system, not of
                    // the process.
                    return string.Format(@"{0} {1}", Environment.OSVersion, Environment.Is64BitOperatingSystem ? @"x64" : @"x32");
                }
                catch (Exception)
                {
                    return DefaultEnviromentString;
                }
            }
        }

        public static string CLRVersion
        {
            get
            {
                try
                {
                    return Environment.Version.ToString();
                }
                catch (Exception)
                {
                    return DefaultEnviromentString;
                }
            }
        }




        /// <summary>
        /// Starts a new process from the entry assembly's file, with arguments built by
        /// StartProcess. A missing entry assembly or location, or any start failure, is ignored.
        /// </summary>
        public static void RunAnotherCopyHostApp(string fileName = null, string param = null)
        {
            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly == null)
                    return;
                if (string.IsNullOrEmpty(assembly.Location))
                {
                    return;
                }

                StartProcess(assembly.Location, fileName, param);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Does nothing when SpectrumLabPath does not name an existing file; otherwise the file
        /// name is passed quoted inside an msdx argument, e.g. msdx="a b.x".
        /// </summary>
        public static void RunSpectrumLab(string fileName)
        {
            try
            {
                if (!File.Exists(SpectrumLabPath))
                {
                    return;
                }
                // ReSharper disable once AssignNullToNotNullAttribute
                System.Diagnostics.Process.Start(SpectrumLabPath, string.Format(@"msdx=""{0}""", fileName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the argument string from two optional parts, with the file name quoted and placed
        /// before param; e.g. fileName a b.txt with param /x gives "a b.txt" /x. Returns whether
        /// Process.Start returned a process object.
        /// </summary>
        public static bool StartProcess(string processPath, string fileName = null, string param = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                if (string.IsNullOrEmpty(param))
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    return System.Diagnostics.Process.Start(processPath) != null;
                }
                // ReSharper disable once AssignNullToNotNullAttribute
                return System.Diagnostics.Process.Start(processPath, param) != null;
            }

            if (string.IsNullOrEmpty(param))
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                return System.Diagnostics.Process.Start(processPath, string.Format(@"""{0}""", fileName)) != null;
            }
            // ReSharper disable once AssignNullToNotNullAttribute
            return System.Diagnostics.Process.Start(processPath, string.Format(@"""{0}"" {1}", fileName, param)) != null;
        }
        /// <summary>
        /// Opens the file at ChmHelpPath; any exception from Process.Start reaches the caller.
        /// </summary>
        public static void RunChmHelp()
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            System.Diagnostics.Process.Start(ChmHelpPath);
        }
        /// <summary>
        /// Starts BrowserPath with commandKey as its argument, or with no argument when commandKey
        /// is null or empty; unlike TryRunBrowser, it makes no checks first.
        /// </summary>
        public static void RunBrowser(string commandKey = null)
        {
            if (string.IsNullOrEmpty(commandKey))
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                System.Diagnostics.Process.Start(BrowserPath);
            }
            else
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                System.Diagnostics.Process.Start(BrowserPath, commandKey);
            }
        }

        /// <summary>
        /// Starts the browser only when a command is given, the file exists and its file version is
        /// recent enough; in every other case it returns false without starting anything.
        /// </summary>
        public static bool TryRunBrowser(string commandKey = null)
        {
            if (string.IsNullOrEmpty(commandKey))
            {
                return false;
            }
            if (!File.Exists(BrowserPath))
            {
                return false;
            }
            var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(BrowserPath);
            // Combines the build and private parts as build + private/100, so build 2104 with
            // private part 25 gives 2104.25 and passes, while 2104.24 fails.
            if (version.FileBuildPart + 0.01 * version.FilePrivatePart < 2104.25)
            {
                return false;
            }
            // ReSharper disable once AssignNullToNotNullAttribute
            System.Diagnostics.Process.Start(BrowserPath, commandKey);
            return true;
        }

        /// <summary>
        /// Both paths are set only in the static constructor and are empty when the registry value
        /// is missing.
        /// </summary>
        public static string SpectrumLabPath { get; private set; }
        public static string BrowserPath { get; private set; }


        /// <summary>
        /// Appends the docs help file name to the directory of BrowserPath, and returns an empty
        /// string if Path.GetDirectoryName throws.
        /// </summary>
        public static string ChmHelpPath
        {
            get
            {
                try
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    return Path.GetDirectoryName(BrowserPath) + @"\docs\Analytic.chm";
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// GetResourceManager matches this suffix against type names, and appends it to the
        /// assembly name when no type matches.
        /// </summary>
        const string ResourceId = ".Properties.Resources";
    }
}
