/*
 * Extension helpers that set up an IAnalytic31Command and return the same instance, so calls can
 * be chained after CreateCommand. A key gesture is bound into a supplied InputBindingCollection or
 * into the main window's bindings, and commands bound the second way are also kept in
 * CommandWithGesture.
 */
using System.Collections.Generic;
using System.Windows.Input;
namespace Welnovel.Analytic31.CommonClasses.UI
{
    public static class Analytic31CommadExtensions
    {
        public static IAnalytic31Command SetText(this IAnalytic31Command command, string text, bool hide=false)
        {
            command.Text = text;
            // hide defaults to false, so SetText(x) makes the text visible.
            command.ShowText = !hide;
            return command;
        }

        private static readonly List<IAnalytic31Command> _commandWithGesture = new List<IAnalytic31Command>();
        public static List<IAnalytic31Command> CommandWithGesture
        {
            get { return _commandWithGesture; }
        }

        public static IAnalytic31Command SetKeyGesture(this IAnalytic31Command command, KeyGesture keyGesture, InputBindingCollection inputBinding = null)
        {
            if (inputBinding == null)
            {
                var main = GuiUtils.MainWindow;
                _commandWithGesture.Add(command);
                if (main == null) return command;
                inputBinding = main.InputBindings;
            }
            command.Gesture = keyGesture;
            inputBinding.Add(new InputBinding(command, keyGesture));
            return command;
        }
    }
}
