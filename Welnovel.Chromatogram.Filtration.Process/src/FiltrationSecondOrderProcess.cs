/*
 * Exposes the second-order recursive filter as a process plugin. Init builds frequency settings
 * over the extras and discards the object. Run selects channels as the other filter plugins do and
 * logs and stops when, with two or more processes, a selected channel's data already differs from
 * its backup. Otherwise it backs up each channel and filters it in place in parallel, scaling the
 * cutoff to that channel's own sample rate.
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
    public class FiltrationSecondOrderProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        public const string Id = "Rennodex.Chromatogram.Filtration.SecondOrder.Process";
        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return -20; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.Default; } }
        string IPluginInfo.Name { get { return Resources.Plugin_SecondOrder_Name; } }
        string IPluginInfo.Icon { get { return Resources.Plugin_SecondOrder_Icon; } }
        string IPluginInfo.Group { get { return Resources.Plugin_Group; } }
        string IPluginInfo.Description { get { return Resources.Plugin_SecondOrder_Description; } }

        void IPluginInit.Init(PluginData data, Extras settings)
        {
            new FiltrationFrequencySettings(settings);
        }

        void IPluginInit.Clear(PluginData data)
        {
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var set = new FiltrationFrequencySettings(settings);
            var channels = set.GetFilteredChannels(data.Package.Chromatogram.Channels).ToArray();
            if (data.Processes.Count() >= 2)
            {
                foreach (var channel in channels)
                {
                    // The run is refused as a whole, so no channel is partly handled while others
                    // are skipped.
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
                // The cutoff is divided by the channel's sample frequency, so 2 at a rate of 20
                // passes 0.1. The default cutoff of 0 passes 0, which leaves the data untouched.
                Filtration.SecondOrder(channel.Samples.Data, set.CutoffFrequency.Value / channel.Samples.Frequency, () => parallel.CancellationToken.ThrowIfCancellationRequested());
            }, null);

            // Each channel gets its own ratio, so channels with different sample rates are
            // filtered consistently.
            Parallel.ForEach(channels, parallel, channel => action.Invoke(channel));
        }
    }
}
