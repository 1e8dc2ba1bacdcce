/*
 * Builds the connection page from its XAML and binds it to a new ConnectionPageViewModel, whose
 * constructor immediately starts a device discovery.
 */
#region using

using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  #region Classes

  /// <summary>
  /// Interaction logic for ConnectionPage.xaml
  /// </summary>
  public partial class ConnectionPage : Page
  {

    #region Constructors

    public ConnectionPage()
    {
      InitializeComponent();
      DataContext = new ConnectionPageViewModel();
    }

    #endregion

  }

  #endregion
}
