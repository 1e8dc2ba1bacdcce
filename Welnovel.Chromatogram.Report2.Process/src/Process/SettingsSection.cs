/*
 * Groups the Parameters of one report section with its Id, display Name, Version and flags,
 * raising PropertyChanged on every property set. A section renders only when its Id equals a class
 * name in the Sections namespace, because Report.Render and ReportSettings.CheckOldVersions find
 * the section class from it by reflection. Version is compared with that class's own Version.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Report2.Annotations;
using Welnovel.Chromatogram.Report2.Sections;

namespace Welnovel.Chromatogram.Report2.Process {
    public class SettingsSection : INotifyPropertyChanged {
        private int _version;
        private string _id;
        private string _name;
        private bool _isActive;
        private bool _isLock;
        private ObservableCollection<Parameter> _parameters;

        public int Version {
            get { return _version; }
            set {
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        public string Id {
            get { return _id; }
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        public string Name {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public bool IsActive {
            get { return _isActive; }
            set { _isActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        public bool IsLock {
            get { return _isLock; }
            set { _isLock = value; OnPropertyChanged(nameof(IsLock)); }
        }

        public ObservableCollection<Parameter> Parameters {
            get { return _parameters; }
            set { _parameters = value; OnPropertyChanged(nameof(Parameters)); }
        }

        public string GetName() {
            // Matched by parameter Id, not by Name as in ReportHelper; a missing HideHeader
            // parameter or a true value gives an empty header, and the Value must be a bool for
            // the cast.
            var hideHeader = Parameters?.FirstOrDefault(p => p.Id == ReportSettings.HideHeader);
            if (hideHeader == null || (bool)hideHeader.Value)
                return "";
            return Name.GetResValue();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
