/*
 * Extension helpers that find which DataGrid row is in edit mode, checking the selected row first
 * and then the others.
 */
namespace Welnovel.Panel.UI.Common.Helpers
{
  using System.Windows;
  using System.Windows.Controls;

  internal static class DataGridHelper
  {
    /// <summary>
    /// Returns null for an index with no generated container, and the cast throws if the container
    /// isn't a TContainer.
    /// </summary>
    public static TContainer GetContainerFromIndex<TContainer>(this ItemsControl itemsControl, int index) where TContainer : DependencyObject
    {
      return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
    }

    public static bool IsEditing(this DataGrid dataGrid)
    {
      return dataGrid != null && dataGrid.GetEditingRow() != null;
    }

    public static DataGridRow GetEditingRow(this DataGrid dataGrid)
    {
      if (dataGrid == null)
      {
        return null;
      }
      int selectedIndex = dataGrid.SelectedIndex;
      if (selectedIndex >= 0)
      {
        DataGridRow selectedRow = dataGrid.GetContainerFromIndex<DataGridRow>(selectedIndex);
        if (selectedRow != null && selectedRow.IsEditing)
        {
          return selectedRow;
        }
      }
      // Rows without a generated container are skipped, and the selected row is not checked twice.
      for (int i = 0; i < dataGrid.Items.Count; i++)
      {
        if (i == selectedIndex)
        {
          continue;
        }
        DataGridRow row = dataGrid.GetContainerFromIndex<DataGridRow>(i);
        if (row != null && row.IsEditing)
        {
          return row;
        }
      }
      return null;
    }
  }
}
