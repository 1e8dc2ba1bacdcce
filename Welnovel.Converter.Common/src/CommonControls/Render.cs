/*
 * Reads the screen DPI once through a non-public static SystemParameters property and derives the
 * size, in device-independent units, of one device pixel.
 */
namespace Welnovel.Converter.Common.CommonControls {
    using System;
    using System.Reflection;
    using System.Windows;

    public static class Render {
        static Render() {
            var flags = BindingFlags.Static | BindingFlags.NonPublic;
            Dpi = (int) typeof(SystemParameters).GetProperty("Dpi", flags).GetValue(null, null);

            // At 96 DPI this gives 1.0. At 144 DPI it gives 96/144 ≈ 0.667 units per pixel.
            PixelSize = 96d / Dpi;
        }

        /// <summary>
        /// デバイスピクセル 1 つに対して描画される縦横の長さ
        /// 1pixel なので、描画サイズに合わせた倍率で出力できる
        /// </summary>
        public static double PixelSize { get; private set; }

        /// <summary>
        /// 画面の DPI
        /// </summary>
        public static int Dpi { get; private set; }
    }
}
