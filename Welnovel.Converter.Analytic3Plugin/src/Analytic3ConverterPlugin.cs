using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Analytic3Plugin.Controls;
using Welnovel.Converter.Analytic3Plugin.DataClasses;
using Welnovel.Converter.Analytic3Plugin.Properties;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using ChromatogramPackage = Welnovel.Chromatogram.Model.ChromatogramPackage;

namespace Welnovel.Converter.Analytic3Plugin
{
  [Export(typeof(IConverterPlugin))]
  class Analytic3ConverterPlugin : IConverterPlugin, IFolderPlugin, INativeSaveable, IBasicProjectPlugin
  {
    private Analytic3Presenter _presenter;

    #region Implementation of IConverterPlugin

    /// <summary>
    /// Gets the plugin Id.
    /// </summary>
    public string Name => Analytic3Consts.ID;

    /// <summary>
    /// The first entry builds the file filter in Format, so the chromatogram pattern must stay
    /// first.
    /// </summary>
    public string[] Extension => new[] { Analytic3Consts.EXTENSION, "*.mthx" };

    /// <summary>
    ///  Gets the plugin file filter.
    /// </summary>
    public string Format => string.Format(Resources.Format, Analytic3Consts.SPECIFIC_ID, Extension[0]);

    /// <summary>
    /// Gets the root node (it is used for loading regular files).
    /// </summary>
    public Presenter Root
    {
      get
      {
        // Created lazily once and reused, so every caller shares one presenter and its project
        // tree.
        return _presenter ?? (_presenter = new Analytic3Presenter());
      }
    }

    /// <summary>
    /// Gets a project by path.
    /// </summary>
    /// <param name="path">Path to the project.</param>
    /// <returns>Chromatogram project.</returns>
    public ProjectBase GetProjectByPath(string path)
    {
      return new Analytic3Project(path);
    }

    /// <summary>
    /// Creates a new project.
    /// </summary>
    /// <param name="projectName">Optional parameter. Project Name. Default is empty.</param>
    /// <returns>Chromatogram project.</returns>
    public ProjectBase CreateProject(string projectName = "")
    {
      var project = ProjectManager.CreateProject(projectName);
      // The project is reopened by its path so the caller gets an Analytic3Project rather than the
      // manager's own type.
      return GetProjectByPath(project.Path);
    }

    /// <summary>
    /// Returns the first free folder name under the projects path: the base name, then base name
    /// plus 1, 2 and so on. If the base and base plus 1 exist, base plus 2 is returned.
    /// </summary>
    public string GetNextNewProjectName()
    {
      var path = Path.Combine(ProjectManager.ProjectsPath, Resources.NewProject);
      var i = 1;
      while (Directory.Exists(path))
      {
        path = Path.Combine(ProjectManager.ProjectsPath, Resources.NewProject + i);
        i++;
      }
      return Path.GetFileName(path);
    }

    #endregion

    #region Implementation of IBasicProjectPlugin

    /// <summary>
    /// File format identifier.
    /// </summary>
    public string Id => Analytic3Consts.ID;

    /// <summary>
    /// Gets a chromatogram source.
    /// </summary>
    /// <param name="projectPath">Project path.</param>
    /// <param name="chromatogramPath">Path to the chromatogram file.</param>
    /// <returns>Chromatogram source.</returns>
    public ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath)
    {
      var ext = Path.GetExtension(chromatogramPath);
      var chromatogram = new Analytic3Chromatogram { Path = chromatogramPath };
      // The extension check ignores case, so ".MTHX" also marks a method; a path with no extension
      // gives a chromatogram.
      chromatogram.IsMethod = ext != null && ext.ToLower() == ".mthx";
      chromatogram.Id = Guid.NewGuid().ToString("B");
      chromatogram.ProjectPath = projectPath;
      // Loading is deferred, so a bad file surfaces on first use rather than here.
      chromatogram.FromNativeWithDelay(chromatogramPath, null);

      return chromatogram;
    }

    /// <summary>
    /// Unlike the single-path overload, this sets no Id, project path or method flag, and the
    /// progress handler is not used.
    /// </summary>
    public IEnumerable<ChromatogramBase> GetChromatogramsByPath(string projectPath, IList<string> chromatograms,
      ProgressEventHandler progress)
    {
      var retVal = new List<ChromatogramBase>();
      foreach (var path in chromatograms)
      {
        var chromatogram = new Analytic3Chromatogram();
        chromatogram.Path = path;

        chromatogram.FromNativeWithDelay(path, path);
        retVal.Add(chromatogram);
      }
      return retVal;
    }

    /// <summary>
    /// Gets a chromatogram instance.
    /// </summary>
    /// <returns>Chromatogram.</returns>
    public ChromatogramBase GetChromatogramInstance()
    {
      return new Analytic3Chromatogram();
    }

    public Welnovel.Converter.CommonTypes.Visual.TargetPathControlBase TargetPathControl => new Analytic3TargetPathControl();

    public bool IsSendableByEmail => true;

    #endregion

    #region Implementation of IFolderPlugin

    /// <summary>
    /// Gets the friendly format name.
    /// </summary>
    public string FriendlyName => Analytic3Consts.FRIENDLY_NAME;

    /// <summary>
    /// Project type id.
    /// </summary>
    public int ProjectTypeId => 3;

    #endregion

    #region Implementation of IFolderPlugin

    /// <summary>
    /// Gets a value indicating whether the plugin works with folder projects.
    /// </summary>
    public bool IsFolderProject => true;

    /// <summary>
    /// Gets the folder project.
    /// </summary>
    /// <param name="folderPath">The path of the folder.</param>
    public ProjectBase GetFolderProject(string folderPath)
    {
      // Returns null both for a missing folder and for a folder without matching files, so callers
      // cannot tell the two apart.
      if(!Directory.Exists(folderPath))
        return null;

      //Если в папке нет файлов ChromX, то режим папки не включаем (т.е. GetFolderProject вернёт null).
      if(!Directory.GetFiles(folderPath).Any(f => Extension.Any(e => 
        string.Equals(e, Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase)
        || string.Equals(e, "*" + Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase))))
        return null;

      return new Analytic3Project(folderPath);
    }

    #endregion

    #region Implementation of INativeSaveable

    public object SaveChromatogramToNativeObject(ChromatogramBase chromatogram, bool saveAuxiliaryChromatograms)
    {
      // One flag drives both kinds of auxiliary chromatogram.
      return this.SaveChromatogramToNativeObject(chromatogram, saveAuxiliaryChromatograms, saveAuxiliaryChromatograms);
    }

    public object SaveChromatogramToNativeObject(ChromatogramBase chromatogram, bool saveCalibrationChromatograms, bool saveCalculationChromatograms)
    {
      // A native chromatogram is reread from its file, so unsaved in-memory edits are not
      // included.
      var analytic3 = chromatogram as Analytic3Chromatogram;
      //Если обьект исходно был Analytic3, то отдаем Native
      if (analytic3 != null)
        return ChromatogramPackageSerializer.Deserialize(analytic3.Path, saveCalibrationChromatograms || saveCalculationChromatograms ? ChromatogramPackageDepth.FullPackage : (ChromatogramPackageDepth.FullPackage & ~ChromatogramPackageDepth.ExtraChromatograms));

      //Еcли обьект другого типа
      if (!saveCalibrationChromatograms)
        chromatogram.CalibrationChromatograms.Clear();

      if (!saveCalculationChromatograms)
        chromatogram.CalculationChromatograms.Clear();

      // Other formats are converted by going through the common XML form into a fresh native
      // chromatogram.
      var xElement = chromatogram.ToXml(null);
      var chrx = GetChromatogramInstance() as Analytic3Chromatogram;
      if (chrx == null)
        return null;
      chrx.FromXml(xElement);

      var package = new ChromatogramPackage();
      // The package chromatogram is passed as both arguments to ToNative.
      chrx.ToNative(package.Chromatogram, package.Chromatogram);

      if (saveCalculationChromatograms || saveCalibrationChromatograms)
        chrx.SaveAuxiliaryChromatograms(package, "FakeProject");

      // Called after the XML was taken, so the conversion uses the full data.
      chromatogram.ToLigthMode();
      return package;

    }

    public Type NativeChromatogramType => typeof(ChromatogramPackage);

    #endregion
  }
}
