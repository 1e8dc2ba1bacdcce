/*
 * Registers the command action as a digital input plugin; each GetProcessor call returns a fresh
 * CommandProcessor with default settings.
 */
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.Command
{
    public class CommandPlugin : IDigitalInputPlugin
    {
        public IDigitalInputProcessor GetProcessor()
        {
            return new CommandProcessor();
        }

        public string Id { get; } = "CommandPlugin";

        public string Name { get; } = "Выполнить команду";
    }
}
