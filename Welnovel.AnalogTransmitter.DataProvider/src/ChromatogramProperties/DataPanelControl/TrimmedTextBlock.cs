/*
 * TextBlock that shows TrimmedText cut from the front, with ".." in front, so that it fits the
 * parent's width. It reads its width from the parent, which it finds on Loaded, and it recomputes
 * the text on Loaded, on the parent's SizeChanged, and when TrimmedText changes. Changes to
 * TrimmedText before Loaded are ignored, because the container is still unknown; the Loaded
 * handler then covers them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.DataPanelControl
{
    public class TrimmedTextBlock : TextBlock
    {
        private const string Ellipsis = "..";
        public static readonly DependencyProperty TrimmedTextProperty = DependencyProperty.Register("TrimmedText",typeof(string),typeof(TrimmedTextBlock),new FrameworkPropertyMetadata(TrimmedTextChanged));
        
        private FrameworkElement _container;

        public TrimmedTextBlock()
        {
            this.Loaded += PathTrimmingTextBlock_Loaded;
        }

        private void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // The parent's ActualWidth is the measuring width, so having no logical parent is
            // treated as an error.
            if (this.Parent == null)
                throw new System.InvalidOperationException("TrimmedTextBlock must have a container such as a Grid.");

            _container = (FrameworkElement)this.Parent;
            _container.SizeChanged += container_SizeChanged;
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        private void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        public string TrimmedText
        {
            get { return (string) GetValue(TrimmedTextProperty); }
            set { SetValue(TrimmedTextProperty, value); }
        }

        private static void TrimmedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TrimmedTextBlock;
            // Before Loaded has set _container there is no width to measure against. Loaded
            // computes the text later.
            if (textBlock == null || textBlock._container == null) return;
            textBlock.Text = textBlock.GetTrimmedPath(textBlock._container.ActualWidth);
          
        }

        /// <summary>
        /// Pixels kept free at the right edge; they are taken from the available width before each
        /// comparison.
        /// </summary>
        public double RightOffset { get; set; }

        /// <summary>
        /// Measures ".." plus the remaining text with the first typeface of FontFamily, the current
        /// culture and the block's font size. It drops one leading character per pass until the
        /// result is narrower than width minus RightOffset. If the first pass fits, the full text
        /// is returned without "..". Example: at a width of 60, if "..abcdef" measures 70 and
        /// "..bcdef" measures 58, the result is "..bcdef".
        /// </summary>
        private string GetTrimmedPath(double width)
        {
            if (string.IsNullOrEmpty(TrimmedText)) return string.Empty;
            string path = TrimmedText;

            FormattedText fText;
            bool less;
            bool trimmed = false;
            do
            {
                // The {1}{0} order puts the ellipsis before the path, so the end of the text stays
                // visible.
                fText = new FormattedText(string.Format("{1}{0}", path, Ellipsis),
                 System.Threading.Thread.CurrentThread.CurrentCulture,
                 FlowDirection.RightToLeft,
                 FontFamily.GetTypefaces().First(),
                 FontSize,
                 Foreground);
                less = fText.Width < width - RightOffset;
                // In a do-while, continue jumps to the condition. Since less is true, the loop
                // ends here.
                if (less) continue;
                trimmed = true;
                path = path.Substring(1, path.Length - 1);
                // If every character has been removed, only ".." is shown, even when it does not
                // fit.
                if (path.Length == 0) return Ellipsis;
            } while (!less);
            return !trimmed ? TrimmedText : string.Format("{1}{0}", path, Ellipsis);
        }
    }
}
