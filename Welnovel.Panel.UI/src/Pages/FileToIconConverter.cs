/*
 * Turns a file name bound from the view into that file's small system icon: the icon is fetched,
 * drawn to a bitmap, encoded as PNG in memory and decoded into a WPF BitmapImage. Any failure
 * along the way gives null, so the bound image stays empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class FileToIconConverter : ConverterBase<FileToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter,
                                       CultureInfo culture)
        {
            var fileName = value as string;
            // Null, empty and non-string values produce no icon.
            if (string.IsNullOrEmpty(fileName)) return null;
            try
            {
                var icon = SystemIcon.GetFileIcon(fileName, SystemIcon.IconSize.Small, false);
                if (icon == null) return null;
                var smallIconBitmap = icon.ToBitmap();
                var ms = new MemoryStream();
                // PNG encoding keeps the icon's transparent pixels for WPF to decode.
                smallIconBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                var bmp = new BitmapImage();
                bmp.BeginInit();
                // Decodes from a copy of the buffer so the first stream can be closed without
                // affecting the image.
                bmp.StreamSource = new MemoryStream(ms.ToArray());
                bmp.CreateOptions = BitmapCreateOptions.None;
                bmp.CacheOption = BitmapCacheOption.Default;
                bmp.EndInit();
                ms.Close();

                return bmp;
            }
            catch (Exception)
            {
                // Errors from the icon lookup or encoding stop here, so the binding gets no image
                // instead of an exception.
                return null;
            }
        }
    }
}
