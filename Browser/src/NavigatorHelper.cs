/*
 * Acts as the application-wide service object for the navigator shell: it holds language and
 * install paths, a version and integrity list, file-change tracking, menu building, XPS reporting,
 * screen recording and issue-tracker calls. The constructor picks the language, loads the embedded
 * reference library and OEM list, and builds the version list. Preparation then runs the start-up
 * checks in a fixed order. Most paths are computed on each read from registry values, falling back
 * to folders under the install root, so they pick up installs made while the app is running. The
 * static Lang, Lib and Oem are set only by the constructor, so any member that reads them needs
 * Instance to exist first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Xml.Linq;
using Browser.Helpers;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.GLPLibrary;
using Microsoft.Win32;
using Analytic3DataPath = Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using Path = System.IO.Path;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Drawing.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Screen = System.Windows.Forms.Screen;
using Size = System.Windows.Size;
using SolidBrush = System.Drawing.SolidBrush;

namespace Browser
{
    /// <summary>
    /// Localizable(false) keeps the many literal paths and log texts in this class out of
    /// localization tooling.
    /// </summary>
    [Localizable(false)]
    public class NavigatorHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for the lazily created singleton; see Instance.
        /// </summary>
        private static NavigatorHelper _instance;
        private bool _isTablet;
        private bool _isAutorun;
        private bool _isVerticalOrientation;
        private bool _isPm3Connected;
        /// <summary>
        /// Populated by CreateVersionList directly, bypassing the Versions setter, because that
        /// runs inside the constructor before anything can be bound.
        /// </summary>
        private ObservableCollection<Version> _versions;
        /// <summary>
        /// Set by CheckWatchedFiles when a tracked file has disappeared or its hash changed; it is
        /// never reset within this class.
        /// </summary>
        private bool _isWatchedFilesChanged;
        private bool _isRemoteAuditTrail;
        private bool _isRemoteDataStore;
        private bool _isScreenRecording;
        private bool _isScreenProcessing;
        private bool _isEnableChangeConfig;
        private bool _isTestMode;
        /// <summary>
        /// Language code such as "rus", "eng" or "chn". In this class only SetLang, called from the
        /// constructor, assigns it, and several paths and the OEM lookup depend on it.
        /// </summary>
        public static string Lang;
        public static string CheckVersion;
        public static string BuildVersion;
        /// <summary>
        /// The reference library deserialized from an embedded resource in the constructor. It maps
        /// document and help-section ids to relative paths under PathDataSettings.
        /// </summary>
        public static Library Lib;
        public const string RegWelnovelKey = @"HKEY_LOCAL_MACHINE\Software\Welnovel\";
        /// <summary>
        /// Column width that GetEnlargedString pads names and groups to in the text version
        /// reports.
        /// </summary>
        private const int VersionStringLength = 26;
        /// <summary>
        /// Reassigned on every SaveScreen tick from the shared _bitmap.
        /// </summary>
        private Graphics _graphics;

        // The Redmine server; BrowserSettings' RedmineHost (Settings.xml) points it elsewhere.
        public static string RedmineHost => BrowserSettings.Instance.RedmineHost ?? "http://redmine.example";

        /// <summary>
        /// Created on first access. The constructor's side effects (reading the registry,
        /// deserializing resources, hashing files and writing version reports) therefore happen at
        /// that moment.
        /// </summary>
        public static NavigatorHelper Instance
        {
            get { return _instance ?? (_instance = new NavigatorHelper()); }
        }

        public bool IsTablet
        {
            get
            {
                // Re-read from the registry on every get, so external changes show up. A missing
                // value defaults to 1, which reads as tablet mode.
                _isTablet = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\CrystallPanels2", "IsTablet", 1) != 0;
                return _isTablet; 
            }
                
            set
            {
                // Writes straight to HKLM as a 1/0 DWORD, then updates the cache and notifies
                // bindings.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\CrystallPanels2", "IsTablet", value ? 1 : 0);
                _isTablet = value;
                OnPropertyChanged("IsTablet");
            }
        }

        public bool IsAutorun
        {
            get
            {
                // Autorun counts as on when any non-empty value with this name exists under the
                // machine Run key; the value's content is not compared.
                _isAutorun = !string.IsNullOrEmpty(External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Run", "Welnovel.Navigator", string.Empty));
                return _isAutorun;
            }

            set
            {
                try
                {
                    // Enabling stores the running assembly's location as the command line.
                    // Disabling deletes the value. Deleting an absent value throws, and that lands
                    // in the catch below together with access errors.
                    if (value)
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Run", "Welnovel.Navigator", Assembly.GetExecutingAssembly().Location);
                    else
                        using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                        {
                            if (key != null) key.DeleteValue(@"Welnovel.Navigator");
                        }
                }
                catch
                {
                    StaticLog.LogError(@"Ошибка чтения ключа HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Run\Welnovel.Navigator");
                }

                // The field and the notification are updated even when the registry call failed.
                // The getter re-reads the registry anyway, so bindings that query it again see the
                // real state.
                _isAutorun = value;
                OnPropertyChanged("IsAutorun");
            }
        }

        public bool IsVerticalOrientation
        {
            get { return _isVerticalOrientation; }
            set
            {
                _isVerticalOrientation = value;
                OnPropertyChanged("IsVerticalOrientation");
            }
        }

        public bool IsPm3Connected
        {
            get { return _isPm3Connected; }
            set
            {
                _isPm3Connected = value;
                OnPropertyChanged("IsPm3Connected");
            }
        }

        /// <summary>
        /// Filled by CheckWatchedFiles during Preparation and null until then. Replacing it raises
        /// no change notification.
        /// </summary>
        public ObservableCollection<WatchedFile> WatchedFiles { get; set; }

        public ObservableCollection<Version> Versions
        {
            get { return _versions; }
            set
            {
                _versions = value;
                OnPropertyChanged("Versions");
            }
        }

        public bool IsWatchedFilesChanged
        {
            get { return _isWatchedFilesChanged; }
            set
            {
                _isWatchedFilesChanged = value;
                OnPropertyChanged("IsWatchedFilesChanged");
            }
        }

        public bool IsRemoteAuditTrail
        {
            get { return _isRemoteAuditTrail; }
            set
            {
                _isRemoteAuditTrail = value;
                OnPropertyChanged("IsRemoteAuditTrail");
            }
        }

        public bool IsRemoteDataStore
        {
            get { return _isRemoteDataStore; }
            set
            {
                _isRemoteDataStore = value;
                OnPropertyChanged("IsRemoteDataStore");
            }
        }

        public bool IsScreenRecording
        {
            get { return _isScreenRecording; }
            set
            {
                _isScreenRecording = value;
                OnPropertyChanged("IsScreenRecording");
            }
        }

        public bool IsScreenProcessing
        {
            get { return _isScreenProcessing; }
            set
            {
                _isScreenProcessing = value;
                OnPropertyChanged("IsScreenProcessing");
            }
        }

        public bool IsEnableChangeConfig
        {
            get { return _isEnableChangeConfig; }
            set
            {
                _isEnableChangeConfig = value;
                OnPropertyChanged("IsEnableChangeConfig");
            }
        }

        public bool IsTestMode
        {
            get { return _isTestMode; }
            set
            {
                _isTestMode = value;
                OnPropertyChanged("IsTestMode");
            }
        }

        /// <summary>
        /// Page instances kept here so that navigation can reuse them. Within this class only
        /// BugCollector is created, lazily, in CreateBugEvent.
        /// </summary>
        public static PageStart Start { get; set; }

        public static PageConnection Connection { get; set; }

        public static PageManuals Manuals { get; set; }

        public static PageWebBrowser WebBrowser { get; set; }

        public static PageAudit Audit { get; set; }

        public static PageReports Reports { get; set; }

        public static PageLessons Lessons { get; set; }

        public static PageLicense LicenseInfo { get; set; }

        public static PageMethodConverter MethodConverter { get; set; }

        public static PageSequences Sequences { get; set; }

        public static PageSimLibrary SimLibrary { get; set; }

        public static PageBugCollector BugCollector { get; set; }

        public static bool IsCertificatesExist
        {
            get
            {
                // Looks up the "certificates" document in the reference library. The result is
                // true only when that entry exists and the file at its stored path is present.
                var certificates = Lib.Documents.FirstOrDefault(i => i.Id == "certificates");
                return certificates != null && File.Exists(certificates.Path);
            }
        }

        public static bool IsPanelOverVersion37
        {
            get
            {
                var version = GetFileVersion(PathPanel20).Split('.');
                if (version.Length < 4)
                    return false;
                return int.Parse(version[2]) >= 37;
            }
        }

        public static bool IsCheckUpdates { get; set; }

        public static bool IsHtml5Supported
        {
            // Only an exact "9.0000" in this registry value returns true; any other value, or a
            // missing one, returns false.
            get { return External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Microsoft\Internet Explorer\Version Vector\", "IE", string.Empty) == "9.0000"; }
        }

        public static bool IsVideoExists
        {
            get
            {
                // Either a lessons or a video folder under the current language's docs is enough.
                var lessonsPath = Path.Combine(PathDocs, "lessons");
                var videoPath = Path.Combine(PathDocs, "video");
                return Directory.Exists(lessonsPath) || Directory.Exists(videoPath);
            }
        }

        public static bool IsTwoAnalytic
        {
            // True only when both analytic executables resolved by PathAnalytic30 and
            // PathAnalytic31 exist on disk.
            get { return File.Exists(PathAnalytic30) && File.Exists(PathAnalytic31); }
        }

        public static bool IsRus
        {
            get { return Lang == "rus"; }
        }

        public static bool IsEng
        {
            get { return Lang == "eng"; }
        }

        public static bool IsChn
        {
            get { return Lang == "chn"; }
        }

        private static string Languages
        {
            get
            {
                // Comma-separated list of installed UI languages. A missing or empty value falls
                // back to "rus,eng".
                var langs = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Browser", "Languages", "rus,eng");
                return string.IsNullOrEmpty(langs) ? "rus,eng" : langs;
            }
        }

        public static bool IsRusExists
        {
            get { return Languages.Contains("rus"); }
        }

        public static bool IsEngExists
        {
            // True when the list mentions "eng" and is not exactly "eng". With the default
            // "rus,eng" this gives true; with a list of "eng" alone it gives false.
            get { return Languages != "eng" && Languages.Contains("eng"); }
        }

        public static bool IsChnExists
        {
            // Same rule as IsEngExists, applied to "chn".
            get { return Languages != "chn" && Languages.Contains("chn"); }
        }

        public static bool IsSpaExists
        {
            // Needs both the "spa" entry and an "es" folder next to the executable.
            get { return Languages.Contains("spa") && Directory.Exists(Path.Combine(PathNavigator, "es")); }
        }

        public static string StartParameter { get; set; }

        public static NavigatorOem Oem { get; set; }

        /// <summary>
        /// Reads changes_{Lang}.txt from the browser data folder. A missing file or any read error
        /// gives an empty string instead of an exception.
        /// </summary>
        public static string ChangeLog
        {
            get
            {
                try
                {
                    var path = Path.Combine(PathDataBrowser, string.Format("changes_{0}.txt", Lang));
                    return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string PathDataStorePrimary
        {
            get { return Analytic3DataPath.Root; }
        }

        public static string PathNavigator
        {
            // The folder the running application's assembly was loaded from. Bundled utilities
            // resolve relative to it.
            get { return Path.GetDirectoryName(Application.ResourceAssembly.Location); }
        }

        public static string PathAppWelnovel
        {
            // Prefers the 32-bit Program Files install root when that folder exists, otherwise
            // uses the plain Program Files one.
            get { return Directory.Exists(@"c:\Program Files (x86)\Welnovel\") ? @"c:\Program Files (x86)\Welnovel\" : "c:\\Program Files\\Welnovel\\"; }
        }

        public static string PathAnalytic30
        {
            get
            {
                var path = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Analytic30", "Path", string.Empty);
                // A registry path wins. An empty or missing value falls back to the default
                // install location under the install root.
                return string.IsNullOrEmpty(path) ? Path.Combine(PathAppWelnovel, @"Analytic 3\Analytic3.exe") : path;
            }
        }

        public static string PathAnalytic31
        {
            get
            {
                var path = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Analytic31", "Path", string.Empty);
                return string.IsNullOrEmpty(path) ? Path.Combine(PathAppWelnovel, @"Analytic 3.1\Analytic31.exe") : path;
            }
        }

        public static string PathConverter
        {
            // Looks for the converter beside the 3.0 analytic executable, else beside the 3.1 one.
            // If neither exists, the result is the bare file name, which is relative to the
            // current directory.
            get { return Path.Combine(File.Exists(PathAnalytic30) ? Path.GetDirectoryName(PathAnalytic30) : File.Exists(PathAnalytic31) ? Path.GetDirectoryName(PathAnalytic31) : string.Empty, "Converter 2.0.exe"); }
        }

        public static string PathSpectrum
        {
            get
            {
                var path = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Spectrum", "Path", string.Empty);
                // Returns the registered path only if the file really exists, otherwise an empty
                // string, so callers can test it for emptiness.
                return !File.Exists(path) ? string.Empty : path;
            }
        }

        public static string PathMsTuner
        {
            get
            {
                // GetDirectoryName gives null for a root path, and an empty result is returned in
                // that case.
                var dirPanel20 = Path.GetDirectoryName(PathPanel20);
                if (dirPanel20 == null)
                    return string.Empty;

                var pathMSTuner20 = Path.Combine(dirPanel20, @"Welnovel.Msd.Tuner.exe");
                var pathMSTuner = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\MSD", "Path", string.Empty);
                // The tuner found beside the panel executable takes priority, then the registered
                // path, and an empty string when neither file exists.
                return !File.Exists(pathMSTuner20) ? !File.Exists(pathMSTuner) ? string.Empty : pathMSTuner : pathMSTuner20;
            }
        }

        public static string PathPanel20
        {
            get
            {
                var path = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\CrystallPanels2", "Path", string.Empty);
                // Path.Combine with three parts builds the default panel location when the
                // registry has no Path value.
                return string.IsNullOrEmpty(path) ? Path.Combine(PathAppWelnovel, "CrystalPanels 2.0", "Welnovel.Panel.UI.exe") : path;
            }
        }

        public static string PathPanel14
        {
            get { return Path.Combine(PathAppWelnovel, @"CrystalPanels\PanelPM1.exe"); }
        }

        public static string PathHplc
        {
            get { return Path.Combine(PathAppWelnovel, @"LiquidChromatograph 1.0\LiquidChromatograph.exe"); }
        }

        public static string PathPyrolyzer
        {
            get { return Path.Combine(PathAppWelnovel, @"Welnovel.Pyrolyzer\Welnovel.Pyrolyzer.exe"); }
        }

        public static string PathUpsMonitor
        {
            get { return Path.Combine(PathAppWelnovel, @"UPSMonitor 1.0\UPSMonitor.exe"); }
        }

        public static string PathEmulator
        {
            get { return Path.Combine(PathAppWelnovel, @"GCEmulator 1.0\GcEmulator.exe"); }
        }

        public static string PathPerformanceQualification
        {
            // Empty unless the emulator is installed, which makes the preset folder unavailable
            // without it.
            get { return !File.Exists(PathEmulator) ? string.Empty : Path.Combine(PathDataBrowser, "PQ-Preset"); }
        }

        public static string PathModeConverter
        {
            // Falls back to a bare file name when the panel path has no directory part.
            get { return Path.Combine(Path.GetDirectoryName(PathPanel20) ?? string.Empty, "Welnovel.Panel.ModeConverter.exe"); }
        }

        public static string PathLogConverter
        {
            get { return Path.Combine(Path.GetDirectoryName(PathPanel20) ?? string.Empty, "Welnovel.Panel.LogConverter.exe"); }
        }

        public static string PathGas
        {
            get { return External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Welnovel Gas 2", "AppProgram", string.Empty); }
        }

        public static string PathGasMl
        {
            get { return External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Welnovel Gas 2 ml", "AppProgram", string.Empty); }
        }

        public static string PathLiquidGas
        {
            get { return Path.Combine(PathAppWelnovel, @"LiquefiedGas 2\LiquefiedGas.exe"); }
        }

        public static string PathDha
        {
            get { return Path.Combine(PathAppWelnovel, @"DHA 2.0\DHA.exe"); }
        }

        public static string PathGasoline
        {
            get { return Path.Combine(PathAppWelnovel, @"Gasoline 2.0\Gasoline.exe"); }
        }

        public static string PathDistillation
        {
            get { return Path.Combine(PathAppWelnovel, @"Distillation 2.0\Distillation.exe"); }
        }

        public static string PathEnergetic30
        {
            // Taken from the registry as is, with no existence check and no default, so it may be
            // empty.
            get { return External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Energetic3", "Path", string.Empty); }
        }

        public static string PathEnergetic20
        {
            // Read from a value named Activator rather than Path under its own key.
            get { return External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Energy", "Activator", string.Empty); }
        }

        public static string PathShewhart
        {
            get { return Path.Combine(PathAppWelnovel, @"Shewhart2\ShewhartControlCards.exe"); }
        }

        public static string PathPolymer
        {
            get { return Path.Combine(PathAppWelnovel, @"Polymer\Polymer.exe"); }
        }

        public static string PathTrend
        {
            get { return Path.Combine(PathAppWelnovel, @"Trend 1.0\Trend.exe"); }
        }

        public static string PathUnitConverter
        {
            get { return Path.Combine(PathNavigator, @"utils\Transformer.exe"); }
        }

        public static string PathGasCalculator
        {
            get { return Path.Combine(PathNavigator, @"GasCalculator2.exe"); }
        }

        public static string PathTeamViewer
        {
            get { return Path.Combine(PathNavigator, @"utils\TeamViewerQS.exe"); }
        }

        public static string PathRuDesktop
        {
            get { return Path.Combine(PathNavigator, @"utils\rudesktop.exe"); }
        }

        public static string PathUltraViewer
        {
            // Fixed absolute path, not derived from the install root or the navigator folder.
            get { return @"C:\Program Files (x86)\UltraViewer\UltraViewer_Desktop.exe"; }
        }

        public static string PathAssistant
        {
            get { return Path.Combine(PathNavigator, @"utils\Assistant_fs.exe"); }
        }

        public static string PathAnyDesk
        {
            get { return Path.Combine(PathNavigator, @"utils\AnyDesk.exe"); }
        }

        public static string PathValidation
        {
            get { return Path.Combine(PathNavigator, @"Validation.exe"); }
        }

        public static string PathEvol
        {
            get { return Path.Combine(PathNavigator, @"utils\SGE-Welnovel eVol XR.exe"); }
        }

        public static string PathRar
        {
            get { return Path.Combine(PathNavigator, @"utils\Rar.exe"); }
        }

        public static string PathZip
        {
            get { return Path.Combine(PathNavigator, @"utils\7za.exe"); }
        }

        public static string PathFar
        {
            get { return Path.Combine(PathNavigator, @"utils\Far\Far.exe"); }
        }

        public static string PathFfMpeg
        {
            get { return Path.Combine(PathNavigator, @"utils\ffmpeg.exe"); }
        }

        public static string PathMd5Summer
        {
            get { return Path.Combine(PathNavigator, @"utils\winMd5Sum.exe"); }
        }

        public static string PathDataSettings
        {
            // Machine-wide ProgramData folder. Settings, logs, backups, docs and temp data all
            // hang off it.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel"); }
        }

        public static string PathBackup
        {
            get { return Path.Combine(PathDataSettings, @"Backup"); }
        }

        public static string PathDataPanel20
        {
            get { return Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\"); }
        }

        public static string PathDataBrowser
        {
            get { return Path.Combine(PathDataSettings, @"Browser\"); }
        }

        public static string PathScreenCast
        {
            get
            {
                // Reading this property creates the folder as a side effect, so it never returns a
                // path that does not exist at the time of the call.
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Welnovel Screen Cast");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string PathLogs
        {
            get { return Path.Combine(PathDataSettings, "Logs"); }
        }

        public static string PathLogsBrowser
        {
            get { return Path.Combine(PathLogs, @"Browser\"); }
        }

        public static string PathDocs
        {
            // Depends on Lang. If it is still null, Path.Combine throws, which is why Instance
            // must be created before these paths are used.
            get { return Path.Combine(PathDataSettings, @"Docs\", Lang); }
        }

        public static string PathLessons
        {
            get
            {
                // Chinese has no lessons of its own here and falls back to the English folder.
                var lang = Lang.Replace("chn", "eng");
                return Path.Combine(PathDataSettings, @"Lessons\", lang);
            }
        }

        public static string PathDocsSoftware
        {
            get { return Path.Combine(PathDocs, "software"); }
        }

        public static string PathLibrary
        {
            get { return Path.Combine(PathDocs, "library.html"); }
        }

        public static string PathGcTroubleshooting
        {
            // Built by string concatenation, so Lang is inserted verbatim between the info folder
            // and the page path.
            get { return Path.Combine(PathNavigator, @"info\" + Lang + @"\gc_troubleshooting\index.html"); }
        }

        public static string PathFaq
        {
            // Resolved through the reference library; an unknown "faq" id yields an empty string.
            get { return GetDocPath("faq"); }
        }

        public static string PathWelnovelCommon
        {
            get { return @"\\fileserver.example\common"; }
        }

        public static string PathContacts
        {
            get { return Path.Combine(PathDataBrowser, "Contacts\\contacts_" + Lang + ".html"); }
        }

        public static string PathRedmineAccounts
        {
            // Appended with a literal backslash because the share root has no trailing separator.
            get { return PathWelnovelCommon + @"\DataBase\RedmineAccounts.csv"; }
        }

        public NavigatorHelper()
        {
            // Runs first because the OEM selection below and many path properties read Lang.
            SetLang();

            Lib = Serializer.DeserializeFromString<Library>(Properties.Resources.Reference);
            StaticLog.LogInfo("Десериализация библиотеки");

            // A data root without a colon has no drive letter, as with a UNC share, and is treated
            // as remote. The audit-trail flag applies the same test to the GLP root, and only when
            // GLP is set up.
            IsRemoteDataStore = Analytic3DataPath.Root != null && !Analytic3DataPath.Root.Contains(":");
            IsRemoteAuditTrail = GLPCommon.IsGLPSetuped && !GLPCommon.RootFolder.Contains(":");

            // Hashes files and writes the version reports to the browser log folder, so
            // construction does disk I/O.
            CreateVersionList();

            // Picks the first OEM entry for the current language. The result is null when none
            // matches.
            Oem = Serializer.DeserializeFromString<List<NavigatorOem>>(Properties.Resources.OEM).FirstOrDefault(o => o.Lang == Lang);
        }

        /// <summary>
        /// Runs the start-up checks in order. CheckProfiles must come before CheckWatchedFiles,
        /// which lists the profiles folder and would throw if it were missing. The error variable
        /// is advanced before each step, so the single catch logs which step failed. A failure
        /// skips every later step.
        /// </summary>
        public void Preparation()
        {
            var error = "Нет папки профилей соединений";
            try
            {
                CheckProfiles();
                error = "Ошибка создания простого аудита";
                CheckWatchedFiles();
                error = "Ошибка перемещения файлов из папки Temp в защищенный DataStore";
                // Copies anything left in the settings Temp folder into the protected data store.
                MoveTempToDataStore(Path.Combine(PathDataSettings, @"Temp"));
                error = "Ошибка создания видео по скриншотам (если запись была завершена некорректно)";
                // Encodes any screenshots left behind by a recording that did not finish normally.
                CreateVideo();
                error = string.Empty;
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | Preparation | " + error);
            }
        }

        /// <summary>
        /// Creates the panel's connection-profile folder if it is absent. Failures go to the user
        /// as a message box rather than the log.
        /// </summary>
        private static void CheckProfiles()
        {
            string path = Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\Profiles");
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    StaticLog.LogInfo(string.Format("Создана папка {0}", path));
                }
            }
            catch
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorCreateProfilesFolder, path));
            }
        }

        /// <summary>
        /// Mirrors every file under the given folder into the same relative location under the data
        /// root, overwriting existing files, then deletes the whole folder. For example,
        /// Temp\A\b.txt goes to Root\A\b.txt. Any exception aborts the loop before the delete, so
        /// the folder and its remaining files are kept and the move can run again on the next
        /// start.
        /// </summary>
        public void MoveTempToDataStore(string targetPath)
        {
            if (!Directory.Exists(targetPath))
                return;
            try
            {
                foreach (var old in Directory.GetFiles(targetPath, "*", SearchOption.AllDirectories))
                {
                    var fname = Path.GetFileName(old);
                    if (fname == null)
                        continue;

                    var target = old.Replace(targetPath, Analytic3DataPath.Root);
                    var ndir = Path.GetDirectoryName(target);
                    // Folder creation and copy run under SecureUser.TryImpersonate, so the data
                    // store needs only that account's rights, not the current user's.
                    using (SecureUser.TryImpersonate())
                    {
                        if (ndir != null && !Directory.Exists(ndir))
                            Directory.CreateDirectory(ndir);
                        File.Copy(old, target, true);
                    }
                }
                Directory.Delete(targetPath, true);
                StaticLog.LogInfo("Папка Temp перемещена");
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | MoveTempToDataStore");
            }
        }

        private static void SetLang()
        {
            // The older Panels key takes priority. When it has no Language value, the
            // CrystallPanels2 key is read, and "eng" is the final default.
            Lang = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Panels", "Language", (string)null) ?? External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\\CrystallPanels2", "Language", "eng");
        }

        /// <summary>
        /// Builds a menu mirroring the folder tree at path and opens it straight away. runMethod is
        /// attached only to file items, not to folders.
        /// </summary>
        public static void OpenContextMenu(string path, RoutedEventHandler runMethod)
        {
            var contextMenu = new ContextMenu();
            CreateMenuItemsDirs(contextMenu, path, runMethod);
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Recurses into each subfolder before adding the files of the current level, so folders
        /// appear first. A folder with no files at any depth is skipped. An access error shows a
        /// message and stops filling this level.
        /// </summary>
        public static void CreateMenuItemsDirs(ItemsControl contextMenu, string path, RoutedEventHandler runMethod)
        {
            try
            {
                if (!Directory.Exists(path))
                    return;

                foreach (var directory in Directory.GetDirectories(path))
                {
                    if (!Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories).Any())
                        continue;

                    // Tag carries the full folder path; the header shows only the last segment.
                    var item = new MenuItem { Header = Path.GetFileName(directory), Tag = directory, Icon = GetIcon("IconFolder", 16) };
                    CreateMenuItemsDirs(item, directory, runMethod);
                    contextMenu.Items.Add(item);
                }
                CreateMenuItemsFiles(contextMenu, path, runMethod);
            }
            catch
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorFolderAccessDenide, path));
            }
        }

        /// <summary>
        /// Adds one clickable item per file, keyed in Tag by full path, with the header stripped of
        /// the extension.
        /// </summary>
        public static void CreateMenuItemsFiles(ItemsControl item, string path, RoutedEventHandler runMethod)
        {
            try
            {
                if (!Directory.Exists(path))
                    return;

                foreach (var file in Directory.GetFiles(path))
                {
                    var ext = Path.GetExtension(file);
                    if (ext == null)
                        continue;

                    var fileName = Path.GetFileNameWithoutExtension(file);
                    // Icon resource key is "IconFile" plus the lower-cased extension, for example
                    // "IconFile.pdf". A file without an extension gets "IconFile". An unknown key
                    // leaves the rectangle unfilled.
                    var menuItem = new MenuItem { Header = fileName, Tag = file, Icon = GetIcon("IconFile" + ext.ToLower(), 16) };
                    menuItem.Click += runMethod;
                    item.Items.Add(menuItem);
                }
            }
            catch
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorFolderAccessDenide, path));
            }
        }

        /// <summary>
        /// Returns a square rectangle painted with the named brush resource. TryFindResource gives
        /// null for a missing key, so a missing resource yields a blank square, not an exception.
        /// </summary>
        public static Rectangle GetIcon(string resourseName, int width = 16)
        {
            try
            {
                return new Rectangle { Fill = Application.Current.TryFindResource(resourseName) as Brush, Width = width, Height = width };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Serializes any XAML-writable object, replacing the file if it exists, under the
        /// impersonated account.
        /// </summary>
        public static void SaveXaml(object obj, string file)
        {
            using (SecureUser.TryImpersonate())
            {
                using (var stream = File.Open(file, FileMode.Create))
                {
                    XamlWriter.Save(obj, stream);
                }
            }
        }

        /// <summary>
        /// Loads a XAML file, and when its root can be paginated writes an XPS next to it with the
        /// same name, then deletes the source XAML. Content that cannot be paginated returns early
        /// and leaves the XAML untouched. Errors are logged, not thrown.
        /// </summary>
        public static void SaveAsXps(string fileName)
        {
            try
            {
                var fileInfo = new FileInfo(fileName);
                object content;
                using (var stream = fileInfo.OpenRead())
                {
                    // The base URI lets relative references inside the XAML, such as images,
                    // resolve against the file's own folder.
                    var ctx = new ParserContext { BaseUri = new Uri(fileInfo.FullName, UriKind.Absolute) };
                    content = XamlReader.Load(stream, ctx);
                }
                var source = content as IDocumentPaginatorSource;
                if (source == null)
                    return;

                // Swaps the extension text, so for example report.xaml becomes report.xps.
                // CreateXpsReport repeats this rule to find the output.
                var filenameXps = fileName.Replace(Path.GetExtension(fileName), ".xps");
                using (SecureUser.TryImpersonate())
                {
                    using (var package = Package.Open(filenameXps, FileMode.Create))
                    {
                        using (var document = new XpsDocument(package, CompressionOption.Maximum))
                        {
                            BasePackagingPolicy packagingPolicy = new XpsPackagingPolicy(document);
                            var serializer = new XpsSerializationManager(packagingPolicy, false);
                            DocumentPaginator paginator = source.DocumentPaginator;
                            // Wraps the paginator with a page size of 793.76 by 1122.56 and
                            // margins of 56.7, in WPF device-independent units of 1/96 inch.
                            paginator = new DocumentPaginatorWrapper(paginator, new Size(793.76, 1122.56), new Size(56.7, 56.7));

                            serializer.SaveAsXaml(paginator);

                            // The source is deleted only after serialization completes inside the
                            // open package, so a failed write keeps the XAML.
                            File.Delete(fileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLog.LogError("NavigatorHelper | SaveAsXps: " + ex.Message);
            }
        }

        /// <summary>
        /// Converts the XAML report to XPS and then signs the result. Signing quietly does nothing
        /// when no XPS was produced, because SignXpsDocument checks that the file exists.
        /// </summary>
        public static void CreateXpsReport(string fileXaml)
        {
            try
            {
                SaveAsXps(fileXaml);
                SignXpsDocument(fileXaml.Replace(Path.GetExtension(fileXaml), ".xps"));
            }
            catch (Exception ex)
            {
                StaticLog.LogError("Welnovel | CreateXpsReport | " + fileXaml + " | " + ex.Message);
            }
        }

        /// <summary>
        /// Signs in place with the active account's certificate. It does nothing when no account is
        /// active, when that account has no certificate bytes, or when the file is missing.
        /// </summary>
        public static void SignXpsDocument(string file)
        {
            if (AccountManager.Instance.Active == null || AccountManager.Instance.Active.Certificate.Length == 0)
                return;

            if (!File.Exists(file))
                return;

            using (SecureUser.TryImpersonate())
            {
                // The certificate bytes are loaded with an empty password and as exportable.
                var certificate = new X509Certificate2(AccountManager.Instance.Active.Certificate, "", X509KeyStorageFlags.Exportable);

                var document = new XpsDocument(file, FileAccess.ReadWrite);
                // Embeds the certificate in the signature and places no restrictions on altering
                // parts.
                document.SignDigitally(certificate, true, XpsDigSigPartAlteringRestrictions.None);

                document.Close();
            }
        }

        /// <summary>
        /// Lists one line per signature: signing time, two spaces, then the text after "CN=" on the
        /// first line of the certificate's text form that contains it. Non-.xps files and unsigned
        /// documents give an empty string.
        /// </summary>
        public static string SignatureInfo(string file)
        {
            if (Path.GetExtension(file) != ".xps")
                return string.Empty;

            var document = new XpsDocument(file, FileAccess.Read);
            var info = string.Empty;
            foreach (var digitalSignature in document.Signatures)
            {
                var name = Regex.Match(digitalSignature.SignerCertificate.ToString(), ".*CN=(.*)\\r\\n", RegexOptions.IgnoreCase);
                if (!string.IsNullOrEmpty(info))
                    info += Environment.NewLine;
                info += digitalSignature.SigningTime + "  " + name.Groups[1].Value;
            }

            document.Close();

            return info;
        }

        /// <summary>
        /// Collects the installed components and protected modules that exist on disk, then fills
        /// in file versions and actual MD5s, appends firmware versions from connection profiles,
        /// and writes the reports. Entries with a missing path are dropped by AddVersion.
        /// </summary>
        private void CreateVersionList()
        {
            BuildVersion = External.GetSafeRegistryValue(Registry.LocalMachine, @"Software\Welnovel\Browser", "Version", string.Empty);

            _versions = new ObservableCollection<Version>();
            const string extension = "Extension\\";

            // Prefers the 3.1 analytic folder for the core and extension modules, falling back to
            // the 3.0 one.
            var analyticDir = Path.GetDirectoryName(File.Exists(PathAnalytic31) ? PathAnalytic31 : PathAnalytic30) ?? string.Empty;
            var analyticPath = Path.Combine(analyticDir, "Analytic3Core.dll");

            // The gas calculation module is looked up beside whichever gas program exists. With
            // neither, the empty folder makes the module path a bare file name.
            var gasDir = File.Exists(PathGas) ? (Path.GetDirectoryName(PathGas) ?? string.Empty) : File.Exists(PathGasMl) ? (Path.GetDirectoryName(PathGasMl) ?? string.Empty) : string.Empty;

            // Protected entries carry an expected hash. One exception here stops all later
            // entries, while the ones already added are kept.
            try
            {
                AddVersion(new Version { Name = "Analytic3Core.dll", Path = analyticPath, Hash = "183cfadacae1872240739164795ebcb4", IsProtected = true });
                AddVersion(new Version { Name = Properties.Resources.InfoBuild, Path = PathAnalytic31, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.ApplicationTitle, Path = PathNavigator + "\\Browser.exe", IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.StartControlPanel, Path = PathPanel20 });
                AddVersion(new Version { Name = Properties.Resources.StartMsdTuner, Path = PathMsTuner });
                AddVersion(new Version { Name = Properties.Resources.LicenseConfiguratorHPLC, Path = PathHplc });
                AddVersion(new Version { Name = Properties.Resources.LicenseChromGas, Path = PathGas, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseChromGas, Path = PathGasMl, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseLiquidGas2, Path = PathLiquidGas, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseDHA, Path = PathDha, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseGasoline, Path = PathGasoline, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseDistillation7169, Path = PathDistillation, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseEnergetic3 + " 2.0", Path = PathEnergetic20, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.LicenseEnergetic3 + " 3.0", Path = PathEnergetic30, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.StartShewhart, Path = PathShewhart, IsCheckCompatibility = true });
                AddVersion(new Version { Name = Properties.Resources.StartPyrolyzer, Path = PathPyrolyzer });

                AddVersion(new Version { Name = "AnlCheckup.dll", Path = Path.Combine(analyticDir, "AnlCheckup.dll"), Hash = "b55a8ef086260598cb47893e25a34799", IsProtected = true });
                AddVersion(new Version { Name = "AnlProcess.dll", Path = Path.Combine(analyticDir, "AnlProcess.dll"), Hash = "a835256ef0906df0e8ab691fe4ac42da", IsProtected = true });
                AddVersion(new Version { Name = "Welnovel.Analytic31.Gost31369_2021.dll", Path = Path.Combine(analyticDir, extension + "Welnovel.Analytic31.Gost31369_2021.dll"), Hash = "8fc9f1b0984c50c24f510c8bf9b87f1b", IsProtected = true });
                AddVersion(new Version { Name = "Welnovel.Analytic31.Gost31371_7_2020.dll", Path = Path.Combine(analyticDir, extension + "Welnovel.Analytic31.Gost31371_7_2020.dll"), Hash = "785f319ac4379775d37162131f6bc771", IsProtected = true });
                AddVersion(new Version { Name = "Welnovel.Analytic31.Gost34704_2020.dll", Path = Path.Combine(analyticDir, extension + "Welnovel.Analytic31.Gost34704_2020.dll"), Hash = "9acca8c5f2b704c49a69708eb737a7e4", IsProtected = true });
                AddVersion(new Version { Name = "Welnovel.Analytic31.Gost34723_2021.dll", Path = Path.Combine(analyticDir, extension + "Welnovel.Analytic31.Gost34723_2021.dll"), Hash = "c894d5ca5b319ab264133f715a129eb6", IsProtected = true });
                AddVersion(new Version { Name = "Calculation.GOST31371P7.dll", Path = Path.Combine(gasDir, "Calculation.GOST31371P7.dll"), Hash = "bffb9baa936716d1ef85c578e6ae3e9e", IsProtected = true });
                AddVersion(new Version { Name = "Calculation.GOST_P_53367_2009.dll", Path = Path.Combine(analyticDir, extension + "Calculation.GOST_P_53367_2009.dll"), Hash = "22f68ada7e8ef7ba0a1b63a7b31ecd7b", IsProtected = true });
                AddVersion(new Version { Name = "Calculation.ISO6974_GOST31371P1.dll", Path = Path.Combine(analyticDir, extension + "Calculation.ISO6974_GOST31371P1.dll"), Hash = "58a759212161cdcc397b3a4adfac85ae", IsProtected = true });
                AddVersion(new Version { Name = "Calculation.ISO6976_GOST31369.dll", Path = Path.Combine(analyticDir, extension + "Calculation.ISO6976_GOST31369.dll"), Hash = "354ac4c672161619b2671f71570860dc", IsProtected = true });
                AddVersion(new Version { Name = "SGE-Welnovel eVol XR.exe", Path = PathNavigator + "\\utils\\SGE-Welnovel eVol XR.exe", Hash = "03776fec2da963f1e816741b3d7125df", IsProtected = true });
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | CreateVersionList | AddVersion");
            }

            foreach (var version in _versions)
            {
                version.VersionValue = GetFileVersion(version.Path);
                // When version.Path is rooted, Path.Combine returns it unchanged, so the hash is
                // taken of the file at that path.
                var hash = CalcMd5Checksum(Path.Combine(PathAppWelnovel, version.Path));
                // Compared before Hash is overwritten with the actual value. Entries without an
                // expected hash have null here, so their IsHashCorrect is always false and the
                // flag is meaningful only for protected entries.
                version.IsHashCorrect = version.Hash == hash;
                version.Hash = hash;
            }

            // Firmware entries are added after the hashing loop, so their Hash field keeps the
            // unit serial and is never replaced by an MD5.
            AddFirmwareVersions();

            SaveVersions();
        }

        /// <summary>
        /// Admits an entry only if its file exists. Entries with an expected hash go to the
        /// protected group, all others to the analytic group.
        /// </summary>
        private void AddVersion(Version version)
        {
            if (!File.Exists(version.Path))
                return;

            version.Group = version.IsProtected ? Properties.Resources.AuditGroupProtected : Properties.Resources.StartAnalytic;

            _versions.Add(version);
        }

        /// <summary>
        /// Reads every *.profile in the panel profiles folder and adds one entry per UnitVersion,
        /// grouped under the profile's Name. Each profile is parsed in its own try, so a malformed
        /// file is logged and the next one is tried.
        /// </summary>
        private void AddFirmwareVersions()
        {
            if (!Directory.Exists(Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\Profiles")))
                Directory.CreateDirectory(Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\Profiles"));

            var profilePaths = Directory.GetFiles(Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\Profiles"), "*.profile");

            if (profilePaths.Length < 1)
                return;

            foreach (var profilePath in profilePaths)
            {
                try
                {
                    var doc = XDocument.Parse(File.ReadAllText(profilePath));

                    var root = doc.Element("Profile");
                    if (root == null)
                        return;

                    var nameElement = root.Element("Name");
                    var nameProfile = nameElement != null ? nameElement.Value : "";

                    var unitVersions = root.Element("UnitVersions");
                    if (unitVersions == null) return;

                    foreach (var item in unitVersions.Elements("UnitVersion"))
                    {
                        var version = new Version
                        {
                            Group = string.Format(Properties.Resources.InfoConnectionName, nameProfile),
                            Name = GetXElementValue(item, "Name").Replace(" - ", "-"),
                            VersionValue = GetXElementValue(item, "Version").Replace(" ", "").Replace("v", ""),
                            Hash = GetXElementValue(item, "Serial"),
                        };
                        _versions.Add(version);
                    }
                }
                catch
                {
                    StaticLog.LogError("NavigatorHelper | AddFirmwareVersions");
                }
            }
            StaticLog.LogInfo("Список версий прошивок создан");
        }

        /// <summary>
        /// Reads an attribute, not a child element, named id. An empty string stands in for an
        /// absent attribute, so the callers' Replace calls never see null.
        /// </summary>
        private static string GetXElementValue(XElement element, string id)
        {
            var xElement = element.Attribute(id);
            return xElement != null ? xElement.Value : string.Empty;
        }

        /// <summary>
        /// Reads the whole file into memory and returns the MD5 as 32 lower-case hex digits with
        /// the dashes that BitConverter inserts removed ("AB-CD-..." becomes "abcd..."). A missing
        /// file gives an empty string.
        /// </summary>
        public static string CalcMd5Checksum(string path)
        {
            if (!File.Exists(path))
                return string.Empty;

            using (var file = File.OpenRead(path))
            {
                var md5 = new MD5CryptoServiceProvider();
                var buffer = new Byte[file.Length];
                file.Read(buffer, 0, (int)file.Length);
                return BitConverter.ToString(md5.ComputeHash(buffer)).ToLower().Replace("-", string.Empty);
            }
        }

        private static string GetFileVersion(string path)
        {
            // Empty for a missing file. For an existing file, FileVersion comes from the version
            // resource and can be null when the file has none.
            return !File.Exists(path) ? string.Empty : FileVersionInfo.GetVersionInfo(path).FileVersion;
        }

        public static string GetEnlargedString(string str)//расширяем строку для выравнивания  
        {
            // Right-pads with spaces to 26 characters; longer strings come back unchanged. For
            // example, "Panel" gains 21 spaces.
            while (str.Length < VersionStringLength)
            {
                str += " ";
            }
            return str;
        }

        /// <summary>
        /// Maintains the list of tracked profile and method files, saved in WatchedFiles.xml. Known
        /// entries are re-hashed and flagged when missing or changed, new files are added, and the
        /// list is saved back.
        /// </summary>
        private void CheckWatchedFiles()
        {
            if (!Directory.Exists(PathLogsBrowser))
                Directory.CreateDirectory(PathLogsBrowser);

            try
            {
                WatchedFiles = File.Exists(PathLogsBrowser + @"WatchedFiles.xml") ? Serializer.DeserializeFromXml<ObservableCollection<WatchedFile>>(PathLogsBrowser + @"WatchedFiles.xml") : new ObservableCollection<WatchedFile>();
            }
            catch
            {
                // An unreadable list file is deleted and the method stops. WatchedFiles keeps its
                // previous value (null on first run), and the list is rebuilt from scratch on the
                // next start.
                StaticLog.LogError("NavigatorHelper | CheckWatchedFiles | Ошибка десериализации WatchedFiles.xml");
                DeleteWatchedFiles();
                return;
            }

            // Top-level profiles only, but method files are searched at any depth under Projects.
            // This call needs the Profiles folder, which CheckProfiles creates earlier in
            // Preparation.
            var profilePaths = Directory.GetFiles(Path.Combine(PathDataPanel20, "Profiles"), "*.profile", SearchOption.TopDirectoryOnly);
            var methodPaths = Directory.Exists(Analytic3DataPath.Projects) ? Directory.GetFiles(Analytic3DataPath.Projects, "*.mthx", SearchOption.AllDirectories) : new string[0];
            var paths = profilePaths.Union(methodPaths);

            foreach (var watchedFile in WatchedFiles)
            {
                // Missing entries stay in the list marked as not existing, so removals remain
                // visible.
                if (!File.Exists(watchedFile.Path))
                {
                    watchedFile.IsExists = false;
                    IsWatchedFilesChanged = true;
                    continue;
                }

                watchedFile.IsExists = true;
                var fi = new FileInfo(watchedFile.Path);
                var hash = CalcMd5Checksum(watchedFile.Path);

                // Unchanged hash leaves LastChange as it was. A change records the new hash and
                // the file's last write time.
                if (watchedFile.Hash == hash) continue;

                IsWatchedFilesChanged = true;
                watchedFile.Hash = hash;
                watchedFile.LastChange = string.Format("{0:yyyy-MM-dd HH:mm:ss}", fi.LastWriteTime);
            }

            foreach (var path in paths)
            {
                // Only paths not yet tracked are added. New files do not raise
                // IsWatchedFilesChanged.
                if (WatchedFiles.FirstOrDefault(item => item.Path == path) != null)
                    continue;

                var fi = new FileInfo(path);

                var isMethod = path.Contains(".mthx");
                // Method display path is the path under Projects without the .methods folder and
                // extension. For example, Projects\Lab\.methods\Gas.mthx becomes Lab\Gas. For a
                // profile, only the bare name is shown, so GC1.profile becomes GC1.
                var displayPath = isMethod
                    ? path.Replace(Analytic3DataPath.Projects + "\\", "").Replace("\\.methods", "").Replace(".mthx", "")
                    : Path.GetFileNameWithoutExtension(path.Replace(".profile", ""));

                WatchedFiles.Add(new WatchedFile
                {
                    Path = path,
                    DisplayPath = displayPath,
                    Hash = CalcMd5Checksum(path),
                    CreationDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", fi.CreationTime),
                    LastChange = string.Empty,
                    IsExists = true,
                    IsMethod = isMethod
                });
            }

            Serializer.SerializeToXml(WatchedFiles, PathLogsBrowser + @"WatchedFiles.xml");
            StaticLog.LogInfo("Создан файл WatchedFiles.xml");
        }

        private static void DeleteWatchedFiles()
        {
            try
            {
                File.Delete(PathLogsBrowser + @"WatchedFiles.xml");
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | DeleteWatchedFiles");
            }
        }

        /// <summary>
        /// Writes three reports to the browser log folder. Versions.txt holds the unprotected
        /// non-firmware lines, VersionsFull.txt adds the grouped firmware lines, and Versions.xml
        /// holds every entry including protected ones.
        /// </summary>
        private void SaveVersions()
        {
            try
            {
                if (!Directory.Exists(PathLogsBrowser))
                    Directory.CreateDirectory(PathLogsBrowser);
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | SaveVersions | CreateDirectory(PathLogsBrowser)");
            }

            if (_versions.Count < 1)
                return;

            var str = string.Empty;
            var isSaveMinimum = false;
            foreach (var version in _versions)
            {
                if (version.IsProtected)
                    continue;

                // The first entry whose group contains a colon triggers writing the text gathered
                // so far as Versions.txt. If no such group occurs, Versions.txt is not written by
                // this call.
                if (!isSaveMinimum && version.Group.Contains(":"))
                {
                    File.WriteAllText(Path.Combine(PathLogsBrowser, "Versions.txt"), str);
                    isSaveMinimum = true;
                }

                // A colon-containing group gets a padded heading line the first time its name
                // appears in the text.
                if (!str.Contains(version.Group) && version.Group.Contains(":"))
                        str += Environment.NewLine + GetEnlargedString(version.Group) + Environment.NewLine;

                str += GetEnlargedString(version.Name) + "\t" + version.VersionValue + Environment.NewLine;
            }
            File.WriteAllText(Path.Combine(PathLogsBrowser, "VersionsFull.txt"), str);
            Serializer.SerializeToXml(_versions, Path.Combine(PathLogsBrowser, "Versions.xml"));
            StaticLog.LogInfo("Список версий в файле Versions.xml создан");
        }

        public static void OpenVersionList()
        {
            var path = Path.Combine(PathLogsBrowser, "VersionsFull.txt");
            if (!File.Exists(path))
                return;

            // Opens the full version report in Notepad by its fixed Windows path; nothing happens
            // when the report has not been written.
            Process.Start(@"c:\windows\notepad.exe", path);
        }

        /// <summary>
        /// Resolves a help section to its document path. As a side effect it stores the section
        /// header in StartParameter. Unknown section or document ids return an empty string and
        /// leave StartParameter unchanged.
        /// </summary>
        public static string GetDocPathByHelpId(string id)
        {
            var section = Lib.HelpSections.FirstOrDefault(s => s.Id == id);
            if (section == null)
                return string.Empty;
            id = section.DocumentId;

            var doc = Lib.Documents.FirstOrDefault(s => s.Id == id);
            if (doc == null)
                return string.Empty;

            StartParameter = section.Header;

            return Path.Combine(PathDataSettings, doc.Path);
        }

        /// <summary>
        /// Library document paths are relative to the ProgramData settings folder; an unknown id
        /// gives an empty string.
        /// </summary>
        public static string GetDocPath(string id)
        {
            var doc = Lib.Documents.FirstOrDefault(s => s.Id == id);
            return doc != null ? Path.Combine(PathDataSettings, doc.Path) : string.Empty;
        }

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher of the thread that constructed this
        /// instance, so screenshots are taken on that thread.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// One reusable bitmap sized to the primary screen only, at 16 bits per pixel; every frame
        /// overwrites it.
        /// </summary>
        private readonly Bitmap _bitmap = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, PixelFormat.Format16bppRgb555);
        /// <summary>
        /// Alpha 80 of 255 gives a translucent yellow highlight around the cursor.
        /// </summary>
        private readonly SolidBrush _brush = new SolidBrush(Color.FromArgb(80, Color.Yellow));

        /// <summary>
        /// Starts a screenshot every 100 ms.
        /// </summary>
        public void ScreenRecordStart()
        {
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            // Removing before adding keeps the handler attached once even when recording is
            // started twice.
            _timer.Tick -= TimerOnTick;
            _timer.Tick += TimerOnTick;
            _timer.Start();

            IsScreenRecording = true;
            IsScreenProcessing = false;
        }

        void TimerOnTick(object sender, EventArgs eventArgs)
        {
            SaveScreen();
        }

        /// <summary>
        /// Stops capturing and encodes the collected frames. IsScreenProcessing stays true until
        /// the encoder reports completion in CreateVideo.
        /// </summary>
        public void ScreenRecordStop()
        {
            _timer.Stop();

            IsScreenProcessing = true;

            CreateVideo();
        }

        private void SaveScreen()
        {
            try
            {
                // Grabs the primary screen from its top-left corner into the shared bitmap.
                _graphics = Graphics.FromImage(_bitmap);

                _graphics.CopyFromScreen(0, 0, 0, 0, _bitmap.Size);

                CursorCapture.CursorInfo cursorInfo;
                cursorInfo.cbSize = Marshal.SizeOf(typeof (CursorCapture.CursorInfo));
                if (CursorCapture.GetCursorInfo(out cursorInfo))
                {
                    // A flags value of 1 is CURSOR_SHOWING in the Win32 cursor info; a hidden
                    // cursor is not drawn.
                    if (cursorInfo.flags == 1)
                    {
                        CursorCapture.Iconinfo iconInfo;
                        var isIconInfo = CursorCapture.GetIconInfo(CursorCapture.CopyIcon(cursorInfo.hCursor), out iconInfo);
                        if (isIconInfo)
                        {
                            // Subtracting the hotspot gives the icon's top-left corner. The
                            // 40-pixel circle is centred on that corner, which for an arrow cursor
                            // with hotspot (0,0) is the pointer tip.
                            var x = cursorInfo.ptScreenPos.x - iconInfo.xHotspot;
                            var y = cursorInfo.ptScreenPos.y - iconInfo.yHotspot;
                            _graphics.FillEllipse(_brush, x - 20, y - 20, 40, 40);
                            // DrawIcon needs a device context, so the HDC is taken from the
                            // Graphics and released immediately after.
                            CursorCapture.DrawIcon(_graphics.GetHdc(), x, y, cursorInfo.hCursor);
                            _graphics.ReleaseHdc();
                        }
                    }
                }

                // Millisecond timestamps in the name keep frames taken within one second distinct.
                var fullpath = Path.Combine(PathScreenCast, string.Format("{0:yyyy-MM-dd HH-mm-ss.fff}.png", DateTime.Now));

                if (!Directory.Exists(PathScreenCast))
                    Directory.CreateDirectory(PathScreenCast);

                _bitmap.Save(fullpath, ImageFormat.Png);
            }
            catch
            {
                StaticLog.LogError("Сохранение скриншота");
            }
        }

        /// <summary>
        /// Encodes every PNG in the screencast folder into a timestamped .webm using the bundled
        /// ffmpeg. It returns without doing anything when there are no frames or no ffmpeg.
        /// </summary>
        private void CreateVideo()
        {
            if (!Directory.Exists(PathScreenCast))
                return;

            var list = Directory.GetFiles(PathScreenCast, "*.png");
            if (list.Length < 1)
                return;

            var ffmpeg = Path.Combine(PathNavigator, "utils/ffmpeg.exe");
            if (!File.Exists(ffmpeg))
                return;

            var screenShoot = Path.Combine(PathScreenCast, "%06d.png");
            var pathVideo = PathScreenCast;
            var videoFile = Path.Combine(pathVideo, string.Format("Record {0:yyyy-MM-dd HH-mm-ss}.webm", DateTime.Now));
            // With -r 2 placed before -i, the image frames are read at 2 per second, and -y lets
            // ffmpeg overwrite an existing output file.
            var parameter = string.Format("-r 2 -y -i \"{0}\" \"{1}\"", screenShoot, videoFile);

            if (!Directory.Exists(pathVideo))
                Directory.CreateDirectory(pathVideo);

            var counter = 0;
            long size = 0;
            // Renames frames to 000000.png, 000001.png and so on, in the order GetFiles returns
            // them, to match the %06d input pattern. A frame whose byte size equals the last kept
            // frame is deleted as a likely duplicate, so still periods shrink in the video.
            foreach (var screenShooter in list)
            {
                var fi = new FileInfo(screenShooter);
                if (fi.Length == size)
                    fi.Delete();
                else
                {
                    fi.MoveTo(Path.Combine(PathScreenCast, string.Format("{0:d6}.png", counter)));
                    size = fi.Length;
                    counter++;
                }
            }

            // ffmpeg output is delivered through a callback and marshalled to the UI thread,
            // because it updates bound properties and opens Explorer.
            ProcessExecutor.Start(ffmpeg, parameter, output =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Only the line containing both "video:" and "global headers:", which ffmpeg
                    // prints in its final summary, is taken as completion. All other lines are
                    // ignored.
                    if (!output.Contains("video:") || !output.Contains("global headers:"))
                        return;

                    IsScreenProcessing = false;
                    IsScreenRecording = false;

                    try
                    {
                        // Frames are deleted only after a finished encode, so an encode that never
                        // completes leaves them for Preparation to retry.
                        foreach (var file in Directory.GetFiles(PathScreenCast, "*.png"))
                            File.Delete(file);

                        ShowFile(videoFile);
                    }
                    catch
                    {
                        StaticLog.LogError("Удаление скриншотов");
                    }
                }));
            });
        }

        /// <summary>
        /// Opens an Explorer window with the file selected; launch errors are logged.
        /// </summary>
        public static void ShowFile(string fileName)
        {
            try
            {
                var cmd = new Process();
                var startInfo = new ProcessStartInfo();
                var file = fileName;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                startInfo.FileName = "explorer";
                startInfo.Arguments = "/n, /select, " + file;
                cmd.StartInfo = startInfo;
                cmd.Start();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Asks whether to file a bug. "No" just reveals the video. "Yes" copies the video into a
        /// new timestamped folder on the common share, writes a .task file named after the tester,
        /// and navigates the main frame to the bug collector page.
        /// </summary>
        private static void CreateBugEvent(string videoFile)
        {
            var main = Application.Current.MainWindow as MainWindow;
            if (main == null)
                return;

            App.ActivateWindow(main);

            if (MessageBox.Show("Создать запись в Баг-коллекторе?", "", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                ShowFile(videoFile);
                return;
            }

            var pathEvent = Path.Combine(PathWelnovelCommon, "BugCollector\\Текущее\\Программы\\Аналитик\\Новое", DateTime.Now.ToString("yyMMdd-HHmmss"));
            var pathTask = Path.Combine(pathEvent, BrowserSettings.Instance.Tester + ".task");
            var file = Path.GetFileName(videoFile);
            if (file == null)
                return;

            // The copy runs first because FileCopySafety creates the event folder, which the
            // following WriteAllText needs.
            FileCopySafety(videoFile, Path.Combine(pathEvent, file));
            File.WriteAllText(pathTask, "Смотри видео", Encoding.UTF8);

            var ns = main.FrameContent.NavigationService;
            if (ns == null)
                return;

            // The page is created once and then reused from the static property.
            if (BugCollector == null)
                BugCollector = new PageBugCollector();
            ns.Navigate(BugCollector);
        }

        /// <summary>
        /// Launches the file by name with its own folder as the working directory, so programs that
        /// load files relative to the current folder find them. A missing file shows a message
        /// instead of starting anything.
        /// </summary>
        public static void StartInWorkingDir(string path)
        {
            var directory = Path.GetDirectoryName(path);
            var name = Path.GetFileName(path);
            if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(name) || !File.Exists(path))
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorFileNotFound, path));
                return;
            }

            try
            {
                new Process { StartInfo = new ProcessStartInfo { FileName = name, WorkingDirectory = directory } }.Start();
            }
            catch
            {
                StaticLog.LogError("PageStart | StartInWorkingDir | path");
            }
        }

        /// <summary>
        /// Starts a new copy of this executable with key as its arguments, optionally using a shell
        /// verb given in mode, then shuts the current app down. If the start fails, the current app
        /// keeps running.
        /// </summary>
        public static void Restart(string key, string mode = null)
        {
            var app = Application.Current;
            var process = new Process
            {
                StartInfo =
                {
                    FileName = Application.ResourceAssembly.Location,
                    Arguments = key,
                    Verb = (mode == null) ? string.Empty : mode,
                }
            };
            try
            {
                process.Start();
                // Waits half a second between launching the new instance and shutting down.
                Thread.Sleep(500);
                app.Shutdown();
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | Restart");
            }
        }

        /// <summary>
        /// Returns true after showing a warning when the program at path is too old. The message
        /// names the panel version and whichever of the three known programs path matches, or an
        /// empty name when none matches.
        /// </summary>
        public static bool ShowMessageMsdxCompatible(string path)
        {
            if (IsMsdxCompatible(path))
                return false;

            var app = string.Empty;
            if (path == PathAnalytic30)
                app = Properties.Resources.MessageMsdxCompatible30;
            if (path == PathAnalytic31)
                app = Properties.Resources.MessageMsdxCompatible31;
            if (path == PathSpectrum)
                app = Properties.Resources.MessageMsdxCompatibleSpectrum;

            MessageBox.Show(string.Format(Properties.Resources.MessageMsdxCompatiblePanelVersion, GetFileVersion(PathPanel20), app));

            return true;
        }

        /// <summary>
        /// Takes seven characters from index 4 of the file version, padded with "0000", removes the
        /// dots, and requires at least 181211. For example, "1.0.18.1211" gives "18.1211", which
        /// becomes 181211 and passes. A missing file counts as compatible; a value that does not
        /// parse counts as incompatible.
        /// </summary>
        public static bool IsMsdxCompatible(string path)
        {
            if (!File.Exists(path))
                return true;

            int fileVersion;
            if (!int.TryParse((GetFileVersion(path) + "0000").Substring(4, 7).Replace(".", ""), System.Globalization.NumberStyles.Integer, new System.Globalization.NumberFormatInfo(), out fileVersion))
                return false;

            return fileVersion >= 181211;
        }

        /// <summary>
        /// Converts a decimal string to a dotted IPv4 address. IPAddress(long) takes the lowest
        /// byte as the first octet, so "16777343" (0x0100007F) becomes 127.0.0.1. Non-numeric or
        /// out-of-range input is logged and gives an empty string.
        /// </summary>
        public static string GetIpFromString(string textDigit)
        {
            try
            {
                return new IPAddress(Convert.ToInt64(textDigit)).ToString();
            }
            catch
            {
                StaticLog.LogError("NavigatorHelper | GetIpFromString | Ошибка конвертации IP-адреса ");
                return string.Empty;
            }
        }

        /// <summary>
        /// Cleans both paths, creates the target folder if needed and copies with overwrite. Any
        /// failure is logged and swallowed, so callers cannot tell whether the copy succeeded.
        /// </summary>
        public static void FileCopySafety(string source, string target)
        {
            try
            {
                source = RemoveIncorrectChars(source);
                target = RemoveIncorrectChars(target);

                var ntarget = Path.GetDirectoryName(target);
                if (ntarget == null)
                    return;

                if (!Directory.Exists(ntarget))
                    Directory.CreateDirectory(ntarget);

                File.Copy(source, target, true);
            }
            catch (Exception e)
            {
                StaticLog.LogError(e.Message);
            }
        }

        /// <summary>
        /// Mirrors a folder tree by swapping the source prefix for the target in each file path,
        /// copying file by file via FileCopySafety.
        /// </summary>
        public static void DirCopySafety(string source, string target)
        {
            try
            {
                if (!Directory.Exists(source))
                    return;

                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    var ntarget = file.Replace(source, target);
                    FileCopySafety(file, ntarget);
                }
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Probes write access by creating a temporary file that is deleted on close. The result is
        /// true only when the current user cannot write to path but the impersonated account can;
        /// it is false when the folder is openly writable or when neither account can write.
        /// </summary>
        public static bool CheckFolderSecure(string path)
        {
            Action action =
                () =>
                {
                    var random = Path.Combine(path, Path.GetRandomFileName());
                    using (new FileStream(random, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 8,
                        FileOptions.DeleteOnClose))
                    {
                    }
                };

            try
            {
                action();
                return false;
            }
            catch {}

            try
            {
                using (SecureUser.TryImpersonate())
                {
                    action();
                    return true;
                }
            }
            catch {}

            return false;
        }

        /// <summary>
        /// Removes runs of invalid file-name characters, replacing each run with holder. Colons and
        /// both slash kinds are kept so that whole paths survive; for example, "C:\a|b" becomes
        /// "C:\ab".
        /// </summary>
        public static string RemoveIncorrectChars(string text, string holder = "")
        {
            var collection = Path.GetInvalidFileNameChars().Where(c => c != ':' && c != '\\' && c != '/');
            var regular = @"[" + string.Join(string.Empty, collection) + "]+";
            return Regex.Replace(text, regular, holder, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Sends a GET to RedmineHost plus the relative url with fixed credentials and returns the
        /// response body as text. Network and HTTP errors are thrown to the caller.
        /// </summary>
        public static string GetRedmineData(string url)
        {
            var request = WebRequest.Create(RedmineHost + "/" + url);
            request.Method = "GET";
            request.ContentType = "text/xml; encoding=utf-8";
            request.Credentials = new NetworkCredential("REDMINE_USER", "REDMINE_PASSWORD");
            var stream = request.GetResponse().GetResponseStream();
            if (stream == null)
                return string.Empty;
            var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Writes data as UTF-8 to RedmineHost plus url with the given HTTP method, passing login
        /// in the X-Redmine-Switch-User header. The response is returned to the caller, who owns
        /// and must close it; errors are thrown.
        /// </summary>
        public static HttpWebResponse SetRedmineData(string url, string data, string login, string method)
        {
            var postBytes = Encoding.UTF8.GetBytes(data);
            var request = WebRequest.Create(RedmineHost + "/" + url);
            request.Method = method;
            request.ContentType = "text/xml; encoding=utf-8";
            request.Credentials = new NetworkCredential("REDMINE_USER", "REDMINE_PASSWORD");
            request.Headers.Add("X-Redmine-Switch-User", login);
            var requestStream = request.GetRequestStream();
            requestStream.Write(postBytes, 0, postBytes.Length);
            requestStream.Close();
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// Appends subject as a query parameter and turns any failure into an empty string.
        /// </summary>
        public static string GetIssueBySubject(string url, string subject)
        {
            try
            {
                return GetRedmineData($"{url}?subject={subject}");
            }
            catch
            {
                return string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first keeps it from becoming null between the check
            // and the call if a listener unsubscribes meanwhile.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
