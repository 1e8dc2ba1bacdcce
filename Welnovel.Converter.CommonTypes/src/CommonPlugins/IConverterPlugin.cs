using System.Collections.Generic;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.CommonTypes
{
    /// <summary>
    /// Reports how many chromatograms have been handled so far.
    /// </summary>
    public delegate void ProgressEventHandler(int count);

    /// <summary>
    /// A chromatogram format the converter can read and write; exported through MEF and found by
    /// PluginsManager.
    /// </summary>
    public interface IConverterPlugin
    {
        string Name { get; }
        string Id { get; }
        string[] Extension { get; }
        string Format { get; }
        string FriendlyName { get; }
        int ProjectTypeId { get; }
        bool IsFolderProject { get; }
        bool IsSendableByEmail { get; }
        Presenter Root { get; }
        TargetPathControlBase TargetPathControl { get; }
        ProjectBase GetProjectByPath(string path);
        ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath);
        IEnumerable<ChromatogramBase> GetChromatogramsByPath(string projectPath, IList<string> chromatograms, ProgressEventHandler progress);
        ChromatogramBase GetChromatogramInstance();
    }

    /// <summary>
    /// A format whose projects are plain folders of chromatogram files.
    /// </summary>
    public interface IFolderPlugin
    {
        ProjectBase GetFolderProject(string folderPath);
    }

    /// <summary>
    /// A format that can create new projects of its own.
    /// </summary>
    public interface IBasicProjectPlugin : IConverterPlugin
    {
        ProjectBase CreateProject(string projectName);
        string GetNextNewProjectName();
    }

    /// <summary>
    /// A format that can turn any chromatogram into its native object.
    /// </summary>
    public interface INativeSaveable
    {
        object SaveChromatogramToNativeObject(ChromatogramBase chromatogram, bool saveAuxiliaryChromatograms);
        object SaveChromatogramToNativeObject(ChromatogramBase chromatogram, bool saveCalibrationChromatograms, bool saveCalculationChromatograms);
        System.Type NativeChromatogramType { get; }
    }

    /// <summary>
    /// A project that is told of chromatograms added or removed outside the converter.
    /// </summary>
    public interface IUpdatableProject
    {
        void AddChromatogram(object source);
        void RemoveChromatogram(object source);
    }
}
