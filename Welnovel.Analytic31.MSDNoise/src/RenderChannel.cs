/*
 * Draws an ISQResult's cut channel, MaxAr against Times, on a white bitmap. The noise interval is
 * shaded in translucent red beneath a blue line.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System.Linq;
    using Chromatogram.Model;

    /// <summary>
    /// Определяет рендеринг канала
    /// </summary>
    public class RenderChannel : IReportRender
    {
        private readonly ISQResult _result;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RenderChannel"/> с заданными параметрами
        /// </summary>
        /// <param name="result">Результат анализа и отображение канала</param>
        public RenderChannel(ISQResult result)
        {
            _result = result;
        }

        private double StartNoiseTime
        {
            get { return _result.StartNoiseTime; }
        }

        private double EndNoiseTime
        {
            get { return _result.EndNoiseTime; }
        }

        /// <summary>
        /// Рисует канал результата (MaxAr по Times) и выделяет интервал шума
        /// </summary>
        public System.Drawing.Bitmap Render(int width, int height)
        {
            var bitmap = new System.Drawing.Bitmap(width, height);
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.Clear(System.Drawing.Color.White);
                var times = _result.Times;
                var values = _result.MaxAr;
                // A missing array, fewer than two times or fewer values than times leave a blank
                // bitmap.
                if (times == null || values == null || times.Length < 2 || values.Length < times.Length)
                    return bitmap;
                double minX = times[0], maxX = times[times.Length - 1];
                double minY = values.Take(times.Length).Min(), maxY = values.Take(times.Length).Max();
                if (maxX <= minX) return bitmap;
                // A flat channel gets a value range of 1, so the scaling below never divides by
                // zero.
                if (maxY <= minY) maxY = minY + 1;
                // Times map linearly onto 0 to width-1 and values onto height-1 down to 0, so
                // higher values are drawn nearer the top.
                System.Func<double, float> x = t => (float)((t - minX) / (maxX - minX) * (width - 1));
                System.Func<double, float> y = v => (float)((height - 1) - (v - minY) / (maxY - minY) * (height - 1));
                using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(60, System.Drawing.Color.Red)))
                {
                    // The shaded band covers the full height between the noise start and end
                    // times, on the same x scale as the line.
                    var start = x(StartNoiseTime);
                    graphics.FillRectangle(brush, start, 0, x(EndNoiseTime) - start, height);
                }
                var points = times.Select((t, i) => new System.Drawing.PointF(x(t), y(values[i]))).ToArray();
                graphics.DrawLines(System.Drawing.Pens.Blue, points);
            }
            return bitmap;
        }
    }
}
