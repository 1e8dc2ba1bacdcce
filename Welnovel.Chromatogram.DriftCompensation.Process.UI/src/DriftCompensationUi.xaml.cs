/*
 * Hosts the drift compensation editor as a plugin control whose bindings read its own properties.
 * The host calls GetUserControl, which builds a fresh instance from the plugin data and assigns
 * Settings, then Package, then ProjectPath. The Package setter may refresh the baseline
 * chromatogram and rebuilds the channel list around the current Settings, so Settings must already
 * be set. Two view event handlers follow: one reloads the latest baseline and the other keeps only
 * baseline-purpose chromatograms in the selector.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process.UI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;

    using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using Welnovel.Chromatogram.Project;
    using Welnovel.Converter.Common.CommonControls;

    /// <summary>
    /// The drift compensation UI.
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.DriftCompensation.Process")]
    public partial class DriftCompensationUi : UserControl, IEditPlugin, IPluginMetadata, INotifyPropertyChanged
    {
        private DriftCompensationSettings _settings;

        private ChromatogramPackage _package;

        private string _projectPath;

        private readonly string _filterPurpose;

        private CheckableChannels _channels;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriftCompensationUi"/> class.
        /// </summary>
        public DriftCompensationUi()
        {
            // The purpose is kept in its converter's string form because SelectorFilter compares
            // it with each chromatogram's Purpose.
            this._filterPurpose = TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline);
            
            this.InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.DriftCompensation.Process";
            }
        }

        /// <summary>
        /// Returns a new control rather than this instance, and the project path is derived from
        /// the chromatogram's file name.
        /// </summary>
        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            var fileName = ChromatogramFileNameHelper.GetChromatogramFileName(data.Package.Chromatogram);
            var projectPath = ProjectManager.GetProjectPath(fileName);

            // Settings has to be assigned before Package, because the Package setter reads
            // Settings and would otherwise dereference null.
            var userControl = new DriftCompensationUi
                             {
                                 Settings = new DriftCompensationSettings(extras, data.Package.Chromatogram),
                                 Package = data.Package,
                                 ProjectPath = projectPath
                             };

            return userControl;
        }

        /// <summary>
        /// The property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        public DriftCompensationSettings Settings
        {
            get
            {
                return this._settings;
            }

            set
            {
                this._settings = value;
                PropertyExtension.Raise(this.PropertyChanged, this, "Settings");
            }
        }

        public string ProjectPath
        {
            get
            {
                return this._projectPath;
            }

            private set
            {
                this._projectPath = value;
                PropertyExtension.Raise(this.PropertyChanged, this, "ProjectPath");
            }
        }

        public ChromatogramPackage Package
        {
            get
            {
                return this._package;
            }

            set
            {
                // A null package is ignored, which leaves the previous package and channel list in
                // place.
                if (value == null)
                {
                    return;
                }

                // When LoadLastBaseline is set, the baseline is replaced by the latest one found
                // for the incoming package.
                if (this.Settings.LoadLastBaseline)
                {
                    this.Settings.BaseLineChromatogram = this.Settings.BaseLineChromatogram;
                    this.Settings.BaseLineChromatogram = BaseLineHelper.GetLatestBaseLine(value);
                }

                this._package = value;
                PropertyExtension.Raise(this.PropertyChanged, this, "Package");

                // Only integrable channels are offered, and the new list writes its check state
                // into whichever Settings object is current at this moment.
                this.Channels = new CheckableChannels(this._package.Chromatogram.Channels.Where(ch => ch.IsIntegrable).ToArray(), this.Settings);
            }
        }

        public CheckableChannels Channels
        {
            get
            {
                return this._channels;
            }

            private set
            {
                this._channels = value;
                PropertyExtension.Raise(this.PropertyChanged, this, "Channels");
            }
        }

        private void LastCheckBoxOnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            if (checkBox == null)
            {
                return;
            }

            // IsChecked is a nullable bool, so an indeterminate state skips the lookup just as
            // false does.
            if (checkBox.IsChecked == true)
            {
                // The lookup is queued on the dispatcher, so it runs after this handler returns,
                // and the selection below still uses the baseline held before it.
                this.Dispatcher.BeginInvoke(new Action(() => { this.Settings.BaseLineChromatogram = BaseLineHelper.GetLatestBaseLine(this.Package); }));
            }

            this.ChromatogramsSelector.SelectChromatogramsByPath(new[] { this.Settings.BaseLineChromatogram });
        }

        private void SelectorFilter(object sender, ChromatogramsFilterEventArgs e)
        {
            // Only chromatograms whose purpose matches the baseline purpose string pass the
            // selector.
            e.Accepted = e.Chromatogram.Purpose == this._filterPurpose;
        }
    }
}
