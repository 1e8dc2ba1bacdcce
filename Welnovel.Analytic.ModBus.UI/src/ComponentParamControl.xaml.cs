/*
 * Adapts ModBusChromatogramComponentParam to the IModBusParamControl contract. ParamType names
 * that parameter type, GetSettingsControl returns a fresh instance of this control as the editor,
 * and GetValaueControl returns a ValueControl that shows the value as is.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ComponentParamControl.xaml
    /// </summary>
    public partial class ComponentParamControl : UserControl, IModBusParamControl
    {
        #region Constructors

        public ComponentParamControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Implementation of IModBusParamControl

        public System.Type ParamType
        {
            get { return typeof(ModBusChromatogramComponentParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new ComponentParamControl
            {
            };
        }

        public FrameworkElement GetValaueControl()
        {
            // The o => o function passes each value to ValueControl unchanged, with no conversion.
            return new ValueControl(o=>o);
        }


        #endregion
    }
}
