using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnovel.Panel.UI.ExtControls.Common.Helpers
{
    public static class VisualExtension
    {
        public const double DefaultDpi = 96.0;
        /// <summary>
        /// Returns the device-to-DIP scale, for example (1.25, 1.25) at 120 DPI. It falls back to
        /// (1, 1) while the visual is not attached to a presentation source.
        /// </summary>
        public static Point GetScale(this Visual visual)
        {
            var dpi = new Point(1.0, 1.0);
            var windowSource = PresentationSource.FromVisual(visual);
            if (windowSource == null)
                return dpi;
            var compositionTarget = windowSource.CompositionTarget;
            if (compositionTarget == null)
                return dpi;
            var transformToDevice = compositionTarget.TransformToDevice;
            return new Point(transformToDevice.M11, transformToDevice.M22);
        }
        public static Point GetDpi(this Visual visual)
        {
            var scale = GetScale(visual);
            return new Point(scale.X * DefaultDpi, scale.Y * DefaultDpi);
        }

        /// <summary>
        /// A default dpi of (0, 0) means the visual's own DPI is used instead.
        /// </summary>
        public static RenderTargetBitmap RenderAsBitmap(this Visual visual, Point dpi = default(Point))
        {
            var size = VisualTreeHelper.GetDescendantBounds(visual).Size;
            size = new Size(System.Math.Floor(size.Width), System.Math.Floor(size.Height));
            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
                context.DrawRectangle(new VisualBrush(visual), null, new Rect(size));
            if (dpi == default(Point))
                dpi = visual.GetDpi();
            // Pixel size is the DIP size scaled by DPI. For example, 100 DIPs at 144 DPI give
            // floor(100*144/96) = 150 pixels.
            var width = System.Math.Floor(size.Width * dpi.X / DefaultDpi);
            var height = System.Math.Floor(size.Height * dpi.Y / DefaultDpi);

            var bitmap = new RenderTargetBitmap((int)width, (int)height, dpi.X, dpi.Y, PixelFormats.Pbgra32);
            bitmap.Render(drawingVisual);
            return bitmap;

        }
        
        /// <summary>
        /// Saves the content of the specified <see cref="Visual"/> to a file.
        /// </summary>
        /// <param name="visual">The <see cref="Visual" /> to save.</param>
        /// <param name="filename">The filename to which to write the image.</param>
        /// <param name="encoder">The image encoder to use. Must be a derivative of <see cref="BitmapEncoder" />, eg. <see cref="BmpBitmapEncoder" />.</param>
        /// <param name="dpi">The Dpi. If <c>(0, 0)</c> are specified, then the Dpi of the <paramref name="visual"/> is applied.</param>
        public static void SaveAsImage(this Visual visual, string filename, BitmapEncoder encoder = null, Point dpi = default(Point))
        {
            // The file is created or truncated before rendering, so a rendering failure leaves an
            // empty file behind.
            using (var stream = new FileStream(filename, FileMode.Create))
            {
                var renderedBitmap = RenderAsBitmap(visual, dpi);
                if (encoder == null)
                    encoder = new BmpBitmapEncoder();
                // Frames are added to the encoder passed in, so a given encoder instance is meant
                // for a single save.
                encoder.Frames.Add(BitmapFrame.Create(renderedBitmap));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Forces a layout pass at the given size without a parent. This is needed before rendering
        /// an element that is not in a window.
        /// </summary>
        public static void Resize(this UIElement uiElement, Size size, bool update = false)
        {
            uiElement.Measure(size);
            uiElement.Arrange(new Rect(size));
            if (update)
                uiElement.UpdateLayout();
        }

    }

}
