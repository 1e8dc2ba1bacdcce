/*
 * Signal parameter editor. The plugin lookup creates it through GetControl, which gives the new
 * control the chromatogram it needs for channel data. When the user picks a channel, the
 * parameter's time window resets to that channel's full span.
 */
using System.Windows;
using System.Windows.Controls;
using Diagnostics.Process.Model;
using Diagnostics.Process.UI.Plugins;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.UI.PluginControls
{
    public partial class SignalParamPluginControl : UserControl, IDiagnosticUIPlugin
    {
        public static readonly DependencyProperty ChromatogramProperty = DependencyProperty.Register(nameof(Chromatogram), typeof(Chromatogram), typeof(SignalParamPluginControl), new PropertyMetadata(default(Chromatogram)));

        public Chromatogram Chromatogram
        {
            get => (Chromatogram)GetValue(ChromatogramProperty);
            set => SetValue(ChromatogramProperty, value);
        }

        public SignalParamPluginControl()
        {
            InitializeComponent();
        }

        #region Implementation of IDiagnosticUIPlugin

        public string Id => "SignalDiagnosticParam";


        public FrameworkElement GetControl(Chromatogram chromatogram)
        {
            return new SignalParamPluginControl
            {
                Chromatogram = chromatogram
            };
        }
        #endregion

        private void ChannelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox cmb)) return;
            // Handles only changes the user makes through the open drop-down. Selection changes
            // that come from bindings or from loading a DataContext leave the saved time window
            // alone.
            if (!cmb.IsDropDownOpen) return;
            if (string.IsNullOrEmpty(cmb.SelectedValue as string)) return;
            if (!(cmb.SelectedItem is Channel channel)) return;
            if (!(DataContext is SignalDiagnosticParam param)) return;

            param.TimeMin = 0;
            // TimeMax is the time of the last sample index. For example, a channel with 500
            // samples yields IndexToTime(499, false).
            param.TimeMax = channel.Samples.IndexToTime(channel.Samples.Data.Count - 1, false);
        }
    }
}
