using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настройки да экспорта хроматограмм
    /// </summary>
    public class GroupProcessSettingsExport : BasePropertyChanged {
        public GroupProcessSettingsExport() {
        }
        /// <summary>
        /// Holds the export format and the target file, folder and file name template; each change
        /// is reported to the owning settings.
        /// </summary>
        private ExportType _exportType;
        private string _fileName;
        private string _folderName;
        private string _fileNameTemplate;
        /// <summary>
        /// Тиа файлов для экспорта
        /// </summary>
        public ExportType ExportType {
            get {
                return _exportType;
            }
            set {
                _exportType = value;
                OnPropertyChanged("ExportType");
            }
        }
        /// <summary>
        /// Хранить все хроматограмму в одном файле с именем
        /// </summary>
        public string FileName {
            get {
                return _fileName;
            }
            set {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// Хранить все хроматограмму в файлах в папке
        /// </summary>
        public string FolderName {
            get {
                return _folderName;
            }
            set {
                _folderName = value;
                OnPropertyChanged("FolderName");
            }
        }
        /// <summary>
        /// Шаблон имени файла
        /// </summary>
        public string FileNameTemplate {
            get {
                return _fileNameTemplate;
            }
            set {
                _fileNameTemplate = value;
                OnPropertyChanged("FileNameTemplate");
            }
        }
    }
    /// <summary>
    /// Хранит форматы
    /// </summary>
    public static class ExportExtension {
        /// <summary>
        /// These are static fields, so they can be reassigned at run time; ZChrxDesc is read from
        /// the resources once, in the culture in effect when the class first loads.
        /// </summary>
        public static string Zchrx = ".zchrx";
        public static string ZChrxDesc = Properties.Resources.ExportExtension_ZChrxDesc_Архив_хроматограмм;
    }
}
