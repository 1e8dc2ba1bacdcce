/*
 * Typed settings for the VF process, stored through the BaseSettings Get and Set pair, with
 * defaults of 30 days and Streaming. Setting StoreFolder checks the new path. If that path is
 * unusable, it keeps the old one or falls back to a Backup folder named after the project.
 */
using System;
using System.IO;

using Welnovel.Analytic3;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.VF.Process
{
  public class VFProcessSettings : BaseSettings
  {
    public VFProcessSettings(string id, PluginData data, Extras settings)
      : base(id, data, settings)
    { }

    public int DayToDelete { get { return Get(@"DayToDelete", 30); } set { Set(@"DayToDelete", value); } }

    public string StoreFolder { get { return Get<string>(@"StoreFolder"); } set { Set(@"StoreFolder", GetValidPath(value, Get<string>(@"StoreFolder"))); } }

    public ProcessBehavior ProcessBehavior { get { return Get(@"ProcessBehavior", ProcessBehavior.Streaming); } set { Set(@"ProcessBehavior", value); } }

    private string GetValidPath(string newPath, string oldPath)
    {
      if (!IsValidPath(newPath))
        return IsValidPath(oldPath) ? oldPath : Path.Combine(Analytic3DataPath.Root, "Backup", ProjectManager.GetShortProjectName(PluginData.Package.Chromatogram.GetFileName()));
      else
        return newPath;
    }

    /// <summary>
    /// A path is valid only if it is non-empty, unchanged by ProjectManager.GetValidPathName, and
    /// rooted. A relative path such as Backup\x fails.
    /// </summary>
    private bool IsValidPath(string path)
    {
      if (String.IsNullOrEmpty(path))
        return false;

      if (path != ProjectManager.GetValidPathName(path))
        return false;

      return Path.IsPathRooted(path);
    }
  }
}
