/*
 * Reads one chromatography NetCDF file through NetCdfReader and builds a ChromatogramPackage from
 * it. The package holds one channel with the raw sample values and one Peak for each peak_number
 * entry, and is then serialized into the project folder. Retention times in the file are treated
 * as seconds and converted to minutes, unless retention_unit names minutes.
 * GetChromatogramFileName picks a free file name from the analysis time, and X2Y rebuilds each
 * peak's apex response from its straight baseline. The reader is closed in a finally block whether
 * or not the conversion throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Welnovel.Chromatogram.CdfConverter.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Converter.NetCDFPlugin.Helpers;
using ChromatogramModel = Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.CdfConverter.Process.Chromatogram
{
    public static class CdfToChromatogramConverter
    {
        /// <summary>
        ///     将NetCdf数据转换成Chromatogram(单位min)
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projectFolder"></param>
        /// <param name="chromatogramFileName"></param>
        public static void Convert(string fileName, string projectFolder, out string chromatogramFileName)
        {
            var reader = new NetCdfReader(fileName);
            try
            {
                //时间单位
                var rateToMinute = 60 / 3600.0;
                // rateToMinute starts at 60/3600, which is 1/60, so 90 seconds become 1.5 minutes.
                // It becomes 1 only when retention_unit equals minutes, mins or min, ignoring
                // case; a missing attribute or any other unit keeps the seconds factor.
                var retentionUnit = reader.GetStringAttribute(null, "retention_unit");
                if (retentionUnit != null)
                {
                    if (retentionUnit.Equals("minutes", StringComparison.InvariantCultureIgnoreCase) || retentionUnit.Equals("mins", StringComparison.InvariantCultureIgnoreCase) || retentionUnit.Equals("min", StringComparison.InvariantCultureIgnoreCase))
                    {
                        rateToMinute = 1;
                    }
                }
                //创建Chromatogram数据
                var chromatorgramPackage = new ChromatogramModel.ChromatogramPackage();
                var chromatogram = chromatorgramPackage.Chromatogram;
                //管理员名字
                chromatogram.User = reader.GetStringAttribute(null, "operator_name");
                //试样名字
                chromatogram.Sample.Name = reader.GetStringAttribute(null, "sample_name");
                //分析时间
                var analyseDate = reader.GetStringAttribute(null, "injection_date_time_stamp");
                // AnalyseDate also decides the output file name, so a file without a timestamp is
                // stamped with the current time instead.
                chromatogram.AnalyseDate = string.IsNullOrEmpty(analyseDate)
                                                       ? DateTime.Now
                                                       : Andi.ParseAsDateTime(analyseDate);
                //备注
                chromatogram.Comment = reader.GetStringAttribute(null, "administrative_comments");
                //进样量
                try
                {
                    // A missing attribute sets Volume to null; any exception while reading it is
                    // swallowed, and Volume is left as the new package had it.
                    var volume = reader.GetFloatAttribute(null, "sample_injection_volume");
                    chromatogram.Sample.Volume = volume.HasValue ? (ChromatogramModel.DeltaValue)volume.Value : null;
                }
                catch { }
                //死时间
                chromatogram.ProcessIdentification.DeadTime = reader.GetFloatVariable("actual_delay_time") * rateToMinute ?? 0.0;
                //仪器名字
                chromatogram.Instrument = reader.GetStringAttribute(null, "instrument_comments");
                //通道
                var channel = new ChromatogramModel.Channel();
                chromatogram.Channels.Add(channel);
                channel.Name = reader.GetStringAttribute(null, "detector_name");
                channel.ResponseUnit = reader.GetStringAttribute(null, "detector_unit");
                // The lifted division yields null when the interval is missing, and then the
                // frequency falls back to 1.0; an interval of 0.2 gives 5. The interval is not
                // scaled by rateToMinute.
                channel.Samples.Frequency = 1f / reader.GetFloatVariable("actual_sampling_interval") ?? 1.0;

                // Each ordinate is read by index and a missing one becomes NaN, so the data list
                // always has exactly pointNumber entries.
                var pointNumber = reader.GetDimensionLength("point_number");//点的个数
                var values = new List<double>();
                for (var i = 0; i < pointNumber; i++)
                {
                    values.Add(reader.GetFloatVariable("ordinate_values", i) ?? float.NaN);
                }
                channel.Samples.Data = values;
                channel.IsIntegrable = true;
                // Peak variables are read at the same index i, so the entries of every peak array
                // line up with one another. Missing values become NaN rather than being skipped.
                var peakNumber = reader.GetDimensionLength("peak_number");//峰的个数
                for (var i = 0; i < peakNumber; i++)
                {
                    var peak = new ChromatogramModel.Peak();
                    channel.Peaks.Add(peak);
                    peak.Name = reader.GetStringVariable("peak_name", i);
                    peak.Points = new ChromatogramModel.PeakPoints();
                    // NaN times rateToMinute stays NaN, so a missing time stays missing after the
                    // unit conversion.
                    peak.Points.Begin.Time = (reader.GetFloatVariable("baseline_start_time", i) ?? double.NaN) * rateToMinute;
                    peak.Points.End.Time = (reader.GetFloatVariable("baseline_stop_time", i) ?? double.NaN) * rateToMinute;
                    peak.Points.Begin.Response = reader.GetFloatVariable("baseline_start_value", i) ?? double.NaN;
                    peak.Points.End.Response = reader.GetFloatVariable("baseline_stop_value", i) ?? double.NaN;
                    peak.Calculation.Area = reader.GetFloatVariable("peak_area", i) ?? double.NaN;
                    peak.Calculation.Height = reader.GetFloatVariable("peak_height", i) ?? double.NaN;
                    peak.Concentration.Value = reader.GetFloatVariable("peak_amount", i) ?? double.NaN;
                    peak.Points.Top.Time = (reader.GetFloatVariable("peak_retention_time", i) ?? double.NaN) * rateToMinute;
                    // The apex response is the baseline value at the apex time plus the peak
                    // height. For example, a baseline from (1.0, 10) to (3.0, 30) with the apex at
                    // 2.0 gives 20, and a height of 50 makes it 70.
                    peak.Points.Top.Response = X2Y(peak.Points.Begin.Time,
                                                                    peak.Points.Begin.Response,
                                                                    peak.Points.End.Time,
                                                                    peak.Points.End.Response,
                                                                    peak.Points.Top.Time) + peak.Calculation.Height;
                    peak.Calculation.Index = reader.GetFloatVariable("retention_index", i) ?? double.NaN;
                }
                // When the file has no comment, a default is built from the Comment resource
                // format, the process name and the version of the assembly that holds
                // CdfToMsdConverter.
                chromatorgramPackage.Chromatogram.Comment = string.IsNullOrEmpty(chromatogram.Comment) ? string.Format(Resources.Comment, Resources.Process_Name, Assembly.GetAssembly(typeof(MSD.CdfToMsdConverter)).GetName().Version) : chromatogram.Comment;
                //数据保存
                chromatogramFileName = GetChromatogramFileName(chromatogram, projectFolder);
                ChromatogramPackageSerializer.Serialize(chromatorgramPackage,
                                                        chromatogramFileName);
            }
            finally
            {
                // Closing in finally releases the file even when parsing or serialization fails.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        ///     获得应有的色谱文件名
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        static string GetChromatogramFileName(ChromatogramModel.Chromatogram chromatogram, string folder)
        {
            // The name is the analysis time as "yyyy-MM-dd HH-mm-ss.chrx" in the folder. If a file
            // with that name exists, one second is added and the check repeats, so a name ending
            // in 10-00-00 becomes 10-00-01. The loop ends only at a name that does not exist yet.
            var baseTime = chromatogram.AnalyseDate;
            string fileName;
                            while (File.Exists(
                                fileName = Path.Combine(folder,
                                                        baseTime.ToString("yyyy-MM-dd HH-mm-ss") + ".chrx")))
                                baseTime = baseTime.AddSeconds(1);
            return fileName;
        }

        /// <summary>
        ///     一维坐标拉伸
        /// </summary>
        /// <param name="beginX"></param>
        /// <param name="endX"></param>
        /// <param name="beginY"></param>
        /// <param name="endY"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        static double X2Y(double beginX, double beginY, double endX, double endY, double x)
        {
            // This is linear interpolation along the line from (beginX, beginY) to (endX, endY). A
            // zero-width span sets the slope to 0, so the result is beginY; this avoids a division
            // by zero. For example, begin (0, 0), end (4, 8) and x = 1 give a slope of 2 and a
            // result of 2.
            var rate = endX - beginX;
            if (Math.Abs(rate - 0) > double.Epsilon)
            {
                rate = (endY - beginY) / rate;
            }
            else
            {
                rate = 0;
            }
            return rate * (x - beginX) + beginY;
        }
    }
}
