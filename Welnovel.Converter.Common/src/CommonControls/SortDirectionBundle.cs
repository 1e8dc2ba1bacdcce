/*
 * Pairs a column name with a ListSortDirection to describe one sort setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls
{
    internal class SortDirectionBundle
    {
        public System.ComponentModel.ListSortDirection SortDirection { get; set; }
        public string ColumnName { get; set; }
    }

}
