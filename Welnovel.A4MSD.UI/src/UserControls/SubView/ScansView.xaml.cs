/*
 * Gives a scan-list control a bindable ScansViewModel and MSConfig, both null by default. Its
 * click handlers forward add, remove, default and shift actions straight to the view model.
 * ScansViewModel must therefore be set before any of these handlers runs, or the call throws a
 * NullReferenceException.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    public partial class ScansView
    {
        public ScansView()
        {
            InitializeComponent();
        }

        #region ScansViewModel
        /// <summary>
        /// Receives every action from the click handlers below; nothing here reacts when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ScansViewModelProperty =
            DependencyProperty.Register(
              "ScansViewModel", typeof(ScansViewModel), typeof(ScansView),
              new PropertyMetadata(null));
        public ScansViewModel ScansViewModel
        {
            get { return (ScansViewModel)GetValue(ScansViewModelProperty); }
            set { SetValue(ScansViewModelProperty, value); }
        }
        #endregion
        #region Config
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register(
              "Config", typeof(MSConfig), typeof(ScansView),
              new PropertyMetadata(null));
        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
        #endregion

        /// <summary>
        /// Each handler ignores its sender and arguments and makes one view model call.
        /// </summary>
        private void AddScan(object sender, RoutedEventArgs e)
        {
            ScansViewModel.AddScan();
        }

        private void RemoveScan(object sender, RoutedEventArgs e)
        {
            ScansViewModel.RemoveScan();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            ScansViewModel.Default();
        }

        /// <summary>
        /// Passes a signed step: -1 for left here, +1 for right in ShiftRight.
        /// </summary>
        private void ShiftLeft(object sender, RoutedEventArgs e)
        {
            ScansViewModel.ShiftSelected(-1);
        }

        private void ShiftRight(object sender, RoutedEventArgs e)
        {
            ScansViewModel.ShiftSelected(1);
        }
    }
}
