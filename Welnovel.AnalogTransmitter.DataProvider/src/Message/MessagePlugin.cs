/*
 * Registers the window-message data provider under a fixed id and a localized name; each
 * GetProvider call creates a new, independent MessageProvider.
 */
using Welnovel.AnalogTransmitter.DataProvider.Properties;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider.Message
{
    public class MessagePlugin : ITransmitterDataProviderPlugin
    {
        private const string ID = "MessageProvider";

        public string Id
        {
            get { return ID; }
        }

        public string Name
        {
            get { return PluginName; }
        }

        /// <summary>
        /// The name is read from resources once, when the type is first used, so a later culture
        /// change does not alter it.
        /// </summary>
        private static string PluginName = Resources.WindowsMessages;

        public ITransmitterDataProvider GetProvider()
        {
            return new MessageProvider();
        }
    }
}
