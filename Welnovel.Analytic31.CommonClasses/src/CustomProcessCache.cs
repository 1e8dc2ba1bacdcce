/*
 * Plain record of one user process's display settings, filled by CustomProcess.CopyInfoToCache and
 * read back by InitFromCache.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CustomProcessCache
    {
        public string Id { get; set; }
        public int Order { get; set; }
        public PluginUse Use { get; set; }
        public string Icon { get; set; }
        public string Group { get; set; }
        public string Description { get; set; }
    }
}
