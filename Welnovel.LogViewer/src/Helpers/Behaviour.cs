/*
 * Two attached properties that add input behaviour to elements from XAML. IsDigitOnly cancels any
 * text input that contains a non-digit. UpdateSourceByKeyUp pushes a TextBox's bound Text to its
 * source when a chosen key is released. Each property's change callback subscribes its handler to
 * the element's preview event when the new value enables the behaviour and unsubscribes it
 * otherwise. Setting a property is therefore the only wiring a view needs.
 */
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.LogViewer.Helpers
{
    public static class Behaviour
    {
        #region IsDigitOnly
        /// <summary>
        /// Defaults to false, so elements without the property keep normal text input.
        /// </summary>
        public static readonly DependencyProperty IsDigitOnlyProperty =
          DependencyProperty.RegisterAttached(
            "IsDigitOnly",
            typeof(bool),
            typeof(Behaviour), new UIPropertyMetadata(false,
                                 OnIsDigitOnlyChanged));

        /// <summary>
        /// A single non-digit marks the whole input chunk handled, so "12a" is rejected as a unit.
        /// char.IsDigit accepts any Unicode decimal digit, not only 0-9.
        /// </summary>
        private static void BlockNonDigitCharacters(
          object sender, TextCompositionEventArgs e)
        {
            var text = e.Text;
            for (var i = 0; i < text.Length; i++)
                if (!char.IsDigit(text[i])) e.Handled = true;
        }

        private static void OnIsDigitOnlyChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Only input elements expose PreviewTextInput; other objects carrying the property are
            // ignored.
            var uiElement = sender as IInputElement;
            if (uiElement == null) return;

            // A null or non-bool new value counts as false and detaches the handler.
            if (e.NewValue as bool? ?? false)
                uiElement.PreviewTextInput += BlockNonDigitCharacters;
            else
                uiElement.PreviewTextInput -= BlockNonDigitCharacters;
        }

        public static bool GetIsDigitOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDigitOnlyProperty);
        }

        public static void SetIsDigitOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDigitOnlyProperty, value);
        }
        #endregion

        #region UpdateSourceByKeyUp
        /// <summary>
        /// Key.None is the default and means the behaviour is off.
        /// </summary>
        public static readonly DependencyProperty UpdateSourceByKeyUpProperty =
            DependencyProperty.RegisterAttached(
                "UpdateSourceByKeyUp",
                typeof(Key),
                typeof(Behaviour), new UIPropertyMetadata(Key.None,
                                    OnUpdateSourceByKeyUpChanged));

        /// <summary>
        /// Forces bound Text property to update when specified key is pressed
        /// </summary>
        private static void UpdateSourceByKeyUp(
            object sender, KeyEventArgs e)
        {
            var uiElement = sender as DependencyObject;
            if (uiElement == null) return;

            // The key is read from the element itself, so different text boxes can use different
            // keys with the same shared handler.
            if (e.Key != GetUpdateSourceByKeyUp(uiElement)) return;

            // Only a binding on TextBox.TextProperty is pushed; elements without one are left
            // alone.
            var bindingExpression =
                BindingOperations.GetBindingExpression(
                    uiElement, TextBox.TextProperty);

            if (bindingExpression == null) return;

            bindingExpression.UpdateSource();
            // Handled stops the key release from reaching later handlers once the source has been
            // updated.
            e.Handled = true;
        }

        private static void OnUpdateSourceByKeyUpChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var uiElement = sender as IInputElement;
            if (uiElement == null) return;

            // Any key other than None turns the behaviour on.
            if ((e.NewValue as Key? ?? Key.None) != Key.None)
                uiElement.PreviewKeyUp += UpdateSourceByKeyUp;
            else
                uiElement.PreviewKeyUp -= UpdateSourceByKeyUp;
        }

        public static Key GetUpdateSourceByKeyUp(DependencyObject obj)
        {
            return (Key)obj.GetValue(UpdateSourceByKeyUpProperty);
        }

        public static void SetUpdateSourceByKeyUp(DependencyObject obj, Key value)
        {
            obj.SetValue(UpdateSourceByKeyUpProperty, value);
        }
        #endregion
    }
}
