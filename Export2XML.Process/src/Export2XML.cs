/*
 * Exports the current chromatogram's analysis results to an XML file beside its source file, and
 * can also copy that file to a LIMS folder. Run copies the model's chromatogram into
 * XChromatogram, Channel and Peak objects. It derives an .xml path from the provider string and
 * passes the object graph to Serializer.SerializeToXml. The write and the LIMS copy each get one
 * retry under an impersonation scope if the first attempt throws. Init registers the setting keys
 * that Run reads, so the key strings in both methods must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Export2XML.Properties;
using File = System.IO.File;
using Process = System.Diagnostics.Process;

namespace Export2XML
{

    /// <summary>
    ///     导出当前分析结果到XML文件中
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.Export2XML.Id")]
    public class Export2Xml : BaseProcess
    {
        #region Public Fields

        /// <summary>
        ///     文件名
        /// </summary>
        public const string FileName = "FileName";

        #endregion

        /// <summary>
        /// Settings key that controls whether Explorer opens on the exported file; Init registers
        /// it with default true, and Run reads it with the same default.
        /// </summary>
        private const string IsOpenFolder = "isOpenFolder";

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Export2Xml" /> class.
        /// </summary>
        public Export2Xml()
            : base(Resources.ProcessName)
        {
            Use = PluginUse.File;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   运行插件
        /// </summary>
        /// <param name = "data">插件运行时数据</param>
        /// <param name = "settings">保存插件设置的数据</param>
        /// <param name="log">插件运行日志</param>
        /// <param name="checkChancel">调用checkChancel可检查是否用户取消插件执行</param>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Provider holds the source path with a "file:" prefix, and stripping the prefix gives
            // the path the XML is written beside. If the result is empty, nothing is exported and
            // nothing is logged.
            var fileName = data.Package.Chromatogram.Provider.Replace("file:", "");
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var chromatogram = data.Package.Chromatogram;

            var channels = new List<Channel>();

            // The instrument id comes only from the plugin settings, not from the chromatogram,
            // and is written as-is (empty by default) into every export.
            var instrumentId = GetValue(settings, "InstrumentIdXml", string.Empty);

            // Only integrable channels are exported; a channel with no qualifying peaks still
            // appears, with an empty Peaks list.
            foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                var peaks = new List<Peak>();
                // Peaks without Points are skipped because the retention time below is read from
                // Points.Top.Time.
                foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                {
                    // The concentration value comes from peak.Calculation, while its unit comes
                    // from peak.Concentration.
                    peaks.Add(new Peak
                        {
                            Name = peak.Name,
                            Group = peak.Group,
                            RetTime = peak.Points.Top.Time,
                            Area = peak.Calculation.Area,
                            Height = peak.Calculation.Height,
                            Concentration = peak.Calculation.Concentration.Value,
                            Unit = peak.Concentration.Unit,
                            Plate = peak.Calculation.Plates,
                            PlatePerMeter = peak.Calculation.PlatesPerMeter,
                            Asymmetry = peak.Calculation.Asymmetry,
                            Resolution = peak.Calculation.Resolution,
                            Width = peak.Calculation.Width,
                            Accuracy = peak.Calculation.Accuracy,
                            AccuracyPercent = peak.Calculation.AccuracyPercent,
                            Doubles = peak.Doubles,
                            Strings = peak.Strings
                        });
                }

                channels.Add(new Channel
                    {
                        Name = channel.Name,
                        Frequency = channel.Samples.Frequency,
                        Peaks = peaks
                    });
            }

            // Both dates are stored as preformatted text in the pattern yyyy-MM-dd HH:mm:ss
            // (24-hour clock). Method receives the raw provider string, including any "file:"
            // prefix.
            var cgram = new XChromatogram()
                    {
                        Number = chromatogram.Number,
                        Date = string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.AnalyseDate),
                        Method = chromatogram.Provider,
                        SampleName = chromatogram.Sample.Name,
                        SamplingLocation = chromatogram.Sample.SamplingPlace,
                        SamplingDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.Sample.SamplingDate),
                        Analyst = chromatogram.User,
                        Column = chromatogram.UserInfo.Column,
                        Volume = chromatogram.Sample.Volume.Value,
                        Dilution = chromatogram.Sample.Dilution,
                        InstrumentId = instrumentId,
                        Extras = chromatogram.Extras,
                        Doubles = chromatogram.Doubles,
                        Strings = chromatogram.Strings,
                        Channels = channels
                    };

            var extension = Path.GetExtension(fileName);

            // Swaps the extension for .xml, or appends it when there is none: "run1.chr" becomes
            // "run1.xml", and "run1" becomes "run1.xml".
            fileName = string.IsNullOrEmpty(extension) ? fileName + ".xml" : fileName.Replace(extension, ".xml");
            // Also rewrites ".chromatograms" or ".methods" anywhere else in the path, such as in a
            // folder name, to ".xml".
            fileName = fileName.Replace(".chromatograms", ".xml").Replace(".methods", ".xml");
            var folder = Path.GetDirectoryName(fileName);
            // Path.GetDirectoryName returns null for a root path, and in that case the export
            // stops without writing or logging.
            if (folder == null)
            {
                return;
            }
            // The first attempt runs under the current identity and creates the target folder
            // before serializing, so the folder exists when the file is written.
            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                Serializer.SerializeToXml(cgram, fileName);
            }
            catch
            {
                // Any exception from the first attempt leads to one retry inside the scope
                // returned by SecureUser.TryImpersonate(). That scope is disposed as soon as the
                // write finishes.
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        Serializer.SerializeToXml(cgram, fileName);
                    }
                }
                catch
                {
                    // An error is logged only when the retry also fails. Returning here skips both
                    // Explorer and the LIMS copy, because there is no written file to show or
                    // copy.
                    log.Error(string.Format(Resources.ErrorAccessFile,fileName));
                    return;
                }
            }

            // Explorer is opened only after a successful write, and is on by default.
            if (GetValue(settings, IsOpenFolder, true))
            {
                ShowFile(fileName);
            }

            var folderLimsCsv = GetValue(settings, "LimsFolderXml", string.Empty);

            // If no LIMS folder is configured, the run ends with an info message and the XML file
            // stays where it was written.
            if (string.IsNullOrEmpty(folderLimsCsv))
            {
                log.Info(Resources.InfoNotSetLimsFolder);
                return;

            }

            // The LIMS account name and password are used only by the impersonated retry of the
            // copy below.
            var userLimsCsv = GetValue(settings, "LimsUserXml", string.Empty);
            var passwordLimsCsv = GetValue(settings, "LimsUserPasswordXml", string.Empty);

            
            try
            {
                if (!Directory.Exists(folderLimsCsv))
                {
                    Directory.CreateDirectory(folderLimsCsv);
                }
                // The copy keeps the exported file's name and overwrites any file of that name
                // already in the LIMS folder.
                File.Copy(fileName,Path.Combine(folderLimsCsv,Path.GetFileName(fileName)), true);
            }
            catch
            {
                try
                {
                    // The retry runs under the configured LIMS account and repeats only the copy,
                    // not the folder creation. If it fails too, the error is logged and Run
                    // returns normally.
                    using (new Impersonation(userLimsCsv, passwordLimsCsv))
                    {
                        File.Copy(fileName, Path.Combine(folderLimsCsv, Path.GetFileName(fileName)), true);
                    }
                }
                catch
                {
                    log.Error(string.Format(Resources.ErrorCopyToLims,fileName,folderLimsCsv));
                }
            }
        }

        /// <summary>
        /// Starts Explorer with "/n, /select," followed by the path, so a new Explorer window opens
        /// with the exported file selected.
        /// </summary>
        public static void ShowFile(string fileName)
        {
            var process = new Process();
            var si = new ProcessStartInfo();
            var filePath = fileName; 
            si.CreateNoWindow = true;
            si.WindowStyle = ProcessWindowStyle.Normal;
            si.FileName = "explorer";
            si.Arguments = "/n, /select, " + filePath;
            process.StartInfo = si;
            process.Start();
        }


        /// <summary>
        ///   初始化插件
        /// </summary>
        /// <param name = "data">插件运行时数据</param>
        /// <param name = "settings">保存插件设置的数据</param>
        public override void Init(PluginData data, Extras settings)
        {
            // Each AddValue call registers a settings key with its display label and default
            // value. These defaults match the ones Run passes to GetValue for the same keys.
            SetDescription(settings, Resources.Description);
            AddValue(settings, IsOpenFolder, Resources.IsOpenFolder, true);
            AddValue(settings, "InstrumentIdXml", Resources.InstrumentId, string.Empty);
            AddValue(settings, "LimsUserXml", Resources.LimsUser, string.Empty);
            AddValue(settings, "LimsUserPasswordXml", Resources.LImsUserPassword, string.Empty);
            AddValue(settings, "LimsFolderXml", Resources.LimsFolder, string.Empty);

        }
        #endregion
    }

    /// <summary>
    /// Model passed to Serializer.SerializeToXml. Its dates are kept as preformatted strings, and
    /// Channels holds only the integrable channels chosen in Run.
    /// </summary>
    public class XChromatogram
    {
        /// <summary>
        ///     谱图序号
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        ///     分析日期
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        ///     分析方法
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        ///     样品名称
        /// </summary>
        public string SampleName { get; set; }

        /// <summary>
        ///     采样地点
        /// </summary>
        public string SamplingLocation { get; set; }

        /// <summary>
        ///     采样时间
        /// </summary>
        public string SamplingDate { get; set; }

        /// <summary>
        ///     分析人
        /// </summary>
        public string Analyst { get; set; }

        /// <summary>
        ///     色谱柱
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        ///     体积
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        ///     稀释因子
        /// </summary>
        public double Dilution { get; set; }

        /// <summary>
        ///     仪器ID
        /// </summary>
        public string InstrumentId { get; set; }

        /// <summary>
        ///     扩展字段
        /// </summary>
        public Extras Extras { get; set; }

        /// <summary>
        ///     浮点型 自定义数据
        /// </summary>
        public TenValues<double> Doubles { get; set; }

        /// <summary>
        ///     字符串型 自定义数据
        /// </summary>
        public TenValues<string> Strings { get; set; }

        public List<Channel> Channels { get; set; }
    }

    /// <summary>
    /// One exported channel: its name, its sampling frequency taken from channel.Samples.Frequency,
    /// and the peaks that have Points.
    /// </summary>
    public class Channel
    {
        /// <summary>
        ///     通道名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     采样频率
        /// </summary>
        public double Frequency { get; set; }

        public List<Peak> Peaks { get; set; }
    }

    /// <summary>
    /// One exported peak. Run fills its values from the model peak's Calculation results, with the
    /// retention time taken from the top point of the peak.
    /// </summary>
    public class Peak
    {
        /// <summary>
        ///     名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     同组峰供解释
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        ///     保留时间
        /// </summary>
        public double RetTime { get; set; }

        /// <summary>
        ///     时间序号
        /// </summary>
        public double Index { get; set; }

        /// <summary>
        ///     峰面积
        /// </summary>
        public double Area { get; set; }

        /// <summary>
        ///     峰高
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        ///     浓度值
        /// </summary>
        public double Concentration { get; set; }

        /// <summary>
        ///     浓度单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///     理论板数
        /// </summary>
        public double Plate { get; set; }

        /// <summary>
        ///     板参数
        /// </summary>
        public double PlatePerMeter { get; set; }

        /// <summary>
        ///   非对称因子
        /// </summary>
        public double Asymmetry { get; set; }

        /// <summary>
        ///   分离度
        /// </summary>
        public double Resolution { get; set; }

        /// <summary>
        ///        半高宽
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        ///        误差
        /// </summary>
        public double Accuracy { get; set; }

        /// <summary>
        ///        误差百分比
        /// </summary>
        public double AccuracyPercent { get; set; }

        /// <summary>
        ///        浮点型自定义数据
        /// </summary>
        public TenValues<double> Doubles { get; set; }

        /// <summary>
        ///        字符串型自定义数据
        /// </summary>
        public TenValues<string> Strings { get; set; }
    }
}
