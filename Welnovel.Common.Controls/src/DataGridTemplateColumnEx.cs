/*
 * A template column with a Format property, defaulting to DigitFormat.DefaultFormat, that it
 * pushes onto every generated display and editing element. The value reaches each element through
 * the attached AttachedFormat.Format property, so content inside the cell template can read it.
 * FormatBinding is built once with the column as source and OneWay mode, so a later Format change
 * reaches cells already on screen. ApplyFormat lets derived columns bind the same value to some
 * other property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
  #region DataGridTemplateColumnEx

  public class DataGridTemplateColumnEx: DataGridTemplateColumn
  {
    #region constructor
    private readonly Binding FormatBinding;

    public DataGridTemplateColumnEx()
    {
      FormatBinding = new Binding("Format") { Mode = BindingMode.OneWay, Source = this };
    }

    #endregion

    #region Dependency Property

    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.Register("Format",
                                  typeof(DigitFormat),
                                  typeof(DataGridTemplateColumnEx),
                                  new UIPropertyMetadata(DigitFormat.DefaultFormat));

    public DigitFormat Format
    {
      get => (DigitFormat)GetValue(FormatProperty);
      set => SetValue(FormatProperty, value);
    }

    #endregion

    #region ApplyProps


    protected void ApplyFormat(DependencyObject target, DependencyProperty property)
    {
      ApplyBinding(target, property, FormatBinding);
    }
    #endregion

    #region Generate

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      var element = base.GenerateElement(cell, dataItem);
      // The element produced by the base template gets the column's format as an attached value.
      ApplyBinding(element, AttachedFormat.FormatProperty, FormatBinding);
      return element;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      var element = base.GenerateEditingElement(cell, dataItem);
      ApplyBinding(element, AttachedFormat.FormatProperty, FormatBinding);
      return element;
    }

    /// <summary>
    /// A null binding clears any existing binding on the property rather than leaving the old one
    /// attached.
    /// </summary>
    protected void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase bind)
    {
      var bindingBase = bind;

      if (bindingBase != null)
      {
        BindingOperations.SetBinding(target, property, bindingBase);
      }
      else
      {
        BindingOperations.ClearBinding(target, property);
      }
    }

    #endregion
  }

  #endregion
}
