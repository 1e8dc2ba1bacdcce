/*
 * Renders one chromatogram channel into a System.Drawing bitmap without showing it on screen. The
 * constructor stores the target size and then calls GetBitmap. GetBitmap copies the view state of
 * a shared plot on the UI dispatcher, then builds a new chart on its own STA thread. That thread
 * adds the channel and its peak labels, applies the copied view or fits everything, and renders
 * the chart while the calling thread waits. GraphHelper supplies the Extras lookup, the
 * integer-to-color conversion and the BMP encoding used along the way.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;

namespace Export2Excel
{
    class Channel2BitmapConverter
    {
        public static ChromatogramPlot Plot
        {
            get
            {
                // The one-element array lets a subscriber to "ChromatogramPlot" fill slot 0; if
                // nobody does, the getter returns null.
                ChromatogramPlot[] plots = { null };
                MessageAggregator.Publish(plots, "ChromatogramPlot");
                return plots[0];
            }
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public System.Drawing.Bitmap Image { get; set; }

        /// <summary>
        /// Width and Height are assigned before GetBitmap runs because PrepareChart reads them to
        /// lay out the chart.
        /// </summary>
        public Channel2BitmapConverter(Channel channel, int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Image = GetBitmap(channel);
        }

        public System.Drawing.Bitmap GetBitmap(Channel channel)
        {
            System.Drawing.Bitmap bitmap = null;
            // An empty array means there is no view state, which later makes the chart call
            // ViewAll instead.
            byte[] viewState = new byte[0];

            // 获取Plot的ViewState。
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                // Invoke is synchronous, so viewState is already copied before the render thread
                // starts.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (Plot != null)
                        {
                            viewState = Plot.ViewState;
                        }
                    }));
            }

            var evtFinished = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                Thread.CurrentThread.SetApartmentState(ApartmentState.STA);

                ChromatogramChart chart = PrepareChart<ChromatogramChart>(new ChromatogramChart());
                // set the channel.
                ChannelWrapper lineChannel = CreateChannelWrapper(channel);

                // Only permanent peaks that have points get a label; the caption comes from the
                // "PeakCaption" extra and defaults to an empty string.
                foreach (Peak p in channel.Peaks.Where(p => p.IsPermanent && (p.Points != null)))
                {
                    lineChannel.SetPeakLabel(p, GraphHelper.GetValue(p.Extras, "PeakCaption", string.Empty), 100);
                }
                chart.Plot.Channels.Add(lineChannel);

                if (viewState.Length == 0)
                {
                    chart.Plot.ViewAll();
                }
                else
                {
                    chart.Plot.ViewState = viewState;
                }

                chart.Plot.UpdateLayout();
                bitmap = chart.RenderAsBitmap(default(System.Windows.Point)).ToBitmap();
                evtFinished.Set();
            });

            // WPF controls must be created on an STA thread, so the apartment is set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // The bitmap is assigned before Set, so it is filled in when this wait returns; the
            // wait has no timeout.
            evtFinished.WaitOne();

            return bitmap;
        }

        /// <summary>
        /// Measure followed by Arrange at Width by Height gives the off-screen chart a real layout
        /// size to render at.
        /// </summary>
        private T PrepareChart<T>(T chart) where T : UserControl
        {
            chart.BorderBrush = Brushes.Black;
            var size = new Size(Width, Height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            return chart;
        }

        private static ChannelWrapper CreateChannelWrapper(Channel channel)
        {
            // The default -16777216 is 0xFF000000, which ToColor turns into opaque black.
            var channelWrapper = new ChannelWrapper(channel)
            {
                Color = GraphHelper.ToColor(GraphHelper.GetValue(channel.Extras, "Color", -16777216)),
            };

            return channelWrapper;
        }
    }

    /// <summary>
    /// 定义和图形界面相关的一些扩展方法。
    /// </summary>
    static class GraphHelper
    {
        /// <summary>
        /// A missing key, a null entry or a failed cast all return defValue. Unboxing through
        /// object needs the stored type to match T exactly.
        /// </summary>
        public static T GetValue<T>(this Extras extras, String key, T defValue)
        {
            try
            {
                Extra data = extras[key];
                return (data == null) ? defValue : (T)(object)data.Value;
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Each shift and mask takes one byte, so negative values still convert; for example,
        /// 0xFF336699 gives A=255, R=0x33, G=0x66, B=0x99.
        /// </summary>
        public static Color ToColor(this Int32 integer)
        {
            return new Color
            {
                A = Convert.ToByte(((integer >> 24) & 0xFF)),
                R = Convert.ToByte((integer >> 16) & 0xFF),
                G = Convert.ToByte((integer >> 8) & 0xFF),
                B = Convert.ToByte((integer) & 0xFF)
            };
        }

        public static System.Drawing.Bitmap ToBitmap(this System.Windows.Media.Imaging.RenderTargetBitmap bitmap)
        {
            var imageEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            imageEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));

            // The stream is not disposed here; it is passed to the Bitmap constructor, which
            // decodes the BMP written into it.
            var ms = new MemoryStream();
            imageEncoder.Save(ms);

            return new System.Drawing.Bitmap(ms);
        }

    }

}
