/*
 * Shows TrimmedText cut from the front, with a leading .. so it fits the width of its parent minus
 * RightOffset. The parent is captured on Loaded. After that, the text is recomputed whenever the
 * parent's size or TrimmedText changes; changes made before Loaded are ignored and picked up when
 * Loaded runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    public class TrimmedTextBlock : TextBlock
    {
        #region Fields

        public static readonly DependencyProperty TrimmedTextProperty =
            DependencyProperty.Register("TrimmedText", typeof (string), typeof (TrimmedTextBlock),
                new FrameworkPropertyMetadata(TrimmedTextChanged));

        private const string Ellipsis = "..";
        private FrameworkElement _container;

        #endregion

        #region Constructors

        public TrimmedTextBlock()
        {
            Loaded += PathTrimmingTextBlock_Loaded;
        }

        #endregion

        #region Properties

        public string TrimmedText
        {
            get { return (string) GetValue(TrimmedTextProperty); }
            set { SetValue(TrimmedTextProperty, value); }
        }

        private static void TrimmedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = d as TrimmedTextBlock;
            if (t == null || t._container == null)
            {
                return;
            }

            t.Text = t.GetTrimmedPath(t._container.ActualWidth);
        }

        /// <summary>
        /// This is a plain property, so changing it has no effect until the next size or text
        /// change.
        /// </summary>
        public double RightOffset { get; set; }

        #endregion

        #region Methods

        private string GetTrimmedPath(double width)
        {
            if (string.IsNullOrEmpty(TrimmedText))
            {
                return string.Empty;
            }

            var result = TrimmedText;
            bool fits;
            bool trimmed = false;

            // Each pass removes one leading character until .. plus the rest measures strictly
            // under the available width. With width 100 and RightOffset 10, the text must measure
            // under 90. At width 0, as before layout, nothing fits and the result is just the
            // ellipsis.
            do
            {
                var text = new FormattedText(
                    string.Format("{1}{0}", result, Ellipsis), CultureInfo.CurrentCulture,
                    FlowDirection.RightToLeft, FontFamily.GetTypefaces().First(), this.FontSize, this.Foreground);

                fits = text.Width < width - RightOffset;
                if (!fits)
                {
                    trimmed = true;
                    result = result.Substring(1, result.Length - 1);

                    if (result.Length == 0)
                    {
                        return Ellipsis;
                    }
                }
            } while (!fits);

            if (trimmed)
            {
                return string.Format("{1}{0}", result, Ellipsis);
            }

            // Text that fits on the first pass is returned without the ellipsis, even though the
            // fit test included it.
            return TrimmedText;
        }

        private void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (Parent == null)
            {
                throw new InvalidOperationException("TrimmedTextBlock must have a container such as a Grid.");
            }

            // Only the direct logical parent supplies the width, not any ancestor further up.
            _container = (FrameworkElement)Parent;

            _container.SizeChanged += container_SizeChanged;
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        private void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Text = GetTrimmedPath(_container.ActualWidth);
        }

        #endregion
    }
}
