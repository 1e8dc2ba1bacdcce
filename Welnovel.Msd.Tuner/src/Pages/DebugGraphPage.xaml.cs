/*
 * Builds the debug graph page from its XAML and binds it to a new DebugGraphPageViewModel.
 */
#region using

using System.Windows.Controls;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  #region Classes

  /// <summary>
  /// Interaction logic for DebugGraphPage.xaml
  /// </summary>
  public partial class DebugGraphPage : Page
  {

    #region Constructors

    public DebugGraphPage()
    {
      InitializeComponent();
      DataContext = new DebugGraphPageViewModel();
    }

    #endregion
  }

  #endregion
}
