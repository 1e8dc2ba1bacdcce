/*
 * PassportBase hides the inherited VerticalScrollBarVisibility with its own dependency property,
 * registered on PassportBase with a default of Auto.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    using System.Windows.Controls;
    using System.Windows;

    public partial class PassportBase
    {
        /// <summary>
        /// Declared with "new", so code that sees the control through a base type reads the
        /// inherited property, not this one.
        /// </summary>
        public new static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(PassportBase),
                                        new PropertyMetadata(ScrollBarVisibility.Auto));

        public PassportBase()
        {
            this.InitializeComponent();
        }

        public new ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }
    }
}
