using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.ChannelSubtraction.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.ChannelSubtraction.Process
{
    /// <summary>
    /// Adds to the chromatogram the difference of its minuend channel and the subtrahend channel of
    /// the chosen chromatogram file.
    /// </summary>
    [PluginExport(Id)]
    public class ChannelSubtractionProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        /// <summary>
        /// The export attribute and IPluginMetadata.Id both use this constant, so the two ids
        /// cannot differ.
        /// </summary>
        public const string Id = "Rennodex.Chromatogram.ChannelSubtraction.Process";
        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return -40; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.Default; } }
        string IPluginInfo.Name { get { return Resources.Plugin_Name; } }
        string IPluginInfo.Icon { get { return Resources.Plugin_Icon; } }
        string IPluginInfo.Group { get { return Resources.Plugin_Group; } }
        string IPluginInfo.Description { get { return Resources.Plugin_Description; } }

        void IPluginInit.Init(PluginData data, Extras settings)
        {
            // Only the construction matters here, because the settings instance is not kept.
            new ChannelSubtractionSettings(settings);
        }

        void IPluginInit.Clear(PluginData data)
        {
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var set = new ChannelSubtractionSettings(settings);
            var channels = data.Package.Chromatogram.Channels;
            // GetChannel gives null when no channel has the name. Both lookups are checked before
            // the channel list is touched.
            var minuend = Subtraction.GetChannel(channels, set.MinuendChannelName.Value);
            // An empty difference name also stops the run, and it is reported with the minuend's
            // channel-not-found message.
            if (minuend == null || string.IsNullOrEmpty(set.DifferenceChannelName.Value))
            {
                log.Error(string.Format(Resources.Msg_ChannelNotFound, set.MinuendChannelName.Value), null);
                return;
            }

            // The subtrahend comes from another package file, which is read from its path on every
            // run.
            var package = ChromatogramPackageSerializer.Deserialize(set.SubtrahendChromatogramPath.Value);
            var subtrahend = Subtraction.GetChannel(package.Chromatogram.Channels, set.SubtrahendChannelName.Value);
            if (subtrahend == null)
            {
                log.Error(string.Format(Resources.Msg_ChannelNotFound, set.SubtrahendChannelName.Value), null);
                return;
            }

            // Cancelling here leaves the chromatogram unchanged, since nothing has been modified
            // yet.
            parallel.CancellationToken.ThrowIfCancellationRequested();
            var difference = Subtraction.Subtract(minuend, subtrahend, set.DifferenceChannelName.Value);

            // A difference channel left by an earlier run is replaced.
            foreach (var channel in channels.Where(channel => channel.Name == difference.Name).ToList())
                channels.Remove(channel);
            // The matching channels were copied with ToList before removal, so the collection is
            // never changed while it is being enumerated. Adding last leaves exactly one channel
            // with this name.
            channels.Add(difference);
        }
    }
}
