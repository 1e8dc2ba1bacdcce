/*
 * Merges channels from companion chromatogram files in a project's ".chromatograms" folder into
 * the package being processed. Init registers the "Project" setting through InitSettings, and Run
 * reads it back. Run runs only when the package's "InRecord" extra is explicitly false. It takes a
 * timestamp and a leading token from the current file name, then finds files in that folder which
 * start with the same token and whose timestamps lie within five seconds. Their integrable
 * channels fill in missing or empty channels of the current package.
 */
using System;
using System.Linq;
using System.Threading;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using ChromatogramsAssociation.Properties;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ChromatogramsAssociation
{
    /// <summary>
    /// Ассоциация каналов.
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.ChromatogramsAssociation.Id")]
    public class ChromatogramsAssociation : BaseProcess, IPluginInitSettings
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ChromatogramsAssociation()
            : base(Resources.ProcessName)
        {
            Order = -50;
            Use = PluginUse.UseSource;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }

        /// <summary>
        /// Запуск вычислений.
        /// </summary>
        /// <param name="data">Данные запуска.</param>
        /// <param name="settings">Данные плагина.</param>
        /// <param name="log">Интерфейс, для записи результата выполнения.</param>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // The fallback is the same project path that InitSettings registers as the default, so
            // an unset "Project" value resolves to that folder.
            var projectName = GetValue(settings, "Project", Path.Combine(Analytic3DataPath.Projects, Resources.SecondaryProjectName));
            var chromatogramsPath = Path.Combine(projectName, ".chromatograms");
            if (!Directory.Exists(projectName))
            {
                log.Error(string.Format(Resources.ErrorProjectNotFound, projectName));
                return;
            }

            // CheckInRecord returns true when the flag is absent, not a bool, or true, so merging
            // happens only for an explicit false.
            if (CheckInRecord(data))
            {
                return;
            }

            var basePath = data.Package.Chromatogram.Provider.Replace("file:", "");
            var path = Path.GetDirectoryName(basePath);
            var fileName = Path.GetFileName(basePath);
            // A package that already lives in the project's chromatogram folder is rejected rather
            // than merged with its neighbours. The comparison is an exact string match.
            if (path == chromatogramsPath)
            {
                log.Error(Resources.ErrorIncorrectProjectName);
                return;
            }

            var matchDate = Regex.Match(fileName, @"(\d\d\d\d-\d\d-\d\d \d\d-\d\d-\d\d)", RegexOptions.IgnoreCase);
            // If no timestamp is found, the parse fails and date becomes DateTime.MinValue.
            var date = ParseStringData(matchDate.Success ? matchDate.Groups[1].Value : "", "yyyy-M-d H-m-s");


            // The text before the first space becomes the search prefix, for example "A17 run"
            // gives "A17*".
            var number = fileName.Split(' ')[0];

            // This pause runs before the file list is taken, so a companion file that the other
            // instrument is still writing is included.
            Thread.Sleep(2000);

            var files = Directory.GetFiles(chromatogramsPath, number + "*");

            foreach (var file in files)
            {
                if (string.Equals(file, basePath, StringComparison.CurrentCultureIgnoreCase))
                {
                    continue;
                }
                // This matches against the full path, not just the name, and takes the first
                // timestamp-like text found.
                matchDate = Regex.Match(file, @"(\d\d\d\d-\d\d-\d\d \d\d-\d\d-\d\d)", RegexOptions.IgnoreCase);
                var findDate = ParseStringData(matchDate.Success ? matchDate.Groups[1].Value : "", "yyyy-M-d H-m-s");

                // A file 4 seconds apart is kept and one 6 seconds apart is skipped. Two files
                // with unparseable timestamps both get MinValue and therefore count as a match.
                if (Math.Abs((date - findDate).TotalMilliseconds) > 5000)
                {
                    continue;
                }

                var package = ChromatogramPackageSerializer.Deserialize(file, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples);
                var additionInfo = package.Chromatogram.InstrumentInfoXml;


                var serialNumber = string.Empty;
                // Only the first SerialNumber element is taken. If none is found, the source info
                // is formatted with an empty string.
                matchDate = Regex.Match(additionInfo, @"<SerialNumber>(.*?)</SerialNumber>");
                if (matchDate.Success)
                {
                    serialNumber = matchDate.Groups[1].Value;
                }

                foreach (var channel1 in package.Chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    channel1.IsPermanent = false;
                    channel1.AdditionInfo = string.Format(Resources.SourceInfo, serialNumber);
                    var findChennel = data.Package.Chromatogram.Channels.FirstOrDefault(c => c.Name == channel1.Name);
                    if (findChennel != null)
                    {
                        // A same-named channel that already has at least one sample keeps its
                        // data. Null or empty samples are replaced by the companion's samples.
                        if (findChennel.Samples != null && findChennel.Samples.Data.Count >= 1)
                        {
                            continue;
                        }

                        findChennel.Samples = channel1.Samples;
                    }
                    else
                    {
                        // The companion's channel object itself is added. A later companion file
                        // with the same channel name then finds it populated and skips it.
                        data.Package.Chromatogram.Channels.Add(channel1);
                    }
                }
            }
        }

        /// <summary>
        /// Any parse exception is swallowed and returns DateTime.MinValue. The single-letter format
        /// fields also accept two-digit values.
        /// </summary>
        private static DateTime ParseStringData(string date, string format)
        {
            try
            {
                return DateTime.ParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch
            {
                return default(DateTime);
            }
        }

        private static bool CheckInRecord(PluginData data)
        {
            var inAutomaticMode = data.Package.Chromatogram.Extras["InRecord"];
            if (inAutomaticMode == null)
            {
                return true;
            }

            var value = inAutomaticMode.Value as bool?;

            if (value == null)
            {
                return true;
            }

            return value == true;
        }

        /// <summary>
        /// This registers the description and the "Project" setting with its default path, which
        /// Run later reads under the same key.
        /// </summary>
        public void InitSettings(PluginData data, Extras settings)
        {
            var project = Path.Combine(Analytic3DataPath.Projects, Resources.SecondaryProjectName);

            SetDescription(settings, Resources.Description);
            AddValue(settings, "Project", Resources.SecondaryProject, project);
        }

        /// <summary>
        /// Инициализация плагина.
        /// </summary>
        /// <param name="data">Обрабатываемые данные.</param>
        /// <param name="settings">Дополнительные настройки.</param>
        public override void Init(PluginData data, Extras settings)
        {
            InitSettings(data, settings);
        }
    }
}
