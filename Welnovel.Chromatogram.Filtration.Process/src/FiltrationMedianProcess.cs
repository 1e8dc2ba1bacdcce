/*
 * Exposes median smoothing as a process plugin. Init builds window settings over the extras and
 * discards the object. Run selects the named channels, or all of them when none are named. If
 * there are two or more processes and any selected channel's data already differs from its backup,
 * it logs and filters nothing. Otherwise it backs up each channel and applies the median filter in
 * place, one parallel task per channel.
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
    public class FiltrationMedianProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        public const string Id = "Rennodex.Chromatogram.Filtration.Median.Process";
        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return -10; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.Default; } }
        string IPluginInfo.Name { get { return Resources.Plugin_Median_Name; } }
        string IPluginInfo.Icon { get { return Resources.Plugin_Median_Icon; } }
        string IPluginInfo.Group { get { return Resources.Plugin_Group; } }
        string IPluginInfo.Description { get { return Resources.Plugin_Median_Description; } }

        void IPluginInit.Init(PluginData data, Extras settings)
        {
            new FiltrationWindowSettings(settings);
        }

        void IPluginInit.Clear(PluginData data)
        {
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var set = new FiltrationWindowSettings(settings);
            var channels = set.GetFilteredChannels(data.Package.Chromatogram.Channels).ToArray();
            if (data.Processes.Count() >= 2)
            {
                foreach (var channel in channels)
                {
                    // A single channel that differs from its backup is enough to cancel the whole
                    // run, not just that channel.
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
                // HalfWidth is read once for every channel, and with its default of 0 the filter
                // returns without changes.
                Filtration.Median(channel.Samples.Data, set.HalfWidth.Value, () => parallel.CancellationToken.ThrowIfCancellationRequested());
            }, null);

            // Tasks never share a sample list, so in-place writes do not overlap.
            Parallel.ForEach(channels, parallel, channel => action.Invoke(channel));
        }
    }
}
