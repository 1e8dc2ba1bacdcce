/*
 * Plugin entry whose GetUserControl returns a new ProcessUI holding a GasAccountingSettings built
 * from the host's Extras, so the control edits those settings.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.GasAccounting.Process.UI
{
    public class Process:IEditPlugin
    {
        #region Implementation of IPluginMetadata

        /// <summary>
        /// Explicit implementation, so Id is visible only through an IPluginMetadata reference.
        /// </summary>
        string IPluginMetadata.Id { get { return "Rennodex.Chromatogram.GasAccounting.Process"; } }

        #endregion

        #region Implementation of IEditPlugin

        public object GetUserControl(PluginData data, Extras settings)
        {
            return new ProcessUI
                       {
                           Settings = new GasAccountingSettings(settings)

                       };
        }

        #endregion
    }
}
