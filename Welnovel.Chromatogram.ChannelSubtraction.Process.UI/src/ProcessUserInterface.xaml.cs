/*
 * Holds the values the panel binds to. Each setter stores its value in a backing field, then
 * raises PropertyChanged with the property's own name so the bindings refresh. Process assigns all
 * of these once when it creates the view. Only SubtrahendChannelNames is reassigned afterward,
 * each time the subtrahend chromatogram reloads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.ChannelSubtraction.Process.UI
{
    [DesignTimeVisible(false)]
    public partial class ProcessUserInterface : INotifyPropertyChanged
    {
        private ChannelSubtractionSettings _settings;
        /// <summary>
        /// The settings object is the one whose property-change events Process subscribes to, so
        /// edits made through the bindings trigger the reload.
        /// </summary>
        public ChannelSubtractionSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        private string _projectPath;
        public string ProjectPath
        {
            get { return _projectPath; }
            set
            {
                _projectPath = value;
                PropertyChanged.Raise(this, "ProjectPath");
            }
        }

        private string _minuendChromatogramPath;
        public string MinuendChromatogramPath
        {
            get { return _minuendChromatogramPath; }
            set
            {
                _minuendChromatogramPath = value;
                PropertyChanged.Raise(this, "MinuendChromatogramPath");
            }
        }

        /// <summary>
        /// The setter stores the assigned sequence by reference; Process passes an array built from
        /// the channel names.
        /// </summary>
        private IEnumerable<string> _minuendChannelNames;
        public IEnumerable<string> MinuendChannelNames
        {
            get { return _minuendChannelNames; }
            set
            {
                _minuendChannelNames = value;
                PropertyChanged.Raise(this, "MinuendChannelNames");
            }
        }

        private IEnumerable<string> _subtrahendChannelNames;
        public IEnumerable<string> SubtrahendChannelNames
        {
            get { return _subtrahendChannelNames; }
            set
            {
                _subtrahendChannelNames = value;
                PropertyChanged.Raise(this, "SubtrahendChannelNames");
            }
        }

        /// <summary>
        /// InitializeComponent loads the XAML layout. Process sets the properties after
        /// construction, and their change notifications update the bindings.
        /// </summary>
        public ProcessUserInterface()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
