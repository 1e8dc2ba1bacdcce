/*
 * Archives chromatogram files into a configured store folder. Run reads the settings and skips
 * chromatograms that are not inside a project. In Streaming mode it sweeps the project's
 * .chromatograms folder for files older than a day limit; in Classic mode it writes the current
 * package once. Each file goes through CopyMove, which reports success or failure and keeps the
 * latest exception in a shared field. Run counts the results and then logs that exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Threading.Tasks;

using Welnovel.Chromatogram;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.VF.Process.Properties;

using Welnovel.Analytic3;

namespace Welnovel.Chromatogram.VF.Process
{
  [PluginExport("Rennodex.Chromatogram.VF.Process")]
  public class VFProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
  {
    public const string Id = @"Rennodex.Chromatogram.VF.Process";
    public const PluginUse Use = PluginUse.Flyweight;

    /// <summary>
    /// Holds the latest exception caught by CopyMove. It is reset at the start of each Run, so only
    /// the most recent failure is logged.
    /// </summary>
    private Exception _exception;

    #region IPluginCore

    string IPluginMetadata.Id
    {
      get { return Id; }
    }

    int IPluginInfo.Order { get; }

    PluginUse IPluginInfo.Use
    {
      get { return Use; }
    }

    public string Name
    { get { return Resources.VFProcess_Name; } }

    public string Icon
    { get { return Resources.Plugin_Icon; } }

    public string Group
    { get { return Resources.VFProcess_Group; } }

    public string Description
    { get { return Resources.VFProcess_Description; } }
    #endregion

    #region IProcessPlugin

    public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
    {
      try {
        _exception = null;

        int doneCount = 0;
        int errorCount = 0;

        var vfSettings = new VFProcessSettings(Id, data, settings);

        // Outside a project, the info message is logged with -1 for both counts and nothing is
        // processed.
        if (!ProjectManager.IsTrueProject(data.Package.Chromatogram.GetFileName())) {
          log.Info(string.Format(Resources.VFProcess_Info, -1, -1), null);
          return;
        }

        var behavior = vfSettings.ProcessBehavior;

        switch (behavior)
        {
          case ProcessBehavior.Streaming:
            var folder = Path.Combine(ProjectManager.GetProjectPath(data.Package.Chromatogram.GetFileName()), ".chromatograms");
            if (folder == null) return;

            // Move to delete
            var day = data.Package.Chromatogram.AnalyseDate;
            var filesToCopyOrMove = new List<FileInfo>();

            foreach (var file in Directory.EnumerateFiles(folder, "*")) {
              // Files that are not chromatograms, or whose properties cannot be read, are skipped.
              if (!file.IsChromatogram()) { continue; }
              var props = ChromatogramPackageSerializer.Properties(file);

              if (props == null) { continue; }
              // Age is measured against the current package's analysis date, not the clock. With
              // DayToDelete 30, a file analysed 31 days earlier qualifies, but one analysed
              // exactly 30 days earlier does not.
              var elapsed = day - props.AnalyseDate;

              if (elapsed.TotalDays > vfSettings.DayToDelete)
                filesToCopyOrMove.Add(new FileInfo(file, props));
            }

            // Copy/move to folder
            var startFolder = vfSettings.StoreFolder;

            foreach (var file in filesToCopyOrMove)
            {
              // A failed file does not stop the loop; it only raises errorCount.
              if (CopyMove(startFolder, file, vfSettings.ProcessBehavior, data.Package))
                doneCount++;
              else
                errorCount++;
            }
            break;
          case ProcessBehavior.Classic:
            startFolder = vfSettings.StoreFolder;

            // Classic passes null properties, so CopyMove must not read Props on this path.
            if (CopyMove(startFolder, new FileInfo(data.Package.Chromatogram.GetFileName(), null), vfSettings.ProcessBehavior, data.Package))
              doneCount++;
            else
              errorCount++;
            break;
        }

        log.Info(string.Format(Resources.VFProcess_Info, doneCount, errorCount), null);
        if (_exception != null)
          log.Error(_exception.ToString(), null);
      } catch (Exception e) {
        log.Error(e.ToString(), null);
      }
    }

    /// <summary>
    /// Any exception is stored in _exception and turned into a false return, so the caller counts
    /// failures instead of throwing. All file work runs inside the scope returned by
    /// SecureUser.TryImpersonate.
    /// </summary>
    private bool CopyMove(string startFolder, FileInfo fileInfo, ProcessBehavior processBehavior, ChromatogramPackage chromatogramPackage)
    {
      try {
        using (SecureUser.TryImpersonate()) {
          string folder = startFolder;

          switch (processBehavior)
          {
            case ProcessBehavior.Streaming:
              var day = fileInfo.Props.AnalyseDate;
              // Streaming nests the target under year, month and day folders from the file's own
              // analysis date. The month folder is the month number plus its name in the current
              // culture, such as "03 March".
              folder = Path.Combine(startFolder, day.ToString(@"yyyy"), String.Format(@"{0} {1}", day.ToString(@"MM"), day.ToString(@"MMMM")), day.ToString(@"dd"));
              break;
          }

          // Create store folder if doesn't exist
          if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

          // Name of the new file
          var newFilename = Path.Combine(folder, Path.GetFileName(fileInfo.Name));

          switch (processBehavior)
          {
            case ProcessBehavior.Streaming:
              // The existing target is removed first, with attributes cleared so a read-only copy
              // can be deleted, because File.Move throws when the destination exists.
              if (File.Exists(newFilename)) {
                // Delete new file if exists
                File.SetAttributes(newFilename, FileAttributes.Normal);
                File.Delete(newFilename);
              }

              // Analysis files are moved out of the project folder; files with any other purpose
              // are copied and the source is kept.
              if (fileInfo.Props.Purpose == ChromatogramPurpose.Analysis)
                File.Move(fileInfo.Name, newFilename);
              else
                File.Copy(fileInfo.Name, newFilename, true);
              break;
            case ProcessBehavior.Classic:
              // Classic serializes the in-memory package rather than copying the source file from
              // disk.
              using (var newFileStream = new FileStream(newFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read)) {
                using (var tmpStream = new MemoryStream()) {
                  // Create new package in **memory**
                  using (var package = System.IO.Packaging.Package.Open(tmpStream, FileMode.Create)) {
                    ChromatogramPackageSerializer.Serialize(chromatogramPackage, package, ChromatogramPackageDepth.FullPackage, CompressionOption.Normal);
                  }

                  // Persist new package to file
                  newFileStream.Position = tmpStream.Position = 0;
                  // The package is disposed before this point so its parts are written into
                  // tmpStream. SetLength trims leftover bytes from an older, longer file opened
                  // with OpenOrCreate.
                  newFileStream.SetLength(tmpStream.Length);
                  tmpStream.CopyTo(newFileStream);
                }
              }
              break;
          }
        }
      } catch (Exception e) {
        _exception = e;
        return false;
      }
      return true;
    }

    #endregion IProcessPlugin

    #region IPluginInit

    public void Init(PluginData data, Extras settings)
    {
      var sett = new VFProcessSettings(Id, data, settings);
    }

    public void Clear(PluginData data)
    {
    }

    #endregion IPluginInit

  }

  #region FileInfo

  /// <summary>
  /// Pairs a full file path with its chromatogram properties. Inside this namespace it takes
  /// precedence over System.IO.FileInfo.
  /// </summary>
  class FileInfo
  {
    public string Name { get; private set; } // full path
    public ChromatogramPackageProperties Props { get; private set; }

    public FileInfo(string name, ChromatogramPackageProperties props)
    {
      Name = name;
      Props = props;
    }
  }

  #endregion FileInfo
}
