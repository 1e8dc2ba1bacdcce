/*
 * Registers the peak-parameter calculation as a process plugin with order −150, taking its name,
 * group, description and icon from resources. Run hands the package and settings to
 * PeaksParamsCalculation.Run and then records PeakParametersExecuted in the calculation info.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.PeaksParameters.Process.Properties;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.PeaksParameters.Process
{
    #pragma warning disable 1591

    [PluginExport("Rennodex.Chromatogram.PeaksParameters.Process")]
    public class PeaksParametersProcess : IProcessPlugin, IPluginInfo, IPluginMetadata
    {
        public const string ID = "Rennodex.Chromatogram.PeaksParameters.Process";
        string IPluginMetadata.Id { get { return ID; } }
        int IPluginInfo.Order { get { return -150; } }
        PluginUse IPluginInfo.Use { get { return PluginUse.ProcessPlugin; } }
        string IPluginInfo.Name { get { return Resources.PeaksParametersProcess_Name; } }
        string IPluginInfo.Icon { get { return Resources.Icon; } }
        string IPluginInfo.Group { get {return Resources.PeaksParametersProcess_Group;}}
        string IPluginInfo.Description { get { return Resources.PeaksParametersProcess_Description; } }

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            PeaksParamsCalculation.Run(data.Package, settings, log, parallel);
            // The flag is set only after the calculation returns, so it stays unset if the
            // calculation throws.
            data.CalculationInfo["PeakParametersExecuted"] = true;
        }
    }
}
