/*
 * Writes one line per permanent peak of each integrable channel to a text file: the peak name, a
 * configurable separator and the concentration. Init registers the default settings, and Run reads
 * them back, builds the text and resolves the date and sample placeholders in the path. Run then
 * writes the file, and if that throws, it retries once under an impersonated user. When the
 * settings have no Path value, Run falls back to the value that Init left in _path.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic3.SourceProcess;
using System.Text;
using Export2Calleto.Properties;

namespace Export2Calleto
{
    /// <summary>
    /// Plugin for conversion Processed chromatogram to text file.
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.Export2Calleto.Id")]
    public class Export2Xml : BaseProcess
    {
        /// <summary>
        /// Output path shared by Init and Run; Run overwrites it with the resolved path,
        /// placeholders replaced.
        /// </summary>
        private string _path;

        /// <summary>
        /// Constructor for class instance.
        /// </summary>
        public Export2Xml() : base(Resources.ProcessName)
        {
            Order = -600;
            Use = PluginUse.Process;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }

        /// <summary>
        /// Function for processing data.
        /// </summary>
        /// <param name="data">The data for processing.</param>
        /// <param name="settings">The property of this step</param>
        /// <param name="log">The instances of logger.</param>
        /// <param name="checkChancel">The method for check cancellation process.</param>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            _path = GetValue(settings, "Path", _path);

            // Header line from resources; each peak appends one more line.
            var export = Resources.Peaks + Environment.NewLine;

            var round = GetValue(settings, "Round", 7);
            var comma = GetValue(settings, "Comma", ".");

            var pattern = GetValue(settings, "Pattern", "  _____________  ");

            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
                foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                {
                    var name = peak.Name;
                    // Pads two- and three-character names to four, so "Ar" becomes "Ar  "; other
                    // lengths stay unchanged.
                    if (name.Length == 2) name += "  ";
                    if (name.Length == 3) name += " ";
                    // A round of 7 gives the format "F7", so 1.5 becomes "1.5000000" with the
                    // current culture's decimal separator.
                    var concentration = peak.Calculation.Concentration.Value.ToString("F" + round);
                    // Replacing both "." and "," maps whichever separator the culture produced
                    // onto the configured one.
                    concentration = concentration.Replace(".", comma);
                    concentration = concentration.Replace(",", comma);
                    export += name + pattern + concentration + Environment.NewLine;
                }

            // Hyphens instead of colons keep the timestamp valid inside a file name.
            _path = _path.Replace("%DATE%", string.Format("{0:yyyy-MM-dd  HH-mm-ss}", DateTime.Now));
            // Each invalid file-name character in the sample name becomes "_", and a null name
            // becomes empty.
            _path = _path.Replace("%SAMPLE%", string.Join("_", (data.Package.Chromatogram.Sample.Name ?? "").Split(Path.GetInvalidFileNameChars())));
            
            var directory = Path.GetDirectoryName(_path);
            // GetDirectoryName returns null for a root path, and in that case nothing is written.
            if (directory == null)
                return;

            try
            {
                // An empty directory means a bare file name, resolved against the current
                // directory.
                if (directory.Length > 0 && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                File.WriteAllText(_path, export, Encoding.Default);
            }
            catch
            {
                // Repeats the same steps in an impersonation scope; a second failure propagates to
                // the caller.
                using (var tokenHandle = SecureUser.TryImpersonate())
                {
                    if (directory.Length > 0 && !Directory.Exists(directory))
                        Directory.CreateDirectory(directory);
                    File.WriteAllText(_path, export, Encoding.Default);
                }
            }
        }

        /// <summary>
        /// Function for initialize default parameters.
        /// </summary>
        /// <param name="data">The data for processing.</param>
        /// <param name="settings">The property of this step.</param>
        public override void Init(PluginData data, Extras settings)
        {
            // By default the file is named after the run time and placed in the reports folder.
            _path = Path.Combine(Analytic3DataPath.Reports, "%DATE%.txt");

            SetDescription(settings, Resources.Description);

            AddValue(settings, "Path", Resources.Path, _path);
            AddValue(settings, "Round", Resources.Round, 7);
            AddValue(settings, "Comma", Resources.Comma, ".");
            AddValue(settings, "Pattern", Resources.Pattern, "  _____________  ");
        }
    }
}
