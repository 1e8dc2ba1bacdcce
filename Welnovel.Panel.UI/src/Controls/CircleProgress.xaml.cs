/*
 * Code-behind for a circular progress control that exposes one bindable Caption string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Controls
{
    public partial class CircleProgress
    {

        /// <summary>
        /// Registered without metadata, so the default value is null until a caption is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof
                (string), typeof(CircleProgress));

        public string Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        public CircleProgress()
        {
            InitializeComponent();
        }
    }
}
