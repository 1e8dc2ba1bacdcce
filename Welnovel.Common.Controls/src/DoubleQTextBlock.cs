/*
 * A text block for a nullable double. It shows ZeroValueText for exactly 0.0 when that text is
 * set, NullValueText for null, and otherwise the value formatted by Format.ToString with
 * StringFormat.
 */
using System.Windows;
using Welnovel.Controls.Common.Properties;

namespace Welnovel.Controls.Common
{
  public class DoubleQTextBlock : FormatedTextBlock<double?>
  {
    #region NullValueText

    /// <summary>
    /// Registered with DoubleQTextBlock as owner type. Changing it redraws the text at once.
    /// </summary>
    public static readonly DependencyProperty NullValueTextProperty =
      DependencyProperty.Register("NullValueText",
        typeof(string),
        typeof(DoubleQTextBlock),
        new UIPropertyMetadata(Properties.Resources.DoubleQTextBlock_NullValueTextProperty, ValChanged));

    /// <summary>
    /// Redraws as soon as NullValueText changes, without waiting for Value to change.
    /// </summary>
    private static void ValChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var o = (DoubleQTextBlock)d;
      o.RefreshView();
    }

    public string NullValueText
    {
      get => (string)GetValue(NullValueTextProperty);
      set => SetValue(NullValueTextProperty, value);
    }
    #endregion

    protected override void OnDependencyPropertyChanged(string name)
    {
      RefreshView();
    }

    protected override void RefreshView()
    {
      // The zero test comes first, and null compared with 0.0 is false, so null falls through to
      // NullValueText; a 0.0 value with ZeroValueText null is formatted like any other number.
      var result = Value == 0.0 && ZeroValueText != null ? ZeroValueText : (Value == null ? NullValueText :  Format.ToString(Value, StringFormat));
      Text = result;
    }
  }
}
