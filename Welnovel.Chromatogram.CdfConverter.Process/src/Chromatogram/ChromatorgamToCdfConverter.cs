/*
 * Writes a chromatogram back out as NetCDF, one file per channel that has a name, at least one
 * sample and IsIntegrable set. Times stored in minutes are multiplied by 60 so the file holds
 * seconds, and retention_unit is written as "s" to match. The channel name is cleaned of invalid
 * file-name characters by the Replace extension and added to the target file name. Peaks without
 * Points are dropped before the peak dimension is sized, so the peak indices match the array that
 * is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Converter.NetCDFPlugin.Helpers;
using ChromatogramModel = Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.CdfConverter.Process.Chromatogram
{
    public static class ChromatorgamToCdfConverter
    {
        /// <summary>
        ///     将Chromatogram文件转换为Cdf文件(单位s)
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <param name="fileName"></param>
        public static void Convert(string chromatogram, string fileName)
        {
            // A path that does not exist returns quietly and writes no file.
            if (!File.Exists(chromatogram))
            {
                return;
            }
            Convert(ChromatogramPackageSerializer.Deserialize(chromatogram).Chromatogram, fileName);
        }

        /// <summary>
        ///     将Chromatogram文件转换为Cdf文件(单位s)
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <param name="fileName"></param>
        public static void Convert(ChromatogramModel.Chromatogram chromatogram, string fileName)
        {
            // Channels that fail the filter get no output file.
            foreach (var channel in chromatogram.Channels.Where(ch => !string.IsNullOrEmpty(ch.Name) && ch.Samples.Data.Count > 0 && ch.IsIntegrable))
            {
                var analyseDate = chromatogram.AnalyseDate;
                // Each channel gets its own file. For example, target "run.cdf" and channel
                // "UV/254" give "run_UV_254.cdf", because '/' is an invalid file-name character
                // and becomes '_'.
                var channelName = Replace(channel.Name, Path.GetInvalidFileNameChars(), '_');
                var path = Path.Combine(Path.GetDirectoryName(fileName) ?? "",
                                         Path.GetFileNameWithoutExtension(fileName) + "_" + channelName +
                                         Path.GetExtension(fileName));
                // 3600/60 is 60, the factor from minutes to seconds, the inverse of the reader's
                // rateToMinute.
                var rateToSecond = 3600 / 60.0;
                using (var writer = new NetCdfWriter(path))
                {
                    // Only peaks with Points are kept. Their count sizes peak_number in DefineC12,
                    // so index i in the loop below runs within that dimension.
                    var peaks = channel.Peaks.Where(p => p.Points != null).ToArray();
                    writer.DefineC12(channel.Samples.Data.Count, peaks.Length, analyseDate);
               
                    // retention_index is defined here on peak_number, so it can be set for each
                    // peak below.
                    writer.DefineVariable("retention_index", typeof(float), new[] { "peak_number" });//峰的保留指标
                    writer.DefineStringAttribute(null, "detector_name", channel.Name);
                    writer.DefineStringAttribute(null, "detector_unit", channel.ResponseUnit ?? string.Empty);
                    writer.DefineStringAttribute(null, "retention_unit", "s");
                    writer.DefineStringAttribute(null, "administrative_comments", chromatogram.Comment ?? string.Empty);
                    writer.DefineStringAttribute(null, "experiment_title", chromatogram.Sample.Name ?? string.Empty);
                    writer.DefineStringAttribute(null, "operator_name", chromatogram.User ?? string.Empty);
                    // The sample name is written both here and as experiment_title.
                    writer.DefineStringAttribute(null, "sample_name", chromatogram.Sample.Name ?? string.Empty);
                    if (chromatogram.Sample.Volume != null)
                    {
                        // The injection volume is written to two attributes,
                        // sample_injection_volume and sample_amount, cast to float.
                        writer.DefineFloatAttribute(null, "sample_injection_volume", new[] { (float)chromatogram.Sample.Volume.Value });
                        writer.DefineFloatAttribute(null, "sample_amount", new[] { (float)chromatogram.Sample.Volume.Value });
                    }
                    writer.SetFloatVariable("detector_maximum_value", channel.Samples.Data.Any() ? (float)channel.Samples.Data.Max() : float.MaxValue);
                    writer.SetFloatVariable("detector_minimum_value", channel.Samples.Data.Any() ? (float)channel.Samples.Data.Min() : float.MinValue);
                    // The run length is the sample count divided by the frequency, so 600 samples
                    // at 10 give 60. The frequency is the inverse of the interval read from a
                    // file, so the result is in that interval's unit.
                    writer.SetFloatVariable("actual_run_length", (float)(channel.Samples.Data.Count / channel.Samples.Frequency));
                    // This reverses the reader's 1/interval, so a frequency of 5 writes an
                    // interval of 0.2.
                    writer.SetFloatVariable("actual_sampling_interval", (float)(1 / channel.Samples.Frequency));
                    // The dead time is stored in minutes, so 0.5 minutes is written as 30 seconds.
                    writer.SetFloatVariable("actual_delay_time", (float)(chromatogram.ProcessIdentification.DeadTime * rateToSecond));
                    
                    //写数据
                    for (var i = 0; i < channel.Samples.Data.Count; i++)
                    {
                        // Each sample is narrowed from double to float, one index at a time.
                        writer.SetFloatVariable("ordinate_values", (float)channel.Samples.Data[i], i);
                    }
                    for (var i = 0; i < peaks.Length; i++)
                    {
                        var peak = peaks[i];
                        if (peak.Points != null)
                        {
                            if (peak.Points != null)
                            {
                                // The same begin and end times are written both as peak times and
                                // as baseline times.
                                writer.SetFloatVariable("peak_start_time", (float)(peak.Points.Begin.Time * rateToSecond), i);
                                writer.SetFloatVariable("baseline_start_time", (float)(peak.Points.Begin.Time * rateToSecond), i);
                                writer.SetFloatVariable("peak_end_time", (float)(peak.Points.End.Time * rateToSecond), i);
                                writer.SetFloatVariable("baseline_stop_time", (float)(peak.Points.End.Time * rateToSecond), i);
                                writer.SetFloatVariable("baseline_start_value", (float)peak.Points.Begin.Response, i);
                                writer.SetFloatVariable("baseline_stop_value", (float)peak.Points.End.Response, i);
                                // The width is the end time minus the begin time, in seconds; 1.2
                                // - 1.0 minutes gives 12.
                                writer.SetFloatVariable("peak_width", (float)((peak.Points.End.Time - peak.Points.Begin.Time) * rateToSecond), i);
                                writer.SetFloatVariable("peak_retention_time", (float)(peak.Points.Top.Time * rateToSecond), i);
                            }
                            writer.SetFloatVariable("peak_area", (float)peak.Calculation.Area, i);
                            writer.SetFloatVariable("peak_height", (float)peak.Calculation.Height, i);
                            writer.SetFloatVariable("retention_index", (float)peak.Calculation.Index, i);
                            if (peak.Concentration != null)
                            {
                                writer.SetFloatVariable("peak_amount", (float)peak.Calculation.Concentration.Value, i);
                            }
                            // A null name is written as an empty string.
                            writer.SetStringVariable("peak_name", peak.Name ?? string.Empty, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将字符串中所有指定的字符替换为新字符
        /// </summary>
        /// <param name="str"></param>
        /// <param name="oldChars"></param>
        /// <param name="newChar"></param>
        /// <returns></returns>
        public static string Replace(this string str,IEnumerable<char> oldChars,char newChar)
        {
            // Each listed character is replaced across the whole string in turn. Any number of
            // characters can map to the same newChar; "a:b?c" with ':' and '?' gives "a_b_c".
            var sb = new System.Text.StringBuilder(str);
            foreach (var oldChar in oldChars)
            {
                sb.Replace(oldChar, newChar);
            }
            return sb.ToString();
        }
    }
}
