/*
 * Plugin entry point that gives the host its identifier and builds the RAC settings editor.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.RAC.Process.UI
{
    public class ProcessUI : Welnovel.Chromatogram.Model.IEditPlugin, Welnovel.Chromatogram.Model.IPluginMetadata
    {
        #region IPluginMetadata Members

        public string Id
        {
            get { return "Welnovel.Analytic31.RAC.Process"; }
        }

        #endregion

        #region IEditPlugin Members

        /// <summary>
        /// Each call creates a fresh ProcessEdit with a Settings built under the same id that Id
        /// returns, so the editor loads its sources at once.
        /// </summary>
        public object GetUserControl(PluginData data, Extras settings)
        {
            return new ProcessEdit { Settings = new Settings("Welnovel.Analytic31.RAC.Process", data, settings) };
        }

        #endregion
    }
}
