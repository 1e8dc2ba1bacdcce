/*
 * A DataGrid column that chooses its display and editor control for each row from the runtime type
 * of the bound value. GetValueType binds a short-lived ValueProvider to the data item through the
 * column's Binding and reads its ValueType. Both Generate methods switch on that result: ints and
 * doubles get formatted text blocks and numeric boxes, strings and enums show converted text,
 * bools get a check box or a BoolComboBox, and DateTime values get dd.MM.yyyy text and a
 * DatePicker. Whether a row is editable comes from ReadOnlyDelegate, falling back to IsReadOnly.
 * Check boxes share static sealed styles, and PrepareCellForEdit toggles the box when a click or
 * Space starts the edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
  public class DataGridUniversalColumn: DataGridBaseColumn
  {
    /// <summary>
    /// When true, bool cells show text through BoolComboBoxConverter and edit with a BoolComboBox;
    /// when false they use a CheckBox for both.
    /// </summary>
    public bool UseBoolComboBox { get; set; }

    #region constructor

    /// <summary>
    /// These bindings tie a double editor's Min and Max to this column's MinDouble and MaxDouble,
    /// one way, from the column to the editor.
    /// </summary>
    private readonly Binding MinDoubleBinding;
    private readonly Binding MaxDoubleBinding;

    /// <summary>
    /// BindingDate is created on first use by CreateBindingDate, and only when a DateTime value is
    /// displayed.
    /// </summary>
    protected Binding BindingDate;
    protected Binding EnumBinding;
    protected Binding BoolBinding;

    public DataGridUniversalColumn()
    {
      // The bool text display converts the cell value, bound to the element's DataContext, through
      // BoolComboBoxConverter.
      BoolBinding = new Binding { Converter = BoolComboBoxConverter.Instance };

      // No path is set, so the enum converter is applied to the element's DataContext, which
      // GenerateElement binds to the cell value.
      EnumBinding = new Binding
      {
        Converter = Enums.Converter
      };
      MinDoubleBinding = new Binding("MinDouble") { Mode = BindingMode.OneWay, Source = this };
      MaxDoubleBinding = new Binding("MaxDouble") { Mode = BindingMode.OneWay, Source = this };
    }
    #endregion

    #region Dependency Property

    public static readonly DependencyProperty MinDoubleProperty =
      DependencyProperty.Register("MinDouble",
                                  typeof(double),
                                  typeof(DataGridUniversalColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty MaxDoubleProperty =
      DependencyProperty.Register("MaxDouble",
                                  typeof(double),
                                  typeof(DataGridDoubleColumn),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


    public double MinDouble
    {
      get => (double)GetValue(MinDoubleProperty);
      set => SetValue(MinDoubleProperty, value);
    }

    public double MaxDouble
    {
      get => (double)GetValue(MaxDoubleProperty);
      set => SetValue(MaxDoubleProperty, value);
    }
    #endregion

    #region ReadOnly

    /// <summary>
    /// Called with the column and the row's data item to decide read-only per row; when it is null,
    /// IsReadOnly applies.
    /// </summary>
    public ReadOnlyDelegate ReadOnlyDelegate
    {
      get;
      set;
    }
    #endregion

    #region GenerateElement

    protected virtual void CreateBindingDate()
    {
      // Only the path is copied from the column's Binding, which must be a Binding for this cast
      // to succeed; other settings such as converter or source are not carried over.
      BindingDate = new Binding(((Binding)Binding).Path.Path);
      // Dates show as two-digit day, dot, two-digit month, dot, four-digit year.
      BindingDate.StringFormat = "{0:dd.MM.yyyy}";
    }

    protected virtual ValueType GetValueType(object dataItem)
    {
      // A new provider is made on every call, so the type is decided separately for each cell from
      // the row's current value.
      var valueProvider = new ValueProvider();
      valueProvider.DataContext = dataItem;
      ApplyBinding(valueProvider, ValueProvider.ValueProperty, Binding);
      return valueProvider.ValueType;
    }

    protected virtual void DefaultApply(FrameworkElement element, bool isEdit = false)
    {
      SyncProperties(element);

      // A check box keeps the style set by ApplyCheckBoxStyle instead of receiving the column's
      // element style.
      if (element is CheckBox)
      {
        return;
      }
      ApplyStyle(isEdit, false, element);
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      if (dataItem == CollectionView.NewItemPlaceholder)
      {
        return new TextBlock();
      }

      switch (GetValueType(dataItem))
      {
        case ValueType.vtInt:
          {
            var element = new IntTextBlock();
            DefaultApply(element);
            ApplyBinding(element, FormatedTextBlock<int>.ValueProperty);
            return element;
          }
        case ValueType.vtDouble:
          {
            var elementDouble = new DoubleTextBlock();
            DefaultApply(elementDouble);
            ApplyBinding(elementDouble, FormatedTextBlock<double>.ValueProperty);
            ApplyFormat(elementDouble, FormatedTextBlock<double>.FormatProperty);
            ApplyStringFormat(elementDouble, FormatedTextBlock<double>.StringFormatProperty);
            ApplyZeroValue(elementDouble, FormatedTextBlock<double>.ZeroValueTextProperty);
            return elementDouble;
          }
        // Strings go through the same path as enums, so their text also passes through
        // Enums.Converter.
        case ValueType.vtString:
        case ValueType.vtEnum:
          {
            var elementEnum = new TextBlock();
            DefaultApply(elementEnum);
            ApplyBinding(elementEnum, FrameworkElement.DataContextProperty);
            ApplyBinding(elementEnum, TextBlock.TextProperty, EnumBinding);
            return elementEnum;
          }
        case ValueType.vtBool:
          if (UseBoolComboBox)
          {
            var tb = new TextBlock();
            DefaultApply(tb);
            ApplyBinding(tb, FrameworkElement.DataContextProperty);
            ApplyBinding(tb, TextBlock.TextProperty, BoolBinding);
            return tb;
          }
          
          // With UseBoolComboBox off, display and editing both use a check box; display passes
          // false, which selects the hit-test-invisible display style.
          return GenerateCheckBox(false, cell);
          
        case ValueType.vtDateTime:
          {
            // The date binding is built once and then shared by every later DateTime cell in this
            // column.
            if (BindingDate == null)
            {
              CreateBindingDate();
            }
            
            var elementDateTime = new TextBlock();
            DefaultApply(elementDateTime);
            ApplyBinding(elementDateTime, TextBlock.TextProperty, BindingDate);
            return elementDateTime;
          }
        // Value types not handled above get an empty, unbound TextBlock.
        default:
          return new TextBlock();
      }
    }
    #endregion

    #region GenerateEditElement

    /// <summary>
    /// A non-null delegate always overrides IsReadOnly, even when it returns false for a column
    /// marked read-only.
    /// </summary>
    private bool GetIsReadOnly(object dataItem) => ReadOnlyDelegate?.Invoke(this, dataItem) ?? IsReadOnly;

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      if (GetIsReadOnly(dataItem))
      {
        // A read-only row gets its display element as the editor, so the cell looks the same when
        // editing starts.
        return GenerateElement(cell, dataItem);
      }

      switch (GetValueType(dataItem))
      {
        case ValueType.vtInt:
          {
            var elementInt = new IntTextBox() { SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(elementInt);
            DefaultApply(elementInt, true);
            ApplyBinding(elementInt, IntTextBox.ValueProperty);
            return elementInt;
          }
        case ValueType.vtDouble:
          {
            var elementDouble = new DoubleTextBox() { SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(elementDouble);
            DefaultApply(elementDouble, true);
            ApplyBinding(elementDouble, DoubleTextBox.ValueProperty);
            // The value uses the column's main binding; the limits follow the column's MinDouble
            // and MaxDouble.
            ApplyBinding(elementDouble, DigitTextBox<double>.MinProperty, MinDoubleBinding);
            ApplyBinding(elementDouble, DigitTextBox<double>.MaxProperty, MaxDoubleBinding);
            return elementDouble;
          }
        case ValueType.vtString:
          {
            var elementString = new TextBox();
            SetupBorderThickness(elementString);
            // The Loaded handler selects all text once the box is in the tree; selecting earlier
            // would have nothing to act on.
            if (SelectAllOnLoaded)
            {
              elementString.Loaded += textBox_Loaded;
            }
            DefaultApply(elementString, true);
            ApplyBinding(elementString, TextBox.TextProperty);
            return elementString;
          }
        case ValueType.vtDateTime:
          {
            // The DatePicker gets SyncProperties but no ApplyStyle; for it, the Loaded handler
            // gives focus instead of selecting text.
            var elementDateTime = new DatePicker();
            SetupBorderThickness(elementDateTime);
            if (SelectAllOnLoaded)
            {
              elementDateTime.Loaded += textBox_Loaded;
            }

            SyncProperties(elementDateTime);
            ApplyBinding(elementDateTime, DatePicker.SelectedDateProperty);
            return elementDateTime;
          }
        case ValueType.vtEnum:
          {
            // The enum combo box is not styled through ApplyStyle, and its selected value binds
            // directly to the cell value.
            var elementEnum = new EnumComboBox();
            SetupBorderThickness(elementEnum);
            SyncProperties(elementEnum);
            ApplyBinding(elementEnum, Selector.SelectedValueProperty);
            return elementEnum;
          }
        case ValueType.vtBool:
          if (UseBoolComboBox)
          {
            var elementCmb = new BoolComboBox();
            SetupBorderThickness(elementCmb);
            SyncProperties(elementCmb);
            ApplyBinding(elementCmb, Selector.SelectedValueProperty);
            return elementCmb;
          }

          return GenerateCheckBox(true, cell);

        default:
          // Unknown value types get an unbound, empty TextBox.
          return new TextBox();
      }
    }
    #endregion
    #region Events

    /// <summary>
    /// The handler detaches itself first so it runs only on the first load; a TextBox selects all
    /// its text and a DatePicker takes focus.
    /// </summary>
    private void textBox_Loaded(object sender, RoutedEventArgs e)
    {
      ((FrameworkElement)sender).Loaded -= textBox_Loaded;

      TextBox textBox = sender as TextBox;
      if (textBox != null)
      {
        textBox.SelectAll();
        return;
      }

      DatePicker dt = sender as DatePicker;
      if (dt != null)
      {
        dt.Focus();
      }
    }
    #endregion

    #region CheckBox

    /// <summary>
    /// Styles are cached in static fields and shared by every instance; the first access needs
    /// Application.Current with an "Analytic3CheckBoxStyle" resource, because FindResource throws
    /// when the key is missing.
    /// </summary>
    private static Style _defaultCheckBoxElementStyle;
    private static Style _defaultCheckBoxEditingElementStyle;

    public static Style DefaultCheckBoxElementStyle
    {
      get
      {
        if (_defaultCheckBoxElementStyle != null)
        {
          return _defaultCheckBoxElementStyle;
        }

        // The display style turns off hit testing and focus, so the check box does not take
        // clicks; they reach the cell instead.
        var style = new Style(typeof(CheckBox))
                    {
                      BasedOn = (Style)Application.Current.FindResource("Analytic3CheckBoxStyle"),
                      Setters =
                      {
                        new Setter(FrameworkElement.IsHitTestVisibleProperty, false),
                        new Setter(FrameworkElement.FocusableProperty, false),
                        new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                        new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center)
                      }
                    };
        // Sealing makes the style read-only, which is what allows one instance to be shared across
        // all columns.
        style.Seal();
        _defaultCheckBoxElementStyle = style;

        return _defaultCheckBoxElementStyle;
      }
    }

    public static Style DefaultCheckBoxEditingElementStyle
    {
      get
      {
        if (_defaultCheckBoxEditingElementStyle != null)
        {
          return _defaultCheckBoxEditingElementStyle;
        }

        // The editing style keeps hit testing and focus on, so the user can toggle the box, and
        // aligns it to the top instead of the center.
        var style = new Style(typeof(CheckBox))
                    {
                      BasedOn = (Style)Application.Current.FindResource("Analytic3CheckBoxStyle"),
                      Setters =
                      {
                        new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                        new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top)
                      }
                    };
        style.Seal();
        _defaultCheckBoxEditingElementStyle = style;

        return _defaultCheckBoxEditingElementStyle;
      }
    }


    private CheckBox GenerateCheckBox(bool isEditing, DataGridCell cell)
    {
      // A check box already sitting in the cell is reused, so switching between display and edit
      // restyles the same control instead of replacing it.
      var checkbox = (cell != null ? cell.Content as CheckBox : null) ?? new CheckBox();
      ApplyCheckBoxStyle(isEditing, true, checkbox);


      // Local alignment values take precedence over the style setters, so the box is centered in
      // both modes.
      checkbox.VerticalAlignment = VerticalAlignment.Center;
      checkbox.HorizontalAlignment = HorizontalAlignment.Center;
      ApplyBinding(checkbox, ToggleButton.IsCheckedProperty);

      return checkbox;
    }

    protected void ApplyCheckBoxStyle(bool isEditing, bool defaultToElementStyle, FrameworkElement element)
    {
      var style = PickCheckBoxStyle(isEditing, defaultToElementStyle);
      if (style == null)
      {
        return;
      }

      element.Style = style;
    }

    /// <summary>
    /// Editing picks the editing default and falls back to ElementStyle only when that is null;
    /// display always uses the display default.
    /// </summary>
    protected Style PickCheckBoxStyle(bool isEditing, bool defaultToElementStyle)
    {
      Style style;
      if (isEditing)
      {
        style = DefaultCheckBoxEditingElementStyle;
        if (defaultToElementStyle && style == null)
        {
          style = ElementStyle;
        }
      }
      else
      {
        style = DefaultCheckBoxElementStyle;
      }

      return style;
    }

    /// <summary>
    /// Non-check-box editors get the base behavior. For a check box the prior IsChecked is
    /// returned, which the DataGrid hands back on cancel so the state can be restored.
    /// </summary>
    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
      var checkBox = editingElement as CheckBox;
      if (checkBox == null)
      {
        return base.PrepareCellForEdit(editingElement, editingEventArgs);
      }


      checkBox.Focus();
      var result = checkBox.IsChecked;


      // && binds tighter than ||, so the box toggles on a left press over the box, or on a Space
      // key press.
      if (IsMouseLeftButtonDown(editingEventArgs) && IsMouseOver(checkBox, editingEventArgs) ||
        IsSpaceKeyDown(editingEventArgs))
      {
        // Toggle worked through: true becomes false, false becomes true, and null stays null after
        // negation, so ?? turns it into true.
        checkBox.IsChecked = !result ?? true;
      }

      return result;
    }

    private static bool IsMouseLeftButtonDown(RoutedEventArgs e)
    {
      var args = e as MouseButtonEventArgs;
      return args != null &&
             args.ChangedButton == MouseButton.Left &&
             args.ButtonState == MouseButtonState.Pressed;
    }

    private static bool IsMouseOver(CheckBox checkBox, RoutedEventArgs e)
    {
      // The direct cast is reached only after IsMouseLeftButtonDown confirmed a
      // MouseButtonEventArgs, because && short-circuits.
      var args = (MouseEventArgs)e;
      IInputElement reference = checkBox;
      return checkBox.InputHitTest(args.GetPosition(reference)) != null;
    }

    private static bool IsSpaceKeyDown(RoutedEventArgs e)
    {
      var args = e as KeyEventArgs;
      return args != null &&
             (args.KeyStates & KeyStates.Down) == KeyStates.Down &&
             args.Key == Key.Space;
    }
    #endregion
  }
}
