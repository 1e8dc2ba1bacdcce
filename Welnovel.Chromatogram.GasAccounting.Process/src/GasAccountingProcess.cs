/*
 * Connects the gas correction to the host's process pipeline. The host reads the metadata
 * properties, then calls Run, which wraps the raw Extras in GasAccountingSettings and hands the
 * work to GasAccounting.Run. Init and Clear keep no state and do nothing.
 */
using System.Threading.Tasks;
using Welnovel.Chromatogram.GasAccounting.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.GasAccounting.Process
{
    public class GasAccountingProcess : IProcessPlugin
    {
        public const string Id = "Rennodex.Chromatogram.GasAccounting.Process";

        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// No initializer, so Order is always 0.
        /// </summary>
        int IPluginInfo.Order { get; }

        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.Automatic; }
        }

        string IPluginInfo.Name
        {
            get { return Resources.ProcessName_Учет_выделившегося_газа; }
        }

        string IPluginInfo.Icon
        {
            get { return Resources.Energy_Icon; }
        }

        string IPluginInfo.Group
        {
            get { return Resources.EnergyProcess_Group_Экспорт; }
        }

        string IPluginInfo.Description
        {
            get { return Resources.Description_Расчет_поправки_для_концентрации_при_учете_выделившегося_газа; }
        }

        public void Init(PluginData data, Extras settings)
        {
        }

        public void Clear(PluginData data)
        {
        }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Cancellation is checked once before any work starts, and the same check is passed on
            // as the checkCancel delegate.
            parallel.CancellationToken.ThrowIfCancellationRequested();
            GasAccounting.Run(data, new GasAccountingSettings(settings), log, parallel.CancellationToken.ThrowIfCancellationRequested);
        }
    }
}
