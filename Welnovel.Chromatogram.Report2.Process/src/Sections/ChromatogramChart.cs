/*
 * Builds the chromatogram chart part of a report. Default supplies the settings: height in
 * centimetres, a time split that is off at 0, NaN axis limits and render mode One.
 * GetReportSection copies them into one ChartSettings object and, by render mode, fills a single
 * subsection with images. Mode One gives one image per visible integrable channel, possibly cut
 * into time windows. Mode All gives one combined image of every integrable channel, and mode Peaks
 * gives one small image per peak. Each helper renders on the WPF dispatcher, stores the bitmap as
 * base64 and disposes it, changing the shared settings (Begin, End, Peak) between renders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class ChromatogramChart
    {
        public const string Id = "ChromatogramChart";

        private const string ChromatogramChartHeight = "ChromatogramChartHeight";
        private const string ChromatogramChartSplitForTime = "ChromatogramChartSplitForTime";
        private const string ChromatogramRenderModeKey = "ChromatogramRenderMode";
        private const string ChromatogramSkipMaxYKey = "ChromatogramSkipMaxY";
        private const string ChromatogramXMinKey = "ChromatogramXMin";
        private const string ChromatogramXMaxKey = "ChromatogramXMax";
        private const string ChromatogramYMinKey = "ChromatogramYMin";
        private const string ChromatogramYMaxKey = "ChromatogramYMax";
        private const string ChromatogramCaptionUnnamed = "ChromatogramCaptionUnnamed";


        #region Default

        public static int Version { get; set; }

        public static SettingsSection Default()
        {
            // Every call to Default overwrites the shared static Version.
            Version = 3;

            var settings = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        IsMovable = false,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = "CommonHideHeader",
                        IsMovable = false,
                        Value = false
                    },
                    new Parameter { Name = ChromatogramChartHeight, Value = 8d },
                    new Parameter { Name = ChromatogramChartSplitForTime, Value = 0d },
                    new Parameter { Name = ChromatogramXMinKey, Value = double.NaN },
                    new Parameter { Name = ChromatogramXMaxKey, Value = double.NaN },
                    new Parameter { Name = ChromatogramYMinKey, Value = double.NaN },
                    new Parameter { Name = ChromatogramYMaxKey, Value = double.NaN },
                    new Parameter { Name = ChromatogramRenderModeKey, Value = ChromatogramRenderMode.One },
                    new Parameter { Name = ChromatogramSkipMaxYKey, Value = false },
                    new Parameter { Name = ChromatogramCaptionUnnamed, Value = false },
                }
            };

            // Copies Name into Id for every parameter, so each default parameter's Id equals its
            // Name.
            foreach (var p in settings.Parameters)
            {
                p.Id = p.Name;
            }

            return settings;
        }

        #endregion

        /// <summary>
        /// Reads the chart settings and picks one of the three image builders; a render mode
        /// matching none of the cases leaves the subsection without images.
        /// </summary>
        public static ReportSection GetReportSection(PluginData data, SettingsSection section)
        {

            var reportSection = new ReportSection
            {

                Name = section.GetName(),
                IsNewPdfPage = Process.ReportHelper.IsNewPage(section),
                SubSections = new List<ReportSubSection>()
            };

            // Width follows the PDF page; height is stored in centimetres and converted to pixels,
            // with 8 cm as the default.
            var w = Report.PdfPageWidth;
            var h = Process.ReportHelper.ConvertCm2Px(section.GetValue<double>(ChromatogramChartHeight, 8d));
            // 0 means no split. Otherwise the value is the window length in the channel's time
            // units, which the image names label as minutes.
            var splitforTime = section.GetValue<double>(ChromatogramChartSplitForTime, 0d);

            var subsection = new ReportSubSection
            {
                Id = Id,
                Style = TableStyle.Free
            };

            // Falls back to One when the key is absent.
            var renderMode = section.GetValue(ChromatogramRenderModeKey, ChromatogramRenderMode.One);

            // The axis limits default to NaN when unset. The same settings object is reused and
            // changed by each helper before every render.
            var settings = new ChartSettings
            {
                Width = w,
                Height = h,
                SplitForTime = splitforTime,
                IsSkipMaxY = section.GetValue<bool>(ChromatogramSkipMaxYKey),
                MinX = Process.ReportHelper.GetValue<double>(section, ChromatogramXMinKey, double.NaN),
                MaxX = Process.ReportHelper.GetValue<double>(section, ChromatogramXMaxKey, double.NaN),
                MinY = Process.ReportHelper.GetValue<double>(section, ChromatogramYMinKey, double.NaN),
                MaxY = Process.ReportHelper.GetValue<double>(section, ChromatogramYMaxKey, double.NaN),
                IsCaprionUnnamed = section.GetValue<bool>(ChromatogramCaptionUnnamed)
            };

            switch (renderMode)
            {
                case ChromatogramRenderMode.One:
                    settings.RenderMode = ChartRenderMode.Channel;
                    CreateIndividualImages(data.Package, settings, subsection);
                    break;
                case ChromatogramRenderMode.All:
                    settings.RenderMode = ChartRenderMode.BindChannels;
                    CreateCombinedImages(data.Package, settings, subsection);
                    break;
                case ChromatogramRenderMode.Peaks:
                    // Peaks mode ignores the configured size and always draws 200×150 images.
                    settings.Width = 200;
                    settings.Height = 150;
                    settings.RenderMode = ChartRenderMode.Peak;
                    CreatePeaksImages(data.Package, settings, subsection);
                    break;
            }

            reportSection.AddSubSection(subsection);

            return reportSection;
        }

        /// <summary>
        /// Adds one image per visible integrable channel, or one image per time window when
        /// splitting applies.
        /// </summary>
        private static void CreateIndividualImages(ChromatogramPackage package, ChartSettings settings,
            ReportSubSection subSection)
        {
            if (subSection.Images == null)
            {
                subSection.Images = new List<ReportImage>();
            }

            var chromatogram = package.Chromatogram;
            var isPreview = Report.IsPreview; // 是否预览
            var previewCount = 2;

            // r counts channels that got past the visibility check and were rendered or split.
            // With previewCount 2, r takes the values 0, 1 and 2 and passes, so the fourth such
            // channel triggers the message and the return.
            int r = 0;

            ProjectSettingsUI set = StorageUI.ProjectSettings;
            foreach (var c in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Channels without project settings or marked invisible are skipped and don't
                // count toward the preview limit.
                var channelSettings = set.GetChannelSettings(c);
                if (channelSettings == null || !channelSettings.IsVisible)
                {
                    continue;
                }

                if (isPreview && r > previewCount)
                {
                    subSection.Messages.AddCell(Resources.ChromatogramChartPreviewInfo, CellStyle.Small);
                    return;
                }

                // Splitting is off when the split is effectively zero or covers the whole run.
                // Example: a 30 split on a 25-long run draws one full image.
                if (Math.Abs(settings.SplitForTime) < 1e-9 || settings.SplitForTime >= c.Samples.DurationTime)
                {
                    //不拆分
                    settings.Begin = 0;
                    settings.End = c.Samples.DurationTime;

                    Bitmap bitmap = null;

                    // Synchronous dispatcher call; without a WPF application the bitmap stays null
                    // and the channel is skipped.
                    if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            bitmap = ReportChart.GetChannelChart(c, settings);
                        }));
                    }

                    // This continue skips r++, so a channel whose render fails doesn't count
                    // toward the preview limit.
                    if (bitmap == null) continue;
                    subSection.Images.Add(new ReportImage
                    {
                        Name = c.Name,

                        Base64 = bitmap.Bitmap2Base64(),
                        Width = settings.Width,
                        Height = settings.Height
                    });
                    // Disposed once its base64 copy is stored.
                    bitmap.Dispose();
                }
                else
                {
                    //拆分
                    var count = Math.Ceiling(c.Samples.DurationTime / settings.SplitForTime);
                    // count rounds up, so a run of 25 with a split of 10 gives 3 windows: 0–10,
                    // 10–20 and 20–25, the last one clipped to the duration.
                    for (var i = 0; i < count; i++)
                    {
                        var begin = i * settings.SplitForTime;
                        var end = i * settings.SplitForTime + settings.SplitForTime;
                        // Keeps the last window from passing the end of the data.
                        if (end > c.Samples.DurationTime)
                            end = c.Samples.DurationTime;

                        settings.Begin = begin;
                        settings.End = end;

                        Bitmap bitmap = null;
                        if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    bitmap = ReportChart.GetChannelChart(c, settings);
                                }));
                        }

                        // Skips only this window; later windows of the same channel are still
                        // tried.
                        if (bitmap == null) continue;
                        subSection.Images.Add(new ReportImage
                        {
                            Name = string.Format("{0} ({1}-{2} {3})", c.Name,
                                Math.Round(begin, 2), Math.Round(end, 2), Resources.CommonMinutesShort),
                            Base64 = bitmap.Bitmap2Base64(),
                            Width = settings.Width,
                            Height = settings.Height
                        });
                        bitmap.Dispose();
                    }
                }
                r++;
            }
        }

        /// <summary>
        /// Draws all integrable channels into one image. Visibility settings and the preview limit
        /// are not applied here.
        /// </summary>
        private static void CreateCombinedImages(ChromatogramPackage package, ChartSettings settings,
            ReportSubSection subSection)
        {
            if (subSection.Images == null)
            {
                subSection.Images = new List<ReportImage>();
            }

            var channels = new List<Channel>();
            var chromatogram = package.Chromatogram;

            foreach (var c in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Writes the chromatogram number into each channel's AdditionInfo on the model
                // itself, and the value stays there after the report is built.
                c.AdditionInfo = chromatogram.Number.ToString();
                channels.Add(c);
            }

            Bitmap bitmap = null;
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    bitmap = ReportChart.GetChannelChart(channels, settings);
                }));
            }
            // With no bitmap the subsection keeps an empty image list.
            if (bitmap == null) return;
            subSection.Images.Add(new ReportImage
            {
                Name = "",

                Base64 = bitmap.Bitmap2Base64(),
                Width = settings.Width,
                Height = settings.Height
            });
            bitmap.Dispose();
        }

        /// <summary>
        /// Adds one zoomed image per peak that has Points, across all integrable channels.
        /// </summary>
        private static void CreatePeaksImages(ChromatogramPackage package, ChartSettings settings,
            ReportSubSection subSection)
        {
            if (subSection.Images == null)
            {
                subSection.Images = new List<ReportImage>();
            }

            //出峰图
            var chromatogram = package.Chromatogram;
            var isPreview = Report.IsPreview;
            var previewCount = 2;

            int r = 0;

            foreach (var c in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (var p in c.Peaks.Where(p => p.Points != null))
                {
                    // r counts channels, not peaks, and is raised after each channel. So in
                    // preview, all peaks of the first three integrable channels are drawn before
                    // the message appears at the next peak with points.
                    if (isPreview && r > previewCount)  // 预览
                    {
                        subSection.Messages.AddCell(Resources.ChromatogramChartPreviewInfo, CellStyle.Small);
                        return;
                    }

                    // Widens the range by 5% of the peak width on each side. Example: a peak from
                    // 2.0 to 3.0 gives a limit of 0.05 and a range of 1.95–3.05, clamped to 0 and
                    // the run duration.
                    var limit = 5 * (p.Points.End.Time - p.Points.Begin.Time) / 100;
                    var begin = p.Points.Begin.Time - limit;
                    var end = p.Points.End.Time + limit;
                    if (begin < 0)
                        begin = 0;
                    if (end > c.Samples.DurationTime)
                        end = c.Samples.DurationTime;

                    // begin and end only label the image; the renderer gets the peak through
                    // settings.Peak.
                    settings.Peak = p;
                    Bitmap bitmap = null;
                    if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            bitmap = ReportChart.GetChannelChart(c, settings);
                        }));
                    }

                    // Skips only this peak; the channel still counts toward r.
                    if (bitmap == null) continue;
                    subSection.Images.Add(new ReportImage
                    {
                        Name = string.Format("{0} ({1}-{2} {3})", c.Name,
                            Math.Round(begin, 2), Math.Round(end, 2), Resources.CommonMinutesShort),
                        Group = string.Format("#{0} {1}", chromatogram.Number, c.Name),
                        Base64 = bitmap.Bitmap2Base64(),
                        Width = settings.Width,
                        Height = settings.Height
                    });
                    bitmap.Dispose();
                }
                r++;
            }
        }
    }
}
