/*
 * Provides the settings and value views for a ModBusPanelParam. The class is itself the XAML
 * settings view, and the value view shows the first entry of the parameter's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ModBusPanelParamControl.xaml
    /// </summary>
    public partial class ModBusPanelParamControl : IModBusParamControl
    {
        public ModBusPanelParamControl()
        {
            InitializeComponent();
        }

        public Type ParamType
        {
            get { return typeof(ModBusPanelParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new ModBusPanelParamControl();
        }

        public FrameworkElement GetValaueControl()
        {
            return new ValueControl(ValueConverter);
        }

        /// <summary>
        /// Only an IList&lt;object&gt; is read, so anything else, including null, shows "Error". An
        /// empty list shows an empty string. For a list of "A" and "B", the display is "A".
        /// </summary>
        private object ValueConverter(object arg)
        {
            var list = arg as IList<object>;
            if( list == null )
                 return "Error";

            if (list.Count == 0)
                return "";

            return list.First();
        }
    }
}
