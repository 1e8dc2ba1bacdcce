/*
 * Supplies the UI for an ApplicationCommandParam. It offers an empty TextBlock as the settings
 * view and a ValueControl whose converter turns the raw register number into display text.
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
    public class ApplicationCommandDeviceControl : IModBusParamControl
    {
        public Type ParamType
        {
            get { return typeof(ApplicationCommandParam); }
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
        /// Expects a boxed ushort, since unboxing any other boxed type throws, and passes null
        /// through. Codes the enum does not define show as digits, so 999 gives "999". Defined
        /// codes go through the enum's TypeDescriptor converter.
        /// </summary>
        private object ValueConverter(object arg)
        {
            if (arg == null)
                return null;

            var uiValue = (ushort)arg;
            var modBusValue = (ApplicationCommand)uiValue;
            if (!Enum.IsDefined(typeof(ApplicationCommand), modBusValue))
                return uiValue.ToString();

            return TypeDescriptor.GetConverter(typeof(ApplicationCommand)).ConvertToString(modBusValue);
        }
    }
}
