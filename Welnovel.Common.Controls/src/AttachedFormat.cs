/*
 * Adds an attached Format property that carries a DigitFormat on any UIElement and defaults to
 * null. DataGridTemplateColumnEx binds it on every cell element it generates, so templated content
 * can read the column's format.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
  public static class AttachedFormat
  {
    #region Dependency property Format

    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.RegisterAttached("Format",
        typeof(DigitFormat),
        typeof(AttachedFormat),
        new PropertyMetadata(null));

    public static void SetFormat(UIElement element, DigitFormat value)
    {
      element.SetValue(FormatProperty, value);
    }
    public static DigitFormat GetFormat(UIElement element)
    {
      return (DigitFormat)element.GetValue(FormatProperty);
    }
    #endregion
  }
}
