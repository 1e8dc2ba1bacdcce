/*
 * Code-behind for a XAML user control that only loads its markup.
 */
using System.Windows.Controls;

namespace Welnovel.Periphery.LAS2.UI.ColumnControl
{
  public partial class MethodColumnControl : UserControl
  {
    public MethodColumnControl()
    {
      InitializeComponent();
    }
  }
}
