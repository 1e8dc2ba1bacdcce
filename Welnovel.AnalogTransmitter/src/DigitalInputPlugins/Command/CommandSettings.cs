/*
 * Holds the command a digital input triggers, None by default. Every assignment goes through
 * SetProperty with the CommandTypePropertyName constant.
 */
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.Command
{
	public class CommandSettings : NotifyPropertyChanged
	{
		public const string CommandTypePropertyName = "CommandType";
		private DigitalChannelCommandType _commandType = DigitalChannelCommandType.None;

		public DigitalChannelCommandType CommandType
		{
			get { return _commandType; }
			set { SetProperty(ref _commandType, value, CommandTypePropertyName); }
		}
	}
}
