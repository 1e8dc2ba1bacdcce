using System.Windows;
using System.Windows.Controls;
#if METRO
using Windows.UI.Xaml.Media;
#else
using System.Windows.Media;
#endif
using Brush = System.Windows.Media.Brush;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for ToolRadioButton.xaml
    /// </summary>
    public partial class ToolRadioButton
    {
        public ToolRadioButton()
        {
            InitializeComponent();
        }

        #region EnabledIconProperty

        public static readonly DependencyProperty EnabledIconProperty = DependencyProperty.Register("EnabledIcon", typeof(Brush), typeof(ToolRadioButton), new PropertyMetadata(Brushes.Green));

        public Brush EnabledIcon
        {
            get => (Brush)GetValue(EnabledIconProperty);
            set => SetValue(EnabledIconProperty, value);
        }

        #endregion EnabledIconProperty

        #region DisabledIconProperty

        public static readonly DependencyProperty DisabledIconProperty = DependencyProperty.Register("DisabledIcon", typeof(Brush), typeof(ToolRadioButton), new PropertyMetadata(Brushes.Red));

        public Brush IsCheckedIcon
        {
            get => (Brush)GetValue(DisabledIconProperty);
            set => SetValue(DisabledIconProperty, value);
        }

        #endregion DisabledIconProperty

        #region IsCheckedProperty

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToolRadioButton), new PropertyMetadata(false));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        #endregion IsCheckedProperty

        #region GroupNameProperty

        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(ToolRadioButton), new PropertyMetadata(null));

        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        #endregion GroupNameProperty
    }
}
