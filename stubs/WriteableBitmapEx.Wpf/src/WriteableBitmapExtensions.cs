// Stand-in for WriteableBitmapEx's WriteableBitmapExtensions: the drawing, blitting and resizing members that
// Welnovel.UI.Chart calls. Colors are premultiplied ARGB ints, as in a Pbgra32 back buffer; everything is
// clipped to the bitmap.
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public enum BlendMode
        {
            Alpha
        }

        public enum Interpolation
        {
            NearestNeighbor
        }

        /// <summary>
        /// The premultiplied ARGB int of a color, as the drawing methods take it.
        /// </summary>
        public static int ConvertColor(this Color color)
        {
            int a = color.A;
            return (a << 24) | ((color.R * a / 255) << 16) | ((color.G * a / 255) << 8) | (color.B * a / 255);
        }

        public static void Clear(this WriteableBitmap bmp)
        {
            using (var context = new BitmapContext(bmp))
            {
                unsafe
                {
                    var pixels = context.Pixels;
                    for (int i = 0; i < context.Length; i++) pixels[i] = 0;
                }
            }
        }

        public static void DrawLineBresenham(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                Line(context, x1, y1, x2, y2, color);
            }
        }

        public static void DrawRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                Line(context, x1, y1, x2, y1, color);
                Line(context, x1, y2, x2, y2, color);
                Line(context, x1, y1, x1, y2, color);
                Line(context, x2, y1, x2, y2, color);
            }
        }

        /// <summary>
        /// Fills x1..x2-1 by y1..y2-1.
        /// </summary>
        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                x1 = Math.Max(x1, 0);
                y1 = Math.Max(y1, 0);
                x2 = Math.Min(x2, context.Width);
                y2 = Math.Min(y2, context.Height);
                for (int y = y1; y < y2; y++)
                    for (int x = x1; x < x2; x++)
                        SetPixel(context, x, y, color);
            }
        }

        public static void DrawTriangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int x3, int y3, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                Line(context, x1, y1, x2, y2, color);
                Line(context, x2, y2, x3, y3, color);
                Line(context, x3, y3, x1, y1, color);
            }
        }

        public static void FillTriangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int x3, int y3, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                var xs = new[] { x1, x2, x3 };
                var ys = new[] { y1, y2, y3 };
                int top = Math.Max(Math.Min(y1, Math.Min(y2, y3)), 0);
                int bottom = Math.Min(Math.Max(y1, Math.Max(y2, y3)), context.Height - 1);
                var crossings = new List<double>(3);
                for (int y = top; y <= bottom; y++)
                {
                    // Crossings of the scan line (at the pixel centre) with the three edges.
                    crossings.Clear();
                    double yc = y + 0.5;
                    for (int i = 0; i < 3; i++)
                    {
                        int j = (i + 1) % 3;
                        if ((ys[i] <= yc && ys[j] > yc) || (ys[j] <= yc && ys[i] > yc))
                            crossings.Add(xs[i] + (yc - ys[i]) * (xs[j] - xs[i]) / (ys[j] - ys[i]));
                    }
                    if (crossings.Count < 2) continue;
                    crossings.Sort();
                    int from = (int)Math.Ceiling(crossings[0] - 0.5);
                    int to = (int)Math.Floor(crossings[crossings.Count - 1] - 0.5);
                    for (int x = from; x <= to; x++)
                        SetPixel(context, x, y, color);
                }
            }
        }

        public static void DrawEllipseCentered(this WriteableBitmap bmp, int xc, int yc, int xr, int yr, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                Ellipse(context, xc, yc, xr, yr, color, false);
            }
        }

        public static void FillEllipseCentered(this WriteableBitmap bmp, int xc, int yc, int xr, int yr, int color)
        {
            using (var context = new BitmapContext(bmp))
            {
                Ellipse(context, xc, yc, xr, yr, color, true);
            }
        }

        /// <summary>
        /// Draws sourceRect of source at destPosition, tinted by color and alpha-blended onto the bitmap.
        /// </summary>
        public static void Blit(this WriteableBitmap bmp, Point destPosition, WriteableBitmap source, Rect sourceRect, Color color, BlendMode blendMode)
        {
            BitmapSource converted = source.Format == PixelFormats.Pbgra32
                ? (BitmapSource)source
                : new FormatConvertedBitmap(source, PixelFormats.Pbgra32, null, 0);
            int sourceWidth = converted.PixelWidth;
            int sourceHeight = converted.PixelHeight;
            var sourcePixels = new int[sourceWidth * sourceHeight];
            converted.CopyPixels(sourcePixels, sourceWidth * 4, 0);

            int left = (int)sourceRect.X, top = (int)sourceRect.Y;
            int width = (int)sourceRect.Width, height = (int)sourceRect.Height;
            int destX = (int)destPosition.X, destY = (int)destPosition.Y;
            using (var context = new BitmapContext(bmp))
            {
                unsafe
                {
                    var pixels = context.Pixels;
                    for (int y = 0; y < height; y++)
                    {
                        int sy = top + y, dy = destY + y;
                        if (sy < 0 || sy >= sourceHeight || dy < 0 || dy >= context.Height) continue;
                        for (int x = 0; x < width; x++)
                        {
                            int sx = left + x, dx = destX + x;
                            if (sx < 0 || sx >= sourceWidth || dx < 0 || dx >= context.Width) continue;
                            int s = sourcePixels[sy * sourceWidth + sx];
                            int sa = ((s >> 24) & 0xff) * color.A / 255;
                            int sr = ((s >> 16) & 0xff) * color.R / 255 * color.A / 255;
                            int sg = ((s >> 8) & 0xff) * color.G / 255 * color.A / 255;
                            int sb = (s & 0xff) * color.B / 255 * color.A / 255;
                            int index = dy * context.Width + dx;
                            int d = pixels[index];
                            int inverse = 255 - sa;
                            int a = sa + ((d >> 24) & 0xff) * inverse / 255;
                            int r = sr + ((d >> 16) & 0xff) * inverse / 255;
                            int g = sg + ((d >> 8) & 0xff) * inverse / 255;
                            int b = sb + (d & 0xff) * inverse / 255;
                            pixels[index] = (a << 24) | (r << 16) | (g << 8) | b;
                        }
                    }
                }
            }
        }

        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            var result = BitmapFactory.New(width, height);
            using (var source = new BitmapContext(bmp, ReadWriteMode.ReadOnly))
            using (var target = new BitmapContext(result))
            {
                unsafe
                {
                    for (int y = 0; y < target.Height; y++)
                    {
                        int sy = y * source.Height / target.Height;
                        for (int x = 0; x < target.Width; x++)
                        {
                            int sx = x * source.Width / target.Width;
                            target.Pixels[y * target.Width + x] = source.Pixels[sy * source.Width + sx];
                        }
                    }
                }
            }
            return result;
        }

        private static unsafe void SetPixel(BitmapContext context, int x, int y, int color)
        {
            if (x < 0 || y < 0 || x >= context.Width || y >= context.Height) return;
            context.Pixels[y * context.Width + x] = color;
        }

        private static void Line(BitmapContext context, int x1, int y1, int x2, int y2, int color)
        {
            int dx = Math.Abs(x2 - x1), sx = x1 < x2 ? 1 : -1;
            int dy = -Math.Abs(y2 - y1), sy = y1 < y2 ? 1 : -1;
            int error = dx + dy;
            while (true)
            {
                SetPixel(context, x1, y1, color);
                if (x1 == x2 && y1 == y2) break;
                int e2 = 2 * error;
                if (e2 >= dy) { error += dy; x1 += sx; }
                if (e2 <= dx) { error += dx; y1 += sy; }
            }
        }

        private static void Ellipse(BitmapContext context, int xc, int yc, int xr, int yr, int color, bool fill)
        {
            if (xr < 0 || yr < 0) return;
            // Either radius being zero draws a straight line here, where WriteableBitmapEx returns
            // without drawing when a radius is below one.
            if (xr == 0 || yr == 0)
            {
                Line(context, xc - xr, yc - yr, xc + xr, yc + yr, color);
                return;
            }
            // Each row of the ellipse spans the x where (x/xr)^2 + (y/yr)^2 <= 1. The outline keeps, on each
            // row, the pixels beyond the shorter span of the rows above and below, so it has no gaps.
            var halves = new int[2 * yr + 1];
            for (int y = -yr; y <= yr; y++)
                halves[y + yr] = (int)Math.Round(xr * Math.Sqrt(Math.Max(1.0 - (double)y * y / ((double)yr * yr), 0)));
            for (int i = 0; i < halves.Length; i++)
            {
                int half = halves[i], y = yc + i - yr;
                int inner = fill || i == 0 || i == halves.Length - 1
                    ? -half
                    : Math.Min(half, Math.Min(halves[i - 1], halves[i + 1]) + 1);
                for (int x = inner; x <= half; x++)
                {
                    SetPixel(context, xc + x, y, color);
                    SetPixel(context, xc - x, y, color);
                }
            }
        }
    }
}
