/*
 * Supplies the UI for a ChromatographCommandParam. The settings view is an empty TextBlock, and
 * the value view is a ValueControl that shows the register value as a ChromatographCommand name
 * when one exists.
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
    public class ChromatographCommandDeviceControl : IModBusParamControl
    {
        public Type ParamType
        {
            get { return typeof (ChromatographCommandParam); }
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
        /// Null stays null, and any other input must be a boxed ushort. A value with no matching
        /// enum member is shown as its decimal digits, so 500 becomes "500". A matching value is
        /// converted to text by the TypeDescriptor converter for ChromatographCommand.
        /// </summary>
        private object ValueConverter(object arg)
        {
            if (arg == null)
                return null;

            var uiValue = (ushort) arg;
            var modBusValue = (ChromatographCommand) uiValue;
            if (!Enum.IsDefined(typeof (ChromatographCommand), modBusValue))
                return uiValue.ToString();

            return TypeDescriptor.GetConverter(typeof (ChromatographCommand)).ConvertToString(modBusValue);
        }
    }
}
