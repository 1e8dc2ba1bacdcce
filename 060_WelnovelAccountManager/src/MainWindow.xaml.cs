using System.Windows;

namespace Welnovel.Account.Manager
{
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
    }
  }
}
