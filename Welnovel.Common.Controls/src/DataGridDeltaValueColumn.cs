/*
 * A DataGrid column that shows a double alongside a second "delta" value taken from its own
 * binding, and lets the user edit both. Display cells are DeltaValueTextBlock instances: the
 * column's main binding feeds Value, BindingDelta feeds Delta, and the base column supplies
 * format, string format and zero text. Editing cells are DeltaValueTextBox instances whose value
 * and delta limits are bound back to this column's Min, Max, MinDelta and MaxDelta. The four limit
 * bindings are built once in the constructor, so one change to a column limit reaches every editor
 * already generated. The new-item placeholder row gets an empty TextBlock, and a read-only column
 * produces no editing element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
  public class DataGridDeltaValueColumn: DataGridBaseColumn
  {
    #region Dependency Property

    /// <summary>
    /// Lower limit handed to the editor's DigitTextBox&lt;double&gt;.MinProperty; like the other
    /// three limits it defaults to 0.0 and applies only to editing cells, not display cells.
    /// </summary>
    public static readonly DependencyProperty MinProperty =
      DependencyProperty.Register("Min",
                                  typeof(double),
                                  typeof(DataGridDeltaValueColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty MaxProperty =
      DependencyProperty.Register("Max",
                                  typeof(double),
                                  typeof(DataGridDeltaValueColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Limits for the delta part, bound to DeltaValueTextBox.MinDeltaProperty and MaxDeltaProperty
    /// of the editor only.
    /// </summary>
    public static readonly DependencyProperty MinDeltaProperty =
      DependencyProperty.Register("MinDelta",
                                  typeof(double),
                                  typeof(DataGridDeltaValueColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty MaxDeltaProperty =
      DependencyProperty.Register("MaxDelta",
                                  typeof(double),
                                  typeof(DataGridDeltaValueColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    #endregion

    #region Properties

    public double Min
    {
      get => (double)GetValue(MinProperty);
      set => SetValue(MinProperty, value);
    }

    public double Max
    {
      get => (double)GetValue(MaxProperty);
      set => SetValue(MaxProperty, value);
    }

    public double MinDelta
    {
      get => (double)GetValue(MinDeltaProperty);
      set => SetValue(MinDeltaProperty, value);
    }

    public double MaxDelta
    {
      get => (double)GetValue(MaxDeltaProperty);
      set => SetValue(MaxDeltaProperty, value);
    }

    #endregion


    #region BindingDelta

    /// <summary>
    /// Binding that supplies the delta shown next to the main value; it is null until set and is
    /// applied to both display and editing elements.
    /// </summary>
    private BindingBase _bindingDelta = null;

    public virtual BindingBase BindingDelta
    {
      get => _bindingDelta;
      set
      {
        // Assigning the same reference again returns early, so no coercion or change notification
        // happens.
        if (_bindingDelta == value)
        {
          return;
        }

        _bindingDelta = value;
        // The field is updated before IsReadOnly and SortMemberPath are re-coerced, so their
        // coercion logic sees the new delta binding; listeners are notified last.
        this.CoerceValue(IsReadOnlyProperty);
        this.CoerceValue(SortMemberPathProperty);
        NotifyPropertyChanged("BindingDelta");
      }
    }

    #endregion

    #region Generate

    private readonly Binding _minBinding;
    private readonly Binding _maxBinding;
    private readonly Binding _minDeltaBinding;
    private readonly Binding _maxDeltaBinding;

    public DataGridDeltaValueColumn()
    {
      // Each binding uses the column itself as source and is OneWay, so limit changes flow from
      // the column to the editors but edits never write back into the column.
      _minBinding = new Binding("Min") { Source = this, Mode = BindingMode.OneWay };
      _maxBinding = new Binding("Max") { Source = this, Mode = BindingMode.OneWay };
      _minDeltaBinding = new Binding("MinDelta") { Source = this, Mode = BindingMode.OneWay };
      _maxDeltaBinding = new Binding("MaxDelta") { Source = this, Mode = BindingMode.OneWay };
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      // The grid's blank new-item row has no data to format, so it gets a bare TextBlock.
      if (dataItem == CollectionView.NewItemPlaceholder)
      {
        return new TextBlock();
      }

      var elementDouble = new DeltaValueTextBlock();
      SyncProperties(elementDouble);

      // Style goes on before the bindings, then Value, Format, StringFormat and ZeroValueText use
      // the base column's settings and Delta uses BindingDelta.
      ApplyStyle(false, false, elementDouble);
      ApplyBinding(elementDouble, FormatedTextBlock<double>.ValueProperty);
      ApplyFormat(elementDouble, FormatedTextBlock<double>.FormatProperty);
      ApplyStringFormat(elementDouble, FormatedTextBlock<double>.StringFormatProperty);
      ApplyZeroValue(elementDouble, FormatedTextBlock<double>.ZeroValueTextProperty);
      ApplyBinding(elementDouble, DeltaValueTextBlock.DeltaProperty, BindingDelta);

      // With colored background on, the cell gets whatever ColorBackground builds from the text
      // block and the data item, not the text block itself.
      if (IsColorBackground)
      {
        return ColorBackground(elementDouble, dataItem);
      }

      return elementDouble;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      // Returning null means a read-only column offers no editor for the cell.
      if (IsReadOnly)
      {
        return null;
      }

      // SelectAllOnLoaded is copied from the column so the editor follows the column setting.
      var elementDeltaValue = new DeltaValueTextBox{ SelectAllOnLoaded = SelectAllOnLoaded };
      SetupBorderThickness(elementDeltaValue);
      SyncProperties(elementDeltaValue);

      ApplyStyle(true, false, elementDeltaValue);

      // The main value uses the column's own binding; the delta and the four limits then use the
      // dedicated bindings built above.
      ApplyBinding(elementDeltaValue, DigitTextBox<double>.ValueProperty);

      ApplyBinding(elementDeltaValue, DeltaValueTextBox.DeltaProperty, BindingDelta);
      ApplyBinding(elementDeltaValue, DigitTextBox<double>.MinProperty, _minBinding);
      ApplyBinding(elementDeltaValue, DigitTextBox<double>.MaxProperty, _maxBinding);
      ApplyBinding(elementDeltaValue, DeltaValueTextBox.MinDeltaProperty, _minDeltaBinding);
      ApplyBinding(elementDeltaValue, DeltaValueTextBox.MaxDeltaProperty, _maxDeltaBinding);

      return elementDeltaValue;
    }

    #endregion
  }
}
