/*
 * Exposes four static WPF commands whose labels come from resources and whose actions forward to
 * the ProjectViewerWindow held in Window. Each reports CanExecute false while Window is null. Open
 * and CreateSubProject also need a non-empty SelectedProject, so both are disabled when nothing is
 * selected.
 */
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project.Properties;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public static class ProjectViewerCommands
  {
    public static ProjectViewerWindow Window { get; set; }

    public static ViewerCommand CreateProject { get; private set; }
    public static ViewerCommand CreateSubProject { get; private set; }
    public static ViewerCommand Open { get; private set; }
    public static ViewerCommand Cancel { get; private set; }

    /// <summary>
    /// The commands are created once in the static constructor and shared by every view that binds
    /// to them.
    /// </summary>
    static ProjectViewerCommands()
    {
      CreateProject = new ViewerCommand(Resources.ProjectViewerWindow_CreateNew, CreateProjectExecuted, CreateProjectCanExecute);
      CreateSubProject = new ViewerCommand(Resources.ProjectViewerWindow_CreateSubProject, CreateSubProjectExecuted, CreateSubProjectCanExecute);
      Open = new ViewerCommand(Resources.ProjectViewerWindow_Open, OpenExecuted, OpenCanExecute);
      Cancel = new ViewerCommand(Resources.ProjectViewerWindow_Cancel, CancelExecuted, CancelCanExecute);
    }

    private static bool CancelCanExecute(object obj)
    {
      return Window != null;
    }

    private static void CancelExecuted(object obj)
    {
			Window.Cancel();
    }

    private static bool OpenCanExecute(object obj)
    {
      // ViewerCommand ties requery to CommandManager.RequerySuggested, so a change to Window or
      // SelectedProject shows when WPF next requeries.
      return Window != null && !string.IsNullOrEmpty(Window.SelectedProject);
    }

    private static void OpenExecuted(object obj)
    {
      Window.Open();
    }

    private static bool CreateSubProjectCanExecute(object obj)
    {
      return Window != null && !string.IsNullOrEmpty(Window.SelectedProject);
    }

    private static void CreateSubProjectExecuted(object obj)
    {
      Window.CreateSubProject();
    }

    private static bool CreateProjectCanExecute(object obj)
    {
      return Window != null;
    }

    private static void CreateProjectExecuted(object obj)
    {
      Window.CreateNewProject();
    }
  }
}
