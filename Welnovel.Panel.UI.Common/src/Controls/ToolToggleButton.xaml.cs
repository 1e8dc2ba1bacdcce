using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;
#if METRO
using Windows.UI.Xaml.Media;
#else
using System.Windows.Media;
#endif
using Brush = System.Windows.Media.Brush;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for ToolToggleButton.xaml
    /// </summary>
    public partial class ToolToggleButton
    {
        public ToolToggleButton()
        {
            InitializeComponent();
        }

        #region ButtonSizeProperty

        public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register("ButtonSize", typeof(double), typeof(ToolToggleButton), new PropertyMetadata(GlobalConstsManager.Instance.Consts.ToolBarButtonSize));

        public double ButtonSize
        {
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }

        #endregion ButtonSizeProperty

        #region EnabledIconProperty

        public static readonly DependencyProperty EnabledIconProperty = DependencyProperty.Register("EnabledIcon", typeof(Brush), typeof(ToolToggleButton), new PropertyMetadata(Brushes.Green));

        public Brush EnabledIcon
        {
            get => (Brush)GetValue(EnabledIconProperty);
            set => SetValue(EnabledIconProperty, value);
        }

        #endregion EnabledIconProperty

        #region DisabledIconProperty

        public static readonly DependencyProperty IsCheckedIconProperty = DependencyProperty.Register("IsCheckedIcon", typeof(Brush), typeof(ToolToggleButton), new PropertyMetadata(Brushes.Red));

        public Brush IsCheckedIcon
        {
            get => (Brush)GetValue(IsCheckedIconProperty);
            set => SetValue(IsCheckedIconProperty, value);
        }

        #endregion DisabledIconProperty

        #region IsCheckedProperty

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToolToggleButton), new PropertyMetadata(false));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        #endregion IsCheckedProperty

        #region IsLockedProperty

        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(ToolToggleButton), new FrameworkPropertyMetadata(false, LockedChanged));

        private static void LockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ToolToggleButton control))
                return;

            if (e.NewValue is bool value && value)
            {
                Binding bind = new Binding("IsChecked") {RelativeSource = RelativeSource.Self, Converter = new InverseConverter()};
                control.Button.SetBinding(IsHitTestVisibleProperty, bind);
            }
            else
                BindingOperations.ClearBinding(control.Button, IsHitTestVisibleProperty);
        }

        public bool IsLocked
        {
            get => (bool)GetValue(IsLockedProperty);
            set => SetValue(IsLockedProperty, value);
        }

        #endregion IsLockedProperty
    }

    #region InverseConverter

    internal class InverseConverter : ConverterBase<InverseConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && !(bool)value;
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && !(bool)value;
        }
    }

    #endregion InverseConverter
}
