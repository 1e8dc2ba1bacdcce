/*
 * Exposes one bindable flag, IsClassicMode, on a segment control. It defaults to true, so the
 * control starts in classic mode unless told otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    public partial class SegmentView
    {
        public SegmentView()
        {
            InitializeComponent();
        }

        #region IsClassicMode
        /// <summary>
        /// Defaults to true; there is no change callback, so a new value only reaches bindings.
        /// </summary>
        public static readonly DependencyProperty IsClassicModeProperty =
            DependencyProperty.Register(
              "IsClassicMode", typeof(bool), typeof(SegmentView),
              new PropertyMetadata(true));
        public bool IsClassicMode
        {
            get { return (bool)GetValue(IsClassicModeProperty); }
            set { SetValue(IsClassicModeProperty, value); }
        }
        #endregion
    }
}
