/*
 * Gives a control two bindable inputs, a TikModeViewModel and an MSConfig, as dependency
 * properties. Both default to null and have no change callbacks, so setting them only stores the
 * value for bindings to use.
 */
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    public partial class BaseTikModeView
    {
        public BaseTikModeView()
        {
            InitializeComponent();
        }

        #region TikMode
        /// <summary>
        /// Holds the tik mode view model; it is null until a binding or caller supplies one.
        /// </summary>
        public static readonly DependencyProperty TikModeProperty =
            DependencyProperty.Register(
              "TikMode", typeof(TikModeViewModel), typeof(BaseTikModeView),
              new PropertyMetadata(null));
        public TikModeViewModel TikMode
        {
            get { return (TikModeViewModel)GetValue(TikModeProperty); }
            set { SetValue(TikModeProperty, value); }
        }
        #endregion
        #region Config
        /// <summary>
        /// Holds the configuration as a separate input from the view model; it also defaults to
        /// null.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register(
              "Config", typeof(MSConfig), typeof(BaseTikModeView),
              new PropertyMetadata(null));
        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
        #endregion

    }
}
