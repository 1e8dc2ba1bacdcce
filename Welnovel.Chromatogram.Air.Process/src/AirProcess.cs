/*
 * Exposes the air processing step to the host as a process plug-in, exported under the Id
 * constant, with its name, icon, group and description read from resources. The host's Init call
 * hands the plug-in data to Air and the settings to AirSettings, Clear hands the data back to Air,
 * and Run forwards a single run to Air.Run.
 */
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Air.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Air.Process
{
    [PluginExport(Id)]
    public class AirProcess : IProcessPlugin, IPluginInit
    {
        /// <summary>
        /// The export attribute and the metadata Id both use this constant, so they always match.
        /// </summary>
        public const string Id = "Rennodex.Chromatogram.Air.Process";

        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Sort position among the process plug-ins. Nothing shown here depends on its value.
        /// </summary>
        int IPluginInfo.Order
        {
            get { return -150; }
        }

        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.Process; }
        }

        string IPluginInfo.Name
        {
            get { return Resources.Plugin_Name; }
        }

        string IPluginInfo.Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        string IPluginInfo.Group
        {
            get { return Resources.Plugin_Group; }
        }

        string IPluginInfo.Description
        {
            get { return Resources.Plugin_Description; }
        }

        void IPluginInit.Init(PluginData data, Extras settings)
        {
            Air.Init(data);
            AirSettings.Init(settings);
        }

        void IPluginInit.Clear(PluginData data)
        {
            // Only Air is cleared here; AirSettings gets no matching call.
            Air.Clear(data);
        }

        /// <summary>
        /// Cancellation is checked once before the work starts. Air.Run receives the check as a
        /// delegate.
        /// </summary>
        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            parallel.CancellationToken.ThrowIfCancellationRequested();
            // AirSettings.Init runs again with this run's settings, and its return value is what
            // Air.Run receives, together with the log.
            Air.Run(data, AirSettings.Init(settings), log, parallel.CancellationToken.ThrowIfCancellationRequested);
        }
    }
}
