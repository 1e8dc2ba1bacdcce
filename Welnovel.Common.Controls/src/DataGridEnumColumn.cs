/*
 * A DataGrid column for enum values: it shows them as text converted by Enums.Converter and edits
 * them with an EnumComboBox. The display element's DataContext is bound to the cell value, and
 * EnumBinding, having no path, converts that DataContext into the Text. For editing, the column
 * waits until some combo box reports a non-null ItemsSource through ItemsSourceLoaded, keeps that
 * list, and hands it straight to every later editor.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
  public class DataGridEnumColumn : DataGridBaseColumn
  {
    #region Properties

    /// <summary>
    /// Item list taken from the first combo box that loaded a non-null one; until then it stays
    /// null and each new editor subscribes to ItemsSourceLoaded.
    /// </summary>
    private System.Collections.IEnumerable ItemsSource;

    protected readonly Binding EnumBinding;

    public DataGridEnumColumn()
    {
      EnumBinding = new Binding
      {
        Converter = Enums.Converter
      };
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      if (dataItem == CollectionView.NewItemPlaceholder)
      {
        return new TextBlock();
      }

      var element = new TextBlock();
      SyncProperties(element);

      ApplyStyle(false, false, element);

      ApplyBinding(element, FrameworkElement.DataContextProperty);
      ApplyBinding(element, TextBlock.TextProperty, EnumBinding);

      return element;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      if (IsReadOnly)
      {
        return null;
      }

      var element = new EnumComboBox();
      SetupBorderThickness(element);
      ApplyStyle(true, false, element);
      SyncProperties(element);
      ApplyBinding(element, Selector.SelectedValueProperty);

      // Removing before adding keeps at most one subscription of this handler on the element.
      if (ItemsSource == null)
      {
        element.ItemsSourceLoaded -= textBox_ItemsSourceLoaded;
        element.ItemsSourceLoaded += textBox_ItemsSourceLoaded;
      }
      else
      {
        element.ItemsSource = ItemsSource;
      }

      return element;
    }

    private void textBox_ItemsSourceLoaded(EnumComboBox sender, ItemsSourceEventArgs eventArgs)
    {
      // A null list is ignored and the handler stays attached, so a later load on the same box can
      // still fill the cache.
      if (eventArgs.ItemsSource == null)
      {
        return;
      }

      // Once the list is stored the handler detaches; every later editor goes through the else
      // branch and gets this list directly.
      ItemsSource = eventArgs.ItemsSource;
      sender.ItemsSourceLoaded -= textBox_ItemsSourceLoaded;
    }
    #endregion
  }
}
