/*
 * Text block that shows TrimmedText cut from the left behind a ".." prefix, so the end of a long
 * path stays visible within its parent's width minus RightOffset. The text is recomputed when the
 * block loads, when the parent resizes, and when TrimmedText changes after loading; each time the
 * result is written straight into Text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Helpers
{
    public class TrimmedTextBlock : TextBlock
    {
        private const string Ellipsis = "..";
        private FrameworkElement _container;

        public TrimmedTextBlock()
        {
            Loaded += PathTrimmingTextBlock_Loaded;
        }

        private void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // The parent's ActualWidth is the limit to fit, so a block without a parent throws on
            // load.
            if (Parent == null)
            {
                throw new InvalidOperationException("TrimmedTextBlock must have a container such as a Grid.");
            }

            _container = (FrameworkElement)Parent;
            // Unsubscribing first keeps Loaded, which can fire again when the block re-enters the
            // tree, from attaching a second handler.
            _container.SizeChanged -= container_SizeChanged;
            _container.SizeChanged += container_SizeChanged;
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        private void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        public string TrimmedText
        {
            get { return (string)GetValue(TrimmedTextProperty); }
            set { SetValue(TrimmedTextProperty, value); }
        }

        private static void TrimmedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trimmedTextBlock = d as TrimmedTextBlock;
            // Changes before Loaded are ignored because no container is known yet; Loaded computes
            // the text then.
            if (trimmedTextBlock == null || trimmedTextBlock._container == null)
                return;

            trimmedTextBlock.Text = trimmedTextBlock.GetTrimmedPath((trimmedTextBlock._container.ActualWidth));
        }
        public static readonly DependencyProperty TrimmedTextProperty =
            DependencyProperty.Register("TrimmedText", typeof(string), typeof(TrimmedTextBlock), new FrameworkPropertyMetadata(TrimmedTextChanged));
        // Using a DependencyProperty as the backing store for TrimmedText.  This enables animation, styling, binding, etc...

        public double RightOffset { get; set; }

        private string GetTrimmedPath(double width)
        {
            if (string.IsNullOrEmpty(TrimmedText))
            {
                return string.Empty;
            }

            var path = TrimmedText;
            bool isWidthCorrect;
            bool isTrimmed = false;

            do
            {
                // Every measurement includes the ellipsis, so even untrimmed text is shown only
                // when ".." plus the text fits.
                var ft = new FormattedText(string.Format("{1}{0}", path, Ellipsis), CultureInfo.CurrentCulture, FlowDirection.RightToLeft,
                    FontFamily.GetTypefaces().First(),
                    FontSize, Foreground);

                isWidthCorrect = ft.Width < width - RightOffset;

                if (!isWidthCorrect)
                {
                    isTrimmed = true;
                    // Drops one leading character per pass, e.g. "C:\data\a.txt" narrows from the
                    // front until "..\a.txt" fits; each pass builds a new FormattedText.
                    path = path.Substring(1, path.Length - 1);
                    if (path.Length == 0)
                    {
                        // When no character fits, only the ellipsis is returned.
                        return Ellipsis;
                    }
                }
            } while (!isWidthCorrect);

            if (isTrimmed)
            {
                return string.Format("{1}{0}", path, Ellipsis);
            }

            // Text that fit on the first pass is returned as given, without the ellipsis used in
            // measuring.
            return TrimmedText;
        }
    }
}
