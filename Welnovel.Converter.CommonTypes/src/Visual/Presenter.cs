/*
 * Base for every node shown in the tree views. Name and Image forward to the abstract GetName,
 * SetName and GetImage, and ChangeProperty raises PropertyChanged for bindings. IconToBitmapImage
 * turns a GDI icon into a WPF image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public abstract class Presenter : INotifyPropertyChanged
    {
        public abstract string Path { get; set; }
        protected abstract void SetName(string value);
        protected abstract string GetName();
        protected abstract System.Windows.Media.Imaging.BitmapImage GetImage();

        public string Name
        {
            get
            {
                return GetName();
            }
            set
            {
                SetName(value);
            }
        }

        /// <summary>
        /// Calls GetImage on every read; no image is kept here.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get
            {
                return GetImage();
            }
        }

        /// <summary>
        /// The icon is saved as PNG into a temporary stream. Its bytes are then copied into a
        /// second stream, which the using block does not dispose, and that stream becomes the
        /// BitmapImage source.
        /// </summary>
        public static BitmapImage IconToBitmapImage(Icon icon)
        {
            var loBitmap = icon.ToBitmap();
            using (var loMemoryStream = new MemoryStream())
            {
                loBitmap.Save(loMemoryStream, System.Drawing.Imaging.ImageFormat.Png);

                var loBitmapImage = new BitmapImage();
                loBitmapImage.BeginInit();
                loBitmapImage.StreamSource = new MemoryStream(loMemoryStream.ToArray());
                loBitmapImage.CreateOptions = BitmapCreateOptions.None;
                loBitmapImage.CacheOption = BitmapCacheOption.Default;
                loBitmapImage.EndInit();

                return loBitmapImage;
            }
        }

        /// <summary>
        /// Raises the event on the calling thread.
        /// </summary>
        public void ChangeProperty(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
