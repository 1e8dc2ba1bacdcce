/*
 * A WPF control that displays one IHostedContent through a dependency property, and lets callers
 * show or hide it through IHostControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
    /// <summary>
    /// Interaction logic for HostControl.xaml
    /// </summary>
    public partial class HostControl : IHostControl
    {
        #region HostedContentProperty

        public static readonly DependencyProperty HostedContentProperty = DependencyProperty.Register("HostedContent", typeof(IHostedContent), typeof(HostControl), new PropertyMetadata(null));

        public IHostedContent HostedContent
        {
            get => (IHostedContent)GetValue(HostedContentProperty);
            set => SetValue(HostedContentProperty, value);
        }

        #endregion HostedContentProperty

        public HostControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation that forwards to the inherited UIElement.Visibility, so both
        /// views of the property stay the same.
        /// </summary>
        Visibility IHostControl.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }
    }
}
