/*
 * Pairs GlobalErrorParam with its own settings and value controls. Each call to either getter
 * builds a fresh instance, so the two views share no state.
 */
using System;
using System.Windows;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    public class GlobalErrorControl : IModBusParamControl
    {
        public Type ParamType
        {
            get { return typeof(GlobalErrorParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new GlobalErrorSettingsControl();
        }

        public FrameworkElement GetValaueControl()
        {
            return new GlobalErrorvalueControl();
        }
    }
}
