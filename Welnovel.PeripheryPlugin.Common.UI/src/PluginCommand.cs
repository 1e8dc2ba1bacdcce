/*
 * Adapts Analytic31Command to IPluginCommand, mapping Tooltip, Gesture and Name onto the inherited
 * members. Static factory overloads build commands with an optional enable predicate, hint, icons
 * and command type.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public class PluginCommand : Analytic31Command, IPluginCommand
    {
        public PluginCommand(Action<object> executed, Predicate<object> canExecute, string hint = null) : base(executed, canExecute, hint) { }

        /// <summary>
        /// Only strings are stored; any other tooltip object becomes a null hint.
        /// </summary>
        public object Tooltip { get { return Hint; } set { Hint = value as string; } }
        /// <summary>
        /// Only a KeyGesture is kept; any other InputGesture sets the base gesture to null.
        /// </summary>
        public InputGesture Gesture { get { return base.Gesture; } set { base.Gesture = value as KeyGesture; } }

        public static IPluginCommand CreatePluginCommand(Action<object> executed, string hint = null)
        {
            // Commands from this overload are always enabled.
            return new PluginCommand(executed, a => true, hint);
        }

        public static IPluginCommand CreatePluginCommand(Action<object> executed, Predicate<object> canExecute, string hint = null, Analytic31CommandType commandType = Analytic31CommandType.Operation)
        {
            return new PluginCommand(executed, canExecute, hint) { Type = commandType };
        }

        public static IPluginCommand CreatePluginCommand(Action<object> executed, Predicate<object> canExecute, string icon, string disabledIcon, string hint = null, Analytic31CommandType type = Analytic31CommandType.Operation)
        {
            // Icons are looked up by resource name through GuiUtils.GetBrush when the command is
            // created.
            return new PluginCommand(executed, canExecute, hint) { Icon = GuiUtils.GetBrush(icon), DisabledIcon = GuiUtils.GetBrush(disabledIcon), Type = type };
        }

        public static IPluginCommand CreatePluginCommand(Action<object> executed, Predicate<object> canExecute, Brush icon, Brush disabledIcon, string hint = null)
        {
            return new PluginCommand(executed, canExecute, hint) { Icon = icon, DisabledIcon = disabledIcon };
        }

        /// <summary>
        /// The explicit implementation forwards to the inherited Name.
        /// </summary>
        string IPluginCommand.Name { get { return Name; } set { Name = value; } }
    }
}
