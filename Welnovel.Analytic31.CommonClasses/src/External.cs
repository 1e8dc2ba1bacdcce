/*
 * Locates the help viewer from the registry and launches help, other programs and desktop
 * shortcuts. The static constructor reads the browser path under HKLM, derives the CHM help path
 * from its folder and records which of the two files exist. RunHelp then prefers the CHM file and
 * falls back to the browser. Launch and shortcut failures are logged, not thrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using Welnovel.Chromatogram.Model;
using Microsoft.Win32;

namespace Welnovel.Analytic31.CommonClasses
{
    using Process = System.Diagnostics.Process;
    public static class External
    {
        /// <summary>
        /// Assigned only in the static constructor. These stay false when no browser path is
        /// registered or the file checks throw.
        /// </summary>
        private static readonly bool ChmHelpExists = false;
        private static readonly bool BrowserExists = false;

        public static string BrowserPath { get; private set; }

        public static string ChmHelpPath { get; private set; }

        static External()
        {
            BrowserPath = GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\Browser",
                                                     "AppProgram", string.Empty);
            if (!string.IsNullOrEmpty(BrowserPath))
            {
                try
                {
                    // Example: dir\browser.exe gives dir\docs\Analytic.chm.
                    ChmHelpPath = Path.GetDirectoryName(BrowserPath) + @"\docs\Analytic.chm";
                    ChmHelpExists = File.Exists(ChmHelpPath);
                    BrowserExists = File.Exists(BrowserPath);
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex);
                }
            }
            
            else ChmHelpPath = string.Empty;
        }

        public static bool CanRunHelp()
        {
            return ChmHelpExists || BrowserExists;
        }

        [Localizable(false)]
        public static void RunHelp(string param = null)
        {
            StaticLog.LogCommand("RunHelp={0}",param);
            // When the CHM file exists, param is ignored; it is only passed to the browser.
            if (ChmHelpExists)
            {
                Run(ChmHelpPath);
                return;
            }
            if (BrowserExists)
            {
                Run(BrowserPath, param);
            }
        }

        /// <summary>
        /// Any exception from Process.Start is logged and swallowed, so callers get no signal that
        /// the launch failed.
        /// </summary>
        public static void Run(string path, string param = null)
        {
            try
            {
                if (string.IsNullOrEmpty(param))
                    Process.Start(path);
                else Process.Start(path, param);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Returns the raw registry object cast to T. A missing subkey or value yields null, which
        /// for a reference type such as string is returned as null rather than defValue. defValue
        /// comes back only when the cast or the registry access throws. The using block disposes
        /// the key passed in as well as the opened subkey.
        /// </summary>
        public static T GetSafeRegistryValue<T>(RegistryKey key, string subkey, string valueName, T defValue)
        {
            try
            {
                object val = null;
                using (key)
                {
                    using (var regKey = key.OpenSubKey(subkey))
                    {
                        if (regKey != null)
                            val = regKey.GetValue(valueName);
                    }
                }
                return (T)val;
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Builds a shell link to programPath with name as its description. It optionally saves
        /// icon as DataRoot\Icons\&lt;name&gt;.ico for the link, then writes the .lnk to the
        /// desktop. Any failure is logged and nothing is thrown.
        /// </summary>
        public static void CreateShortCut(string name, string programPath, string commandLineParams = null, Icon icon = null)
        {
            try
            {
                var shellLink = (IShellLink)new ShellLink();
                shellLink.SetDescription(name);
                shellLink.SetPath(programPath);
                shellLink.SetArguments(commandLineParams);
                var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string tempPath = null;
                var fileName = Utils.MakeFileNameValid(name);
                try
                {
                    if (icon != null)
                    {
                        var iconsPath = Path.Combine(Paths.DataRoot, "Icons");
                        if (!Directory.Exists(iconsPath))
                            Directory.CreateDirectory(iconsPath);
                        tempPath = Path.Combine(iconsPath, fileName + ".ico");
                        using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                        {
                            icon.Save(stream);
                        }
                        shellLink.SetIconLocation(tempPath,-1);
                    }
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex,true);
                    //continue - shortcut is more important - icon can be default.
                }

                var fulFileName = Path.Combine(desktop, fileName + ".lnk");
                // Collision naming goes name.lnk, then name1.lnk, name2.lnk and so on. After
                // name999.lnk the loop stops and that name is used whether or not it exists.
                int count = 1;
                while (File.Exists(fulFileName) && count < 1000)
                    fulFileName = Path.Combine(desktop, string.Format("{0}{1}.lnk", fileName, count++));
                ((IPersistFile)shellLink).Save(fulFileName, false);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }
    }
}
