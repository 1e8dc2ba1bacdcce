/*
 * Code-behind whose constructor just loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Welnovel.Periphery.LAS2.UI.ColumnControl
{
  public partial class ModeColumnViewControl : UserControl
  {
    public ModeColumnViewControl()
    {
      InitializeComponent();
    }
  }
}
