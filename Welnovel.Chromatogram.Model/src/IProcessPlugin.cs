/*
 * Processing plugin run on plugin data with settings, a log and ParallelOptions.
 */
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.Model
{
    public interface IProcessPlugin : IPluginInfo, IPluginMetadata
    {
        void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel);
    }
}
