/*
 * Code-behind for the calculator window: it runs the language setup before the XAML loads and adds
 * the entry assembly's version to the title. Its two handlers help with typing: the keypad decimal
 * key enters the current culture's separator, and a focused text box selects all its text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2
{
    public partial class GasCalculatorView : Window
    {
        public GasCalculatorView()
        {
            Welnovel.Analytic31.CommonClasses.Language.SetupRegLanguage();

            InitializeComponent();
            Title += @" – " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows the keypad decimal key and raises text input carrying the culture's
            // separator instead; e.g. with "," as separator the key types ",", so the number
            // parses in that culture.
            if (e.Key == Key.Decimal)
            {
                e.Handled = true;
                string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (decimalSeparator.Length > 0)
                {
                    IInputElement element = Keyboard.FocusedElement;
                    InputManager @in = InputManager.Current;
                    element.RaiseEvent(new TextCompositionEventArgs(@in.PrimaryKeyboardDevice, new TextComposition(@in, element, decimalSeparator)) { RoutedEvent = TextCompositionManager.TextInputEvent });
                }
            }
        }

        private void TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Senders other than TextBox are ignored; selecting all lets a new entry replace the
            // old value.
            if (textBox == null)
                return;
            textBox.Focus();
            textBox.SelectionStart = 0;
            textBox.SelectionLength = textBox.Text.Length;
        }
    }
}
