/*
 * Exported converter plugin for gzip-compressed XML chromatogram files with the .anz mask. It
 * hands out AnzProject for a folder or path and AnzChromatogram for a single file, and leaves the
 * actual reading to those classes. A folder counts as an Anz project only if at least one
 * top-level file matches the extension. The target-path control is built once, and each change to
 * its Path is written to the user settings. Creating projects or chromatograms and reading
 * chromatograms in bulk are not supported and throw NotSupportedException.
 */
namespace Welnovel.Converter.AnzPlugin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using CommonTypes;
    using CommonTypes.Visual;

    /// <summary>
    /// <see cref="IConverterPlugin"/>
    /// </summary>
    [Export(typeof(IConverterPlugin))]
    public class AnzConverterPlugin : IConverterPlugin, IFolderPlugin
    {
        #region Fields

        /// <summary>
        /// Created on the first read of TargetPathControl and reused by every later read, so the
        /// value-changed handler is attached only once.
        /// </summary>
        private PathControl _pathControl;

        #endregion
        #region IConverterPlugin members

        /// <summary>
        ///     <see cref="IConverterPlugin.Name"/>
        /// </summary>
        public string Name { get { return "Anz"; } }

        /// <summary>
        ///     <see cref="IConverterPlugin.Extension"/>
        /// </summary>
        public string[] Extension { get { return new[] { AnzConsts.Extension }; } }

        /// <summary>
        ///     <see cref="IConverterPlugin.Format"/>
        /// </summary>
        public string Format { get { return string.Format("{0} ({1})", AnzConsts.SpecificId, Extension[0]); } }

        /// <summary>
        ///     <see cref="IConverterPlugin.Root"/>
        /// </summary>
        public Presenter Root { get { return null; } }

        /// <summary>
        ///     <see cref="IConverterPlugin.GetProjectByPath"/>
        /// </summary>
        public ProjectBase GetProjectByPath(string path)
        {
            // The path is not checked here; unlike GetFolderProject, this returns a project even
            // for a folder with no .anz files.
            return new AnzProject(path);
        }

        /// <summary>
        ///     <see cref="IConverterPlugin.CreateProject"/>
        /// </summary>
        public ProjectBase CreateProject(string projectName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///     <see cref="IConverterPlugin.Id"/>
        /// </summary>
        public string Id { get { return AnzConsts.Id; } }

        /// <summary>
        ///     <see cref="IConverterPlugin.GetChromatogramByPath"/>
        /// </summary>
        public ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath)
        {
            var chrom = new DataClasses.AnzChromatogram();
            // Records the file as this wrapper's Source and Path and parses its decompressed XML.
            // The parsed inner chromatogram that FromNative returns is discarded, and the wrapper
            // is returned instead.
            chrom.FromNative(chromatogramPath, null);
            return chrom;
        }

        /// <summary>
        ///     <see cref="IConverterPlugin.GetChromatogramsByPath"/>
        /// </summary>
        public IEnumerable<ChromatogramBase> GetChromatogramsByPath(
            string projectPath, IList<string> chromatograms, ProgressEventHandler progress)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///     <see cref="IConverterPlugin.GetChromatogramInstance"/>
        /// </summary>
        public ChromatogramBase GetChromatogramInstance()
        {
            // An empty wrapper with no Path; nothing is read until FromNative or FromXml is
            // called.
            return new DataClasses.AnzChromatogram();
        }

        /// <summary>
        /// <see cref="IFolderPlugin.TargetPathControl"/>
        /// </summary>
        public TargetPathControlBase TargetPathControl
        {
            get
            {
                if (_pathControl == null)
                {
                    // Starts from the path saved in the previous session, which is the user-scoped
                    // TargetPath setting.
                    _pathControl = new PathControl { Path = Settings.Default.TargetPath };
                    // Watches the Path dependency property, so every edit in the control reaches
                    // TargetPathChanged and is saved at once.
                    DependencyPropertyDescriptor.FromProperty(
                            TargetPathControlBase.PathProperty, typeof(PathControl)).
                            AddValueChanged(_pathControl, TargetPathChanged);
                }
                // Runs on every access, not only on creation, because the same control instance is
                // returned to each caller.
                _pathControl.FreeParent();
                return _pathControl;
            }
        }

        /// <summary>
        /// Static because it reads everything it needs from the sender, so one handler serves the
        /// single cached control.
        /// </summary>
        private static void TargetPathChanged(object sender, EventArgs e)
        {
            var pathControl = sender as TargetPathControlBase;
            // Senders of any other type are ignored, and no setting is written.
            if (pathControl == null)
                return;

            Settings.Default.TargetPath = pathControl.Path;
            // Save persists the user-scoped value, so the next TargetPathControl creation starts
            // from this path.
            Settings.Default.Save();
        }

        /// <summary>
        /// <see cref="IConverterPlugin.IsSendableByEmail"/>
        /// </summary>
        public bool IsSendableByEmail { get{return true;} }

        /// <summary>
        /// <see cref="IConverterPlugin.FriendlyName"/>
        /// </summary>
        public string FriendlyName
        {
            get { return "ANZ"; }
        }

        /// <summary>
        /// <see cref="IConverterPlugin.ProjectTypeId"/>
        /// </summary>
        public int ProjectTypeId
        {
            get { return 0; }
        }

        #endregion

        #region IFolderPlugin members

        /// <summary>
        /// <see cref="IFolderPlugin.IsFolderProject"/>
        /// </summary>
        public bool IsFolderProject { get { return true; } }

        /// <summary>
        /// <see cref="IFolderPlugin.GetFolderProject"/>
        /// </summary>
        public ProjectBase GetFolderProject(string folderPath)
        {
            // A missing folder yields null, which means the folder is not an Anz project.
            if (!Directory.Exists(folderPath))
                return null;

            // Extension holds masks such as "*.anz", while Path.GetExtension returns ".anz", so
            // both forms are compared without regard to case. For example, "RUN.ANZ" gives ".ANZ",
            // and "*.ANZ" matches "*.anz". Only files directly in the folder are checked.
            if (!Directory.GetFiles(folderPath).Any(
                    f => Extension.Any(
                        e =>
                        string.Equals(e, Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase) ||
                        string.Equals(e, "*" + Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase))))
                return null;

            // One matching file is enough for the whole folder to be opened as a project.
            return new AnzProject(folderPath);
        }

        #endregion
    }
}
