/*
 * Edits a ModBusChromatogramPropertyParam by letting the user pick one property from the
 * chromatogram's wrapper tree. When the inner DataPanel loads, it receives the wrapper from the
 * parameter in DataContext. A pick in that panel stores the property's path on the parameter,
 * closes the PopSelect popup and sets the parameter's value type from the runtime type of the
 * property's current value. The IModBusParamControl members return fresh editors and
 * identity-mapped value controls.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ProprtyParamControl.xaml
    /// </summary>
    public partial class ProprtyParamControl : UserControl, IModBusParamControl
    {
        #region Constructors

        public ProprtyParamControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Implementation of IModBusParamControl

        public System.Type ParamType
        {
            get { return typeof(ModBusChromatogramPropertyParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new ProprtyParamControl();
        }

        public FrameworkElement GetValaueControl()
        {
            return new ValueControl(o => o);
        }


        #endregion


        private void DataPanelLoaded(object sender, RoutedEventArgs e)
        {
            var dp = sender as DataPanel;
            if (dp == null)
            {
                return;
            }

            var cParam = DataContext as ModBusChromatogramPropertyParam;
            if (cParam == null)
            {
                return;
            }

            // This is a plain assignment, not a binding, so the panel gets the wrapper the
            // parameter holds at load time.
            dp.ChromatogramWrapper = cParam.ChromatogramWrapper;
        }

        private void SelectionChanged(DataPanel dataPanel, PropertyWrapper propertyWrapper)
        {
            var param = DataContext as ModBusChromatogramPropertyParam;
            if (param == null)
            {
                return;
            }

            // The path is stored even when Value is null; only the type detection below is skipped
            // then.
            param.ValuePath = propertyWrapper.Path;

            PopSelect.IsOpen = false;

            if (propertyWrapper.Value == null) return;

            // Types are compared exactly, so a value of 3.5 gives double and sets Double. Any type
            // other than the five below, such as long or float, leaves ValueType as it was.
            var propertyType = propertyWrapper.Value.GetType();

            if (propertyType == typeof(double))
            {
                param.ValueType = AnalyticParamValueType.Double;
            }

            if (propertyType == typeof(int))
            {
                param.ValueType = AnalyticParamValueType.Int;
            }

            if (propertyType == typeof(bool))
            {
                param.ValueType = AnalyticParamValueType.Bool;
            }

            if (propertyType == typeof(string))
            {
                param.ValueType = AnalyticParamValueType.String;
            }

            if (propertyType == typeof(System.DateTime))
            {
                param.ValueType = AnalyticParamValueType.Double;
            }
        }
    }
}
