/*
 * Shows an open-file dialog owned by the main window, run through PanelThreadHelper.Invoke, and
 * returns the chosen path. It returns null when the dialog does not report true.
 */
using System.Windows;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Microsoft.Win32;

namespace Welnovel.Panel.UI.Common
{
  public static class FileNameService
  {
    public static string GetOpenFileName(string initialDir, string title)
    {
      string fileName = null;
      PanelThreadHelper.Invoke(() =>
      {
        var dialog = new OpenFileDialog
        {
          InitialDirectory = initialDir,
          Title = title,
        };
        fileName = dialog.ShowDialog(PanelMainWindowHelper.MainWindow) == true ? dialog.FileName : null;
      });
      return fileName;
    }
  }
}
