/*
 * Exposes the adaptive Hamming smoothing as a process plugin. It has no Init and uses only the
 * channel list, because the filter takes no width or frequency. Run selects the channels, skips
 * all of them with an info log when a selected channel's data already differs from its backup and
 * there are at least two processes, and otherwise backs up and filters each channel in parallel.
 */
using Welnovel.Chromatogram.Filtration.Process.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.Filtration.Process
{
    [PluginExport(Id)]
    public class FiltrationHammingProcess : IProcessPlugin, IPluginInfo, IPluginMetadata
    {
        public const string Id = "Rennodex.Chromatogram.Filtration.Hamming.Process";
        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return -20; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.Default; } }
        string IPluginInfo.Name { get { return Resources.Plugin_Hamming_Name; } }
        string IPluginInfo.Icon { get { return Resources.Plugin_Hamming_Icon; } }
        string IPluginInfo.Group { get { return Resources.Plugin_Group; } }
        string IPluginInfo.Description { get { return Resources.Plugin_Hamming_Description; } }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var set = new CommonFiltrationSettings(settings);
            var channels = set.GetFilteredChannels(data.Package.Chromatogram.Channels).ToArray();
            if (data.Processes.Count() >= 2)
            {
                foreach (var channel in channels)
                {
                    if (channel.Samples.BackupData.Count != 0 && !object.Equals(channel.Samples.Data, channel.Samples.BackupData))
                    {
                        log.Info(Resources.ProcessIgnoredInfo, null);
                        return;
                    }
                }
            }

            var action = new CultureWrapper<Channel>(channel =>
            {
                parallel.CancellationToken.ThrowIfCancellationRequested();
                channel.Samples.BackupDataIfNeed();
                // Series shorter than 33 samples come back unchanged, but they are still backed
                // up.
                Filtration.Hamming(channel.Samples.Data, () => parallel.CancellationToken.ThrowIfCancellationRequested());
            }, null);

            Parallel.ForEach(channels, parallel, channel => action.Invoke(channel));
        }
    }
}
