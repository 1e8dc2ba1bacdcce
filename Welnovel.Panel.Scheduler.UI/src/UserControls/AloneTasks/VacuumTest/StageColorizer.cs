/*
 * Colours an element's background green while the TestSection in its DataContext is at the
 * TestStage given through the ElementStage or Stage attached property, and makes it transparent
 * otherwise. Both properties share one change callback, which subscribes to the section's
 * PropertyChanged and re-evaluates on every notification. The stage compared is the value captured
 * when the attached property was set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Tasks.VacuumTest;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    class StageColorizer
    {
        public static readonly DependencyProperty ElementStageProperty = DependencyProperty.RegisterAttached("ElementStage", typeof(TestStage), typeof(StageColorizer),
            new UIPropertyMetadata(default(TestStage), Callback)
        );

        public static void SetElementStage(DependencyObject element, TestStage value)
        {
            element.SetValue(ElementStageProperty, value);
        }
        public static TestStage GetElementStage(DependencyObject element)
        {
            return (TestStage)element.GetValue(ElementStageProperty);
        }

        /// <summary>
        /// Handlers are attached when the stage is set and whenever the DataContext changes, and the
        /// colour is applied at once. Each change of the stage adds another DataContextChanged handler;
        /// the section handler is removed from the old section when the DataContext changes.
        /// </summary>
        private static void Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var el = d as FrameworkElement;
            if (el == null) return;
            var stage = (TestStage)e.NewValue;
            PropertyChangedEventHandler handler = delegate(object sender, PropertyChangedEventArgs args)
            {
                var section = (TestSection)sender;
                // Both the TextBlock and Control background properties are set, so the colour
                // applies whichever kind of element carries the property; any property change of
                // the section triggers the check, not only Stage.
                el.SetValue(TextBlock.BackgroundProperty,
                            section.Stage == stage ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Transparent));
                el.SetValue(Control.BackgroundProperty,
                            section.Stage == stage ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Transparent));
            };
            el.DataContextChanged += (s, a) =>
            {
                var oldSection = a.OldValue as TestSection;
                if (oldSection != null) oldSection.PropertyChanged -= handler;
                var section = a.NewValue as TestSection;
                if (section == null) return;
                section.PropertyChanged += handler;
                // The handler ignores its arguments, so calling it directly applies the colour for
                // the new section without waiting for a change.
                handler(section, new PropertyChangedEventArgs(null));
            };
            // Covers an element whose DataContext is already a section when the stage is set,
            // since DataContextChanged does not fire for that existing value.
            var current = el.DataContext as TestSection;
            if (current != null)
            {
                current.PropertyChanged += handler;
                handler(current, new PropertyChangedEventArgs(null));
            }
        }

        public static readonly DependencyProperty StageProperty = DependencyProperty.RegisterAttached("Stage", typeof(TestStage), typeof(StageColorizer),
            new PropertyMetadata(default(TestStage), Callback)
        );

        /// <summary>
        /// SetpropertyName and GetpropertyName are the accessors for StageProperty and read and
        /// write the same value the Stage attached property holds.
        /// </summary>
        public static void SetpropertyName(DependencyObject element, TestStage value)
        {
            element.SetValue(StageProperty, value);
        }
        public static TestStage GetpropertyName(DependencyObject element)
        {
            return (TestStage)element.GetValue(StageProperty);
        }
    }
}
