using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#if METRO
using Windows.UI;
using Windows.UI.Xaml.Media;
#else
using System.Windows.Media;
#endif
using Brush = System.Windows.Media.Brush;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for ToolButton.xaml
    /// </summary>
    public partial class ToolButton
    {
        public ToolButton()
        {
            InitializeComponent();
        }

        #region ButtonSizeProperty

        public static readonly DependencyProperty ButtonSizeProperty = DependencyProperty.Register("ButtonSize", typeof(double), typeof(ToolButton),
            new PropertyMetadata(GlobalConstsManager.Instance.Consts.ToolBarButtonSize));

        public double ButtonSize
        {
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }

        #endregion ButtonSizeProperty

        #region DisabledBackgroundProperty

        public static readonly DependencyProperty DisabledBackgroundProperty = DependencyProperty.Register("DisabledBackground", typeof(Brush), typeof(ToolButton),
            new PropertyMetadata(new SolidColorBrush(Colors.AliceBlue)));

        public Brush DisabledBackground
        {
            get => (Brush)GetValue(DisabledBackgroundProperty);
            set => SetValue(DisabledBackgroundProperty, value);
        }

        #endregion DisabledBackgroundProperty

        #region CommandProperty

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ToolButton),
            new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        #endregion CommandProperty

        #region EnabledIconProperty

        public static readonly DependencyProperty EnabledIconProperty = DependencyProperty.Register("EnabledIcon", typeof(Brush), typeof(ToolButton),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public Brush EnabledIcon
        {
            get => (Brush)GetValue(EnabledIconProperty);
            set => SetValue(EnabledIconProperty, value);
        }

        #endregion EnabledIconProperty

        #region CommandParameterProperty

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ToolButton),
            new PropertyMetadata(null));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        #endregion CommandParameterProperty

        #region DisabledIconProperty

        public static readonly DependencyProperty DisabledIconProperty = DependencyProperty.Register("DisabledIcon", typeof(Brush), typeof(ToolButton),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public Brush DisabledIcon
        {
            get => (Brush)GetValue(DisabledIconProperty);
            set => SetValue(DisabledIconProperty, value);
        }

        #endregion DisabledIconProperty

        #region TextVisibilityProperty

        public static readonly DependencyProperty TextVisibilityProperty = DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(ToolButton),
            new PropertyMetadata(Visibility.Collapsed));

        public Visibility TextVisibility
        {
            get => (Visibility)GetValue(TextVisibilityProperty);
            set => SetValue(TextVisibilityProperty, value);
        }

        #endregion TextVisibilityProperty

        #region Click

        public event RoutedEventHandler Click
        {
            add => Button.Click += value;
            remove => Button.Click -= value;
        }

        #endregion Click
    }

    #region NullToUnsetConverter

    internal class NullToUnsetConverter : ConverterBase<NullToUnsetConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value ?? DependencyProperty.UnsetValue;
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    #endregion NullToUnsetConverter
}
