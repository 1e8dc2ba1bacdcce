/*
 * Attached string Id and ColumnName properties and a bool IsCustomStorable, all settable on any
 * DependencyObject through plain get and set accessors, plus GetColumnId, which gives a
 * DataGridColumn a string name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public static class ColumnId
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id",
            typeof(string), typeof(ColumnId), new PropertyMetadata(null));

        public static readonly DependencyProperty ColumnNameProperty =
            DependencyProperty.RegisterAttached("ColumnName", typeof(string), typeof(ColumnId),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false for any element it has not been set on.
        /// </summary>
        public static readonly DependencyProperty IsCustomStorableProperty =
            DependencyProperty.RegisterAttached("IsCustomStorable", typeof(bool), typeof(ColumnId),
                new PropertyMetadata(false));

        public static void SetId(DependencyObject element, String value)
        {
            element.SetValue(IdProperty, value);
        }
        public static String GetId(DependencyObject element)
        {
            return (string)element.GetValue(IdProperty);
        }

        /// <summary>
        /// Falls back from the attached Id to the Header when that Header is a string, then to the
        /// empty string, so the result is never null. A column with no Id and the Header "Start"
        /// gives "Start"; one whose Header is a control gives "".
        /// </summary>
        public static string GetColumnId(this DataGridColumn column)
        {
            return column.GetValue(IdProperty) as string ?? column.Header as string ?? string.Empty;
        }

        public static void SetColumnName(DependencyObject element, string value)
        {
            element.SetValue(ColumnNameProperty, value);
        }
        public static string GetColumnName(DependencyObject element)
        {
            return (string)element.GetValue(ColumnNameProperty);
        }

        public static void SetIsCustomStorable(DependencyObject element, bool value)
        {
            element.SetValue(IsCustomStorableProperty, value);
        }
        public static bool GetIsCustomStorable(DependencyObject element)
        {
            return (bool)element.GetValue(IsCustomStorableProperty);
        }
    }
}
