/*
 * Code-behind for a user control that exposes a single string dependency property, Text, which
 * defaults to null and can be set or bound by callers. The control's visuals come from its XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Service {
    /// <summary>
    /// Interaction logic for TextWithScroll.xaml
    /// </summary>
    public partial class TextWithScroll : UserControl {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextWithScroll), new PropertyMetadata(null));

        public TextWithScroll() {
            InitializeComponent();
        }

        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
