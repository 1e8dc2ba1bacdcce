/*
 * Saved layout of one grid column: the inherited display index and width, plus an Id that
 * StoredData uses to match saved entries back to columns. The Id is taken from the column's
 * SortMemberPath or, failing that, from its binding path.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ColumnAttr : ColumnAttrBase
    {
        public string Id { get; set; }

        public static ColumnAttr FromColumn(DataGridColumn column)
        {
            return new ColumnAttr
                   {
                       Id = GetId(column),
                       DisplayIndex = column.DisplayIndex,
                       Width = GuiUtils.FromDataGridLength(column.Width)
                   };
        }

        /// <summary>
        /// Sets the column's handler key to its Id. If no Id can be computed, defKey becomes both
        /// the key and the SortMemberPath, so later GetId calls return defKey.
        /// </summary>
        public static void Correct(DataGridColumn column, string defKey)
        {
            try
            {
                string key = GetId(column);
                ColumnHandlerProps.SetKey(column, key);
            }
            catch (Exception)
            {
                string key = defKey;
                column.SortMemberPath = key;
                ColumnHandlerProps.SetKey(column, key);
            }
        }

        public static string GetId(DataGridColumn column)
        {
            string id = column.SortMemberPath;
            if (!string.IsNullOrEmpty(id))
                return id;
            // This is reached only when SortMemberPath is null or empty. A missing binding throws
            // Analytic31Exception with the column header in the message.
            var binding = CommonClasses.Common.GetValue(column, "Binding") as Binding;
            if (binding == null)
                throw new Analytic31Exception(string.Format(Resources.ColumnAttr_GetId_Невозможно_вычислить_идентификатор_колонки___0____Нужно_задать_свойство_SortMemberPath_или_Binding_, column.Header));
            return binding.Path.Path;
        }
    }
}
