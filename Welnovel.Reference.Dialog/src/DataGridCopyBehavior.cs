/*
 * Attached property that, when set true on a DataGrid, binds the Copy and Paste commands to it.
 * Copy clones the selected items into a data object, adds the tab-separated cell text of each
 * selected row, puts it on the clipboard and keeps it in _copiedData. Paste adds fresh clones of
 * those items to the ItemsSource when the clipboard still holds that object and the item type
 * matches. Otherwise it writes clipboard text into cells through the bindings of each row's
 * TextBlocks, starting after the current row. Text fields map to cells by TextBlock position, not
 * by column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Welnovel.Reference.Dialog.Helpers;
using System.Collections;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog
{
  /// <summary>
  /// DataGrid コピー動作クラス
  /// </summary>
  public class DataGridCopyBehavior
  {
    /// <summary>
    /// The data object of the last copy, which this program put on the clipboard. Its items are
    /// pasted only while it is still the clipboard's content; data that another process places
    /// under the internal format is never read.
    /// </summary>
    private static DataObject _copiedData;

    /// <summary>
    /// The default is false, and the callback runs only when the value actually changes, so setting
    /// true twice adds the bindings once.
    /// </summary>
    public static readonly DependencyProperty IsCopyEnabledProperty =
        DependencyProperty.RegisterAttached("IsCopyEnabled",
        typeof(bool), typeof(DataGridCopyBehavior),
        new FrameworkPropertyMetadata(false, new
            PropertyChangedCallback(DataGridCopyBehavior.IsCopyEnabledCallback)));

    public static void SetIsCopyEnabled(UIElement element, bool value)
    {
      element.SetValue(IsCopyEnabledProperty, value);
    }

    public static bool GetIsCopyEnabled(UIElement element)
    {
      return (bool)element.GetValue(IsCopyEnabledProperty);
    }

    private static void IsCopyEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      // Setting true adds both bindings; setting false clears every command binding on the grid,
      // including any that were added elsewhere.
      if ((bool)e.NewValue)
      {
        dataGrid.CommandBindings.Add(new CommandBinding(CopyBehaviorCommands.Copy, CommandCopyExecuted, CommandCopyCanExecute));
        dataGrid.CommandBindings.Add(new CommandBinding(CopyBehaviorCommands.Paste, CommandPasteExecuted, CommandPasteCanExecute));
      }
      else
      {
        dataGrid.CommandBindings.Clear();
      }
    }

    /// <summary>
    /// Any clipboard text takes priority and then only a selected item is required, even on a
    /// read-only grid. Otherwise the clipboard must still hold this program's last copy with a
    /// non-empty item list, the grid must be writable, and the first item's type must equal the
    /// ItemsSource element type.
    /// </summary>
    private static void CommandPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;

      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      if (Clipboard.ContainsText())
      {
        e.CanExecute = dataGrid.SelectedItem != null;
        return;
      }

      if (_copiedData == null || !Clipboard.IsCurrent(_copiedData))
      {
        return;
      }

      var copiedItems = _copiedData.GetData("InternalFormat") as IList<object>;
      if (copiedItems == null)
      {
        return;
      }

      if (!copiedItems.Any())
      {
        return;
      }

      // 読み取り専用の場合はペーストできない
      if (dataGrid.IsReadOnly)
      {
        return;
      }

      ICollection targetCollection = dataGrid.ItemsSource as ICollection;
      if (targetCollection == null)
      {
        return;
      }

      // Only the first copied item's exact runtime type is compared, so an item of a type derived
      // from the element type does not match.
      Type targetType = CollectionExtension.GetElementType(targetCollection);

      e.CanExecute = (copiedItems.First().GetType() == targetType);
    }

    private static void CommandPasteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      // Both item paste and text paste stop here when ItemsSource is not an IList.
      var addTarget = dataGrid.ItemsSource as IList;
      if (addTarget == null)
      {
        return;
      }

      var clipBoardData = _copiedData != null && Clipboard.IsCurrent(_copiedData)
        ? _copiedData.GetData("InternalFormat") as IList<object> : null;
      // Items are pasted only when the clipboard still holds this program's last copy and the
      // first item's type matches the target element type. Otherwise the clipboard text is used,
      // which needs a selected row.
      if (clipBoardData == null ||
        !clipBoardData.Any() ||
        clipBoardData.First().GetType() != CollectionExtension.GetElementType(addTarget))
      {
        // クリップボード経由でコピーされていない場合はテキストデータとして扱う
        if (Clipboard.ContainsText())
        {
          PasteText(dataGrid, Clipboard.GetText());
        }
        return;
      }

      // ペーストするアイテムはクローンとして生成する。そうしないと取り込み元と参照が同じとなって良くないはず。
      foreach (var item in CloneItems(clipBoardData))
      {
        // Items are appended to the end of the source list in copied order; each paste clones
        // again, so pasting twice yields two independent sets.
        addTarget.Add(item);
      }

      // Making the last added item current means a following text paste starts on a newly appended
      // row.
      var defaultView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
      if (defaultView == null)
      {
        return;
      }

      // 最後にフォーカスを移す
      defaultView.MoveCurrentToLast();
    }

    /// <summary>
    /// Writes tab-separated text into the grid, one line per row. It needs a selected item and an
    /// ItemsSource that is an IList whose type yields a generic base from GetGenericBase; the first
    /// generic argument of that base is the row type.
    /// </summary>
    private static void PasteText(DataGrid dataGrid, string text)
    {
      if (dataGrid.SelectedItem == null)
      {
        return;
      }

      // まずテキストを行に分割する
      var lines = text.Replace("\r", "").TrimEnd('\n').Split("\r\n".ToCharArray());

      // The text was split by removing CR, trimming trailing LF and splitting on CR or LF:
      // "a\tb\r\nc\r\n" becomes "a\tb" and "c". Text made only of newlines still gives one empty
      // line.
      var targetCollection = dataGrid.ItemsSource as IList;
      if (targetCollection == null)
      {
        return;
      }

      var collectionType = dataGrid.ItemsSource.GetType().GetGenericBase();
      if (collectionType == null)
      {
        return;
      }

      // New rows are created from this type with Activator.CreateInstance, which needs a public
      // parameterless constructor.
      var elementType = collectionType.GetGenericArguments()[0];

      var view = CollectionViewSource.GetDefaultView(targetCollection);
      if (view == null)
      {
        return;
      }

      // An empty list gets one new element so the loop has a row to move onto.
      if (targetCollection.Count < 1)
      {
        CreateCollectionElement(elementType, targetCollection);
      }

      foreach (var line in lines)
      {
        // 次の行をカレントにする
        if (view.CurrentItem != null && view.CurrentItem.GetType() == elementType)
        {
          // From a current row the cursor moves to the next one, so the first line lands on the
          // row after the current item. Past the end, a new element is appended and made current.
          if (!view.MoveCurrentToNext())
          {
            CreateCollectionElement(elementType, targetCollection);
            view.MoveCurrentToLast();
          }
        }
        else
        {
          // With no current item, or one of another type, writing starts at the last item.
          view.MoveCurrentToLast();
        }

        // 行を取得する
        DataGridRow itemRow = dataGrid.ItemContainerGenerator.ContainerFromItem(view.CurrentItem) as DataGridRow;
        // A row outside the visible area may have no container yet; scrolling it into view and
        // updating layout creates one. A line whose row still has none is skipped.
        if (itemRow == null)
        {
          dataGrid.ScrollIntoView(view.CurrentItem);
          dataGrid.UpdateLayout();
          itemRow = dataGrid.ItemContainerGenerator.ContainerFromItem(view.CurrentItem) as DataGridRow;
        }

        if (itemRow != null)
        {
          // 複数セルペーストを処理する。この場合ペースト先の列も上書きするようにしてみる。
          var items = line.Split("\t".ToCharArray());

          // まずは、DataGridRow配下のすべてのTextBlockを取得する
          var textBlocks = itemRow.GetVisualChildren<TextBlock>();
          // The i-th tab field goes to the i-th TextBlock of the row, in the order
          // GetVisualChildren returns them; surplus fields or TextBlocks are ignored. For example,
          // three fields on a row with two TextBlocks write only the first two.
          for (int i = 0; i < Math.Min(textBlocks.Count, items.Count()); i++)
          {
            // ペースト先の順番を担当しているTextBlockのBindingに含まれるBindingExpressionに
            // ペースト元を突っ込む
            var binding = BindingOperations.GetBinding(textBlocks[i], TextBlock.TextProperty);
            // A skipped TextBlock still uses up its field position, so the next field goes to the
            // next TextBlock.
            if (binding == null)
            {
              continue;
            }

            var bindingExpression = textBlocks[i].GetBindingExpression(TextBlock.TextProperty);
            if (bindingExpression == null)
            {
              continue;
            }

            var dataItem = bindingExpression.DataItem;
            if (dataItem == null)
            {
              continue;
            }

            // The field string is written to the bound property path on the row's item.
            PropertyPathHelper.SetValue(dataItem, binding.Path.Path, items[i]);
          }
        }
      }
    }

    /// <summary>
    /// Appends a default instance of elementType to the list and returns it.
    /// </summary>
    private static object CreateCollectionElement(Type elementType, IList source)
    {
      var element = Activator.CreateInstance(elementType);
      source.Add(element);
      return element;
    }

    /// <summary>
    /// Copy is enabled whenever the grid has at least one selected item.
    /// </summary>
    private static void CommandCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;

      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      // アイテムが選択されていない
      if (dataGrid.SelectedItems.Count < 1)
      {
        return;
      }

      e.CanExecute = true;
    }

    private static void CommandCopyExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
      {
        return;
      }

      if (dataGrid.SelectedItems.Count < 1)
      {
        return;
      }

      // selectedItemsからNewItemPlaceholderを排除
      var selectedItems = dataGrid.SelectedItems
          .Cast<object>()
          .Where(item => item.GetType().FullName != "MS.Internal.NamedObject").ToList();

      // 内部処理のためにシリアライズ可能な形式でデータを取得する
      var dataObject = new DataObjectHelper();

      // クローンを生成してから渡す。クリップボード経由でペーストされた要素に
      // ペースト元からのイベントが伝わらないようにする目的
      dataObject.InternalData = CloneItems(selectedItems);

      // 選択部分のテキストを取得し、テキストデータとして保存する
      dataObject.TextData = GetTextForClipBoard(dataGrid);

      // Storing the same instance on the clipboard and in _copiedData lets paste later check with
      // Clipboard.IsCurrent that no other copy has replaced it.
      Clipboard.Clear();
      Clipboard.SetDataObject(_copiedData = new DataObject(dataObject));
    }

    /// <summary>
    /// Builds one line per selected row, joining the Text of all TextBlocks in the row with tabs
    /// and ending each line with a newline. Rows whose container can't be created even after
    /// scrolling are left out, so there can be fewer lines than selected items.
    /// </summary>
    private static string GetTextForClipBoard(DataGrid dataGrid)
    {
      var selectedItems = dataGrid.SelectedItems;

      var sb = new StringBuilder();
      foreach (var item in selectedItems)
      {
        var itemRow = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
        if (itemRow == null)
        {
          dataGrid.ScrollIntoView(item);
          dataGrid.UpdateLayout();
          itemRow = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
        }

        if (itemRow != null)
        {
          var textBlocks = itemRow.GetVisualChildren<TextBlock>();
          var line = string.Join("\t", textBlocks.Select(b => b.Text));
          sb.AppendLine(line);
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Deep-copies the list by binary serialization in a Clone streaming context. Every item, and
    /// everything it references, must be serializable or Serialize throws. The result is null when
    /// the deserialized object is not a List&lt;object&gt;.
    /// </summary>
    private static List<object> CloneItems(IList<object> source)
    {
      using (var ms = new MemoryStream())
      {
        var bf = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
        bf.Serialize(ms, source);

        ms.Position = 0;
        return bf.Deserialize(ms) as List<object>;
      }
    }
  }
}
