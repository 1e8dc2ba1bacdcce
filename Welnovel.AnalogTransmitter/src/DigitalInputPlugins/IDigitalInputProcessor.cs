/*
 * Processor contract: initialised with a channel, given each input value, keeps string settings
 * with a change event and exposes a UserControl presenter.
 */
using System;
using System.Windows.Controls;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins
{
    public interface IDigitalInputProcessor
    {
		void Init(DigitalDeviceChannel channel);
		void SetInputValue(bool value, DigitalDeviceChannel channel);
		string Settings { get; set; }
		event Action<IDigitalInputProcessor> SettingsChanged;
		UserControl Presenter { get; }
    }
}
