using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.SequenceReview.UI.UserControl
{
  /// <summary>
  /// Top control of the review result: the chromatograms of the reviewed runs; choosing one opens
  /// it in the view.
  /// </summary>
  public partial class GroupProcessSelector
  {
    public GroupProcessSelector(List<ChromatogramPackageEx> packagesEx)
    {
      InitializeComponent();
      PackagesBox.ItemsSource = packagesEx;
    }

    private void PackagesBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var packageEx = PackagesBox.SelectedItem as ChromatogramPackageEx;
      var view = DataContext as IAnalytic31View;
      if (packageEx != null && view != null)
      {
        view.OpenOrMove(packageEx.ProviderString);
      }
    }
  }
}
