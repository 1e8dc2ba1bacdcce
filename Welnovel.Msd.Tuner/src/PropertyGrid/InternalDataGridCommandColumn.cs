/*
 * Shows ICommand values as buttons. PropertyCommand adds a display name to Command. CreateElement
 * builds a new Button for both display and editing; the button is labelled with the command's
 * Name, or with the Cmd_Apply resource text, and its Command is bound to the caller's binding. If
 * an edit starts with the Space key, the bound command runs.
 */
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    #region PropertyCommand

    public class PropertyCommand : Command
    {
        public string Name { get; private set; }

        /// <summary>
        /// canExecute is optional and is passed, together with execute, to the base Command.
        /// </summary>
        public PropertyCommand(string name, System.Action<object> execute, System.Predicate<object> canExecute = null) : base(execute, canExecute) { Name = name; }
    }

    #endregion PropertyCommand

    internal class InternalDataGridCommandColumn : IInternalDataGridColumn
    {
        #region Pathes

        /// <summary>
        /// dataItem is the TargetValue; if it isn't a PropertyCommand, the label stays as the
        /// resource text.
        /// </summary>
        private static FrameworkElement CreateElement(BindingBase binding, object dataItem)
        {
            var button = new Button { Content = Resources.Cmd_Apply, IsTabStop = false, HorizontalAlignment = HorizontalAlignment.Right };
            var propertyCommand = dataItem as PropertyCommand;
            if (propertyCommand != null) { button.Content = propertyCommand.Name; }
            // The command run on a click comes from the binding; the label is fixed when the
            // button is made and doesn't follow later changes to the value.
            System.Windows.Data.BindingOperations.SetBinding(button, ButtonBase.CommandProperty, binding);
            return button;
        }

        FrameworkElement IInternalDataGridColumn.GenerateElement(DataGridCell cell, object dataItem, BindingBase binding) { return CreateElement(binding, dataItem); }
        FrameworkElement IInternalDataGridColumn.GenerateEditingElement(DataGridCell cell, object dataItem, BindingBase binding) { return CreateElement(binding, dataItem); }

        object IInternalDataGridColumn.PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var button = editingElement as Button;
            if (button != null && Keyboard.IsKeyDown(Key.Space))
            {
                button.Focus();
                var command = button.Command;
                // CanExecute and Execute both receive a null parameter.
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
            // There is no unedited value to restore if the edit is cancelled.
            return null;
        }

        #endregion Pathes
    }
}
