/*
 * Shows a double through Format.ToString with StringFormat, or ZeroValueText when Value is exactly
 * 0.0 and that text is non-null; the text is rebuilt on any property change.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
  public class DoubleTextBlock: FormatedTextBlock<double>
  {
    protected override void OnDependencyPropertyChanged(string name)
    {
      RefreshView();
    }

    protected override void RefreshView()
    {
      var result = Value == 0.0 && ZeroValueText != null ? ZeroValueText : Format.ToString(Value, StringFormat);
      Text = result;
    }
  }
}
