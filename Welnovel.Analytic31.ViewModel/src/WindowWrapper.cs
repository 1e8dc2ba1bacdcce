/*
 * Exposes a window handle through the Windows Forms IWin32Window interface, taken either from a
 * raw handle or from a WPF window.
 */
using System;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows;

namespace Welnovel.Analytic31.ViewModel
{
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public WindowWrapper(Window window)
        {
            // The handle is read once here; WindowInteropHelper gives zero if the WPF window has
            // no native window yet.
            _hwnd = new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
