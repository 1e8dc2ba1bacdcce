/*
 * The host can fill in this command's properties, but it never runs: CanExecute always returns
 * false, Execute does nothing, and CanExecuteChanged is never raised here.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.Pal.UI
{
    public class PluginCommand : IPluginCommand
    {
        public string Name { get; set; }

        public object Tooltip { get; set; }

        public Brush Icon { get; set; }

        public Brush DisabledIcon { get; set; }

        public InputGesture Gesture { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return false;
        }

        public void Execute(object parameter)
        {
        }
    }
}
