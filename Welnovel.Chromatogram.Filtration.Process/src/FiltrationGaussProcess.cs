/*
 * Exposes Gaussian smoothing as a process plugin. Init builds window settings over the extras and
 * discards the object, so only the effect of building the wrappers remains. Run selects the
 * channels named in the settings, or all of them, and may stop with an info log instead of
 * filtering. Otherwise it backs up each channel and smooths its data in place, with one parallel
 * task per channel.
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
    public class FiltrationGaussProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        public const string Id = "Rennodex.Chromatogram.Filtration.Gauss.Process";
        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return -20; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.Default; } }
        string IPluginInfo.Name { get { return Resources.Plugin_Gauss_Name; } }
        string IPluginInfo.Icon { get { return Resources.Plugin_Gauss_Icon; } }
        string IPluginInfo.Group { get { return Resources.Plugin_Group; } }
        string IPluginInfo.Description { get { return Resources.Plugin_Gauss_Description; } }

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
            // With two or more processes, if any selected channel already has a backup that
            // object.Equals reports as different from its current data, no channel is filtered at
            // all.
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
                // Checking for cancellation first means a cancelled channel is neither backed up
                // nor changed.
                parallel.CancellationToken.ThrowIfCancellationRequested();
                // The backup has to come before the in-place filter, because the filter overwrites
                // Data.
                channel.Samples.BackupDataIfNeed();
                Filtration.Gauss(channel.Samples.Data, set.HalfWidth.Value, () => parallel.CancellationToken.ThrowIfCancellationRequested());
            }, null);

            // Each task writes only to its own channel's samples. Cancellation stops scheduling,
            // and the callback also throws inside the per-sample loop.
            Parallel.ForEach(channels, parallel, channel => action.Invoke(channel));
        }
    }
}
