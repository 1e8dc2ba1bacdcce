using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Plugin for the noise control editor; the Id below is its lookup key.
    /// </summary>
    public class NoiseControlProcess : IEditPlugin
    {
        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        /// <value>The name of the plugin.</value>
        public string Id
        {
            get
            {
                return "Rennodex.Chromatogram.NoiseControl.Process";
            }
        }

        /// <summary>
        /// Gets the user control.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="settings">The settings.</param>
        public object GetUserControl(PluginData data, Extras settings)
        {
            return NoiseControlProcessUI.GetControl(data, settings);
        }
    }
}
