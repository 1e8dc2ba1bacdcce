/*
 * Reads font, flow direction and brush settings from a dependency object once, at construction,
 * and reuses them for every call. GetFormattedText builds WPF formatted text from those stored
 * settings. GetBitmap uses it to measure and then rasterize text into a bitmap sized to the text
 * at 96 DPI.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnovel.Panel.UI.ExtControls.Common.Helpers
{
    public class TextRender
    {
        /// <summary>
        /// The culture is taken once, when the instance is built, so later culture changes do not
        /// affect it.
        /// </summary>
        private readonly CultureInfo _сulture = CultureInfo.CurrentCulture;

        private readonly FlowDirection _flowDirection;
        private readonly Typeface _typeface;
        private readonly double _fontSize;
        private readonly Brush _brush;

        /// <summary>
        /// Shared 1x1 bitmap returned for text that measures zero in width or height, so GetBitmap
        /// never creates a zero-sized RenderTargetBitmap.
        /// </summary>
        private static readonly RenderTargetBitmap EmptyBitmap = new RenderTargetBitmap(1, 1, 96.0, 96.0, PixelFormats.Pbgra32);

        public TextRender(DependencyObject obj, Brush brush = null)
        {
            _flowDirection = (FlowDirection)obj.GetValue(FrameworkElement.FlowDirectionProperty);
            _typeface = new Typeface(
                (FontFamily)obj.GetValue(Control.FontFamilyProperty),
                (FontStyle)obj.GetValue(Control.FontStyleProperty),
                (FontWeight)obj.GetValue(Control.FontWeightProperty),
                (FontStretch)obj.GetValue(Control.FontStretchProperty));
            _fontSize = (double)obj.GetValue(Control.FontSizeProperty);
            // The foreground is taken as a frozen copy. A brush passed by the caller is frozen in
            // place on the next line, and Freeze throws if that brush cannot be frozen.
            _brush = brush ?? (Brush)((Brush) obj.GetValue(Control.ForegroundProperty)).GetCurrentValueAsFrozen();
            _brush.Freeze();
        }

        public FormattedText GetFormattedText(string text, TextAlignment alignment = TextAlignment.Left)
        {
            return new FormattedText(
                text,
                _сulture,
                _flowDirection,
                _typeface,
                _fontSize,
                _brush, 
                null, 
                TextFormattingMode.Display)
            {
                TextAlignment = alignment
            };
        }

        public RenderTargetBitmap GetBitmap(string text, TextAlignment alignment = TextAlignment.Left)
        {
            var formattedText = GetFormattedText(text, alignment);
            var width = formattedText.Width;
            var height = formattedText.Height;
            if (width <= 0 || height <= 0)
                return EmptyBitmap;
            var drawingVisual = new DrawingVisual();
            // With Right alignment the text origin is its right edge, and with Center it is its
            // middle, so x is shifted to keep the text inside the bitmap. For a width of 80 the
            // origin x is 80, 40 or 0.
            using (var context = drawingVisual.RenderOpen())
                context.DrawText(
                    formattedText,
                    new Point(alignment == TextAlignment.Right ? width : alignment == TextAlignment.Center ? width / 2.0 : 0.0, 0.0));
            // Fractional sizes are truncated, so 80.6 becomes 80 pixels. At 96 DPI, one pixel
            // equals one device-independent unit.
            var renderTargetBitmap = new RenderTargetBitmap((int)width, (int)height, 96.0, 96.0, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);
            return renderTargetBitmap;
        }
    }
}
