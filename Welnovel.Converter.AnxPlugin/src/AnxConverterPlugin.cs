/*
 * Exposes the .anx XML chromatogram format to the converter host through an exported plugin
 * object. Project requests produce an AnxProject, whether they come by path or by folder.
 * Chromatogram requests create AnxChromatogram instances that load themselves from the given file.
 * A single target-path control is created on first use and seeded from the stored TargetPath
 * setting; every later edit of its Path is saved back to that setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Welnovel.Converter.AnxPlugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.AnxPlugin
{
    /// <summary>
    /// Registered for composition as an IConverterPlugin; it also serves folder-based project
    /// discovery through IFolderPlugin.
    /// </summary>
    [Export(typeof(IConverterPlugin))]
    public class AnxConverterPlugin : IConverterPlugin, IFolderPlugin
    {
        public string Name
        {
            get { return AnxConsts.Id; }
        }

        public string[] Extension
        {
            get
            {
                return new[]{AnxConsts.Extension};
            }
        }

        public string Format
        {
            get
            {
                // Yields "XML (*.anx)" from the single extension pattern.
                return string.Format(@"{0} ({1})", "XML", Extension[0]);
            }
        }

        public Presenter Root
        {
            get
            {
                return null;
            }
        }


        public ProjectBase GetProjectByPath(string path)
        {
            return new AnxProject(path);
        }

        public string Id
        {
            get
            {
                return AnxConsts.Id;
            }
        }

        /// <summary>
        /// projectPath is not used; the chromatogram reads its data from chromatogramPath, and the
        /// new wrapper object is returned rather than FromNative's result.
        /// </summary>
        public ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath)
        {
            var res = new AnxChromatogram();
            res.FromNative(chromatogramPath, null);
            return res;
        }

        /// <summary>
        /// Loads every listed path eagerly, in list order, and reports no progress; an empty list
        /// gives an empty result.
        /// </summary>
        public IEnumerable<ChromatogramBase> GetChromatogramsByPath(string projectPath, IList<string> chromatograms, ProgressEventHandler progress)
        {
            return chromatograms.Select(chromatogram => GetChromatogramByPath(projectPath, chromatogram)).ToList();
        }

        public ChromatogramBase GetChromatogramInstance()
        {
            return new AnxChromatogram();
        }

        private PathControl _pathControl;
        /// <summary>
        /// Builds the control once and hooks a value-changed listener on its Path property, so the
        /// setting follows user edits. FreeParent runs on every access because the same instance is
        /// returned each time.
        /// </summary>
        public TargetPathControlBase TargetPathControl
        {
            get
            {
                if (_pathControl == null)
                {
                    _pathControl = new PathControl
                        {
                            Path = Settings.Default.TargetPath
                        };
                    DependencyPropertyDescriptor.FromProperty(TargetPathControlBase.PathProperty, typeof(PathControl))
                        .AddValueChanged(_pathControl, TargetPathChanged);
                }
                _pathControl.FreeParent();
                return _pathControl;
            }
        }
        /// <summary>
        /// Ignores senders that are not path controls; otherwise it persists the new path
        /// immediately.
        /// </summary>
        private static void TargetPathChanged(object sender, EventArgs e)
        {
            var target = sender as TargetPathControlBase;
            if (target == null)
            {
                return;
            }
            Settings.Default.TargetPath = target.Path;
            Settings.Default.Save();
        }


        public bool IsSendableByEmail
        {
            get
            {
                return true;
            }
        }


        public string FriendlyName
        {
            get
            {
                return "ANX";
            }
        }

        public int ProjectTypeId
        {
            get
            {
                return 0;
            }
        }


        public bool IsFolderProject
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null when the folder is missing or holds no matching file, and checks only the
        /// folder's top-level files. For example, a.ANX has extension .ANX: it fails against *.anx
        /// directly but matches once a * is prefixed, because the comparison ignores case.
        /// </summary>
        public ProjectBase GetFolderProject(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return null;
            }
            var res = Directory.GetFiles(folderPath).Any(f => Extension.Any(e=>string.Equals(e,Path.GetExtension(f),StringComparison.InvariantCultureIgnoreCase) || string.Equals(e,"*"+Path.GetExtension(f),StringComparison.InvariantCultureIgnoreCase)));
            if (!res)
            {
                return null;
            }
            return new AnxProject(folderPath);
        }
    }
}
