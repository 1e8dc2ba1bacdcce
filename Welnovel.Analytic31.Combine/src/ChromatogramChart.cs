/*
 * Builds the chromatogram-chart section of a combined report. DefaultSettings supplies the
 * parameter set. GetReportSection reads those parameters back by name, builds one shared
 * ChartSettings object and, by render mode, passes it to one of three image builders. Each builder
 * walks the integrable channels of every chromatogram in the package, sets the time window or peak
 * on the shared settings, renders a bitmap through ReportChart on the WPF dispatcher and stores it
 * as a Base64 image in a single subsection. The combined 3D mode shifts channel and peak times in
 * place for rendering and restores them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ChromatogramChart
    {
        #region Fields

        /// <summary>
        /// Used as the settings Id, as the subsection Id and as the key for the page-orientation
        /// lookup.
        /// </summary>
        public const string Id = "ChromatogramChart";
        public const int Version = 2;

        /// <summary>
        /// Parameter names shared by DefaultSettings and GetReportSection; a value only reaches the
        /// chart if both sides use the same string.
        /// </summary>
        private const string ChromatogramChartHeight = "ChromatogramChartHeight";
        private const string ChromatogramChartSplitForTime = "ChromatogramChartSplitForTime";
        private const string ChromatogramRenderModeKey = "ChromatogramRenderMode";
        private const string ChromatogramSkipMaxYKey = "ChromatogramSkipMaxY";
        private const string ChromatogramXMinKey = "ChromatogramXMin";
        private const string ChromatogramXMaxKey = "ChromatogramXMax";
        private const string ChromatogramYMinKey = "ChromatogramYMin";
        private const string ChromatogramYMaxKey = "ChromatogramYMax";
        private const string ChromatogramCaptionUnnamed = "ChromatogramCaptionUnnamed";

        /// <summary>
        /// Set on each GetReportSection call and used as the key for every later settings lookup in
        /// that call; as a static field it is shared by all callers of the class.
        /// </summary>
        private static string _calcName;

        #endregion

        #region Method

        /// <summary>
        /// The NaN axis limits and the 8.0 height match the fallbacks GetReportSection passes to
        /// CombineBase.GetValue for the same keys.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
                   {
                       Id        = Id,
                       Version   = 5,
                       IsActive  = false,
                       IsEnabled = true,
                       Parameters = new ObservableCollection<Parameter>
                                    {
                                        new Parameter
                                        {
                                            Name  = ChromatogramChartHeight,
                                            Value = 8.0
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramChartSplitForTime,
                                            Value = 0.0
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramXMinKey,
                                            Value = double.NaN
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramXMaxKey,
                                            Value = double.NaN
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramYMinKey,
                                            Value = double.NaN
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramYMaxKey,
                                            Value = double.NaN
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramRenderModeKey,
                                            Value = ChromatogramRenderMode.One
                                        },                                        
                                        new Parameter
                                        {
                                            Name  = ChromatogramSkipMaxYKey,
                                            Value = false
                                        },
                                        new Parameter
                                        {
                                            Name  = ChromatogramCaptionUnnamed,
                                            Value = false
                                        },
                                        new Parameter
                                        {
                                            Name  = "CommonNewPdfPage",
                                            Value = true
                                        },

                                    }
                   };
        }

        /// <summary>
        /// Produces the section for one named calculation. With no chromatogram it returns an empty
        /// section carrying a message. Otherwise it returns one subsection whose Images depend on
        /// the render mode.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;

            var result = new ReportSection
                         {
                             Name          = CombineHelper.GetName(_calcName),
                             IsNewPdfPage  = CombineBase.IsNewPage(settings.Calculations, _calcName),
                             SubSections   = new List<ReportSubSection>()
                         };

            // A chromatogram Number of 0 is treated as nothing selected, and all layout and
            // rendering work below is skipped.
            if (data.Package.Chromatogram.Number == 0)
            {
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }


            var isPortraitOrientation = CombineBase.GetValue(settings.Calculations, Id, "ReportPageOrientation", PageOrientation.Portrait) == PageOrientation.Portrait;

            var calcPdfMargins = CombineBase.GetValue(settings.Calculations, _calcName, "ReportPfdMargins", "1");

            var width      = Html2PdfConverter.GetPdfPageWidthWithoutMargins(calcPdfMargins, isPortraitOrientation);
            // The stored height (default 8.0) goes through ReportExt.ConvertCm2Px with 96 as the
            // second argument to get the pixel height used for the chart.
            var height     = ReportExt.ConvertCm2Px(CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramChartHeight, 8.0), 96);
            // The default of 0.0 means no splitting; see the split test in GetIndividualImages.
            var timeSplit  = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramChartSplitForTime, 0.0);


            var section = new ReportSubSection
            {
                Id           = Id,
                Style        = Welnovel.ReportHelper.TableStyle.None
            };

            // This value is mapped to ChartRenderMode by member name through Enum.Parse below, so
            // both enums need matching names; a name missing from ChartRenderMode makes Enum.Parse
            // throw.
            var renderMode = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramRenderModeKey, ChromatogramRenderMode.One);

            // One ChartSettings instance serves every image in the section. The builders overwrite
            // Begin, End, Peak and Is3D before each render, and Peaks mode also overwrites the
            // size.
            var chartSettings = new ChartSettings
                                {
                                    Width         = width,
                                    Height        = height,
                                    SplitForTime  = timeSplit,
                                    RenderMode    = (ChartRenderMode)Enum.Parse(typeof(ChartRenderMode), renderMode.ToString()),
                                    IsSkipMaxY    = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramSkipMaxYKey, false),
                                    MinX          = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramXMinKey, double.NaN),
                                    MaxX          = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramXMaxKey, double.NaN),
                                    MinY          = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramYMinKey, double.NaN),
                                    MaxY          = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramYMaxKey, double.NaN),
                                    IsCaprionUnnamed = CombineBase.GetValue(settings.Calculations, _calcName, ChromatogramCaptionUnnamed, false),
                                };

            // A mode not listed here leaves section.Images unset, but the subsection is still
            // added.
            switch (renderMode)
            {
                case ChromatogramRenderMode.One:
                    section.Images = GetIndividualImages(data.Package, chartSettings);
                    break;

                case ChromatogramRenderMode.All:
                    // All draws the same-named channels of all chromatograms in one flat overlay,
                    // while All3D below offsets each one in time.
                    chartSettings.Is3D = false;
                    section.Images = GetCombinedImages(data.Package, chartSettings);
                    break;

                case ChromatogramRenderMode.All3D:
                    chartSettings.Is3D = true;
                    section.Images = GetCombinedImages(data.Package, chartSettings);
                    break;

                case ChromatogramRenderMode.Peaks:
                    // Peak charts use a fixed 200 by 150 size regardless of the configured height
                    // and the page width.
                    chartSettings.Width  = 200;
                    chartSettings.Height = 150;
                    section.Images = GetPeaksImages(data.Package, chartSettings);
                    break;
                
            }

            result.AddSubSection(section);

            return result;
        }

        /// <summary>
        /// Create a chart for each individual channel
        /// </summary>
        private static List<ReportImage> GetIndividualImages(ChromatogramPackage package, ChartSettings settings)
        {
            var result = new List<ReportImage>();

            foreach (var chromatogram in package.AllChromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {

                    // Any split smaller than 1e-9 in magnitude, or one at least as long as the
                    // channel, gives a single chart over the whole run from 0 to DurationTime.
                    if (Math.Abs(settings.SplitForTime) < 0.000000001 || settings.SplitForTime >= channel.Samples.DurationTime)
                    {
                        settings.Begin = 0;
                        settings.End   = channel.Samples.DurationTime;

                        Bitmap bitmap = null;

                        // Without a WPF Application and dispatcher no bitmap is made, and this
                        // channel adds no image.
                        if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                        {
                            // Dispatcher.Invoke runs the render synchronously on the UI thread, so
                            // bitmap is already assigned when the null check below runs.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                    () =>
                                    {
                                        bitmap = ReportChart.GetChannelChart(channel, settings);
                                    }));
                        }
                        
                        if (bitmap != null)
                        {
                            result.Add(new ReportImage
                                       {
                                           Name   = $"#{chromatogram.Number} {channel.Name}",
                                           Base64 = bitmap.Bitmap2Base64(),
                                           Width  = (int)settings.Width,
                                           Height = (int)settings.Height
                                       });
                            // The bitmap is disposed only after it has been encoded to Base64.
                            bitmap.Dispose();
                        }

                    }
                    else
                    {
                        // Example: DurationTime 25 and split 10 give Ceiling(2.5) = 3 pages, with
                        // windows 0-10 and 10-20, and a third window of 20-30 that is clamped to
                        // 20-25.
                        var pageCount = Math.Ceiling(channel.Samples.DurationTime / settings.SplitForTime);

                        for (var i = 0; i < pageCount; i++)
                        {
                            var begin = i * settings.SplitForTime;

                            var end = i * settings.SplitForTime + settings.SplitForTime;

                            if (end > channel.Samples.DurationTime)
                            {
                                end = channel.Samples.DurationTime;
                            }

                            // Begin and End are written to the shared settings before each render,
                            // so every page gets its own window.
                            settings.Begin = begin;
                            settings.End   = end;

                            Bitmap bitmap = null;

                            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                            () =>
                                            {
                                                bitmap = ReportChart.GetChannelChart(channel, settings);
                                            }));
                            }

                            if (bitmap != null)
                            {
                                result.Add(new ReportImage
                                {
                                    Name   = $"{channel.Name} ({Math.Round(begin, 2)}-{Math.Round(end, 2)} {Resources.CommonMinutesShort})",
                                    Base64 = bitmap.Bitmap2Base64(),
                                    Width  = (int)settings.Width,
                                    Height = (int)settings.Height
                                });
                                bitmap.Dispose();
                            }
                        }
                    }
   
                }
            }

            return result;
        }

        /// <summary>
        /// Create a chart for only peaks chromatogram channels
        /// </summary>
        private static List<ReportImage> GetPeaksImages(ChromatogramPackage package, ChartSettings settings)
        {
            var result = new List<ReportImage>();

            foreach (var chromatogram in package.AllChromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    // Peaks without Points are skipped because their boundary times are needed for
                    // the window.
                    foreach (var peak in channel.Peaks.Where(p=>p.Points != null))
                    {
                        // Pads by 5% of the peak width on each side. A peak from 4.0 to 6.0 gives
                        // 0.1 and a window of 3.9 to 6.1, which is then clamped to 0 and
                        // DurationTime.
                        var peakPart = (peak.Points.End.Time - peak.Points.Begin.Time) * 5 / 100;

                        var begin = peak.Points.Begin.Time - peakPart;
                        var end   = peak.Points.End.Time + peakPart;

                        if (begin < 0)
                        {
                            begin = 0;
                        }

                        if (end > channel.Samples.DurationTime)
                        {
                            end = channel.Samples.DurationTime;
                        }

                        // Only Peak is written to the shared settings here; begin and end go into
                        // the image name.
                        settings.Peak = peak;

                        Bitmap bitmap = null;

                        if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                    () =>
                                    {
                                        bitmap = ReportChart.GetChannelChart(channel, settings);
                                    }));
                        }

                        if (bitmap != null)
                        {
                            // Group ties each peak image to its chromatogram and channel, while
                            // Name carries the padded time window.
                            result.Add(new ReportImage
                            {
                                Name   = $"{channel.Name} ({Math.Round(begin, 2)}-{Math.Round(end, 2)} {Resources.CommonMinutesShort})",
                                Group  = $"#{chromatogram.Number} {channel.Name}",
                                Base64 = bitmap.Bitmap2Base64(),
                                Width  = (int)settings.Width,
                                Height = (int)settings.Height
                            });
                            bitmap.Dispose();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Create a chart for a combined channels, like FID overlay
        /// </summary>
        private static List<ReportImage> GetCombinedImages(ChromatogramPackage package, ChartSettings settings)
        {
            var result = new List<ReportImage>();

            var integrableChannels = new List<Channel>();

            foreach (var chromatogram in package.AllChromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    // The owning chromatogram number is written onto the channel object itself and
                    // remains there after this method returns.
                    channel.AdditionInfo = chromatogram.Number.ToString();
                    integrableChannels.Add(channel);
                }
            }


            //Grouped by channel in chromatograms and render

            foreach (var group in integrableChannels.GroupBy(c => c.Name))
            {
                // Re-selects by name from the flat list in package order; that order fixes each
                // channel's 3D offset index.
                var simplicityChannels = integrableChannels.Where(c => c.Name == group.Key).ToList();


                var firstChannel = simplicityChannels.FirstOrDefault();

                if (firstChannel == null)
                {
                    continue;
                }

                // Times are recorded in the same order as they are shifted: each channel's
                // StartTime, then Begin, Top and End of each peak with Points.
                var originalTimes = new List<double>();

                if (settings.Is3D)
                {
                    // The offset step is ten times the time covered by one pixel of width.
                    // DurationTime 30 and Width 600 give 0.5, so the channel at idx 2 moves by
                    // 1.0.
                    var factor = 10 * firstChannel.Samples.DurationTime / settings.Width;

                    var idx = 0;
                    foreach (var channel in simplicityChannels)
                    {
                        var shift = idx * factor;

                        // The shift mutates the shared channel and peak data in place, so the
                        // original times are kept and restored after rendering.
                        originalTimes.Add(channel.Samples.StartTime);
                        channel.Samples.StartTime += shift;

                        foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                        {
                            originalTimes.Add(peak.Points.Begin.Time);
                            originalTimes.Add(peak.Points.Top.Time);
                            originalTimes.Add(peak.Points.End.Time);
                            peak.Points.Begin.Time += shift;
                            peak.Points.Top.Time += shift;
                            peak.Points.End.Time += shift;
                        }
                        idx++;
                    }
                }

                settings.Begin = 0;
                // The window spans the first channel's duration for every overlaid channel,
                // including the shifted ones.
                settings.End   = firstChannel.Samples.DurationTime;

                Bitmap bitmap = null;

                if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    // All channels of the group are drawn by a single call to the
                                    // list overload.
                                    bitmap = ReportChart.GetChannelChart(simplicityChannels, settings);
                                }));
                }

                // The restore walks channels and peaks with the same filter and order as the shift
                // loop, so k lines up with originalTimes. It runs before the bitmap check, so it
                // happens even when no bitmap was made.
                if (settings.Is3D)
                {
                    var k = 0;
                    foreach (var channel in simplicityChannels)
                    {
                        channel.Samples.StartTime = originalTimes[k++];

                        foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                        {
                            peak.Points.Begin.Time = originalTimes[k++];
                            peak.Points.Top.Time   = originalTimes[k++];
                            peak.Points.End.Time   = originalTimes[k++];
                        }
                    }
                }

                if (bitmap != null)
                {
                    // One image is made per channel name, titled by that name.
                    result.Add(new ReportImage
                    {
                        Name   = group.Key,
                        Base64 = bitmap.Bitmap2Base64(),
                        Width  = (int)settings.Width,
                        Height = (int)settings.Height
                    });
                    bitmap.Dispose();
                }
            }

            return result;
        }

        #endregion
    }
}
