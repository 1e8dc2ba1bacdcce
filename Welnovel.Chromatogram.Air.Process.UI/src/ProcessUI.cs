/*
 * Edit plugin with a fixed id. When the host asks for an editor, it wraps the supplied Extras in
 * AirSettings and hands them to a user control. That control exposes them as a bindable Settings
 * property and raises a change notification whenever the property is assigned.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Air.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Air.Process")]
    public class Process : IEditPlugin, IPluginMetadata
    {
        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.Air.Process"; }
        }

        object IEditPlugin.GetUserControl(Model.PluginData data, Extras settings)
        {
            return new ProcessUserInterface { Settings = new AirSettings(settings) };
        }
    }

    [DesignTimeVisible(false)]
    public partial class ProcessUserInterface : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private AirSettings _settings;
		public AirSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                // Notifies on every set, even when the same instance is assigned again.
                PropertyChanged.Raise(this, "Settings");
            }
        }
		
        public ProcessUserInterface()
        {
            InitializeComponent();
        }
    }
}
