/*
 * Gives a segment-list control a bindable ClassicViewModel and MSConfig, both null by default. Its
 * add, remove and default click handlers forward to the view model, so ClassicViewModel must be
 * set before they run. The control also implements INotifyPropertyChanged through its own event
 * and helper, separate from the change notification its dependency properties already have.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;
using System.ComponentModel;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    /// <summary>
    /// Interaction logic for SegmentsView.xaml
    /// </summary>
    public partial class SegmentsView : INotifyPropertyChanged
    {
        public SegmentsView()
        {
            InitializeComponent();
        }

        #region ClassicViewModel
        /// <summary>
        /// Receives the segment actions from the click handlers; no callback runs when it changes.
        /// </summary>
        public static readonly DependencyProperty ClassicViewModelProperty =
            DependencyProperty.Register(
              "ClassicViewModel", typeof (ClassicViewModel), typeof (SegmentsView),
              new PropertyMetadata(null));

        public ClassicViewModel ClassicViewModel
        {
            get { return (ClassicViewModel) GetValue(ClassicViewModelProperty); }
            set { SetValue(ClassicViewModelProperty, value); }
        }
        #endregion
        #region Config
        /// <summary>
        /// Holds the configuration alongside the view model, null until supplied.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register(
              "Config", typeof(MSConfig), typeof(SegmentsView),
              new PropertyMetadata(null));
        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Each handler ignores its arguments and makes one call on ClassicViewModel.
        /// </summary>
        private void AddSegment(object sender, RoutedEventArgs e)
        {
            ClassicViewModel.AddSegment();
        }

        private void RemoveSegment(object sender, RoutedEventArgs e)
        {
            ClassicViewModel.RemoveSegment();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            ClassicViewModel.Default();
        }
    }
}
