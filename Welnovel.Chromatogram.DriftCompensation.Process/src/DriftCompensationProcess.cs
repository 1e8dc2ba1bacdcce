/*
 * Registers drift compensation as a miscellaneous process plugin whose name, icon, group and
 * description come from resources. Run passes the package, settings and log to
 * DriftCompensationCalculation.Run unless a channel already looks compensated.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process
{
    using System.Linq;
    using System.Threading.Tasks;
    using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;
    using Welnovel.Chromatogram.DriftCompensation.Process.Properties;
    using Welnovel.Chromatogram.Model;

    /// <summary>
    /// Exported under ID, the same string returned as the metadata Id.
    /// </summary>
    [PluginExport(ID)]
    public class DriftCompensationProcess : IProcessPlugin
    {
        public const string ID = "Rennodex.Chromatogram.DriftCompensation.Process";

        string IPluginMetadata.Id
        {
            get
            {
                return ID;
            }
        }

        int IPluginInfo.Order
        {
            get
            {
                return -50;
            }
        }

        PluginUse IPluginInfo.Use
        {
            get
            {
                return PluginUse.Miscellaneous;
            }
        }

        string IPluginInfo.Name
        {
            get
            {
                return Resources.DriftCompensationProcess_Name;
            }
        }

        string IPluginInfo.Icon
        {
            get
            {
                return Resources.Plugin_Icon;
            }
        }

        string IPluginInfo.Group
        {
            get
            {
                return Resources.DriftCompensationProcess_Group;
            }
        }

        string IPluginInfo.Description
        {
            get
            {
                return Resources.DriftCompensationProcess_Description;
            }
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Subtract backs up the samples and calls ChannelHelper.SetChanged without changing
            // the sample count. A changed channel whose count still equals its backup count
            // therefore makes the whole run stop with an info message.
            if (data.Package.Chromatogram.Channels.Any(c => ChannelHelper.IsChanged(c) && (c.Samples?.Data?.Count == c.Samples?.BackupData?.Count)))
            {
                log.Info(Resources.ProcessIgnoredInfo);
                return;
            }

            DriftCompensationCalculation.Run(data.Package, settings, log, parallel);
        }
    }
}
