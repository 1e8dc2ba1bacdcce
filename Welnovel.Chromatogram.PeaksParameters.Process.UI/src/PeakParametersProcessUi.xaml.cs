/*
 * A WPF control, exported as an edit plugin, that shows peak-parameter settings for a chromatogram
 * package. The host calls GetUserControl, which builds a separate instance holding settings made
 * from the passed extras and chromatogram, plus the package. Setting Package runs PackageChanged,
 * which rebuilds ChannelList from the integrable channels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.PeaksParameters.Process.UI
{
    /// <summary>
    /// Interaction logic for PeakParametersProcessUi.xaml
    /// </summary>
    [PluginExport(ComponentId)]
    public partial class PeakParametersProcessUi : UserControl, IEditPlugin
    {
        /// <summary>
        /// Shared by the export attribute and the Id property, so both report the same identifier.
        /// </summary>
        private const string ComponentId = "Rennodex.Chromatogram.PeaksParameters.Process";

        public PeakParametersProcessUi() {
            InitializeComponent();
        }

        string IPluginMetadata.Id {
            get { return ComponentId; }
        }

        /// <summary>
        /// Returns a new control each call rather than configuring the instance the call is made
        /// on. Settings is assigned before Package, so the settings already exist when
        /// PackageChanged fills the channel list.
        /// </summary>
        object IEditPlugin.GetUserControl(PluginData data, Extras settings) {
            return new PeakParametersProcessUi {
                Settings = new PeaksParametersSettings(settings, data.Package.Chromatogram),
                Package = data.Package
            };
        }

        public PeaksParametersSettings Settings {
            get { return (PeaksParametersSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        private static void PackageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var owner = d as PeakParametersProcessUi;
            if (owner == null) return;
            // A null or non-package value returns here, leaving the previous ChannelList in place.
            var package = e.NewValue as ChromatogramPackage;
            if (package == null) return;
            var channels = (from c in package.Chromatogram.Channels
                            where c.IsIntegrable
                            select c.Name).ToList();
            // Puts a dash placeholder first, e.g. integrable channel A plus non-integrable B gives
            // ["–", "A"].
            channels.Insert(0, "–");
            owner.ChannelList = channels;
        }

        public ChromatogramPackage Package {
            get { return (ChromatogramPackage)GetValue(PackageProperty); }
            set { SetValue(PackageProperty, value); }
        }

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", 
            typeof(PeaksParametersSettings), typeof(PeakParametersProcessUi), new PropertyMetadata(null));

        /// <summary>
        /// Package is the only property here with a change callback.
        /// </summary>
        public static readonly DependencyProperty PackageProperty = DependencyProperty.Register("Package",
            typeof(ChromatogramPackage), typeof(PeakParametersProcessUi), 
            new FrameworkPropertyMetadata(null, PackageChanged));

        public IEnumerable<string> ChannelList
        {
            get { return (IEnumerable<string>)GetValue(ChannelListProperty); }
            set { SetValue(ChannelListProperty, value); }
        }
        public static readonly DependencyProperty ChannelListProperty = DependencyProperty.Register("ChannelList", 
            typeof (IEnumerable<string>), typeof (PeakParametersProcessUi), new PropertyMetadata(null));
    }
}
