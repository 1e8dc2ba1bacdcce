/*
 * Registers two bubbling routed events, SyncPointChecked and SyncPointClear, with UIElement as
 * owner. Each has the Add/Remove handler pair that XAML needs to attach it as an attached event.
 * An ancestor element can then handle the events raised by any sync point beneath it in one place.
 */
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public static class SyncPointBehavior
    {
        public static readonly RoutedEvent SyncPointCheckedEvent =
            EventManager.RegisterRoutedEvent("SyncPointChecked", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
                typeof (UIElement));

        public static readonly RoutedEvent SyncPointClearEvent =
            EventManager.RegisterRoutedEvent("SyncPointClear", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
                typeof (UIElement));

        /// <summary>
        /// The cast throws InvalidCastException when o is not a UIElement, and the same applies to
        /// the other three accessors.
        /// </summary>
        public static void AddSyncPointCheckedHandler(DependencyObject o, RoutedEventHandler handler)
        {
            ((UIElement) o).AddHandler(SyncPointCheckedEvent, handler);
        }

        public static void RemoveSyncPointCheckedHandler(DependencyObject o, RoutedEventHandler handler)
        {
            ((UIElement) o).RemoveHandler(SyncPointCheckedEvent, handler);
        }

        public static void AddSyncPointClearHandler(DependencyObject o, RoutedEventHandler handler)
        {
            ((UIElement) o).AddHandler(SyncPointClearEvent, handler);
        }

        public static void RemoveSyncPointClearHandler(DependencyObject o, RoutedEventHandler handler)
        {
            ((UIElement) o).RemoveHandler(SyncPointClearEvent, handler);
        }
    }
}
