/*
 * Code-behind for the AS2M24 device's WPF tabs, plus the converters their views use.
 * AS24Calibration reads its device from the DataContext's PeripheralDevice value each time the
 * DataContext changes, and its button sends the chosen CalibrateParam to that device's
 * AS24Connection. AS24Config and AS24HardConfig expose HardConfig and Config as dependency
 * properties, so bindings set from outside can feed their XAML. Each converter is a single lazily
 * created instance. Two of them turn a value or hardware config into Visible or Collapsed, and any
 * non-null parameter inverts the result; the third formats a hardware config as a syringe
 * description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.AS2M24.UI
{
    /// <summary>
    /// Логика взаимодействия для AS24Calibration.xaml
    /// </summary>
    public partial class AS24Calibration : UserControl, ITabControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as MethodsSyringeADelta, and is changed through the CalibrateParam property so
        /// that bound views are notified.
        /// </summary>
        private CalibrateParam _calibrateParam = CalibrateParam.MethodsSyringeADelta;

        public AS24Calibration()
        {
            InitializeComponent();
            // Device is not set here but only when the DataContext changes, so it stays null until
            // a context is assigned, and the button does nothing until then.
            DataContextChanged += AS24Calibration_DataContextChanged;
        }

        public AS24Device Device { get; private set; }

        public CalibrateParam CalibrateParam
        {
            get { return _calibrateParam; }
            // Raises PropertyChanged on every set, even when the value does not change.
            set { _calibrateParam = value; OnPropertyChanged("CalibrateParam"); }
        }

        private void AS24Calibration_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as cast leaves Device null when the PeripheralDevice value is missing or of
            // another type, and Button_Click treats that as having no device.
            Device = Welnovel.Analytic31.CommonClasses.Common.GetValue(DataContext, "PeripheralDevice") as AS24Device;
        }

        #region Implementation of ITabControl

        public string TabName
        {
            get { return Properties.Resources.AS24Calibration_TabName_Калибровка; }
        }

        public VisibilityType VisibilityType { get { return VisibilityType.Always; } }
        /// <summary>
        /// This tab contributes no extra commands.
        /// </summary>
        public IEnumerable<IPluginCommand> Commands { get { return null; } }
        public bool IsChecked { get; set; }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reads the property once, so the null check and the call use the same reference.
            var device = Device;
            if (device == null)
                return;
            device.AS24Connection.Calibrate(CalibrateParam);
        }
    }

    public partial class AS24Config : ITabControl
    {
        /// <summary>
        /// TabName has its own dependency property here, and the new property below hides the base
        /// class member of the same name.
        /// </summary>
        public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register("TabName", typeof(string), typeof(AS24Config), new PropertyMetadata(null));
        
        public static readonly DependencyProperty HardConfigProperty = DependencyProperty.Register("HardConfig", typeof(AS24ConfigCadr), typeof(AS24Config), new PropertyMetadata(null));

        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(AS2M24.AS24Config), typeof(AS24Config), new PropertyMetadata(null));

        public AS24Config()
        {
            InitializeComponent();
        }

        public AS24ConfigCadr HardConfig
        {
            get { return (AS24ConfigCadr)GetValue(HardConfigProperty); }
            set { SetValue(HardConfigProperty, value); }
        }

        public AS2M24.AS24Config Config
        {
            get { return (AS2M24.AS24Config)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        #region ITabControl

        public new string TabName
        {
            get { return (string)GetValue(TabNameProperty); }
            set { SetValue(TabNameProperty, value); }
        }

        public VisibilityType VisibilityType { get { return VisibilityType.Always; } }
        public IEnumerable<IPluginCommand> Commands
        {
            // Forwards the commands of the nested classicConfig control rather than defining its
            // own.
            get { return classicConfig.Commands; }
        }

        public bool IsChecked { get; set; }
        #endregion
    }

    public class ObjToVisibility : ValueConverter
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static ObjToVisibility _instance;

        public static ObjToVisibility Instance
        {
            get { return _instance ?? (_instance = new ObjToVisibility()); }
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the presence of the parameter is checked, not its value. A null value with no
            // parameter gives Collapsed, while a null value with any parameter, even "False",
            // gives Visible.
            var visible = value != null;
            if (parameter != null)
                visible = !visible;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class HardConfigToVisibility : IValueConverter
    {
        private static HardConfigToVisibility _instance;

        public static HardConfigToVisibility Instance
        {
            get { return _instance ?? (_instance = new HardConfigToVisibility()); }
        }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var config = value as AS24ConfigCadr;
            // A null value, or one that is not an AS24ConfigCadr, is Collapsed whatever the
            // parameter, so the inversion never applies to it.
            if (config == null)
                return Visibility.Collapsed;
            // A nonzero SyringeType counts as visible. For example, SyringeType 0 with a non-null
            // parameter gives Visible.
            var visible = config.SyringeType != 0;
            if (parameter != null)
                visible = !visible;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: changes on the target side are never written back.
            return Binding.DoNothing;
        }

        #endregion
    }

    /// <summary>
    /// Логика взаимодействия для AS24HardConfig.xaml
    /// </summary>
    public partial class AS24HardConfig
    {
        /// <summary>
        /// Mirrors AS24Config's HardConfig and Config dependency properties, registered with this
        /// class as their owner.
        /// </summary>
        public static readonly DependencyProperty HardConfigProperty = DependencyProperty.Register("HardConfig", typeof(AS24ConfigCadr), typeof(AS24HardConfig), new PropertyMetadata(null));

        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(AS2M24.AS24Config), typeof(AS24HardConfig), new PropertyMetadata(null));
       
        public AS24HardConfig()
        {
            InitializeComponent();
        }

        public AS24ConfigCadr HardConfig
        {
            get { return (AS24ConfigCadr)GetValue(HardConfigProperty); }
            set { SetValue(HardConfigProperty, value); }
        }

        public AS2M24.AS24Config Config
        {
            get { return (AS2M24.AS24Config)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
    }

    public class ConfigToSyringeConverter : IValueConverter
    {
        private static ConfigToSyringeConverter _instance;

        public static ConfigToSyringeConverter Instance
        {
            get { return _instance ?? (_instance = new ConfigToSyringeConverter()); }
        }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cfg = value as AS24ConfigCadr;
            // A null or mistyped value gives an empty string, not null.
            if (cfg == null)
                return "";
            // The format resource gets syringe type, volume, needle length and scale length as
            // arguments 0 to 3.
            var builder = new StringBuilder(String.Format(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert_, cfg.SyringeType, cfg.SyringeVolume, cfg.NeedleLength, cfg.SyringeScaleLength));

            // Each flag adds its own text, wash-up first and then air syringe, so both can appear
            // together before the closing parenthesis.
            if (cfg.IsWashUp)
                builder.Append(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert___промывка_сверху);
            
            if (cfg.IsAirSyringe)
                builder.Append(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert___газовый);
            
            builder.Append(@")");
            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}
