/*
 * Plugin entry that names the chromatogram-purpose provider with a fixed Id and Name. Each
 * GetProvider call returns a new provider with no settings.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramPurpose
{
    public class ChromatogramPurposeDataProviderPlugin : ITransmitterDataProviderPlugin
    {
        #region IPluginMetadata Members

        public string Id
        {
            get { return "ChromatogramPurposeDataProviderPlugin"; }
        }

        public string Name
        {
            get { return "Хроматограмма. Назначение"; }
        }

        #endregion

        #region ITransmitterDataProviderPlugin Members

        public ITransmitterDataProvider GetProvider()
        {
            return new ChromatogramPurposeDataProvider();
        }

        #endregion
    }
}
