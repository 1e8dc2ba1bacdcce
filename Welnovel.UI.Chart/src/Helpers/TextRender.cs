/*
 * Formats and rasterizes text with the font, flow direction and foreground of a given element, all
 * read once at construction; later property changes do not affect an instance. GetBitmap builds a
 * FormattedText, draws it into a DrawingVisual and renders that into a bitmap of the text's size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Renders bitmaps having text inside.</summary>
  public class TextRender {

    private static readonly RenderTargetBitmap EmptyBitmap = new RenderTargetBitmap(1, 1, VisualExtension.DefaultDpi, VisualExtension.DefaultDpi, PixelFormats.Pbgra32);

    private readonly CultureInfo _сulture = CultureInfo.CurrentCulture;

    private readonly FlowDirection _flowDirection;

    private readonly Typeface _typeface;
    
    private readonly double _fontSize;

    private readonly Brush _brush;

    public TextRender(DependencyObject obj, Brush brush = null) {
      _flowDirection = (FlowDirection)obj.GetValue(FrameworkElement.FlowDirectionProperty);
      _typeface = new Typeface(
        (FontFamily)obj.GetValue(Control.FontFamilyProperty),
        (FontStyle)obj.GetValue(Control.FontStyleProperty),
        (FontWeight)obj.GetValue(Control.FontWeightProperty),
        (FontStretch)obj.GetValue(Control.FontStretchProperty));
      _fontSize = (double)obj.GetValue(Control.FontSizeProperty);
      // A brush that is passed in is frozen in place, so the caller's brush becomes read-only.
      // Without one, a frozen copy of the element's Foreground is used.
      _brush = brush ?? (Brush)((Brush)obj.GetValue(Control.ForegroundProperty)).GetCurrentValueAsFrozen();
      _brush.Freeze();
    }

    public FormattedText GetFormattedText(string text, TextAlignment alignment = TextAlignment.Left) {
      return new FormattedText(text, _сulture, _flowDirection, _typeface, _fontSize, _brush, null, 
        TextFormattingMode.Display) { TextAlignment = alignment };
    }

    public RenderTargetBitmap GetBitmap(string text, TextAlignment alignment = TextAlignment.Left) {
      var formattedText = GetFormattedText(text, alignment);
      
      double width = formattedText.Width;
      double height = formattedText.Height;
      
      // Empty text has zero size, so the shared 1x1 bitmap is returned instead.
      if (width <= 0 || height <= 0) {
        return EmptyBitmap;
      }

      var dv = new DrawingVisual();
      using (var dc = dv.RenderOpen()) {
        //строки и картинки всегда начинаются в точке x = 0
        //находим, куда их сдвинуть, если выравнивание не левое
        double dx;
        // With no MaxTextWidth, right or centred text is aligned against the draw origin, so the
        // origin is moved by the full or half width to keep the glyphs in 0..width.
        switch (alignment) {
          case TextAlignment.Right: dx = width; break;
          case TextAlignment.Center: dx = width/2; break;
          default: dx = 0; break;
        }
        dc.DrawText(formattedText, new Point(dx, 0));
      }
      // Sizes are floored, so text 37.6 wide gets a bitmap 37 pixels wide.
      var bitmap = new RenderTargetBitmap((int)Math.Floor(width), (int)Math.Floor(height), VisualExtension.DefaultDpi, VisualExtension.DefaultDpi, PixelFormats.Pbgra32);
      bitmap.Render(dv);
      return bitmap;
    }
    
  }

}
