using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    /// <summary>
    /// Вспомогательный класс для расширения функциональности при работе с визуальным деревом.
    /// </summary>
    public static class VisualTreeHelperExtension
    {
        /// <summary>
        /// Получает родителя заданного типа.
        /// </summary>
        /// <typeparam name="T"> Искомый тип.</typeparam>
        /// <param name="element"> Элемент дерева, откуда нужно получить родителя.</param>
        /// <returns> Найденый родитель.</returns>
        public static T GetVisualParent<T>(this UIElement element) where T : UIElement
        {
            // The walk starts at the element itself, so an element that is already a T returns
            // itself. The walk stops at the first parent that is not a UIElement.
            for (var visual = element; visual != null; visual = VisualTreeHelper.GetParent(visual) as UIElement)
            {
                var parent = visual as T;
                if (parent != null)
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Рекурсивный метод получения списка элементов заданного типа.
        /// </summary>
        /// <typeparam name="T">Тип искомых элементов.</typeparam>
        /// <param name="current"> Текущий графический элемент в дереве.</param>
        /// <param name="children">Список графических элементов заданного тип.</param>
        private static void GetVisualChildren<T>(this DependencyObject current, ICollection<T> children)
            where T : DependencyObject
        {
            // Null subtrees are skipped, so recursion ends quietly at leaves.
            if (current == null) { return; }

            // This is an exact type comparison, not an "is" check. Derived types are therefore not
            // collected.
            if (current.GetType() == typeof(T))
            {
                children.Add((T)current);
            }

            // Depth-first, pre-order traversal: the result keeps the visual tree order, with the
            // root first if it matches.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
            {
                GetVisualChildren(VisualTreeHelper.GetChild(current, i), children);
            }
        }

        /// <summary>
        /// Получает список графических элементов заданного типа.
        /// </summary>
        /// <typeparam name="T"> Искомый тип. </typeparam>
        /// <param name="current"> Текущий элемент в дереве. </param>
        /// <returns> Список графических элементов заданного типа. </returns>
        public static Collection<T> GetVisualChildren<T>(this DependencyObject current) where T : DependencyObject
        {
            // A null root gives null, not an empty collection. Callers must check for it before
            // enumerating.
            if (current == null) { return null; }

            var children = new Collection<T>();
            current.GetVisualChildren(children);

            return children;
        }
    }
}
