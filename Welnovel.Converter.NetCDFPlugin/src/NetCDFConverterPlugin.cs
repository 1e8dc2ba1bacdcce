/*
 * Exposes the NetCDF format to the converter as an exported plugin. Projects are built from a file
 * or folder path, and chromatograms are created per path and loaded with FromNativeWithDelay. A
 * single target-path control is created lazily, and any change to its Path is written straight to
 * user settings. A folder counts as a project only when it holds at least one file whose extension
 * matches the "*.cdf" pattern.
 */
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace Welnovel.Converter.NetCDFPlugin
{
    [Export(typeof (IConverterPlugin))]
    public class NetCDFConverterPlugin: IConverterPlugin, IFolderPlugin
    {
        public string Name { get { return "NetCDF"; } }
        public string Id { get { return "NetCDF"; } }
        public string[] Extension { get { return new[] {"*.cdf"}; } }
        /// <summary>
        /// Produces "NetCDF (*.cdf)" from the name and the first extension pattern.
        /// </summary>
        public string Format { get { return string.Format("{0} ({1})", Name, Extension[0]); } }
        public Presenter Root { get { return null; } }
        
        public ProjectBase GetProjectByPath(string path)
        {
            return new NetCDFProject(path);
        }

        public ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath)
        {
            var chromatogram = new DataClasses.NetCDFChromatogram { Path = chromatogramPath, ProjectPath = projectPath };
            chromatogram.FromNativeWithDelay(chromatogramPath);
            return chromatogram;
        }

        public IEnumerable<ChromatogramBase> GetChromatogramsByPath(string projectPath, IList<string> chromatograms, ProgressEventHandler progress)
        {
            // ToList builds every chromatogram at once rather than as the result is enumerated;
            // the progress handler is never called.
            return chromatograms.Select(chromatogram => GetChromatogramByPath(projectPath, chromatogram)).ToList();
        }

        public ChromatogramBase GetChromatogramInstance()
        {
            return new DataClasses.NetCDFChromatogram();
        }
        
        /// <summary>
        /// Created on the first read of TargetPathControl and reused on every later read.
        /// </summary>
        private PathControl _pathControl;

        public TargetPathControlBase TargetPathControl
        {
            get 
            {
                // The value-change handler is attached only here, so the single shared control
                // never gets duplicate subscriptions.
                if (_pathControl == null)
                {
                    _pathControl = new PathControl { Path = Settings.Default.TargetPath };
                    DependencyPropertyDescriptor.FromProperty(TargetPathControlBase.PathProperty,
                        typeof(PathControl)).AddValueChanged(_pathControl, TargetPathChanged);
                }
                // Runs on every read, not only when the control is created.
                _pathControl.FreeParent();
                return _pathControl;
            }
        }

        private void TargetPathChanged(object sender, EventArgs e)
        {
            var pathControl = sender as TargetPathControlBase;
            if (pathControl == null) return;
            // Each change of Path is saved right away, so the next new control starts from the
            // last chosen path.
            Settings.Default.TargetPath = pathControl.Path;
            Settings.Default.Save();
        }

        public bool IsSendableByEmail
        {
            get { return true; }
        }

        public string FriendlyName
        {
            get { return "NetCDF"; }
        }

        public int ProjectTypeId { get { return -1; } }

        #region IFolderPlugin

        public bool IsFolderProject { get { return true; } }
        public ProjectBase GetFolderProject(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                return null;
            var files = Directory.GetFiles(folderPath);
            // The patterns carry a leading "*" but Path.GetExtension returns ".cdf", so the second
            // test adds the star: "run1.CDF" gives ".CDF", and "*.CDF" matches "*.cdf" ignoring
            // case.
            if (files.Any(f => Extension.Any(e => string.Equals(e, Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase) ||
                                                       string.Equals(e, "*"+Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase))))
                return new NetCDFProject(folderPath);
            // Also reached for a missing folder or one with no matching file, so callers must
            // handle null.
            return null;
        }

        #endregion
    }
}
