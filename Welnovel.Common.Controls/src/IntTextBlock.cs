/*
 * Shows an int through Utils.ToStringEx with StringFormat, or ZeroValueText when Value is 0 and
 * that text is set; Format is not used here.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
  public class IntTextBlock: FormatedTextBlock<int>
  {
    protected override void OnDependencyPropertyChanged(string name)
    {
      RefreshView();
    }

    protected override void RefreshView()
    {
      Text = Value == 0 && ZeroValueText != null ? ZeroValueText : Utils.ToStringEx(Value, StringFormat);
    }
  }
}
