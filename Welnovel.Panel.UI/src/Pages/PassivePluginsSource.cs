/*
 * Builds the list of plugin metadata offered as passive sources. A built-in sampler entry comes
 * first, then direct-connected peripheral plugins, then the passive device plugins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.UI.Pages
{
    internal static class PassivePluginsSource
    {
        #region Sampler device

        /// <summary>
        /// Sampler entry with a fixed Id and a localized display name from the resources.
        /// </summary>
        private class SamplerPlugin : IPluginMetadata
        {
            public string Id
            {
                get { return string.Empty; }
            }

            public string Name
            {
                get { return Properties.Resources.SamplerPlugin_Name; }
            }
        }

        #endregion

        private static IEnumerable<IPluginMetadata> _plugins;

        public static IEnumerable<IPluginMetadata> Plugins
        {
            // The cached object is the iterator from CreatePlugins, not a list. Each enumeration
            // therefore reruns it, creating a new SamplerPlugin and querying both plugin managers
            // again.
            get { return _plugins ?? (_plugins = CreatePlugins()); }
        }

        private static IEnumerable<IPluginMetadata> CreatePlugins()
        {
            yield return new SamplerPlugin();
            // The filter keeps only peripheral plugins implementing both IDirectConnectedPlugin
            // and IPluginMetadata, then appends every passive device plugin unfiltered.
            foreach (var pl in PeripheralPluginManager.Instance.Plugins.OfType<IDirectConnectedPlugin>().OfType<IPluginMetadata>()
                .Concat(PassiveDevicesPluginManager.Instance.Plugins))
                yield return pl;
        }
    }
}
