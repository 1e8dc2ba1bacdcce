using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Tasks.VacuumTest;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    /// <summary>
    /// Attached properties that paint an element green while the bound TestSection is in the given
    /// stage, transparent otherwise.
    /// </summary>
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
        /// Handlers are attached only inside DataContextChanged, so the stage must be set before
        /// the DataContext arrives, and colours update only on a later PropertyChanged. Each change
        /// of the stage or DataContext adds another handler and none is removed.
        /// </summary>
        private static void Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var el = d as FrameworkElement;
            if (el == null) return;
            var stage = (TestStage)e.NewValue;
            el.DataContextChanged += (s, a) =>
            {
                var section = a.NewValue as TestSection;
                if (section == null) return;
                section.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                {
                    // Both backgrounds are set so TextBlocks and Controls are coloured alike.
                    el.SetValue(TextBlock.BackgroundProperty,
                                section.Stage == stage ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Transparent));
                    el.SetValue(Control.BackgroundProperty,
                                section.Stage == stage ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Transparent));
                };
            };
        }

        /// <summary>
        /// Second attached property sharing the same callback; its accessors are named
        /// SetpropertyName and GetpropertyName.
        /// </summary>
        public static readonly DependencyProperty StageProperty = DependencyProperty.RegisterAttached("Stage", typeof(TestStage), typeof(StageColorizer),
            new PropertyMetadata(default(TestStage), Callback)
        );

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
