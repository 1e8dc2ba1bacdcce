/*
 * Declares the Desktop Window Manager call that extends a window's frame into its client area, and
 * the margins structure passed to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Welnovel.Reference.Dialog {
    internal class NonClientRegionApi {
        #region Nested Types

        /// <summary>
        /// Field order must stay left, right, top, bottom, as the native MARGINS structure is laid
        /// out; a value of -1 on every side extends the frame over the whole window.
        /// </summary>
        public struct Margins
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        #endregion Nested Types

        #region Methods

        /// <summary>
        ///     指定する<see cref="Window"/>のハンドルを非クライアント領域(通常の描画面より上、及び周囲に縁として見える領域)に合わせて拡張
        /// </summary>
        /// <param name="hwnd">
        ///     拡張するハンドル
        /// </param>
        /// <param name="pMarInset">
        ///     拡張するサイズ情報
        /// </param>
        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins pMarInset);

        #endregion Methods
    }
}
