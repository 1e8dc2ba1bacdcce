/*
 * Plugin entry point for baseline correction: the explicit interface members report a fixed id, an
 * order of -100 and a name, icon, group and description from resources, and Run hands the package
 * and settings to BaseLineCorrectionCalculation.Run unless it decides to skip.
 */
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.BaselineCorrection.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.BaselineCorrection.Process
{
    [PluginExport(Id)]
    public class BaseLineCorrectionProcess : IProcessPlugin
    {
        public const string Id = "Rennodex.Chromatogram.BaselineCorrection.Process";
        string IPluginMetadata.Id
        {
            get { return Id; }
        }
        int IPluginInfo.Order
        {
            get { return -100; }
        }
        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.None; }
        }
        string IPluginInfo.Name
        {
            get { return Resources.BaseLineCorrectionProcess_Name; }
        }
        string IPluginInfo.Icon
        {
            get { return Resources.Plugin_Icon; }
        }
        string IPluginInfo.Group
        {
            get { return Resources.BaseLineCorrectionProcess_Group; }
        }
        string IPluginInfo.Description
        {
            get { return Resources.BaseLineCorrectionProcess_Description; }
        }
        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Skipping is considered only when at least two processes are listed; the first
            // channel whose Data is not Equals to a non-empty backup gets a note in AdditionInfo,
            // a message is logged, and no correction runs.
            if (data.Processes.Count() >= 2)
            {
                foreach (var channel in data.Package.Chromatogram.Channels)
                {
                    if (channel.Samples.BackupData.Count == 0 || object.Equals(channel.Samples.Data, channel.Samples.BackupData))
                    {
                        continue;
                    }
                    channel.AdditionInfo = Resources.BaselineCorrectionExecuted;
                    log.Info(Resources.ProcessIgnoredInfo);
                    return;
                }
            }
            BaseLineCorrectionCalculation.Run(data.Package, settings, log, parallel);
        }
    }
}
