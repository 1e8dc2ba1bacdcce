/*
 * Code-behind for a titled progress user control: InitializeComponent loads its XAML, and the
 * three dependency properties give that markup a progress value, a title and the visibility of the
 * percent display to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Controls
{
    public partial class TiteledProgress : UserControl
    {
        public TiteledProgress()
        {
            InitializeComponent();
        }

        #region DependencyProperties

        /// <summary>
        /// The default is written as 0.0 because WPF rejects a default value whose type differs
        /// from the registered double.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(TiteledProgress), new PropertyMetadata(0.0)); 
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TiteledProgress), new PropertyMetadata(null)); 
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Defaults to Visible, so the percent display shows unless it is set otherwise.
        /// </summary>
        public static readonly DependencyProperty PercentsVisibilityProperty =
            DependencyProperty.Register("PercentsVisibility", typeof(Visibility), typeof(TiteledProgress), new PropertyMetadata(Visibility.Visible));
        public Visibility PercentsVisibility
        {
            get { return (Visibility)GetValue(PercentsVisibilityProperty); }
            set { SetValue(PercentsVisibilityProperty, value); }
        }

        #endregion
    }
}
