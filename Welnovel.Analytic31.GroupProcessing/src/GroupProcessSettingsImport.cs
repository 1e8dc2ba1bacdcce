/*
 * Holds the file names to import. Replacing the array raises PropertyChanged, which
 * GroupProcessSettings forwards as SettingsChanged. Changing its elements in place raises nothing.
 */
using Welnovel.Analytic31.CommonClasses;


namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настройки импорта
    /// </summary>
    public class GroupProcessSettingsImport : BasePropertyChanged {
        public GroupProcessSettingsImport() {
        }
        private string[] _fileNames;
        /// <summary>
        /// Имена файлов для импорта
        /// </summary>
        public string[] FileNames {
            get {
                return _fileNames;
            }
            set {
                _fileNames = value;
                OnPropertyChanged("FileNames");
            }
        }
    }
}
