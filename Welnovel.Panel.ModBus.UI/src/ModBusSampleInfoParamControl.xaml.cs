/*
 * Acts as the XAML settings view for a ModBusSampleInfoParam and as the factory that creates it,
 * with each call making a new instance.
 */
using System;
using System.Windows;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ModBusSampleInfoParamControl.xaml
    /// </summary>
    public partial class ModBusSampleInfoParamControl : IModBusParamControl
    {
        public ModBusSampleInfoParamControl()
        {
            InitializeComponent();
        }

        public Type ParamType
        {
            get { return typeof(ModBusSampleInfoParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new ModBusSampleInfoParamControl();
        }

        public FrameworkElement GetValaueControl()
        {
            // This identity converter hands the value to the ValueControl exactly as it was
            // received, with no formatting or type check.
            return new ValueControl(o => o);
        }
    }
}
