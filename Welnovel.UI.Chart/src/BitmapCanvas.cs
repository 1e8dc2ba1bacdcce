/*
 * A Canvas that keeps a WriteableBitmap matching its arranged size and paints it under its
 * children. Derived classes draw into Bitmap, InvalidateVisual forces a repaint, and Header
 * provides a caption TextBlock that is created on first use.
 */
namespace Welnovel.UI.Chart
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Helpers;

    [DesignTimeVisible(false)]
    public class BitmapCanvas : Canvas
    {
        /// <summary>
        /// Static, so one setting applies to every instance. When true, OnRender draws a snapshot
        /// of the bitmap made through a DrawingVisual instead of the bitmap itself.
        /// </summary>
        public static bool IsForceDrawImage = true;
        protected WriteableBitmap Bitmap { get; private set; }

        /// <summary>
        /// Each arrange keeps the bitmap at the floored pixel size, at least 1x1. A size change
        /// scales the existing content with nearest-neighbour resizing rather than clearing it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            var width = Math.Max(1, (int) Math.Floor(result.Width));
            var height = Math.Max(1, (int) Math.Floor(result.Height));
            if (Bitmap == null)
                Bitmap = BitmapFactory.New(width, height);
            else if (Bitmap.PixelWidth != width || Bitmap.PixelHeight != height)
                Bitmap = Bitmap.Resize(width, height, WriteableBitmapExtensions.Interpolation.NearestNeighbor);

            return result;
        }

        protected override void OnRender(DrawingContext context)
        {
            var rect = new Rect(RenderSize);
            if (rect.Width > 0 && rect.Height > 0)
            {
                if (IsForceDrawImage)
                {
                    var dv = new DrawingVisual();
                    using (var dc = dv.RenderOpen())
                        dc.DrawImage(Bitmap, rect);
                    context.DrawImage(dv.RenderAsBitmap(), rect);
                }
                else
                {
                    context.DrawImage(Bitmap, rect);
                }
            }
            base.OnRender(context);
        }

        /// <summary>
        /// Flips Visibility to Collapsed and back, which invalidates layout. It hides the base
        /// method rather than overriding it, so calls made through a UIElement reference run the
        /// base version.
        /// </summary>
        public void InvalidateVisual()
        {
            Visibility = Visibility.Collapsed;
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns the child TextBlock tagged "Header", creating it on first use, disabled and at
        /// the lowest z-index.
        /// </summary>
        public TextBlock Header
        {
            get
            {
                var result = Children.OfType<TextBlock>().FirstOrDefault(child => Equals(child.Tag, "Header"));
                if (result == null)
                {
                    result = new TextBlock
                                 {
                                     Tag = "Header",
                                     Margin = new Thickness(4, 0, 0, 0), 
                                     IsEnabled = false
                                 };
                    SetZIndex(result, int.MinValue);
                    Children.Add(result);
                }
                return result;
            }
        }
    }
}
