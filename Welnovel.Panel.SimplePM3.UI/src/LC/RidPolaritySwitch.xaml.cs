/*
 * A switch editor whose only output is a change: each click writes a new random identifier to the
 * bound param's Assigned, so each click yields a different value.
 */
namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Plugin.Common;
    using Welnovel.Panel.UI.ExtControls.Common;

    /// <summary>
    /// Логика взаимодействия для RidPolaritySwitch.xaml
    /// </summary>
    public partial class RidPolaritySwitch : UserControl, ISimpleExtEdit
    {
        private Param _param;

        const string Id = "OKFRID_Polarity";

        string IPluginMetadata.Id
        {
            get
            {
                return Id;
            }
        }

        public RidPolaritySwitch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns this same instance on each call and rebinds it to the latest param.
        /// </summary>
        public object GetEditor(Param param)
        {
            _param = param;
            return this;
        }

        private void SwitchClick(object sender, RoutedEventArgs e)
        {
            // The "N" format gives 32 hex digits without hyphens. Relies on GetEditor having set
            // _param first.
            _param.Assigned = Guid.NewGuid().ToString("N");
        }
    }
}
