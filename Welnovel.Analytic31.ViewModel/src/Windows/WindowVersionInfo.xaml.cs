/*
 * Window whose only code loads its XAML-defined content.
 */
namespace Welnovel.Analytic31.ViewModel.Windows
{
  public partial class WindowVersionInfo
  {
    public WindowVersionInfo()
    {
      InitializeComponent();
    }
  }
}
