/*
 * A content control that shows its Text as bold, hand-cursor text inside a hyperlink. The
 * hyperlink holds a TextBlock through an InlineUIContainer. The TextBlock's Text is bound one-way
 * to this control's Text dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Controls.Common.DigitControls
{
    public class HyperlinkTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(HyperlinkTextBlock),
        new PropertyMetadata(null));

        private readonly TextBlock _txtBlock;
        private static Brush _defBrush;

        public HyperlinkTextBlock()
        {
            _txtBlock = new TextBlock
            {
                Cursor = Cursors.Hand,
                FontWeight = FontWeights.Bold               
            };
            // Every instance gets the same shared brush from DefBrush, so changing that brush
            // object would affect all of them.
            var hyperlink = new Hyperlink {Foreground = DefBrush};
            var inlineUiContainer = new InlineUIContainer(_txtBlock);
            hyperlink.Inlines.Add(inlineUiContainer);
            Content = hyperlink;
            // Source is this control, so the inner TextBlock follows Text without needing a
            // DataContext.
            var binding = new Binding("Text") { Source = this };
            BindingOperations.SetBinding(_txtBlock, TextBlock.TextProperty, binding);
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); } 
        }

        public static Brush DefBrush
        {
            // The brush is created lazily on first access as an opaque ARGB color, and then cached
            // in the static field.
            get { return _defBrush ?? (_defBrush = new SolidColorBrush(Color.FromArgb(255, 0, 102, 204))); }
        }
    }
}
