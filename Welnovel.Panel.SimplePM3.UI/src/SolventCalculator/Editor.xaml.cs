/*
 * Opens a calculator dialog for a parameter and, after OK, computes parameter values from the
 * calculator settings. EditorPlugin loads the settings saved on the instrument and fills in
 * atmospheric pressure from the instrument's measured reading. It then hands the settings and a
 * close callback to the Editor control. StoreParam runs Calculation.CalcParams only when the
 * dialog ended with OK, but saves the settings back to the instrument either way.
 * PressureConverter and RoundConverter show a pressure in the chosen unit, with a number of
 * decimals that depends on the unit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.SolventCalculator;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.SolventCalculator
{
    public class EditorPlugin : ICloseableExtEdit
    {
        private const string Id = "P_SampleVolume";
        private const string SettingsKey = "SolventStrippingSettings";
        string IPluginMetadata.Id => Id;


        public object GetEditor(Param contextParam, string version)
        {
            var instrument = contextParam.Owner;
            // Settings persist as a serialized string under SettingsKey. When deserialization
            // yields null, a default instance is used.
            var settings = Serializer.DeserializeFromString<SolventCalculatorSettings>(instrument.Settings[SettingsKey]) ?? new SolventCalculatorSettings();
            {
                // Both "EP" and "PressUnits" of device "C" number 1 must exist; otherwise the
                // stored AtmospherePressure is kept.
                var ep = instrument.Params["C", 1, "EP"];
                var pu = instrument.Params["C", 1, "PressUnits"];
                if (ep != null && pu != null)
                {
                    // A PressUnits assignment of 0 takes the measured value as is. Any other
                    // assignment passes the value through PressureUnitsConverter with Pa and mBar.
                    bool kpa = ParamValueHelper.GetValue<int>(pu, param => param.Assigned) == 0;
                    var epv = ParamValueHelper.GetValue<double>(ep, param => param.Measured);
                    settings.AtmospherePressure = kpa ? epv : PressureUnitsConverter.Convert(epv, PressureUnits.Pa, PressureUnits.mBar);
                }
            }
            // CloseAction is copied from the plugin at this point, so the host must set it before
            // calling GetEditor.
            return new Editor { DataContext = contextParam, Settings = settings, CloseAction = CloseAction };
        }

        public void StoreParam(object editor, Param param)
        {
            var ed = editor as Editor;
            if (ed == null) return;
            if (ed.Result)
            {
                Calculation.CalcParams(param, ed.Settings);
            }
            // Settings are saved even after Cancel, so edits made in the dialog persist to the
            // next opening.
            param.Owner.Settings[SettingsKey] = Serializer.SerializeToStrig(ed.Settings);
        }

        public string GetVisualValue(Param param)
        {
            return Resources.Editor_VentingCalculator;
        }

        public Action CloseAction { get; set; }
    }

    internal class PressureConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the stored pressure and values[1] the selected unit. ConvertBack swaps the
        /// two unit arguments, so the pair round-trips between the stored unit and the displayed
        /// one.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var value = (double)values[0];
            var fromUnits = (PressureUnits)values[1];
            return PressureUnitsConverter.Convert(value, PressureUnits.mBar, fromUnits);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (double)value;
            var cb = parameter as EnumComboBox;
            if (cb == null) return null;
            var toUnits = (PressureUnits)cb.SelectedValue;
            // Binding.DoNothing leaves the unit source untouched, so typing a value never changes
            // the selected unit. A parameter that is not an EnumComboBox returns null.
            return new object[] { PressureUnitsConverter.Convert(val, toUnits, PressureUnits.mBar), Binding.DoNothing };
        }
    }

    internal class RoundConverter : IValueConverter
    {
        /// <summary>
        /// Maps the selected unit to a fixed-point format string: two decimals for mBar, three for
        /// Pa and four for KPa. Any other unit throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((PressureUnits)value)
            {
                case PressureUnits.mBar:
                    return "F2";
                case PressureUnits.Pa:
                    return "F3";
                case PressureUnits.KPa:
                    return "F4";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Interaction logic for Editor.xaml
    /// </summary>
    public partial class Editor : UserControl
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(SolventCalculatorSettings), typeof(Editor));

        public SolventCalculatorSettings Settings
        {
            get { return (SolventCalculatorSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        /// <summary>
        /// OkClick and CancelClick invoke it directly, so it must be set before either button is
        /// used.
        /// </summary>
        internal Action CloseAction { private get; set; }
        /// <summary>
        /// Read by StoreParam; it is true only after OK.
        /// </summary>
        public bool Result { get; private set; }

        public Editor()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Result = true;
            CloseAction();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Result = false;
            CloseAction();
        }
    }
}
