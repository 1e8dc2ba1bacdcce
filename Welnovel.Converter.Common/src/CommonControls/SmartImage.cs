/*
 * Image control that sizes itself so that each bitmap pixel lands on one device pixel, recomputing
 * Width and Height whenever Source changes.
 */
namespace Welnovel.Converter.Common.CommonControls {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// 画像をデバイスピクセルに変換して表示するための Image コントロールです
    /// </summary>
    class SmartImage : Image {
        static SmartImage() {
            // Overriding the metadata attaches SourceChanged for this subclass only.
            SourceProperty.OverrideMetadata(typeof(SmartImage),
                new FrameworkPropertyMetadata(SourceChanged));
        }

        private static void SourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            var image = obj as SmartImage;
            if(image == null)
                return;

            if(image.Source == null)
                return;

            // ロードした画像のサイズから、ディップに変換したサイズを求める
            var bitmap = image.Source as BitmapSource;
            // Bitmaps use their pixel count, and other sources use their own Width. For example,
            // 150 pixels at 144 DPI gives 150 × 0.667 = 100 units.
            image.Width = (bitmap != null ? bitmap.PixelWidth : image.Source.Width) * Render.PixelSize;
            image.Height = (bitmap != null ? bitmap.PixelHeight : image.Source.Height) * Render.PixelSize;
        }
    }
}
