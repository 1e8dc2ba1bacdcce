using System.Windows;

namespace Welnovel.Account.Manager
{
  public partial class App : Application
  {
  }
}
