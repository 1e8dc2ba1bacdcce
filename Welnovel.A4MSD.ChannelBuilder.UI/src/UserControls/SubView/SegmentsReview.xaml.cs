/*
 * WPF control exposing a ClassicViewModel as the bindable ClassicViewModel dependency property,
 * null by default; logic added to the wrapper would be bypassed because bindings call GetValue and
 * SetValue directly.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
public partial class SegmentsReview : UserControl
{
  public static readonly DependencyProperty ClassicViewModelProperty =
  DependencyProperty.Register("ClassicViewModel", typeof(ClassicViewModel), typeof(SegmentsReview));

  public SegmentsReview()
  {
    InitializeComponent();
  }

  public ClassicViewModel ClassicViewModel
  {
    get { return (ClassicViewModel)GetValue(ClassicViewModelProperty); }
    set { SetValue(ClassicViewModelProperty, value); }
  }
}
}
