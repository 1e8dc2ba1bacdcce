/*
 * Shows a ModBusInstrumentConnectionStatusParam as text. There is nothing to edit in the settings
 * view, and the raw register value is rendered as an InstrumentConnectionStatus name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    public class ConnectionStatusControl : IModBusParamControl
    {
        public Type ParamType
        {
            get { return typeof(ModBusInstrumentConnectionStatusParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new TextBlock();
        }

        public FrameworkElement GetValaueControl()
        {
            return new ValueControl(ValueConverter);
        }

        /// <summary>
        /// There is no Enum.IsDefined check here, so a number with no named member comes out of
        /// ToString as its digits. The argument must be a boxed ushort or null.
        /// </summary>
        private object ValueConverter(object arg)
        {
            if (arg == null)
                return null;

            var modbusValue = (ushort)arg;
            return ((InstrumentConnectionStatus)modbusValue).ToString();
        }
    }
}
