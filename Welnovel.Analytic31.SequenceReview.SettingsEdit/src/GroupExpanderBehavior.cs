using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    /// <summary>
    /// Задает ведение семейства экспандеров.
    /// </summary>
    public static class GroupExpanderBehavior
    {
        /// <summary>
        /// Обработчик развертывания экспандера, закрывает все остальные.
        /// </summary>
        /// <param name="sender"> Экспандер. </param>
        /// <param name="e"> Параметры события. </param>
        private static void ExpanderExpanded(object sender, RoutedEventArgs e)
        {
            // Only Expander senders are handled. Any other source of the event is ignored.
            var expander = sender as Expander;
            if (expander == null) { return; }

            // The search is scoped to the nearest DataGrid ancestor, so expanders in other grids
            // stay as they are. An expander outside any DataGrid collapses nothing.
            var visual = expander.GetVisualParent<DataGrid>();
            if (visual == null) { return; }

            // The match is on the exact Expander type, so subclasses of Expander are not
            // collapsed. Setting IsExpanded to false on the others raises their Collapsed events.
            foreach (var exp in visual.GetVisualChildren<Expander>().Where(exp => exp != expander))
            {
                exp.IsExpanded = false;
            }
        }

        /// <summary>
        /// Задать/определить сохранности экспандеров.
        /// </summary>
        public static readonly DependencyProperty ExpanderBehaviorProperty =
            DependencyProperty.RegisterAttached(
                "ExpanderBehavior", typeof(ExpanderBehavior), typeof(GroupExpanderBehavior),
                new FrameworkPropertyMetadata(ExpanderBehavior.None, ExpanderBehaviorChangedCallback)
                );

        /// <summary>
        /// Изменяет поведение семейства экспандеров.
        /// </summary>
        /// <param name="element"> Семейство экспандеров.</param>
        /// <param name="value"> Новое поведение.</param>
        public static void SetExpanderBehavior(UIElement element, ExpanderBehavior value)
        {
            element.SetValue(ExpanderBehaviorProperty, value);
        }

        /// <summary>
        /// Возвращает поведение семейства экспандеров.
        /// </summary>
        /// <param name="element"> Семейство экспандеров.</param>
        /// <returns> Поведение семейства.</returns>
        public static ExpanderBehavior GetExpanderBehavior(UIElement element)
        {
            return (ExpanderBehavior)element.GetValue(ExpanderBehaviorProperty);
        }

        /// <summary>
        /// Выбор нужного поведения экспандеров группы.
        /// </summary>
        /// <param name="d"> Графический элемент, где задается поведение.</param>
        /// <param name="e"> Параметры события.</param>
        private static void ExpanderBehaviorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The attached property takes effect only when it is set on an Expander. On any other
            // element the value is stored but does nothing.
            var expander = d as Expander;
            if (expander == null) { return; }

            var behavior = (ExpanderBehavior)e.NewValue;
            
            // Unsubscribe before re-subscribing so that setting the value repeatedly never
            // attaches the handler twice. This also makes None remove any earlier behavior.
            expander.Expanded -= ExpanderExpanded;
            expander.Collapsed -= ExpanderCollapsed;

            switch (behavior)
            {
                case (ExpanderBehavior.None):
                    break;
                case (ExpanderBehavior.OnlyOneExpanded):
                    expander.Expanded += ExpanderExpanded;
                    break;
                // Expands once when the value is set. No handler is attached, so the user can
                // collapse it again later.
                case (ExpanderBehavior.AllExpanded):
                    expander.IsExpanded = true;
                    break;
                default:
                    // Any value outside the three enum members, for example (ExpanderBehavior)5,
                    // throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Обработчик скрытия экспандера, если все они скрыты - разворачивает обратно.
        /// </summary>
        /// <param name="sender"> Экспандер.</param>
        /// <param name="e"> Параметры события.</param>
        private static void ExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            if (expander == null) { return; }

            // Always re-expands the sender, whichever expander collapsed.
            expander.IsExpanded = true;
        }
    }
}
