using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GasCalculator2.Helpers
{
    /// <summary>
    /// Класс-хелпер для использования в XAML - когда мы не можем добавить необходимое нам поведение в событие через C#, а через C#-ный минимум привязаться к событию TextChanged
    /// </summary>
    public class TextBoxTextChangedBehavior
    {
        /// <summary>
        /// Aliases the TextBoxBase routed event, so the handler also fires for TextChanged bubbling
        /// up from any text box inside the element it is attached to.
        /// </summary>
        private static readonly RoutedEvent TextChangedEvent = TextBoxBase.TextChangedEvent;

        /// <summary>
        /// Holds the last property that changed through the callback; the handler reads the command
        /// back through it, so it is shared by every element.
        /// </summary>
        private static DependencyProperty _property;

        /// <summary>
        /// Событие, которое мы будем использовать для привязки
        /// </summary>
        public static readonly DependencyProperty TextChangedCommandProperty =
            DependencyProperty.RegisterAttached("TextChangedCommand", typeof(ICommand), typeof(TextBoxTextChangedBehavior),
                                                new PropertyMetadata(TextChangedCallBack));

        #region Реализация заготовок для xaml

        /// <summary>
        /// Атрибут-установщик
        /// </summary>
        public static void SetTextChangedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(TextChangedCommandProperty, value);
        }

        /// <summary>
        /// Атрибут-инициализатор
        /// </summary>
        public static ICommand GetTextChangedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(TextChangedCommandProperty);
        }

        #endregion

        /// <summary>
        /// Callback-функция
        /// сюда попадаем, когда TextChangedCommandProperty отличается от null
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void TextChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as UIElement;
            // Stored before the null check so the handler can find the command again from the
            // sender.
            _property = args.Property;
            if (element != null)
            {
                // Removes the old handler before adding a new one, so replacing the command never
                // leaves two handlers and duplicate Execute calls.
                if (args.OldValue != null)
                {
                    element.RemoveHandler(TextChangedEvent, new RoutedEventHandler(EventHandler));
                }

                // Setting the command to null only detaches; the handler then stays off until a
                // non-null command is set again.
                if (args.NewValue != null)
                {
                    element.AddHandler(TextChangedEvent, new RoutedEventHandler(EventHandler));
                }
            }
        }

        //Сама начинка события
        public static void EventHandler(object sender, RoutedEventArgs e) 
        {
            // Handlers are attached only to UIElements, but the sender is checked anyway because
            // the cast below needs a DependencyObject.
            if (sender is DependencyObject == false)
            {
                return;
            }
            // The command is read from the sender, which is the element carrying the attached
            // property, not from the text box that raised the event.
            var command = ((DependencyObject)sender).GetValue(_property) as ICommand;
            if (command != null)
            {
                // CanExecute and Execute both receive the text box, so a command sees a single
                // parameter type.
                // OriginalSource is used because the sender can be a container; text that is
                // not a TextBox, such as a RichTextBox, is ignored.
                var textbox = e.OriginalSource as TextBox;
                if (textbox != null)
                {
                    if (command.CanExecute(textbox))
                    {
                        command.Execute(textbox);
                    }
                }
            }
        }
    }
}
