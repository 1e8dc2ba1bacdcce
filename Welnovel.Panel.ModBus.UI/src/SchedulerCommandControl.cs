/*
 * Displays a SchedulerCommandParam. The settings view is an empty TextBlock, and a ValueControl
 * names the command held in the register's low byte.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    public class SchedulerCommandControl : IModBusParamControl
    {
        public Type ParamType
        {
            get { return typeof(SchedulerCommandParam); }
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
        /// Masks off the high byte before mapping, so 0x0102 becomes 2 and is named if
        /// SchedulerCommand defines 2. An undefined low byte shows as its decimal digits. The
        /// argument must be a boxed ushort or null.
        /// </summary>
        private object ValueConverter(object arg)
        {
            if (arg == null)
                return null;

            var uiValue = ((ushort) arg) & 0xFF;
            var modBusValue = (SchedulerCommand) uiValue;
            if (!Enum.IsDefined(typeof (SchedulerCommand), modBusValue))
                return uiValue.ToString();

            return TypeDescriptor.GetConverter(typeof (SchedulerCommand)).ConvertToString(modBusValue);
        }
    }
}
