/*
 * Registers the global error signal as a digital input plugin; Id and Name are fixed strings, and
 * each GetProcessor call returns a new GlobalErrorProcessor.
 */
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.GlobalError
{
    public class GlobalErrorPlugin : IDigitalInputPlugin
    {
        public string Id
        {
            get { return "GlobalErrorPlugin"; }
        }

        public string Name
        {
            get { return "Сигнал общей аварии"; }
        }

        public IDigitalInputProcessor GetProcessor()
        {
            return new GlobalErrorProcessor();
        }
    }
}
