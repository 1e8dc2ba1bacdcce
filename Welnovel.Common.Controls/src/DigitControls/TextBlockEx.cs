/*
 * A content control that shows Text cut from the left so that it fits the available width. When
 * text is removed, ".." is put in front. The displayed string is recomputed whenever Text changes,
 * the control is loaded, or its ActualWidth changes. MeasureOverride reports the size of the
 * string that fits the offered constraint.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Controls.Common.DigitControls
{
    [Localizable(false)]
    public class TextBlockEx : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(TextBlockEx),
        new PropertyMetadata(null, TextChanged));

        private readonly TextBlock _txtBlock;
        private const string Twopoints = "..";

        public TextBlockEx()
        {
            _txtBlock = new TextBlock();
            Content = _txtBlock;
            DependencyPropertyDescriptor descr = DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(TextBlock));
            // Removing before adding keeps a single handler. The constructor already subscribed,
            // and Loaded can fire more than once.
            Loaded += (s, e) => { descr.RemoveValueChanged(this, Changed); descr.AddValueChanged(this, Changed); Changed(this, EventArgs.Empty); };
            Unloaded += (s, e) => descr.RemoveValueChanged(this, Changed);
            descr.AddValueChanged(this, Changed);                                                                                                        
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tbEx = (TextBlockEx)d;
            // The measure is invalidated and layout is forced first, so that ActualWidth is
            // current before the text is recomputed.
            tbEx.InvalidateMeasure();
            tbEx.UpdateLayout();
            tbEx.Changed(d, null);
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); } 
        }

        private void Changed(object sender, EventArgs e)
        {
            _txtBlock.Text = GetSubText(ActualWidth);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // With an infinite constraint width the full Text fits, so the desired size is that of
            // the whole text.
            return GetStringSize(GetSubText(constraint.Width));
        }

        /// <summary>
        /// Drops one leading character at a time until ".." plus the rest fits. Example: "abcdef"
        /// where only about five characters fit gives "..bcdef", then "..cdef", then "..def". If no
        /// suffix fits, the result is just "..". Null or empty Text gives an empty string.
        /// </summary>
        private string GetSubText(double width)
        {
            string origin = Text;
            if (string.IsNullOrEmpty(origin))
            {
                return string.Empty;
            }
            string str = origin;
            bool isEnough;
            bool addEllipsesStr = false;
            do
            {
                isEnough = GetStringSize((str!=origin )?string.Format("{1}{0}", str, Twopoints):origin).Width <= width;
                if (isEnough == false)
                {
                    addEllipsesStr = true;
                    str = str.Substring(1, str.Length - 1);
                    if (str.Length == 0)
                    {
                        return Twopoints;
                    }
                }
            } while (isEnough==false);
            if (addEllipsesStr)
                return string.Format("{1}{0}", str, Twopoints);
            return origin;
        }

        private Size GetStringSize(string candidate)
        {
            var ft = new FormattedText(candidate, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black,
              new NumberSubstitution(), TextFormattingMode.Display);
            // The 5 units added to the width act as padding, so a string fits only if its measured
            // width is at least 5 below the limit.
            return new Size(ft.Width+5, ft.Height);
        }
    }
}
