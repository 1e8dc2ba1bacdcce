using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using Welnovel.Chromatogram.Model;


namespace Export2HTML
{
    /// <summary>
    /// Extension helpers for reading plugin parameters and converting WPF colors and images to the
    /// forms used in the report.
    /// </summary>
    static class GraphHelper
    {
        #region
        #region Параметры
        /// <summary>
        ///     Получение значений параметров и свойств.
        /// </summary>
        /// <typeparam name="T">Тип свойства.</typeparam>
        /// <param name="extras">Список параметров.</param>
        /// <param name="key">Имя свойства.</param>
        /// <param name="defValue">Значение по умолчанию.</param>
        /// <returns></returns>
        public static T GetValue<T>(this Extras extras, string key, T defValue)
        {
            try
            {
                // Any failure in lookup or cast, including a stored value of another type, falls
                // back to defValue, so callers never see an exception from here.
                var extra = extras[key];
                if (extra == null)
                    return defValue;
                return (T)extra.Value;
            }
            catch (Exception e)
            {
                return defValue;
            }
        }

        #endregion

        #region Конвертирование
        /// <summary>
        ///     Конвертирование целого числа в цвет.
        /// </summary>
        /// <param name="integer">Целое число.</param>
        /// <returns>Цвет.</returns>
        public static System.Windows.Media.Color ToColor(this int integer)
        {
            var color = new System.Windows.Media.Color();

            // The integer is read as ARGB, alpha in the top byte: 0x80FF0000 gives A=128, R=255,
            // G=0, B=0.
            color.A = Convert.ToByte((integer >> 24) & 0xFF);
            color.R = Convert.ToByte((integer >> 16) & 0xFF);
            color.G = Convert.ToByte((integer >> 8) & 0xFF);
            color.B = Convert.ToByte((integer >> 0) & 0xFF);

            return color;
        }

        /// <summary>
        ///     Конвертирование <see cref="RenderTargetBitmap"/> в <see cref="Bitmap"/>.
        /// </summary>
        /// <param name="bitmap">RenderTargetBitmap для конвертации.</param>
        /// <returns></returns>
        public static Bitmap ToBitmap(this RenderTargetBitmap bitmap)
        {
            // The image goes through BMP encoding in memory, so the WPF bitmap becomes a GDI+
            // Bitmap without touching the disk.
            var encoder = new BmpBitmapEncoder();
            var frame = BitmapFrame.Create(bitmap);
            encoder.Frames.Add(frame);

            // The stream is not disposed, since a GDI+ Bitmap built from a stream needs that
            // stream to stay open for the bitmap's lifetime.
            var stream = new MemoryStream();
            encoder.Save(stream);
            return new Bitmap(stream);
        }

        #endregion

        #endregion
    }
}
