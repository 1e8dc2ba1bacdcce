/*
 * Plugin entry that names the chromatogram-property provider with a fixed Id and Name. Each
 * GetProvider call returns a new provider with default settings.
 */
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    public class ChromatogramPropertyDataProviderPlugin : ITransmitterDataProviderPlugin
    {
        #region IPluginMetadata Members

        public string Id
        {
            get { return "ChromatogramPropertyDataProviderPlugin"; }
        }

        public string Name
        {
            get { return "Хроматограмма. Свойства"; }
        }

        #endregion

        #region ITransmitterDataProviderPlugin Members

        public ITransmitterDataProvider GetProvider()
        {
            return new ChromatogramPropertyDataProvider();
        }

        #endregion
    }
}
