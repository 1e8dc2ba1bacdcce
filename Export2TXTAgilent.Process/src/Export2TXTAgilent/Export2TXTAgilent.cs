/*
 * Builds a column-aligned text report of the permanent peaks in a chromatogram's integrable
 * channels and writes it to a file path built from a template. Init registers the settings:
 * open-file flag, path template, area-or-height response, and an optional account and password;
 * Run reads them back. Run gathers each peak into a PeakWrapper while widening per-column widths,
 * sorts the rows so standard-flagged ones come first, and pads every cell to those widths.
 * SaveReport writes the text, then retries through a second impersonation and logs if that also
 * fails. ResourceEnumConverter shows enum values through resource strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Export2TXTAgilent.Properties;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Process = System.Diagnostics.Process;

namespace Export2TXTAgilent
{
    [PluginExport("Rennodex.Chromatogram.Export2TXTAgilent")]
    public class Export2Xml : BaseProcess
    {
        /// <summary>
        /// Default path template set by Init; Run falls back to it when the settings hold no "Path"
        /// value.
        /// </summary>
        string _path;
        public Export2Xml()
            : base(Resources.ProcessName)
        {
            Use = PluginUse.MSD;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Area is the default, so the response column shows height only when the setting is
            // Height.
            var isArea = GetValue(settings, "Responce", Responce.Area) == Responce.Area;
            
            // The provider string, with every "file:" removed, is the source file path; when it is
            // empty the method returns without writing a report.
            var template = data.Package.Chromatogram.Provider.Replace("file:", "");
            if (String.IsNullOrEmpty(template))
                return;
            // Name of the folder two levels above the file, e.g. C:\Data\ProjA\Run1\s.d gives
            // Run1, then ProjA.
            var project = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(template)));
            var list = new List<PeakWrapper>();
            // Widths start at the header text lengths, so a column is never narrower than its
            // heading.
            var componentsLength = Resources.Components.Length;
            var timeLength = Resources.Time.Length;
            var ionLength = Resources.Ion.Length;
            var responceLength = Resources.Responce.Length;
            var concentrationLength = Resources.Concentration.Length;
            var unitLength = Resources.Unit.Length;
            
            
            var result = Resources.ReportHeader + "\n";
            result += string.Format("{0}\t: {1}\n", Resources.Project, project);
            result += string.Format("{0}\t: {1}\n", Resources.File, Path.GetFileName(template));
            result += string.Format("{0}\t: {1}\n", Resources.AnalysisDate, data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"));
            result += string.Format("{0}\t: {1}\n", Resources.ReportDate, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            result += string.Format("{0}\t: {1}\n\n", Resources.Method, data.Package.Chromatogram.Parent);
            
            // Only permanent peaks of integrable channels reach the report.
            foreach (var p in from channel in data.Package.Chromatogram.Channels
                         where channel.IsIntegrable
                         from p in channel.Peaks
                         where p.IsPermanent
                         select p)
            {
                
                // Uses the top point's time when points exist, otherwise the retention time, or 0
                // when that has no value.
                var time = p.Points != null ? p.Points.Top.Time : p.Retention.Time.Value.GetValueOrDefault();
                var responce = isArea ? p.Calculation.Area : p.Calculation.Height;
                var concentration = p.Calculation.Concentration.Value;
                // Quantitation ion is the first MSD identification's mass in invariant culture, or
                // empty when there is none.
                var ion = p.MsdIdentifications.Count > 0 ? p.MsdIdentifications[0].Mass.ToString(CultureInfo.InvariantCulture) : "";
                // Each width grows to the longest text the row loop will print, so the width
                // checks must use the same "F3" formatting as the rows.
                componentsLength = GetMaxLength(componentsLength, p.Name);
                timeLength = GetMaxLength(timeLength, time.ToString("F3"));
                ionLength = GetMaxLength(ionLength, ion);
                responceLength = GetMaxLength(responceLength, responce.ToString("F3"));
                concentrationLength = GetMaxLength(concentrationLength, concentration.ToString("F3"));
                unitLength = GetMaxLength(unitLength, p.Concentration.Unit);
                list.Add(new PeakWrapper
                {
                    IsStandard = String.IsNullOrEmpty(p.Standard),
                    Name = p.Name,
                    Time = time,
                    QuanIon = ion,
                    Responce = responce,
                    Concentration = concentration,
                    Unit = p.Concentration.Unit,
                });
            }

            // A descending sort on a bool puts true first, then each group is ordered by ascending
            // time.
            var ordered = list.OrderByDescending(p => p.IsStandard).ThenBy(p => p.Time).ToList();

            var line1 = GetSpacedValue(Resources.Components, componentsLength, Add.After) + "\t" +
                GetSpacedValue(Resources.Time, timeLength, Add.Before) + "\t" +
                GetSpacedValue(Resources.Ion, ionLength, Add.Before) + "\t" +
                GetSpacedValue(Resources.Responce, responceLength, Add.Before) + "\t" +
                GetSpacedValue(Resources.Concentration, concentrationLength, Add.Before) + "\t" +
                GetSpacedValue(Resources.Unit, unitLength, Add.After);
            // The rule is a fixed 100 dashes, whatever the column widths add up to.
            var line = GetLine(100) + "\n";
            
            result += line1 + "\n";
            result += line;
            result += Resources.InternalStandarts + "\n";

            // Tracks whether the targeting heading has been written. It is emitted once, before
            // the first row whose IsStandard is false. It never appears when every row is true or
            // the list is empty.
            var isStandard = false;
            foreach (var p in ordered)
            {
                if (!p.IsStandard &&!isStandard)
                {
                    isStandard = true;
                    result += "\n" + Resources.TargetingComponents + "\n";
                }

                result += GetSpacedValue(p.Name, componentsLength, Add.After) + "\t";
                result += GetSpacedValue(p.Time.ToString("F3"), timeLength, Add.Before) + "\t"+
                    GetSpacedValue(p.QuanIon, ionLength, Add.Before) + "\t" +
                    GetSpacedValue(p.Responce.ToString("F3"), responceLength, Add.Before) + "\t" +
                    GetSpacedValue(p.Concentration.ToString("F3"), concentrationLength, Add.Before) + "\t" +
                    GetSpacedValue(p.Unit, unitLength, Add.After) + "\n";
            }
            result += line;
            // Placeholders are filled from the chromatogram. The date uses hyphens in the time
            // part, so the name has no colons. The sample name is split on invalid file name
            // characters and rejoined with "_", so "a/b" becomes "a_b".
            var path = GetValue(settings, "Path", _path);
            path = path.Replace("%AnalysisDate%", data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"));
            path = path.Replace("%Number%", data.Package.Chromatogram.Number.ToString());
            path = path.Replace("%SampleName%", string.Join("_", (data.Package.Chromatogram.Sample.Name ?? "").Split(Path.GetInvalidFileNameChars())));
            // Any other percent signs are dropped, leaving unknown placeholders as bare words in
            // the path.
            path = path.Replace("%", "");
            var account = GetValue(settings, "Account", string.Empty);
            var password = GetValue(settings, "Password", string.Empty);
            SaveReport(path, result, log, account, password);

            // SaveReport catches its own errors, so this opens the path with the shell even when
            // writing failed and was only logged.
            if (GetValue(settings, "IsOpenFile", true))
                    Process.Start(path);
        }

        /// <summary>
        /// Writes directly when no account is set, otherwise inside an Impersonation scope for that
        /// account. Any exception leads to one more try inside the scope returned by
        /// SecureUser.TryImpersonate.
        /// </summary>
        static void SaveReport(string path, string result, ILog log, string account, string password)
        {
            try
            {
                if (String.IsNullOrEmpty(account))
                    WriteFile(path, result);
                else
                    using (new Impersonation(account, password, null))
                        WriteFile(path, result);
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                        WriteFile(path, result);
                }
                catch
                {
                    log.Error(string.Format(Resources.ErrorSaveFile, path), null);
                }
            }
        }

        static void WriteFile(string path, string result)
        {
            var dir = Path.GetDirectoryName(path);
            // Null comes back for a root or null path, and then nothing is written. An empty
            // directory means a bare file name, written relative to the current directory.
            if (dir == null)
                return;
            if (dir.Length > 0 && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // Encoding.UTF8 makes File.WriteAllText emit a byte order mark before the text.
            File.WriteAllText(path, result, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Returns the larger of the current width and the word's length; a null word leaves the
        /// width unchanged.
        /// </summary>
        static int GetMaxLength(int sum, string word)
        {
            if (word == null || word.Length <= sum)
                return sum;
            return word.Length;
        }

        static string GetLine(int count)
        {
            var line = "";
            for (var i = 0; i < count; i++)
                line += "-";
            return line;
        }

        /// <summary>
        /// Pads to length: with length 6, "Ion" Before gives "   Ion" and After gives "Ion   " plus
        /// five more spaces. No extra spaces are added when the lengths match. A longer value is
        /// returned whole, because the padding loop does not run for negative space.
        /// </summary>
        static string GetSpacedValue(string val, int length, Add add)
        {
            var value = val ?? "";
            var endValue = length == value.Length ? "" : "     ";
            var space = length - value.Length;
            var startValue = "";
            for (var i = 0; i < space; i++)
                startValue += " ";
            if (add == Add.Before)
                return startValue + value;
            return value + startValue + endValue;
        }

        /// <summary>
        /// Must run before Run so that _path holds the default template used as the "Path"
        /// fallback.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            _path = Path.Combine(Analytic3DataPath.Reports, "%AnalysisDate%.txt");
            SetDescription(settings, Resources.Description);
            AddValue(settings, "IsOpenFile", Resources.IsOpenFile, true);
            AddValue(settings, "Path", Resources.Path, _path);
            AddValue(settings, "Responce", Resources.Responce, Responce.Area);
            AddValue(settings, "Account", Resources.Account, String.Empty);
            AddValue(settings, "Password", Resources.Password, String.Empty);
        }
    }

    /// <summary>
    /// One report row, holding the already formatted ion text and the numeric values that are
    /// formatted at output.
    /// </summary>
    class PeakWrapper
    {
        public bool IsStandard { get; set; }
        public string Name { get; set; }
        public double Time { get; set; }
        public string QuanIon { get; set; }
        public double Responce { get; set; }
        public double Concentration { get; set; }
        public string Unit { get; set; }
    }

    /// <summary>
    /// Looks up a resource named "TypeName_Value", e.g. "Responce_Area", and uses base conversion
    /// when it is missing or empty.
    /// </summary>
    class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var str = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                str = Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value), culture);
            return !String.IsNullOrEmpty(str) ? str : base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }

    /// <summary>
    /// Chooses whether the response column reports peak area or height.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum Responce
    {
        Area,
        Height
    }

    /// <summary>
    /// Side on which GetSpacedValue puts its padding spaces.
    /// </summary>
    public enum Add
    {
        Before,
        After
    }


}
