/*
 * Combines several folder projects behind one folder-watching project. The constructor stops the
 * inner projects' watchers so only this project reacts to file events. Its initial list is the
 * union of their chromatograms. Setting ProjectId picks the inner project that supplies new
 * chromatograms and the project id. Extensions are matched through plugins whose Id equals an
 * inner project's Id, and the paired inner project builds each chromatogram read from a watched
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes
{
    public class MultiProject : FolderProjectBase
    {
        public const int ProjTypeId = -100;
        private readonly IEnumerable<ProjectBase> _folderProjects;

        public MultiProject(string path, IEnumerable<ProjectBase> folderProjects)
            : base(path)
        {
            // ToArray takes one snapshot, so the sequence is enumerated once and later lookups see
            // the same projects.
            _folderProjects = folderProjects.ToArray();
            foreach (var folderProject in _folderProjects.OfType<FolderProjectBase>())
            {
                folderProject.StopWatcher();
            }
        }
        
        public override int ProjectTypeId
        {
            get
            {
                return ProjTypeId;
            }
        }

        private string _projectId;

        public override string ProjectId
        {
            get { return _projectId; }
            // An id that matches no inner project leaves Project null, and the members that
            // delegate to it then return null.
            set
            {
                _projectId = value;
                Project = _folderProjects.FirstOrDefault(pr => pr.Id == value);
            }
        }
              

        public ProjectBase Project { get; private set; }

        /// <summary>
        /// Copies every inner project's chromatograms into this project's list, in project order.
        /// </summary>
        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            foreach (ChromatogramBase chromatogram in _folderProjects.SelectMany(folderProject => folderProject.ChromatogramsExt))
            {
                Chromatograms.Add(chromatogram);
            }
        }

        /// <summary>
        /// After the base handles the list, each inner project's own list is reset.
        /// </summary>
        public override void ReceiveChromatograms(IList<ChromatogramBase> chromatograms, IsCanceled isCanceled)
        {
            base.ReceiveChromatograms(chromatograms, isCanceled);
            foreach (var folderProject in _folderProjects)
            {
                folderProject.ResetChromatograms();
            }            
        }
        
        /// <summary>
        /// Deletes the chromatogram through every inner project that lists this exact path. One try
        /// wraps the loop, so an error is logged and the remaining projects are not visited.
        /// </summary>
        protected override void DeleteChromatogram(string path)
        {
            try
            {
                foreach (ProjectBase folderProject in _folderProjects)
                {
                    var ch = folderProject.ChromatogramsExt.FirstOrDefault(ch1 => ch1.Path == path);
                    if (ch != null)
                        folderProject.DeleteChromatograms(new List<ChromatogramBase> { ch });
                }
            }
            catch (Exception exc)
            {
                EventsLogger.Error(this, exc, "{3A5E2C62-ABBC-46CD-AC8C-0AE7BBFAB2A0}");
            }         
        }

        protected override string GetProjectId()
        {
            if (Project != null)
                return Project.Id;
            return null;
        }

        public override ChromatogramBase GetNewChromatogram()
        {
            if (Project != null)
                return Project.GetNewChromatogram();
            return null;
        }

        /// <summary>
        /// This project creates no chromatograms by name and reports no channel names or menu.
        /// </summary>
        public override string CreateChromatogram(string chromatogramName, bool isMethod)
        {
            return null;
        }

        public override ExternalMenu ExternalMenu
        {
            get { return null; }
        }

        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            return null;
        }

        /// <summary>
        /// Pairs each plugin with each inner project and keeps the plugins whose Id equals a
        /// project's Id. The extension matches when one of their patterns, with every "*" removed,
        /// equals it ignoring case: "*.dat" becomes ".dat" and matches ".DAT" from
        /// Path.GetExtension.
        /// </summary>
        public override bool IsRegisteredExtension(string ext)
        {
            return PluginsManager.Instance.Plugins.SelectMany(converterPlugin => _folderProjects, (converterPlugin, folderProject) => new { converterPlugin, folderProject })
                                 .Where(d => d.converterPlugin.Id == d.folderProject.Id)
                                 .Select(d => d.converterPlugin)
                                 .ToArray().Any(pl => pl.Extension.Any(e => string.Equals(e.Replace("*", ""),
                                       ext, StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// Uses the same plugin pairing, takes the first plugin whose pattern matches the
        /// extension, asks its paired inner project for a new chromatogram, then sets Path and
        /// reads the file. Returns null when no plugin pairs with a project, none matches the
        /// extension, or that project gives no chromatogram.
        /// </summary>
        public override ChromatogramBase CreateNewChromatogram(string path)
        {
            var plugins = PluginsManager.Instance.Plugins.SelectMany(converterPlugin => _folderProjects, (converterPlugin, folderProject) => new { converterPlugin, folderProject })
                                 .Where(d => d.converterPlugin.Id == d.folderProject.Id)
                                 .Select(d => new { d.converterPlugin, d.folderProject }).ToArray();
            string ext = System.IO.Path.GetExtension(path);
            if (!plugins.Any())
                return null;
            var plugin = plugins.FirstOrDefault(pl => pl.converterPlugin.Extension.Any(e => string.Equals(e.Replace("*", ""),
                                      ext, StringComparison.InvariantCultureIgnoreCase)));

            var chrm = plugin == null ? null : plugin.folderProject.GetNewChromatogram();
            if (chrm == null)
                return null;
            chrm.Path = path;
            chrm.FromNativeWithDelay(path, path);
            return chrm;
        }
    }
}
