/*
 * Attached property that keeps a column's default layout as a ColumnAttrBase.
 * ColumnAttrBase.CreateDefaultValue fills it, and StoredData.ResetToDefault reads it back.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    internal static class ColumnExtension
    {
        /// <summary>
        /// Defaults to null, which CreateDefaultValue treats as "not yet captured".
        /// </summary>
        public static readonly DependencyProperty DefaultAttrProperty =
            DependencyProperty.RegisterAttached("DefaultAttr", typeof(ColumnAttrBase), typeof(ColumnExtension),
                                                new PropertyMetadata(null));

        internal static void SetDefaultAttr(DataGridColumn element, ColumnAttrBase value)
        {
            element.SetValue(DefaultAttrProperty, value);
        }

        internal static ColumnAttrBase GetDefaultAttr(DataGridColumn element)
        {
            return (ColumnAttrBase) element.GetValue(DefaultAttrProperty);
        }
    }
}
