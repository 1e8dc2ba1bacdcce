/*
 * Shows the panel's current stage as a coloured background and a line of text with elapsed time. A
 * PanelBind wraps the control's DataContext. Each of its Changed events is passed to an
 * AsyncRuner, which calls StageChanged. StageChanged repaints the grid through StageToColor and
 * raises PropertyChanged for StageStr, so bindings re-read text built from the same PanelBind
 * state.
 */
#region references

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;
using System.Windows.Media;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.ConnectionControls
{
    ///<summary>
    /// Interaction logic for ConnectionControl.xaml
    ///</summary>
    public partial class ConnectionControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Every PanelBind change reaches StageChanged through this runner rather than being
        /// handled inside the event itself.
        /// </summary>
        private readonly AsyncRuner _asyncRuner;

        private readonly PanelBind _panelBind = new PanelBind();

        public ConnectionControl()
        {
            InitializeComponent();
            // Created before the Changed subscription because PanelBindChanged uses it from the
            // first event on.
            _asyncRuner = new AsyncRuner(StageChanged, true, 100);
            _panelBind.Changed += PanelBindChanged;
        }

        private void PanelBindChanged(object obj, string name)
        {
            _asyncRuner.AsyncExecute(null);
        }

        private void StageChanged(object value)
        {
            // Converts the current stage to a brush, for example Ready gives the green brush. It
            // then notifies StageStr, so the colour and the text follow the same change.
            grd.Background = StageToColor.Instance.Convert(_panelBind.Stage, typeof(Brush), null, CultureInfo.InstalledUICulture) as Brush;
            OnPropertyChanged("StageStr");
        }

        [Localizable(false)]
        public string StageStr
        {
            get
            {
                try
                {
                    string s = null;
                    if (_panelBind.InRecord)
                    {
                        // Times are in minutes. With ShowFullTime they become hh:mm:ss, where 1.5
                        // minutes gives 00:01:30 and the hh field holds only the hour component.
                        // Otherwise the resource format receives the raw numbers.
                        s = Common.ProxyCommonSettings.ShowFullTime 
                            ? TimeSpan.FromMinutes(_panelBind.AnalyseTime).ToString(@"hh\:mm\:ss") +" / "+ TimeSpan.FromMinutes(_panelBind.AnalyseDuration).ToString(@"hh\:mm\:ss")
                            : string.Format(Properties.Resources.ConnectionControl_StageStr__0_F2_____1_F2_, _panelBind.AnalyseTime, _panelBind.AnalyseDuration);
                    }
                    else
                    {
                        s = Common.ProxyCommonSettings.ShowFullTime 
                            ? TimeSpan.FromMinutes(_panelBind.StageTime).ToString(@"hh\:mm\:ss")
                            : string.Format(Properties.Resources.ConnectionControl_StageStr__0__мин_, _panelBind.StageTime);
                    }
                    return string.Format("{0} {1}", _panelBind.Stage.ConvertToString(), s);
                }
                catch (Exception ex)
                {
                    // A failure is logged and an empty string is returned rather than the getter
                    // throwing into the binding.
                    CommonClasses.StaticLog.Log(ex, true);
                    return string.Empty;
                }
            }
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-points PanelBind at the new DataContext so that later Changed events describe the
            // current object.
            _panelBind.Bind(this.DataContext);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
