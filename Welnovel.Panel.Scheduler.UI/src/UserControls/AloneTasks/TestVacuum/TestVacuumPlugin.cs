/*
 * Holds converters and the plugin entry for the TestVacuum task. The converters give a bool view
 * of ParamType and a brush picked from two configured brushes. TestVacuumPluginUi registers under
 * "TestVacuumTask", returns a new TestVacuumSettingsControl on each call and adds no tabs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.Interfaces;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    internal class ParamTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only ParamType.Assigned maps to true; anything that is not a ParamType maps to false.
            return value is ParamType && (ParamType)value == ParamType.Assigned;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True becomes the ParamType numbered 0, and any other value, including null, becomes
            // the one numbered 1.
            return (ParamType)(bool.Equals(value, true) ? 0 : 1);
        }
    }

    /// <summary> converter, which forms brush using some color by value </summary>
    /// <detail>
    /// Example:
    /// <UserControl.Resources>
    ///    <components:BoolToBrushConverter x:Key="GreenRedConverter" TrueBrush="Green" FalseBrush="Red"/>
    /// </UserControl.Resources>
    /// <TextBlock Background="{Binding RelativeSource={RelativeSource Mode=Self}, Path=HasError,
    ///                      Converter={StaticResource GreenRedConverter}}" />
    /// </detail>
    public class BoolToBrushConverter : IValueConverter
    {
        public Brush FalseBrush { get; set; }

        public Brush TrueBrush { get; set; }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // bool.Equals(value, true) holds only for a boxed true, so null, false and non-bool
            // values all get FalseBrush. A brush property left unset yields null.
            if (!bool.Equals(value, true))
                return FalseBrush;
            else
                return TrueBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Brushes never flow back to the source.
            return Binding.DoNothing;
        }
    }

    public class TestVacuumPluginUi : ITaskUiPlugin
    {
        public string Id => "TestVacuumTask";

        public FrameworkElement GetControl()
        {
            return new TestVacuumSettingsControl();
        }

        public ITabControl[] GetTabs()
        {
            // Returns an empty array, not null, because this task adds no tabs.
            return new ITabControl[0];
        }
    }
}
