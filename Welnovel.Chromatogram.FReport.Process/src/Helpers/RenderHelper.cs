/*
 * Renders report images of peaks and channels by building off-screen WPF charts and converting
 * them to GDI+ bitmaps. Each render method sizes its chart with Measure and Arrange, attaches
 * data, sets the view, updates layout and hands the RenderTargetBitmap to ToBitmap.
 * RenderChannelEx labels peaks through BuildPeakCaption and can copy the view of the live plot
 * that the Plot property fetches.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    static class RenderHelper
    {
        public static System.Drawing.Bitmap RenderCalibration(int width, int height, Peak peak)
        {
            var chart = new CalibrationChart()
            {
                BorderBrush = System.Windows.Media.Brushes.Black
            };

            var size = new Size(width, height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            chart.Plot.Peak = new PeakWrapper(peak, peak.FindOwner<ChromatogramPackage>(), peak.FindOwner<Channel>());
            chart.Plot.ViewAll();
            chart.Plot.UpdateLayout();

            return ToBitmap(chart.RenderAsBitmap());
        }
		
		public static void BuildPeakCaption(this ChannelWrapper wrapper)
        {
            var peaks = wrapper.Peaks.Where(p => p.IsPermanent && p.Points != null);
			
            // Numbering starts at 1 and counts only permanent peaks with points, which gives the
            // sequence number passed to the plugin.
            int count = 1;
            foreach (var peak in peaks)
            {
                // A plugin label wins; when the action returns null, the PeakCaption extra is
                // used, defaulting to empty, and a non-string result becomes a null label.
                object caption = PluginHelper.DoAction(PluginHelper.ActionType.PeakLabel,
                    // SourcePeak, Sequence
                    new object[] { peak, peak.FindOwner<Model.Chromatogram>(), count++ }) ??
                    // Default implementation                               
                    ExtraHelper.GetValue<string>(peak.Extras, "PeakCaption", String.Empty);

                wrapper.SetPeakLabel(peak, caption as string, peak.Calculation.Area);
            }
        }

        /// <summary>
        /// Unpacks a packed ARGB int; on a little-endian machine byte 3 is alpha, so
        /// Black.ToArgb(), 0xFF000000, gives A 255 and R, G, B 0.
        /// </summary>
        private static System.Windows.Media.Color IntToColor(int source)
        {
            var bytes = BitConverter.GetBytes(source);
            return System.Windows.Media.Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
        }

        public static System.Drawing.Bitmap RenderChannelEx(int width, int height, double minX, double maxX, double minY, double maxY, Channel channel, bool curView)
        {
            ChromatogramChart chart = new ChromatogramChart()
            {
                BorderBrush = System.Windows.Media.Brushes.Black
            };

            var size = new Size(width, height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));

            dynamic obj = PluginHelper.DoAction(PluginHelper.ActionType.Convert, new object[] { channel, channel.FindOwner<Model.Chromatogram>() });

            var wrapper = new ChannelWrapper(channel);
            // When the Convert action returns true, the colour comes from the Color extra,
            // defaulting to black; any other result has its Color member read dynamically at
            // runtime.
            wrapper.Color = Equals(true, obj)
                ? IntToColor(ExtraHelper.GetValue<int>(channel.Extras, "Color", System.Drawing.Color.Black.ToArgb()))
                : obj.Color;

            BuildPeakCaption(wrapper);
            chart.Plot.Channels.Add(wrapper);

            // With curView set and a live plot available, its whole view state is copied and the
            // given ranges are ignored.
            if (curView && Plot != null)
            {
                chart.Plot.ViewState = Plot.ViewState;
            } 
            else
            {
                chart.Plot.ViewX.BeginInit();
                chart.Plot.ViewX.Minimum = minX;
                chart.Plot.ViewX.Maximum = maxX;
                chart.Plot.ViewX.EndInit();

                // X is always taken from minX and maxX; everything is auto-fitted only when all
                // four limits are NaN, and one missing Y limit auto-fits just Y.
                if (Double.IsNaN(minX) && Double.IsNaN(minY) && Double.IsNaN(maxX) && Double.IsNaN(maxY))
                    chart.Plot.ViewAll();
                else if (Double.IsNaN(minY) || Double.IsNaN(maxY))
                    chart.Plot.ViewAllY();
                else
                {
                    chart.Plot.ViewY.BeginInit();
                    chart.Plot.ViewY.Minimum = minY;
                    chart.Plot.ViewY.Maximum = maxY;
                    chart.Plot.ViewY.EndInit();
                }
            }

            chart.Plot.UpdateLayout();

            return ToBitmap(chart.RenderAsBitmap());
        }

        public static System.Drawing.Bitmap ToBitmap(RenderTargetBitmap bitmap) 
        {
            BmpBitmapEncoder enc = new BmpBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bitmap));
            // The stream stays open because a GDI+ Bitmap built from a stream needs it for the
            // bitmap's lifetime.
            MemoryStream ms = new MemoryStream();
            enc.Save(ms);

            return new System.Drawing.Bitmap(ms);
        }

        public static ChromatogramPlot Plot
        {
            get
            {
                // A one-element array is published as the message so that a handler can fill slot
                // 0; if nothing sets it, the result is null.
                ChromatogramPlot[] plot = new ChromatogramPlot[1];
                MessageAggregator.Publish(plot, "ChromatogramPlot");
                return plot[0];
            }
        }
    }
}
