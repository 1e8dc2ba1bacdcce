namespace Welnovel.Panel.UI.Common.Helpers
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Shows and hides the Windows touch keyboard (TabTip) on tablets.
  /// </summary>
  public static class KeyboardHelper
  {
    private const int WM_SYSCOMMAND = 0x0112;
    private const int SC_CLOSE = 0xF060;

    private static readonly string TabTipPath = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static void Show()
    {
      // Does nothing where TabTip.exe is absent.
      if (File.Exists(TabTipPath))
        Process.Start(TabTipPath);
    }

    public static void Hide()
    {
      // Finds the keyboard by its window class. If no such window is open, nothing is sent.
      var keyboard = FindWindow("IPTip_Main_Window", null);
      if (keyboard != IntPtr.Zero)
        PostMessage(keyboard, WM_SYSCOMMAND, (IntPtr)SC_CLOSE, IntPtr.Zero);
    }
  }
}
