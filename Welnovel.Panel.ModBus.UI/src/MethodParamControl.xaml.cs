/*
 * Serves both as the XAML settings view for a ModBusMethodParam and as the factory that hands out
 * that view and its value control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MethodParamControl.xaml
    /// </summary>
    public partial class MethodParamControl : UserControl, IModBusParamControl
    {
        public MethodParamControl()
        {
            InitializeComponent();
        }

        public Type ParamType
        {
            get { return typeof(ModBusMethodParam); }
        }

        /// <summary>
        /// Returns a new instance rather than this one, so each caller gets its own element, which
        /// can have its own visual parent.
        /// </summary>
        public FrameworkElement GetSettingsControl()
        {
            return new MethodParamControl();
        }

        public FrameworkElement GetValaueControl()
        {
            return new MethodParamValueControl();
        }
    }
}
