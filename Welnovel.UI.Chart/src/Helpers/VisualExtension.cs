/*
 * Extension methods that read a visual's device scale and DPI, render it onto white as a bitmap,
 * save that bitmap to a file and lay out an element at a given size. DPI is derived from the
 * scale, and rendering falls back to the visual's own DPI when none is passed; saving renders,
 * then encodes, defaulting to BMP.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnovel.UI.Chart.Helpers
{
    public static class VisualExtension
    {
        public const double DefaultDpi = 96.0;

        /// <summary>
        /// Returns 1.0 on both axes when the visual has no presentation source or composition
        /// target; otherwise it returns the diagonal of the device transform, for example 1.25 at
        /// 125% display scaling.
        /// </summary>
        public static Point GetScale(this Visual visual)
        {
            var scale = new Point(1.0, 1.0); // WPF's 1.0 unit == 1/96 inch
            var source = PresentationSource.FromVisual(visual);
            if (source == null)
                return scale;

            var target = source.CompositionTarget;
            if (target == null)
                return scale;

            var matrix = target.TransformToDevice;
            scale.X = matrix.M11;
            scale.Y = matrix.M22;
            return scale;
        }

        /// <summary>
        /// A scale of 1.5 gives 1.5 * 96 = 144 DPI on that axis.
        /// </summary>
        public static Point GetDpi(this Visual visual)
        {
            var scale = visual.GetScale();
            return new Point {X = scale.X * DefaultDpi, Y = scale.Y * DefaultDpi};
        }

        public static RenderTargetBitmap RenderAsBitmap(this Visual visual, Point dpi = new Point())
        {
            var size = VisualTreeHelper.GetDescendantBounds(visual).Size;
            // Flooring keeps the size whole, so 200.7 units becomes 200.
            size = new Size(Math.Floor(size.Width), Math.Floor(size.Height));

            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                var rect = new Rect(size);
                // White is drawn first so transparent parts of the visual come out white.
                context.DrawRectangle(Brushes.White, null, rect);
                context.DrawRectangle(new VisualBrush(visual), null, rect);
            }

            // The zero default point means no DPI was given.
            if (dpi == new Point())
                dpi = visual.GetDpi();

            // Pixel size is units * DPI / 96, so 200 units at 144 DPI gives 300 pixels; the cast
            // truncates.
            var bitmap = new RenderTargetBitmap((int) (size.Width*dpi.X/DefaultDpi),
                                                (int) (size.Height*dpi.Y/DefaultDpi),
                                                dpi.X, dpi.Y,
                                                PixelFormats.Pbgra32);
            bitmap.Render(drawingVisual);
            return bitmap;
        }

        public static void SaveAsImage(this Visual visual, string filename,
                                       BitmapEncoder encoder = null, 
                                       Point dpi = new Point())
        {
            // FileMode.Create overwrites an existing file before rendering starts.
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                var bitmap = visual.RenderAsBitmap(dpi);
                // Without an encoder the output is BMP, whatever the file extension.
                if (encoder == null)
                   encoder = new BmpBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(fs);
            }
        }

        public static void Resize(this UIElement element, Size size, 
                                  bool update = false)
        {
            // Measure must come before Arrange; both use the given size, with the origin at 0,0.
            element.Measure(size);
            element.Arrange(new Rect(size));
            if (update)
                element.UpdateLayout();
        }
    }
}
