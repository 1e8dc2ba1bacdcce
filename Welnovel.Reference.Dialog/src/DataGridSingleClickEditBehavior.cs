/*
 * Attached property that, when true, puts a shared implicit DataGridCell style into the grid's
 * resources; the style's only setter hooks PreviewMouseLeftButtonDown. On that event, an editable
 * cell that is not already editing gets focus and is selected, or its row is selected when the
 * grid selects full rows. Setting the property to false removes the style by its type key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Reference.Dialog
{
  public static class DataGridSingleClickEditBehavior
  {
    /// <summary>
    /// A single style instance is created in the static constructor and shared by every grid that
    /// turns the property on.
    /// </summary>
    private static readonly Style datagridCellStyle;

    public static readonly DependencyProperty IsSingleClickEditProperty =
        DependencyProperty.RegisterAttached("IsSingleClickEdit",
                                             typeof(bool),
                                             typeof(DataGridSingleClickEditBehavior),
                                             new UIPropertyMetadata(false, OnIsSingleClickEditChanged));

    static DataGridSingleClickEditBehavior()
    {
      datagridCellStyle = new Style(typeof(DataGridCell));
      datagridCellStyle.Setters.Add(new EventSetter(
                     DataGridCell.PreviewMouseLeftButtonDownEvent,
                     new MouseButtonEventHandler(DataGridCell_PreviewMouseLeftButtonDown)));
    }

    public static bool GetIsSingleClickEdit(DataGrid dataGrid)
    {
      return (bool)dataGrid.GetValue(IsSingleClickEditProperty);
    }

    public static void SetIsSingleClickEdit(DataGrid dataGrid, bool value)
    {
      dataGrid.SetValue(IsSingleClickEditProperty, value);
    }

    private static void OnIsSingleClickEditChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = depObj as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      if (!(e.NewValue is bool))
      {
        return;
      }

      if ((bool)e.NewValue)
      {
        // Add throws if the grid's own resources already hold an entry keyed by DataGridCell;
        // Remove drops whatever entry has that key.
        dataGrid.Resources.Add(typeof(DataGridCell), datagridCellStyle);
      }
      else
      {
        dataGrid.Resources.Remove(typeof(DataGridCell));
      }
    }

    /// <summary>
    /// The event is not marked handled, so the grid's normal mouse processing still runs after the
    /// focus and selection set here.
    /// </summary>
    private static void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell == null || cell.IsEditing || cell.IsReadOnly)
      {
        return;
      }

      if (!cell.IsFocused)
      {
        cell.Focus();
      }

      var dataGrid = FindVisualParent<DataGrid>(cell);
      if (dataGrid == null)
      {
        return;
      }

      if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
      {
        if (!cell.IsSelected)
        {
          cell.IsSelected = true;
        }
      }
      else
      {
        var row = FindVisualParent<DataGridRow>(cell);
        if (row != null && !row.IsSelected)
        {
          row.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Walks up the visual tree starting with the element itself, and returns null when a parent is
    /// not a UIElement or the root is reached.
    /// </summary>
    private static T FindVisualParent<T>(UIElement element) where T : UIElement
    {
      var parent = element;
      while (parent != null)
      {
        T correctlyTyped = parent as T;
        if (correctlyTyped != null)
        {
          return correctlyTyped;
        }

        parent = VisualTreeHelper.GetParent(parent) as UIElement;
      }

      return null;
    }
  }
}
