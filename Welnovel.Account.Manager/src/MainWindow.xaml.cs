using System.Windows;
using Welnovel.Account.Manager.ViewModels;

namespace Welnovel.Account.Manager
{
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
      // The view model asks for an administrator's login once the window has loaded.
      Loaded += ((MainWindowViewModel) DataContext).OnLoaded;
    }
  }
}
