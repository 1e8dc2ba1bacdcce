/*
 * Saves the list of planner extensions as Planner.xml in the folder given by
 * Utils.GetPlannerExtensionPath(null), and reads it back. On reading, each extension gets the
 * .plan settings files found in its own folder. MakeExtensionParamFile and LoadExtensionParamFile
 * pass an extension Id, a settings file and chromatogram names through a temporary XML file.
 * PlannerMessage prints tagged lines to the console only when Utils.IsConsole is set, and
 * ExtensionAttr lets a class declare extension types.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Welnovel.Chromatogram.Model.Helpers;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class Planner
    {
        public const string PlannerInfoFileName = "Planner.xml";
        public static void Save(PlannerExtension[] extensions)
        {
            // The write runs inside the scope returned by Utils.TryImpersonate, which the using
            // block disposes once the file is written. The folder is created first so the write
            // has somewhere to go.
            using (Utils.TryImpersonate())
            {
                var path = Utils.GetPlannerExtensionPath(null);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Serializer.SerializeToXml(extensions, Path.Combine(path, PlannerInfoFileName));
            }
        }
        public static PlannerExtension[] GetPlannerExtensionsInfo()
        {
            var path = Utils.GetPlannerExtensionPath(null);
            // A missing folder returns null rather than an empty array, so callers must check for
            // null.
            if (!Directory.Exists(path))
            {
                return null;
            }
            var ext = Serializer.DeserializeFromXml<PlannerExtension[]>(Path.Combine(path, PlannerInfoFileName));
            // SettingsFiles is XmlIgnore, so it is never in the XML and is rebuilt here from each
            // extension's own folder. An error while listing one folder is logged and leaves that
            // extension with its empty default.
            foreach (var plannerExtension in ext)
            {
                var extensionPath = Utils.GetPlannerExtensionPath(plannerExtension.Id);
                try
                {
                    if (Directory.Exists(extensionPath))
                    {
                        plannerExtension.SettingsFiles =
                            Directory.EnumerateFiles(extensionPath, @"*.plan").ToArray();
                    }
                }
                catch (Exception exception)
                {
                    StaticLog.Log(exception, false);
                }
            }
            return ext;
        }
        public static string MakeExtensionParamFile(string extensionId, string extensionSettingsFileName, params string[] chromatograms)
        {
            var s = new ConsoleParam()
            {
                ExtensionId = extensionId,
                SettingsFileName = extensionSettingsFileName,
                Chromatograms = chromatograms,
            };
            // Each call creates a new, uniquely named temp file and returns its path, and nothing
            // here deletes it. When no chromatograms are passed, params supplies an empty array.
            var file = Path.GetTempFileName();
            Serializer.SerializeToXml(s, file);
            return file;
        }
        public static ConsoleParam LoadExtensionParamFile(string fileName)
        {
            return Serializer.DeserializeFromXml<ConsoleParam>(fileName);
        }
    }
    public static class PlannerMessage
    {
        public const string cBadChrom = "#BadChrom";
        public const string cException = "#Exception";
        public static void BadChroms(params string[] chromatograms)
        {
            foreach (var ch in chromatograms)
            {
                // Each chromatogram gets its own line, so two names give two lines starting with
                // #BadChrom.
                WriteLine("{0} {1}", cBadChrom, ch);
            }
        }
        public static void Exception(Exception ex)
        {
            // The exception is formatted through its ToString, so the line carries its type,
            // message and stack trace.
            WriteLine("{0} {1}", cException, ex);
        }
        public static void WriteLine(string value, params object[] args)
        {
            // Outside console mode nothing is written. The text goes through string.Format, so any
            // braces in value must follow format rules.
            if (Utils.IsConsole)
            {
                Console.WriteLine(string.Format(value, args));
            }
        }
    }
    public class ConsoleParam
    {
        public ConsoleParam()
        {
            // The empty default keeps Chromatograms non-null for new instances and for XML that
            // has no chromatograms.
            Chromatograms = new string[0];
        }
        public string ExtensionId { get; set; }
        public string SettingsFileName { get; set; }
        public string[] Chromatograms { get; set; }
    }
    public class PlannerExtension
    {
        public PlannerExtension()
        {
            // Kept as an empty array until GetPlannerExtensionsInfo finds a settings folder for
            // this extension.
            SettingsFiles = new string[0];
        }
        public String Name { get; set; }
        public String Id { get; set; }
        public String Group { get; set; }
        public ExtensionType Type { get; set; }
        [XmlIgnore]
        public String[] SettingsFiles { get; set; }
    }
    /// <summary>
    /// AllowMultiple lets one class carry several extension types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExtensionAttr : Attribute
    {
        public ExtensionAttr(ExtensionType type)
        {
            Type = type;
        }
        public ExtensionType Type { get; set; }
    }
}
