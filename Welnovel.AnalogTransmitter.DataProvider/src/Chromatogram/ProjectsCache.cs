/*
 * Maps project paths to loaded projects; a missing path reads as null, and the setter adds or
 * replaces an entry.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    using System.Collections.Generic;
    using Welnovel.Converter.CommonTypes;

    class ProjectsCache
    {
        private readonly Dictionary<string, ProjectBase> _projects = new Dictionary<string, ProjectBase>();

        /// <summary>
        /// A stored null reads the same as a missing entry.
        /// </summary>
        public ProjectBase this[string path]
        {
            get
            {
                ProjectBase project;
                return _projects.TryGetValue(path, out project) ? project : null;
            }
            set
            {
                _projects[path] = value;
            }
        }
    }
}
