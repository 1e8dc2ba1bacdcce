/*
 * Hosts the graduation view in a window, removes its minimize button once the native window handle
 * exists, saves storage state when closing, and shows the current component's name in the title.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;
using System.Runtime.InteropServices;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Microsoft.Win32;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls
{
	/// <summary>
	///     Логика взаимодействия для GraduationWindow.xaml
	/// </summary>
	public partial class GraduationWindow
	{
		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// GWL_STYLE is the style index passed to GetWindowLong and SetWindowLong; WS_MINIMIZEBOX
		/// is the style bit that is cleared.
		/// </summary>
		private const int GWL_STYLE = -16;
		private const int WS_MAXIMIZEBOX = 0x10000;
		private const int WS_MINIMIZEBOX = 0x20000;

		private IntPtr _windowHandle;

		public GraduationWindow()
		{
			InitializeComponent();
			// SourceInitialized is the first point at which the window handle exists, so the style
			// change waits for it.
			SourceInitialized += MainWindow_SourceInitialized;
		}

		private void MainWindow_SourceInitialized(object sender, EventArgs e)
		{
			_windowHandle = (new WindowInteropHelper(this)).Handle;
			DisableMinimizeButton();
		}

		/// <summary>
		/// Disables the minimize button.
		/// </summary>
		protected void DisableMinimizeButton()
		{
			// Called before SourceInitialized, the handle is still zero and this throws.
			if (_windowHandle == IntPtr.Zero)
			{
				throw new InvalidOperationException("The window has not yet been completely initialized");
			}

			// Reads the current style and writes it back with only the minimize bit cleared; all
			// other style bits stay as they were.
			SetWindowLong(_windowHandle, GWL_STYLE, GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_MINIMIZEBOX);
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Stores the saved state under the "GraduationWindow" key.
			UniversalStorage.UpdateStoreStartWith("GraduationWindow");
		}

		private void ComponentChanged(object sender, Welnovel.Chromatogram.Model.Peak peak)
		{
			var stringBuilder = Properties.Resources.GraduationWindow_ComponentChanged_Градуировка;

			if (peak == null)
			{
				// With no peak, the title uses the localized "component not selected" format;
				// otherwise it is "<graduation label>: <peak name>".
				Title = string.Format(Properties.Resources.GraduationWindow_ComponentChanged__0_____Компонент_не_выбран__, stringBuilder);
			}
			else
			{
				Title = string.Format("{0}: {1}", stringBuilder, peak.Name);
			}
		}
	}
}
