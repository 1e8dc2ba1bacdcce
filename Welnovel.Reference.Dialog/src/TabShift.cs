/*
 * Provides an attached Index property that sets a TextBox's tab order and moves focus forward on
 * Return. Setting Index hooks the KeyUp handler and copies the value into TabIndex. On Return, the
 * handler searches the text box's parent panel for the Control whose TabIndex is one higher,
 * focuses it and selects all its text if it is a TextBox.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Reference.Dialog {
    internal class TabShift : DependencyObject {
        /// <summary>
        /// The default is 0, and setting Index to 0 raises no change, so such a text box gets no
        /// handler.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =

            DependencyProperty.RegisterAttached(
                "Index", typeof (int), typeof (TextBox),
                new FrameworkPropertyMetadata(0, IndexChanged));

        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Any target that is not a TextBox makes this cast throw.
            var textBox = (TextBox) d;
            // Removing before adding keeps exactly one handler when Index changes several times.
            textBox.KeyUp -= TextBoxKeyUp;
            textBox.KeyUp += TextBoxKeyUp;
            textBox.TabIndex = (int) e.NewValue;
        }

        private static void TextBoxKeyUp(object sender, KeyEventArgs e) {
            if (e.Key != Key.Return) return;

            var textBox = (TextBox) sender;
            // Only the direct parent is searched; if it is not a Panel, nothing happens.
            var stackPanel = textBox.Parent as Panel;

            if (stackPanel == null) return;

            // For example, a text box with TabIndex 2 moves focus to the sibling with TabIndex 3;
            // if there is no such sibling, focus stays put.
            var nextControl =
                stackPanel.Children
                    .Cast<FrameworkElement>()
                    .Where(child => child is Control)
                    .Where(child => child is Control)
                    .FirstOrDefault(child => ((Control) child).TabIndex == textBox.TabIndex + 1);

            if (nextControl == null) return;

            nextControl.Focus();

            var targetTextBox = nextControl as TextBox;
            if (targetTextBox != null) {
                targetTextBox.SelectAll();
            }
        }

        public static void SetIndex(UIElement element, int value) {
            element.SetValue(IndexProperty, value);
        }

        public static int GetIndex(UIElement element) {
            return ((int) element.GetValue(IndexProperty));
        }
    }
}
