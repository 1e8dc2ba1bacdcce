/*
 * Attached property that makes a DataGrid reapply the last sort whenever its ItemsSource changes.
 * The Sorting handler records the column's SortMemberPath and the direction the click will produce
 * in one static field that is shared by every grid using the behavior. An ItemsSource change
 * listener, re-registered on Loaded and removed on Unloaded, clears the new view's sort
 * descriptions and adds the recorded one. It also sets the sort arrow on the matching column.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog
{
  /// <summary>
  /// DataGridの最後に並び替えた内容を保存して再利用できるようにする。(RememberSortingプロパティにAttached Behavior追加)
  /// </summary>
  public class DataGridSortingBehavior
  {
    #region RememberSorting, 最後にソートした方向を覚えておいて、再利用させる
    /// <summary>
    /// RememberSorting プロパティを定義
    /// </summary>
    public static readonly DependencyProperty RememberSortingProperty =
        DependencyProperty.RegisterAttached(
                "RememberSorting",                                 //プロパティの名前
                typeof(bool),                                //プロパティの型
                typeof(DataGridSortingBehavior),                //オーナー
                new UIPropertyMetadata(false, RememberSortingChanged)
        );

    /// <summary>
    /// RememberSorting 設定用ヘルパメソッド
    /// </summary>
    public static void SetRememberSorting(UIElement element, bool value)
    {
      element.SetValue(RememberSortingProperty, value);
    }

    /// <summary>
    /// RememberSorting 取得用ヘルパメソッド
    /// </summary>
    public static bool GetRememberSorting(UIElement element)
    {
      return (bool)element.GetValue(RememberSortingProperty);
    }

    /* RememberSortingプロパティが変更されたときに呼ばれる
     * コールバック
     */
    private static void RememberSortingChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      //使う側のコントロールの種類を検証
      var dataGrid = dependencyObject as DataGrid;
      if (dataGrid == null)
      {
        // Setting the property on anything but a DataGrid throws, even when the new value is
        // false.
        throw new System.Exception("It is not DataGrid.");
      }

      var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));

      //プロパティ値がtrueの時
      if ((bool)e.NewValue)
      {
        //ソート処理を予約
        dataGrid.Sorting += DataGridSorting;
        dataGrid.Loaded += DataGridLoaded;
        dataGrid.Unloaded += DataGridUnloaded;

        if (descriptor != null)
        {
          descriptor.AddValueChanged(dataGrid, DataGridItemsSourceChanged);
        }
      }
      //プロパティ値がfalseの時
      else
      {
        //ソート予約を除去
        dataGrid.Sorting -= DataGridSorting;
        dataGrid.Loaded -= DataGridLoaded;
        dataGrid.Unloaded -= DataGridUnloaded;

        if (descriptor != null)
        {
          descriptor.RemoveValueChanged(dataGrid, DataGridItemsSourceChanged);
        }
      }
    }

    /// <summary>
    /// Because this field is static, the last sort made in any grid is the one every grid with the
    /// behavior reapplies. It stays null until the first sort.
    /// </summary>
    static SortDirectionBundle _sortDirection;

    private static void DataGridLoaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = sender as DataGrid;
      var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
      if (dataGrid != null && descriptor != null)
      {
        // Removing before adding keeps a single registration, both when the grid loads again and
        // when the listener was already added as the property was set.
        descriptor.RemoveValueChanged(dataGrid, DataGridItemsSourceChanged);
        descriptor.AddValueChanged(dataGrid, DataGridItemsSourceChanged);
      }
    }

    private static void DataGridUnloaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = sender as DataGrid;
      var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
      if (dataGrid != null && descriptor != null)
      {
        // The listener stays off while the grid is unloaded; Loaded adds it back.
        descriptor.RemoveValueChanged(dataGrid, DataGridItemsSourceChanged);
      }
    }

    private static void DataGridItemsSourceChanged(object sender, EventArgs e)
    {
      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      // 再ソート
      var view = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
      if (view == null)
      {
        return;
      }

      // Sort descriptions are cleared even when nothing has been recorded, so in that case the new
      // source starts unsorted.
      view.SortDescriptions.Clear();

      if (_sortDirection == null)
      {
        return;
      }

      if (string.IsNullOrEmpty(_sortDirection.ColumnName))
      {
        return;
      }

      view.SortDescriptions.Add(new SortDescription(_sortDirection.ColumnName, _sortDirection.SortDirection));
      // Only the column whose SortMemberPath equals the recorded name gets its arrow; if none
      // matches, the view is still sorted but no header shows it.
      var column = dataGrid.Columns.Where(column2 =>
        column2.SortMemberPath == _sortDirection.ColumnName).FirstOrDefault();
      if (column != null)
      {
        column.SortDirection = _sortDirection.SortDirection;
      }
    }

    private static void DataGridSorting(object sender, DataGridSortingEventArgs e)
    {
      if (!(sender is DataGrid))
      {
        return;
      }

      // The grid's own sort has not run yet, so the recorded direction is the next one in the
      // cycle: none or Descending gives Ascending, and Ascending gives Descending.
      var currentSortDirection = ListSortDirection.Ascending;
      if (e.Column.SortDirection == null)
      {
        currentSortDirection = ListSortDirection.Ascending;
      }

      if (e.Column.SortDirection == ListSortDirection.Ascending)
      {
        currentSortDirection = ListSortDirection.Descending;
      }

      if (e.Column.SortDirection == ListSortDirection.Descending)
      {
        currentSortDirection = ListSortDirection.Ascending;
      }

      _sortDirection = new SortDirectionBundle
      {
        ColumnName = e.Column.SortMemberPath,
        SortDirection = currentSortDirection
      };
    }
    #endregion
  }

  /// <summary>
  /// Pairs a SortMemberPath with a direction; when the path is null or empty, nothing is reapplied.
  /// </summary>
  class SortDirectionBundle
  {
    public ListSortDirection SortDirection { get; set; }
    public string ColumnName { get; set; }
  }
}
