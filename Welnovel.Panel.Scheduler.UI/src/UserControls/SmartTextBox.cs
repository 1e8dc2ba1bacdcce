/*
 * Text box that blocks typed input matching RegExPattern. OnPreviewTextInput marks the input
 * handled when the typed text matches, so it never reaches the box.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class SmartTextBox : TextBox
    {
        public static readonly DependencyProperty RegExPatternProperty = DependencyProperty.Register("RegExPattern", 
            typeof(string), typeof(SmartTextBox), new PropertyMetadata(default(string)));

        public string RegExPattern
        {
            get { return (string) GetValue(RegExPatternProperty); }
            set { SetValue(RegExPatternProperty, value); }
        }

        #region Private methods

        /// <summary>
        /// A new Regex is built on each keystroke, so RegExPattern must be set before typing, since
        /// new Regex(null) throws ArgumentNullException.
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            var regex = new Regex(RegExPattern);
            // Text is allowed only when no match occurs; e.g. with pattern "[^0-9]", typing "a" is
            // blocked and "5" passes.
            return !regex.IsMatch(text);
        }

        #endregion

        #region Protected methods

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            e.Handled = !IsTextAllowed(e.Text);
        }

        #endregion
    }
}
