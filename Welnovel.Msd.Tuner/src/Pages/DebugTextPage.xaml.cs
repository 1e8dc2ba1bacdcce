/*
 * Builds the debug text page from its XAML and binds it to a new DebugTextPageViewModel.
 */
#region using

using System.Windows.Controls;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  #region Classes

  /// <summary>
  /// Interaction logic for DebugTextPage.xaml
  /// </summary>
  public partial class DebugTextPage : Page
  {

    #region Constructors

    public DebugTextPage()
    {
      InitializeComponent();
      DataContext = new DebugTextPageViewModel();
    }

    #endregion
  }

  #endregion
}
