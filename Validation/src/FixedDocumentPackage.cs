/*
 * Holds one validation report as a change-notifying model that WPF views bind to and that XML
 * serialization saves and reads. Members marked XmlIgnore, such as the commands, the viewer, the
 * bitmaps, the logs and the browser view, stay out of the saved XML. The parameterless constructor
 * wires the three commands, reads setup values from the registry and the shared settings, and
 * starts a background scan that fills InfoHardware later. Setting NumberDfpc or NumDetector
 * rebuilds the matching row lists unless IsLoad is true, so code that restores saved rows must set
 * IsLoad first. The static path properties create their folders when they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Welnovel.Account;
using Welnovel.GLPLibrary;
using Microsoft.Win32;
using Validation.Helpers;
using Validation.Properties;
using System.Diagnostics;

namespace Validation
{
    [Serializable]
    public class FixedDocumentPackage : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Начало инициализации полей данных проекта
        /// </summary>

        //конструктор для ApproveMode
        public FixedDocumentPackage(bool isFinished, bool isReadOnly, string selectedValidationObject)
        {
            // Sets only the two mode flags and the process type. Initialization does not run here,
            // so the three commands stay null, DataStore, BuildVersion and the folder values stay
            // unset, and no hardware scan starts.
            IsFinished = isFinished;
            IsReadOnly = isReadOnly;
            SelectedValidationObject = selectedValidationObject;
        }

        //конструктор для EditMode
        public FixedDocumentPackage()
        {
            // XmlSerializer needs a public parameterless constructor, so a package read back from
            // XML is set up here first. Saved values such as DataStore, SettingsDir or
            // BuildVersion then overwrite the ones Initialization just set.
            Initialization();
        }

        #region Пути для сохранения и чтения файлов-источников.

        /// <summary>
        /// Folder of Application.ResourceAssembly. Unlike the properties below, this one creates no
        /// folder.
        /// </summary>
        public static string PathValidationApp
        {
            get
            {
                return Path.GetDirectoryName(Application.ResourceAssembly.Location);
            }
        }

        /// <summary>
        /// Root of the shared settings: a subfolder of CommonApplicationData, which is machine-wide
        /// rather than per user. This getter creates nothing, but each property below creates its
        /// own folder, and Directory.CreateDirectory also builds any missing parents, including
        /// this root.
        /// </summary>
        public static string PathDataSettings
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(
                                      Environment.SpecialFolder.CommonApplicationData), "Welnovel");
            }
        }

        public static string PathValidation
        {
            get
            {
                // Every read checks the folder and creates it when it is missing, so a caller can
                // write into the returned path at once. CreateDirectory returns without error if
                // the folder already exists, so two callers reading at the same time both get a
                // usable path.
                string fileName = Path.Combine(PathDataSettings, "Validation");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }

        public static string PathWatermarks
        {
            get
            {
                // Reading this getter first runs PathValidation's getter, so the Validation folder
                // and then Watermarks are created in that order when either is missing.
                string fileName = Path.Combine(PathValidation, "Watermarks");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }

        public static string PathImgResources
        {
            get
            {
                // PasteClipboardImage and SetImageSource write into a literal path under
                // ProgramData that has this same layout. They do not read this property.
                string fileName = Path.Combine(PathValidation, "ImgResources");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }


        public static string PathExtracted
        {
            get
            {
                // Created on first read, as with the other Validation subfolders.
                string fileName = Path.Combine(PathValidation, "Extracted");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }

        public static string PathDocuments
        {
            get
            {
                // Same create-on-read rule, under the Validation folder.
                string fileName = Path.Combine(PathValidation, "Documents");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }


        public static string PathProfiles
        {
            get
            {
                // The profiles folder sits beside the Validation folder, not inside it. Its
                // relative part has two levels, and CreateDirectory builds both in one call.
                string fileName = Path.Combine(PathDataSettings, @"Welnovel.Panel.UI\Profiles");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }

        public static string PathDiagnosticLogs
        {
            get
            {
                // The log folder is three levels under the settings root. All three are created
                // together when missing.
                string fileName = Path.Combine(PathDataSettings, @"Logs\Welnovel.Panel.UI\DiagnosticLog");
                if (!Directory.Exists(fileName)) Directory.CreateDirectory(fileName);
                return fileName;
            }
        }

        #endregion

        private void Initialization()
        {
            // If any step throws, the exception is logged and the later steps are skipped. For
            // example, a failing registry read leaves the hardware scan unstarted and leaves the
            // folder and audit values unset.
            try
            {
                // The commands are created first, so they exist even when a later step throws.
                GotoBrowserCommand = new SelectionCommand(GotoBrowser);
                HyperlinkGotoPageCommand = new SelectionCommand(HyperlinkGotoPage);
                PasteImageCommand = new SelectionCommand(PasteImage);

                // DataStore has to be set before the scan starts, because HardwareInfo_DoWork
                // reads it on the worker thread to find its folder.
                DataStore = Analytic3DataPath.Root;
                BuildVersion = Registr.GetRegistrSoftValue("Welnovel\\Browser", "Version");
                // Returns at once. InfoHardware is filled later on a worker thread, so code that
                // reads it right after construction can still see null.
                GetHardwareInfoAsync();
                // SettingsDir and ConnectionDir copy the static paths as they are now. After that
                // they are plain stored values and do not follow the static getters. Reading
                // PathProfiles here also creates that folder.
                SettingsDir = PathDataSettings;
                ConnectionDir = PathProfiles;
                // The audit folder and the audit flag are copied once from the shared GLPCommon
                // settings. Later changes there do not reach this package.
                AuditStore = GLPCommon.RootFolder;
                AuditActive = GLPCommon.Settings.IsGLPActive;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }

        #region Методы инициализации файлов-источников.

        /// <summary>
        /// Holds the one worker of the hardware scan. A second GetHardwareInfoAsync call replaces
        /// it with a new worker.
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        private void HardwareInfo_DoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Runs on a thread-pool thread. It keeps DataStore up to and including its last
            // backslash, so D:\data\store becomes D:\data\. With no backslash, LastIndexOf gives
            // -1 and Substring(0, 0) passes an empty string. A null DataStore throws;
            // BackgroundWorker passes that exception to RunWorkerCompleted in e.Error, which is
            // never read, so InfoHardware stays null.
            InfoHardware = new HardwareInfo(DataStore.Substring(0, DataStore.LastIndexOf("\\", StringComparison.Ordinal) + 1));
        }

        private void HardwareInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork. When the worker was started from the UI thread, it runs on that
            // thread. Removing both handlers drops the worker's references to this package.
            _backgroundWorker.DoWork -= HardwareInfo_DoWork;
            _backgroundWorker.RunWorkerCompleted -= HardwareInfo_RunWorkerCompleted;
        }

        private void GetHardwareInfoAsync()
        {
            _backgroundWorker = new BackgroundWorker();
            // Both handlers are attached before RunWorkerAsync, so the worker's DoWork and
            // completion events already have them when it starts.
            _backgroundWorker.DoWork += HardwareInfo_DoWork;
            _backgroundWorker.RunWorkerCompleted += HardwareInfo_RunWorkerCompleted;
            _backgroundWorker.RunWorkerAsync();
        }

        private HardwareInfo _infoHardware;

        public HardwareInfo InfoHardware
        {
            get { return _infoHardware; }
            // Set from the worker thread. The change notice lets bound views show the scan result
            // once it arrives.
            set
            {
                _infoHardware = value;
                OnPropertyChanged("InfoHardware");
            }
        }
        #endregion

        #region Методы открытия External файлов

        [XmlIgnore]
        public ICommand GotoBrowserCommand { get; set; }
        public void GotoBrowser(object value)
        {
            try
            {
                // The command parameter is passed to the program after a slash, so a parameter
                // "Settings" becomes the argument "/Settings". A null parameter throws on
                // ToString. That exception, a missing program path and a failed start are all
                // logged here and not rethrown.
                var str = value.ToString();
                var prc = new Process { StartInfo = { FileName = Registr.GetRegistrSoftValue("Welnovel\\Browser", "AppProgram"), 
                    Arguments = "/" + str } };
                prc.Start();
            }
            catch (Exception e)
            {
                Logger.Write(e);
            }
        }

        #endregion
        #region Методы навигации по страницам

        [XmlIgnore]
        public ICommand HyperlinkGotoPageCommand { get; set; }
        public void HyperlinkGotoPage(object sender)
        {
            // The parameter is a zero-based page index, while DocumentViewer.GoToPage takes a
            // one-based page number, hence the +1: a parameter "0" opens page 1. A non-numeric
            // parameter throws FormatException, and a null DocViewer throws
            // NullReferenceException. Neither is caught here.
            DocViewer.GoToPage(Convert.ToInt32(sender.ToString()) + 1);
        }

        /// <summary>
        /// Nothing in this class sets this viewer, so it has to be assigned before
        /// HyperlinkGotoPage runs.
        /// </summary>
        [XmlIgnore]
        /*
            * DocumentViewer для окна просмотра/печати/прокрутки документа FixedDocumentPackage
            */
        public DocumentViewer DocViewer { get; set; }

        #endregion

        #region Методы копирования картинок

        [XmlIgnore]
        public ICommand PasteImageCommand { get; set; }
        public void PasteImage(object sender)
        {
            // Works only for a MenuItem whose ContextMenu was opened on an Image named "Image"
            // followed by a number, such as Image3. Any other sender returns without doing
            // anything.
            if (sender is MenuItem item)
            {
                if (!(item.Parent is ContextMenu contextMenu)) return;
                var img = contextMenu.PlacementTarget as Image;
                // A Tag of "0" takes the picture from the clipboard. Any other Tag opens the file
                // dialog.
                bool isFromClipboard = item.Tag.ToString().Equals("0");
                if (img == null) return;
                string nameImage = img.Name;

                // Removing "Image" from the name leaves only the digits, so "Image3" gives 3. A
                // name without digits leaves an empty string, and Convert.ToInt32 then throws
                // FormatException, which is not caught here.
                var numPage = Convert.ToInt32(nameImage.Replace("Image", ""));
                // The loop only looks for index numPage. A number below zero, or at or beyond
                // ImagePathList.Count, matches nothing and leaves both lists unchanged.
                // ImageBitmapList must be at least as long as ImagePathList.
                for (int i = 0; i < ImagePathList.Count; i++)
                {
                    if (numPage == i)
                    {
                        var bitimg = new BitmapImage();
                        string imagePath = SetImageSource(isFromClipboard, nameImage);
                        // Stops on both failure results of SetImageSource: the clipboard error
                        // text, or an empty path from a cancelled dialog.
                        if (imagePath == Resources.ErrorClipboardEmpty
                            || string.IsNullOrEmpty(imagePath))
                            return;
                        // Only this path list goes into the XML. ImageBitmapList is XmlIgnore, so
                        // the path is what remains of the paste after a save.
                        ImagePathList[i] = imagePath;

                        FileStream sourceImgFile = File.OpenRead(imagePath);
                        bitimg.BeginInit();
                        // OnLoad makes EndInit decode the whole image into memory. That lets the
                        // stream be closed right away and leaves the copied file unlocked, so a
                        // later paste can overwrite the same name.
                        bitimg.CacheOption = BitmapCacheOption.OnLoad;
                        bitimg.StreamSource = sourceImgFile;
                        bitimg.EndInit();
                        sourceImgFile.Close();
                        // Replacing an item in an ObservableCollection raises a Replace change, so
                        // a bound Image shows the new picture without the list being reset.
                        ImageBitmapList[i] = bitimg;
                    }
                }
            }
        }

        private string SetImageSource(bool isFromClipboard, string nameImagePath)
        {
            // Starts empty, so if the first step throws, the catch returns an empty string and
            // PasteImage stops.
            string imagePath = string.Empty;
            try
            {
                if (isFromClipboard)
                {
                    imagePath = PasteClipboardImage();
                    // A saved clipboard image comes back as a full path, which contains a
                    // backslash. Any result without a backslash is taken as error text, shown in a
                    // message box, and replaced by the clipboard error resource.
                    if (!imagePath.Contains("\\"))
                    {
                        MessageBox.Show(imagePath);
                        return Resources.ErrorClipboardEmpty;
                    }
                }
                else
                    imagePath = OpenImageFile();

                // The file-dialog branch has not created the target folder, so it is created here
                // before the copy.
                if (!Directory.Exists(@"c:\ProgramData\Welnovel\Validation\ImgResources"))
                    Directory.CreateDirectory(@"c:\ProgramData\Welnovel\Validation\ImgResources");
                // A clipboard image is named after the Image element plus .png, for example
                // Image3.png. A chosen file keeps its own extension, so photo.jpeg pasted onto
                // Image3 becomes Image3.jpeg. A cancelled dialog gives an empty path; LastIndexOf
                // then returns -1 and Substring throws, so the catch below returns that empty
                // string.
                string path = isFromClipboard ? @"c:\ProgramData\Welnovel\Validation\ImgResources\" + nameImagePath + ".png"
                    : @"c:\ProgramData\Welnovel\Validation\ImgResources\" + nameImagePath + imagePath.Substring(imagePath.LastIndexOf(".", StringComparison.Ordinal));
                // Overwrite is on, so pasting onto the same image again replaces the earlier copy.
                // In the clipboard branch, this copies the temporary image.png to the image's own
                // name.
                File.Copy(imagePath, path, true);
                return path;
            }
            catch (Exception ex)
            {
                // Any failure is logged and the source path is returned. When the dialog was
                // cancelled that path is empty, which makes PasteImage stop. Otherwise PasteImage
                // goes on with the source path instead of a copy.
                Logger.Write(ex);
                return imagePath;
            }
        }

        private string OpenImageFile()
        {
            // The filter text comes from the project resources. RestoreDirectory puts the
            // process's current directory back after the dialog closes.
            OpenFileDialog openImage = new OpenFileDialog { Filter = Resources.FilterImageFiles, RestoreDirectory = true };
            var result = openImage.ShowDialog();
            // ShowDialog returns a nullable bool, and anything other than true, such as a cancel,
            // yields an empty string.
            return result != true ? string.Empty : openImage.FileName;
        }

        private string PasteClipboardImage()
        {
            // Every clipboard paste reuses this one temporary file. SetImageSource then copies it
            // to the image's own name.
            string path = @"c:\ProgramData\Welnovel\Validation\ImgResources\image.png";

            if (Clipboard.ContainsImage())
            {
                // FileMode.CreateNew below fails if the file already exists, so any earlier copy
                // is deleted first.
                if (File.Exists(path))
                    File.Delete(path);
                // The FileStream needs the folder to exist. CreateDirectory builds it and any
                // missing parents, and does nothing if they are already there.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var image = Clipboard.GetImage();

                var encoder = new PngBitmapEncoder();
                // Encodes the clipboard BitmapSource as a single PNG frame.
                encoder.Frames.Add(BitmapFrame.Create(image));
                var stream = new FileStream(path, FileMode.CreateNew);
                encoder.Save(stream);
                stream.Close();
            }
            else
                path = Resources.ErrorClipboardEmpty;
            // Returns either the written file's path or the clipboard error text. SetImageSource
            // tells the two apart by the backslash.
            return path;
        }
        #endregion


        /// <summary>
		/// Флаг загрузки проекта
		/// </summary>
		private bool _isLoad;

        public bool IsLoad
        {
            // While this flag is true, setting NumberDfpc or NumDetector keeps the existing rows
            // instead of rebuilding them. It is a public read-write property, so the XML holds it
            // too.
            get { return _isLoad; }
            set
            {
                _isLoad = value;
                OnPropertyChanged("IsLoad");
            }
        }

        void DfpcNumberChanged(bool isLoad)
        {
            try
            {
                // Skipped during loading so that saved measurements are kept. In every other case
                // the three lists are cleared before new rows are added, so edited values in them
                // are lost.
                if (isLoad) return;
                if (FlowAccuracys.Count > 0)
                    FlowAccuracys.Clear();
                if (Leakages.Count > 0)
                    Leakages.Clear();
                if (FlowCorrections.Count > 0)
                    FlowCorrections.Clear();

                // The loop reads the clamped NumberDfpc getter, so a stored 25 builds 18 rows. A
                // count of zero or less only clears the lists. For NumberDfpc 3, each of the three
                // lists ends with three rows named with the resource prefix plus 1, 2 and 3, in
                // the same order.
                for (int i = 1; i < NumberDfpc + 1; i++)
                {
                    // A new row starts with every measured value at zero and Result false. The two
                    // criteria strings start as fixed text, the second built from the RSD resource
                    // prefix.
                    FlowAccuracy flowAccuracy = new FlowAccuracy
                    {
                        Dfpc = Resources.DfpcNumber + i.ToString(),
                        Flow = 0,
                        Measured1 = 0,
                        Measured2 = 0,
                        Measured3 = 0,
                        Average = 0,
                        AcceptanceCriteria = "0±1",
                        Rsd = 0,
                        AcceptanceCriteriaTwo = Resources.RSD + "1",
                        Result = false
                    };
                    FlowAccuracys.Add(flowAccuracy);

                    LeakCheck leakage = new LeakCheck
                    {
                        Name = Resources.DfpcNumber + i.ToString(),
                        Check = false
                    };
                    Leakages.Add(leakage);

                    // Only the name is set. Every other FlowCorrection value keeps that type's
                    // default.
                    FlowCorrection flowCorrection = new FlowCorrection { DfpcName = Resources.DfpcNumber + i.ToString() };
                    FlowCorrections.Add(flowCorrection);
                }
            }
            catch (Exception ex)
            {
                // The three lists are never created in this class. If one is still null, the
                // NullReferenceException ends up here: it is logged, and the rebuild stops
                // partway.
                Logger.Write(ex);
            }
        }

        /// <summary>
		/// Количество детекторов проекта этапа PQ
		/// </summary>
		private int _numDetector;

        void NumDetectorChanged(bool isLoad)
        {
            // Follows the same pattern as DfpcNumberChanged but has no try block. A null
            // DetectorNoiseDriftLimits therefore throws out of the NumDetector setter before its
            // change notice.
            if (isLoad) return;
            if (DetectorNoiseDriftLimits.Count > 0)
                DetectorNoiseDriftLimits.Clear();

            // The loop reads the getter, which caps the count at 4. NumDetector 2 gives "Detector
            // 1" and "Detector 2"; a stored 6 gives four rows.
            for (int i = 1; i < NumDetector + 1; i++)
            {
                DetectorNoiseDriftLimit detectorNoiseDriftLimit = new DetectorNoiseDriftLimit
                {
                    DetectorNumber = "Detector " + i.ToString()
                };
                DetectorNoiseDriftLimits.Add(detectorNoiseDriftLimit);
            }
        }

        /// <summary>
		/// Пути к графическим изображениям проекта
		/// </summary>
        private ObservableCollection<string> _imagePathList;
        public ObservableCollection<string> ImagePathList
        {
            // Indexed by image number, in step with ImageBitmapList. PasteImage writes the same
            // index in both lists, so both must be filled to the same length beforehand.
            get { return _imagePathList; }
            set
            {
                _imagePathList = value;
                OnPropertyChanged("ImagePathList");
            }
        }
        [XmlIgnore]
        public ObservableCollection<BitmapImage> ImageBitmapList
        {
            // Kept out of the XML. After a load, nothing in this class fills this list, so it
            // stays null until it is assigned.
            get { return _imageBitmapList; }
            set
            {
                _imageBitmapList = value;
                OnPropertyChanged("ImageBitmapList");
            }
        }

        private ObservableCollection<BitmapImage> _imageBitmapList;

        /// <summary>
		/// Список DetectorNoiseDriftLimit
		/// </summary>
		private ObservableCollection<DetectorNoiseDriftLimit> _detectorNoiseDriftLimits;

        public ObservableCollection<DetectorNoiseDriftLimit> DetectorNoiseDriftLimits
        {
            // Filled by NumDetectorChanged. It has to be assigned before NumDetector is set
            // outside loading.
            get { return _detectorNoiseDriftLimits; }
            set
            {
                _detectorNoiseDriftLimits = value;
                OnPropertyChanged("DetectorNoiseDriftLimits");
            }
        }

        /// <summary>
		/// Множество копий файлов проекта этапа OQ.
		/// </summary>
		private ObservableCollection<List<PairModel>> _rennodexFiles;
        public ObservableCollection<List<PairModel>> WelnovelFiles
        {
            // The backing field's name differs from the property's. The XML element takes the
            // property name.
            get { return _rennodexFiles; }
            set
            {
                _rennodexFiles = value;
                OnPropertyChanged("WelnovelFiles");
            }
        }

        /// <summary>
		/// Список пользовательских XPS-документов, дополняющих исходный отчет проекта.
		/// </summary>
		private ObservableCollection<AddedDocument> _addedXpsFiles;

        public ObservableCollection<AddedDocument> AddedXpsFiles
        {
            // A plain stored list with change notice, saved with the package.
            get { return _addedXpsFiles; }
            set
            {
                _addedXpsFiles = value;
                OnPropertyChanged("AddedXpsFiles");
            }
        }
        /// <summary>
        /// Список из учетных записей пользователей, которые работали с документом
        /// </summary>
        private ObservableCollection<List<Account>> _accounts;

        public ObservableCollection<List<Account>> Accounts
        {
            // Each item is itself a list of accounts, so the XML nests one list inside another.
            get { return _accounts; }
            set
            {
                _accounts = value;
                OnPropertyChanged("Accounts");
            }
        }

        /// <summary>
        /// Список номеров изображений проктов
        /// </summary>
		private ObservableCollection<int> _imagePageNumbers;

        public ObservableCollection<int> ImagePageNumbers
        {
            // A plain stored list with change notice. Nothing in this class reads it.
            get { return _imagePageNumbers; }
            set
            {
                _imagePageNumbers = value;
                OnPropertyChanged("ImagePageNumbers");
            }
        }
        /// <summary>
		/// Sha1 файлов проекта
		/// </summary>
        private ObservableCollection<Hashes> _hasheses;

        public ObservableCollection<Hashes> Hasheses
        {
            // A plain stored list with change notice, saved in the XML with the package.
            get { return _hasheses; }
            set
            {
                _hasheses = value;
                OnPropertyChanged("Hasheses");
            }
        }
        /// <summary>
		/// Список выборок проекта
		/// </summary>
		private ObservableCollection<KeyValuePair<string, string>> _logList;

		[XmlIgnore]
        public ObservableCollection<KeyValuePair<string, string>> LogList
        {
            // Kept out of the XML, so a package read from XML starts with this list null.
            get { return _logList; }
            set
            {
                _logList = value;
                OnPropertyChanged("LogList");
            }
        }

        private ObservableCollection<NewLogs> _logsCollection;

        [XmlIgnore]
        public ObservableCollection<NewLogs> LogsCollection
        {
            // Also XmlIgnore, so it is not saved and is null after a load until it is assigned.
            get { return _logsCollection; }
            set
            {
                _logsCollection = value;
                OnPropertyChanged("LogsCollection");
            }
        }

        /// <summary>
		/// Список Interruptions
		/// </summary>
		private ObservableCollection<Interruption> _interruptions;

        public ObservableCollection<Interruption> Interruptions
        {
            // A plain stored list with change notice, saved with the package.
            get { return _interruptions; }
            set
            {
                _interruptions = value;
                OnPropertyChanged("Interruptions");
            }
        }

        /// <summary>
		/// Список FlowAccuracy
		/// </summary>
		private ObservableCollection<FlowAccuracy> _flowAccuracys;

        public ObservableCollection<FlowAccuracy> FlowAccuracys
        {
            // Built in step with Leakages and FlowCorrections by DfpcNumberChanged: the row at
            // index i in each list refers to the same DFPC number.
            get { return _flowAccuracys; }
            set
            {
                _flowAccuracys = value;
                OnPropertyChanged("FlowAccuracys");
            }
        }

        /// <summary>
		/// Список TemperatureAccuracy
		/// </summary>
		private ObservableCollection<TemperatureAccuracy> _temperatureAccuracys;

        public ObservableCollection<TemperatureAccuracy> TemperatureAccuracys
        {
            // Not touched by DfpcNumberChanged, so its rows stay when NumberDfpc changes.
            get { return _temperatureAccuracys; }
            set
            {
                _temperatureAccuracys = value;
                OnPropertyChanged("TemperatureAccuracys");
            }
        }

        /// <summary>
		/// Список LeakCheck
		/// </summary>
		private ObservableCollection<LeakCheck> _leakages;

        public ObservableCollection<LeakCheck> Leakages
        {
            // Each rebuild gives every DFPC one leak row with Check false.
            get { return _leakages; }
            set
            {
                _leakages = value;
                OnPropertyChanged("Leakages");
            }
        }

        /// <summary>
		/// Список FlowCorrection
		/// </summary>
		private ObservableCollection<FlowCorrection> _flowCorrections;

        public ObservableCollection<FlowCorrection> FlowCorrections
        {
            // Each rebuild gives every DFPC one correction row carrying only its name.
            get { return _flowCorrections; }
            set
            {
                _flowCorrections = value;
                OnPropertyChanged("FlowCorrections");
            }
        }

        #region Свойства
        /// <summary>
		/// Количество DFPC проекта
		/// </summary>
        private int _numberDfpc;
        public int NumberDfpc
        {
            // The getter caps the value at 18 while the field keeps the raw number. Setting 25
            // stores 25 but reads 18, and XML saving, which goes through the getter, writes 18.
            // Negative values pass through unchanged.
            get { return _numberDfpc <= 18 ? _numberDfpc : 18; }
            set
            {
                _numberDfpc = value;
                // The rows are rebuilt before the change notice is raised, so listeners that react
                // to NumberDfpc already see the new rows.
                DfpcNumberChanged(IsLoad);
                OnPropertyChanged("NumberDfpc");
            }
        }

        /// <summary>
		/// Список имен текстбоксов проекта
		/// </summary>
		private ObservableCollection<PairModel> _namesUiElements;

        public ObservableCollection<PairModel> NamesUiElements
        {
            // A plain stored list of pairs with change notice, saved with the package.
            get { return _namesUiElements; }
            set
            {
                _namesUiElements = value;
                OnPropertyChanged("NamesUiElements");
            }
        }

        /// <summary>
		/// Путь к учетным записям аудита проекта
		/// </summary>
		private string _auditStore;
        public string AuditStore
        {
            // Initialization fills it from the shared GLPCommon settings. A loaded XML value
            // replaces it afterwards.
            get { return _auditStore; }
            set
            {
                _auditStore = value;
                OnPropertyChanged("AuditStore");
            }
        }

        /// <summary>
		/// Активен ли аудит проекта
		/// </summary>
		private bool _auditActive;

        public bool AuditActive
        {
            // Copied once from the shared settings during Initialization. It does not follow later
            // changes there.
            get { return _auditActive; }
            set
            {
                _auditActive = value;
                OnPropertyChanged("AuditActive");
            }
        }

        /// <summary>
		/// Представление браузера проекта
		/// </summary>
        [XmlIgnore]
        public BrowserView BrowserView
        {
            // XmlIgnore, so it is not saved. Nothing in this class sets it.
            get { return _browserView; }
            set
            {
                _browserView = value;
                OnPropertyChanged("BrowserView");
            }
        }
        private BrowserView _browserView;



        public int NumDetector
        {
            // Capped at 4 in the same way as NumberDfpc is capped at 18. The field keeps the raw
            // value, and saving writes the capped one.
            get { return _numDetector <= 4 ? _numDetector : 4; }
            set
            {
                _numDetector = value;
                // The rows are rebuilt before the change notice, unless IsLoad is true.
                NumDetectorChanged(IsLoad);
                OnPropertyChanged("NumDetector");
            }
        }

        /// <summary>
		/// Количество страниц в отчете
		/// </summary>
		private int _getNumberOfPages;

        public int GetNumberOfPages
        {
            // A plain stored count. Nothing in this class computes it from the viewer's document.
            get { return _getNumberOfPages; }
            set
            {
                _getNumberOfPages = value;
                OnPropertyChanged("GetNumberOfPages");
            }
        }

        /// <summary>
		/// Путь к директории профиля подключения
		/// </summary>
		private string _settingsDir;
        public string SettingsDir
        {
            get
            {
                // Initialization sets it to PathDataSettings. On a load, the saved value then
                // replaces the local one.
                return _settingsDir;
            }
            set
            {
                _settingsDir = value;
                OnPropertyChanged("SettingsDir");
            }
        }

        /// <summary>
		/// Путь к директории подключений
		/// </summary>
		private string _сonnectionDir;

        public string ConnectionDir
        {
            // Initialization sets it to PathProfiles, which also creates that folder.
            get { return _сonnectionDir; }
            set
            {
                _сonnectionDir = value;
                OnPropertyChanged("ConnectionDir");
            }
        }
        /// <summary>
        /// Список подключений
        /// </summary>
        private string _connectionList;
        public string ConnectionList
        {
            get
            {
                // A single string, not a collection, despite the property name. Nothing in this
                // class fills it.
                return _connectionList;
            }
            set
            {
                _connectionList = value;
                OnPropertyChanged("ConnectionList");
            }
        }


        /// <summary>
		/// Флаг работы программы
		/// </summary>
		public bool IsReadOnly
        {
            // The three-argument constructor sets this flag. The parameterless one leaves it
            // false.
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }
        private bool _isReadOnly;

        /// <summary>
		/// Флаг создать или опробовать
		/// </summary>
		public bool IsFinished
        {
            // Also set only by the three-argument constructor. Otherwise it stays false unless a
            // view or the XML sets it.
            get { return _isFinished; }
            set
            {
                _isFinished = value;
                OnPropertyChanged("IsFinished");
            }
        }

        private bool _isFinished;

        /// <summary>
		/// Вид процесса. IQ, PQ или OQ
		/// </summary>
		public string SelectedValidationObject
        {
            // A free string. Nothing here checks it against a fixed set of process names.
            get { return _selectedValidationObject; }
            set
            {
                _selectedValidationObject = value;
                OnPropertyChanged("SelectedValidationObject");
            }
        }
        string _selectedValidationObject;

        /// <summary>
		/// Выбранный EnginePath, пока существует только 1
		/// </summary>
		public string SelectedConnectionValue
        {
            // A plain stored string with change notice. Nothing in this class sets it.
            get { return _selectedConnectionValue; }
            set
            {
                _selectedConnectionValue = value;
                OnPropertyChanged("SelectedConnectionValue");
            }
        }
        string _selectedConnectionValue;

        /// <summary>
		/// Хранилище для данных выборок
		/// </summary>
		public string DataStore
        {
            // Feeds the hardware scan's folder. Changing it after the scan has started does not
            // run the scan again.
            get { return _dataStore; }
            set
            {
                _dataStore = value;
                OnPropertyChanged("DataStore");
            }
        }
        string _dataStore;
        #region Свойства шапки проекта

        public string BuildVersion
        {
            // Initialization fills it from a registry value. A value loaded from XML replaces it
            // afterwards.
            get { return _buildVersion; }
            set
            {
                _buildVersion = value;
                OnPropertyChanged("BuildVersion");
            }
        }
        string _buildVersion;

        /// <summary>
		/// Версии биомарсов
		/// </summary>
		public string Versions
        {
            // The file is read only while no value has been set, so a value loaded from a saved
            // report is kept. A missing or unreadable file gives an empty string.
            get
            {
                if (_versions != null)
                    return _versions;
                try
                {
                    _versions = System.IO.File.ReadAllText(@"c:\ProgramData\Welnovel\Logs\Browser\Versions.txt");
                }
                catch
                {
                    _versions = string.Empty;
                }
                // During XML saving this getter also runs, so a new report saves the file's
                // contents from its first read.
                return _versions;
            }
            set
            {
                // Setting null makes the next read go back to the file.
                _versions = value;
                OnPropertyChanged("Versions");
            }
        }
        private string _versions;

        /// <summary>
		/// Номер протокола валидации
		/// </summary>
		public string ProtocolNumber
        {
            // The header values from here to OrderNumber are plain stored strings with change
            // notice. None of them checks its format, so dates, numbers and addresses are kept
            // exactly as typed.
            get { return _protocolNumber; }
            set
            {
                _protocolNumber = value;
                OnPropertyChanged("ProtocolNumber");
            }
        }
        string _protocolNumber;

        /// <summary>
		/// Название компании
		/// </summary>
		public string CompanyName
        {
            get { return _companyName; }
            set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
        string _companyName;

        /// <summary>
		/// Адрес компании
		/// </summary>
		public string AddressCompany
        {
            get { return _addressCompany; }
            set
            {
                _addressCompany = value;
                OnPropertyChanged("AddressCompany");
            }
        }
        string _addressCompany;

        /// <summary>
		/// Идентификатор инструмента
		/// </summary>
		public string InstrumentId
        {
            get { return _instrumentId; }
            set
            {
                _instrumentId = value;
                OnPropertyChanged("InstrumentId");
            }
        }
        string _instrumentId;

        /// <summary>
		/// Тип квалификации
		/// </summary>
		public string QualificationType
        {
            get { return _qualificationType; }
            set
            {
                _qualificationType = value;
                OnPropertyChanged("QualificationType");
            }
        }
        string _qualificationType;

        /// <summary>
		/// Оператор (выполнил)
		/// </summary>
		public string Performer
        {
            get { return _performer; }
            set
            {
                _performer = value;
                OnPropertyChanged("Performer");
            }
        }
        string _performer;

        /// <summary>
		/// Проверил
		/// </summary>
		public string Checker
        {
            get { return _checker; }
            set
            {
                _checker = value;
                OnPropertyChanged("Checker");
            }
        }
        string _checker;

        /// <summary>
		/// Утвержден
		/// </summary>
		public string Approver
        {
            get { return _approver; }
            set
            {
                _approver = value;
                OnPropertyChanged("Approver");
            }
        }
        string _approver;

        /// <summary>
		/// Заказчик
		/// </summary>
		public string Customer
        {
            get { return _customer; }
            set
            {
                _customer = value;
                OnPropertyChanged("Customer");
            }
        }
        string _customer;

        /// <summary>
		/// Просмотрено
		/// </summary>
		public string Reviewer
        {
            get { return _reviewer; }
            set
            {
                _reviewer = value;
                OnPropertyChanged("Reviewer");
            }
        }
        string _reviewer;

        /// <summary>
		/// Подготовлено
		/// </summary>
		public string Prepared
        {
            get { return _prepared; }
            set
            {
                _prepared = value;
                OnPropertyChanged("Prepared");
            }
        }
        string _prepared;

        /// <summary>
		/// Одобрено
		/// </summary>
		public string Approved
        {
            get { return _approved; }
            set
            {
                _approved = value;
                OnPropertyChanged("Approved");
            }
        }
        string _approved;

        /// <summary>
		/// Протестировано
		/// </summary>
		public string Tested
        {
            get { return _tested; }
            set
            {
                _tested = value;
                OnPropertyChanged("Tested");
            }
        }
        string _tested;

        /// <summary>
		/// Дата и время выполнения
		/// </summary>
		public string Date
        {
            // Kept as text rather than a DateTime, so the XML holds whatever format was entered.
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("Date");
            }
        }
        string _date;

        /// <summary>
		/// Десятичный номер
		/// </summary>
		public string DecimalNumber
        {
            get { return _decimalNumber; }
            set
            {
                _decimalNumber = value;
                OnPropertyChanged("DecimalNumber");
            }
        }
        string _decimalNumber;

        /// <summary>
		/// Заводской номер
		/// </summary>
		public string FactoryNumber
        {
            get { return _factoryNumber; }
            set
            {
                _factoryNumber = value;
                OnPropertyChanged("FactoryNumber");
            }
        }
        string _factoryNumber;

        /// <summary>
		/// Год выпуска
		/// </summary>
		public string YearIssue
        {
            get { return _yearIssue; }
            set
            {
                _yearIssue = value;
                OnPropertyChanged("YearIssue");
            }
        }
        string _yearIssue;

        /// <summary>
		/// Поставщик
		/// </summary>
		public string Supplier
        {
            get { return _supplier; }
            set
            {
                _supplier = value;
                OnPropertyChanged("Supplier");
            }
        }
        string _supplier;

        /// <summary>
		/// IP-адрес
		/// </summary>
		public string IP
        {
            get { return _ip; }
            set
            {
                _ip = value;
                OnPropertyChanged("IP");
            }
        }
        string _ip;

        /// <summary>
		/// Номер заказа
		/// </summary>
		public string OrderNumber
        {
            get { return _orderNumber; }
            set
            {
                _orderNumber = value;
                OnPropertyChanged("OrderNumber");
            }
        }
        string _orderNumber;
        #endregion

        #region Свойства Раздела 6.1
        /// <summary>
		/// Оборудование не повреждено
		/// </summary>
		public bool EquipNotDamageOk
        {
            // The section checklist flags are plain bools, false by default and saved in the XML.
            // Nothing here links one flag to another.
            get { return _equipNotDamageOk; }
            set
            {
                _equipNotDamageOk = value;
                OnPropertyChanged("EquipNotDamageOk");
            }
        }
        private bool _equipNotDamageOk;

        /// <summary>
		/// Поставка
		/// </summary>
		public bool DeliveryPackageOk
        {
            get { return _deliveryPackageOk; }
            set
            {
                _deliveryPackageOk = value;
                OnPropertyChanged("DeliveryPackageOk");
            }
        }
        private bool _deliveryPackageOk;

        /// <summary>
		/// Электропитание
		/// </summary>
		public bool ElectricPowerOk
        {
            get { return _electricPowerOk; }
            set
            {
                _electricPowerOk = value;
                OnPropertyChanged("ElectricPowerOk");
            }
        }
        private bool _electricPowerOk;

        /// <summary>
		/// Потребляемая мощность
		/// </summary>
		public bool PowerConsumptionOk
        {
            get { return _powerConsumptionOk; }
            set
            {
                _powerConsumptionOk = value;
                OnPropertyChanged("PowerConsumptionOk");
            }
        }
        private bool _powerConsumptionOk;

        /// <summary>
		/// Температура окружающего воздуха
		/// </summary>
		public bool AmbientTemperatureOk
        {
            get { return _ambientTemperatureOk; }
            set
            {
                _ambientTemperatureOk = value;
                OnPropertyChanged("AmbientTemperatureOk");
            }
        }
        private bool _ambientTemperatureOk;

        /// <summary>
		/// Атмосферное давление
		/// </summary>
		public bool AmbientPressureOk
        {
            get { return _ambientPressureOk; }
            set
            {
                _ambientPressureOk = value;
                OnPropertyChanged("AmbientPressureOk");
            }
        }
        private bool _ambientPressureOk;

        /// <summary>
		/// Влажность воздуха
		/// </summary>
		public bool HumidityOk
        {
            get { return _humidityOk; }
            set
            {
                _humidityOk = value;
                OnPropertyChanged("HumidityOk");
            }
        }
        private bool _humidityOk;

        /// <summary>
		/// Свободная зона вокруг хромотографа
		/// </summary>
		public bool FreeSpaceAroungGcOk
        {
            get { return _freeSpaceAroungGcOk; }
            set
            {
                _freeSpaceAroungGcOk = value;
                OnPropertyChanged("FreeSpaceAroungGcOk");
            }
        }
        private bool _freeSpaceAroungGcOk;

        /// <summary>
		/// Водород из емкостей
		/// </summary>
		public bool HydrogenFromVesselOk
        {
            get { return _hydrogenFromVesselOk; }
            set
            {
                _hydrogenFromVesselOk = value;
                OnPropertyChanged("HydrogenFromVesselOk");
            }
        }
        private bool _hydrogenFromVesselOk;

        /// <summary>
		/// Водород из генератора
		/// </summary>
		public bool HydrogenFromGeneratorOk
        {
            get { return _hydrogenFromGeneratorOk; }
            set
            {
                _hydrogenFromGeneratorOk = value;
                OnPropertyChanged("HydrogenFromGeneratorOk");
            }
        }
        private bool _hydrogenFromGeneratorOk;

        /// <summary>
		/// Сжатый воздух
		/// </summary>
		public bool AirOk
        {
            get { return _airOk; }
            set
            {
                _airOk = value;
                OnPropertyChanged("AirOk");
            }
        }
        private bool _airOk;

        /// <summary>
		/// Азот
		/// </summary>
		public bool NitrogenOk
        {
            get { return _nitrogenOk; }
            set
            {
                _nitrogenOk = value;
                OnPropertyChanged("NitrogenOk");
            }
        }
        private bool _nitrogenOk;

        /// <summary>
		/// Аргон
		/// </summary>
		public bool ArgonOk
        {
            get { return _argonOk; }
            set
            {
                _argonOk = value;
                OnPropertyChanged("ArgonOk");
            }
        }
        private bool _argonOk;

        ///<summary>
	    /// Гелий
	    /// </summary>
	    public bool HeliumOk
        {
            get { return _heliumOk; }
            set
            {
                _heliumOk = value;
                OnPropertyChanged("HeliumOk");
            }
        }
        private bool _heliumOk;

        /// <summary>
		/// Газ-вытеснитель
		/// </summary>
		public bool GasCylinderOutsaidOk
        {
            get { return _gasCylinderOutsaidOk; }
            set
            {
                _gasCylinderOutsaidOk = value;
                OnPropertyChanged("GasCylinderOutsaidOk");
            }
        }
        private bool _gasCylinderOutsaidOk;

        /// <summary>
		/// Герметичность в норме
		/// </summary>
		public bool LeakCheckedOk
        {
            // A single overall flag. It is not derived from the per-DFPC Check values in Leakages.
            get { return _leakCheckedOk; }
            set
            {
                _leakCheckedOk = value;
                OnPropertyChanged("LeakCheckedOk");
            }
        }
        private bool _leakCheckedOk;

        /// <summary>
		/// Выдержка инструмента в состоянии готовности
		/// </summary>
		public bool InitializationOk
        {
            get { return _initializationOk; }
            set
            {
                _initializationOk = value;
                OnPropertyChanged("InitializationOk");
            }
        }
        private bool _initializationOk;
        #endregion

        #region Номера соответствующих стикеров IQ PQ OQ проверки
        public string IqStickerNumber
        {
            // The three sticker numbers are free strings, one per process type, and are saved
            // whichever process is selected.
            get { return _iqStickerNumber; }
            set
            {
                _iqStickerNumber = value;
                OnPropertyChanged("IqStickerNumber");
            }
        }
        private string _iqStickerNumber;

        public string OqStickerNumber
        {
            get { return _oqStickerNumber; }
            set
            {
                _oqStickerNumber = value;
                OnPropertyChanged("OqStickerNumber");
            }
        }
        private string _oqStickerNumber;

        public string PqStickerNumber
        {
            get { return _pqStickerNumber; }
            set
            {
                _pqStickerNumber = value;
                OnPropertyChanged("PqStickerNumber");
            }
        }
        private string _pqStickerNumber;
        #endregion

        /// <summary>
		/// Соответствует техническим требованиям
		/// </summary>
		public bool IQOk
        {
            // The Ok and NotOk flags for each process are separate values. Nothing here keeps them
            // exclusive, so both can be true or both false at once.
            get { return _iQOk; }
            set
            {
                _iQOk = value;
                OnPropertyChanged("IQOk");
            }
        }
        private bool _iQOk;

        /// <summary>
		/// Не соответствует техническим требованиям
		/// </summary>
		public bool IQNotOk
        {
            get { return _iQNotOk; }
            set
            {
                _iQNotOk = value;
                OnPropertyChanged("IQNotOk");
            }
        }
        private bool _iQNotOk;

        /// <summary>
		/// Соответствует техническим требованиям
		/// </summary>
		public bool PQOk
        {
            get { return _pQOk; }
            set
            {
                _pQOk = value;
                OnPropertyChanged("PQOk");
            }
        }
        private bool _pQOk;

        /// <summary>
		/// Не соответствует техническим требованиям
		/// </summary>
		public bool PQNotOk
        {
            get { return _pQNotOk; }
            set
            {
                _pQNotOk = value;
                OnPropertyChanged("PQNotOk");
            }
        }
        private bool _pQNotOk;

        /// <summary>
		/// Соответствует техническим требованиям
		/// </summary>
		public bool OQOk
        {
            get { return _oQOk; }
            set
            {
                _oQOk = value;
                OnPropertyChanged("OQOk");
            }
        }
        private bool _oQOk;

        /// <summary>
		/// Не соответствует техническим требованиям
		/// </summary>
		public bool OQNotOk
        {
            get { return _oQNotOk; }
            set
            {
                _oQNotOk = value;
                OnPropertyChanged("OQNotOk");
            }
        }
        private bool _oQNotOk;

        /// <summary>
		/// Версия программы Welnovel.Analytic
		/// </summary>
		public string AnalyticVersion
        {
            // Not set in this class, unlike BuildVersion and Versions. It holds only what a view
            // or the XML puts in.
            get { return _analyticVersion; }
            set
            {
                _analyticVersion = value;
                OnPropertyChanged("AnalyticVersion");
            }
        }
        private string _analyticVersion;

        /// <summary>
		/// Версия программы Welnovel.Panel.UI
		/// </summary>
		public string PanelVersion
        {
            get { return _panelVersion; }
            set
            {
                _panelVersion = value;
                OnPropertyChanged("PanelVersion");
            }
        }
        private string _panelVersion;

        /// <summary>
		/// ФИО 1
		/// </summary>
		public string Person1
        {
            // The three name fields are plain strings. Nothing here links them to the Accounts
            // lists.
            get { return _person1; }
            set
            {
                _person1 = value;
                OnPropertyChanged("Person1");
            }
        }
        private string _person1;

        /// <summary>
        /// ФИО 2
        /// </summary>
        public string Person2
        {
            get { return _person2; }
            set
            {
                _person2 = value;
                OnPropertyChanged("Person2");
            }
        }
        private string _person2;

        /// <summary>
		/// ФИО 3
		/// </summary>
		public string Person3
        {
            get { return _person3; }
            set
            {
                _person3 = value;
                OnPropertyChanged("Person3");
            }
        }
        private string _person3;

        /// <summary>
		/// Инструмент работает при нормальных условиях.
		/// </summary>
		public bool IgnitionOk
        {
            // The four run-state flags below are independent bools, false until set, each saved in
            // the XML.
            get { return _ignitionOk; }
            set
            {
                _ignitionOk = value;
                OnPropertyChanged("IgnitionOk");
            }
        }
        private bool _ignitionOk;

        /// <summary>
        /// Инструмент работает при нормальных условиях.
        /// </summary>
        public bool ReadyOk
        {
            get { return _readyOk; }
            set
            {
                _readyOk = value;
                OnPropertyChanged("ReadyOk");
            }
        }
        private bool _readyOk;

        /// <summary>
        /// Инструмент работает при нормальных условиях.
        /// </summary>
        public bool AnalysisOk
        {
            get { return _analysisOk; }
            set
            {
                _analysisOk = value;
                OnPropertyChanged("AnalysisOk");
            }
        }
        private bool _analysisOk;

        /// <summary>
		/// Инструмент работает при нормальных условиях.
		/// </summary>
		public bool TransferMethodOk
        {
            get { return _transferMethodOk; }
            set
            {
                _transferMethodOk = value;
                OnPropertyChanged("TransferMethodOk");
            }
        }
        private bool _transferMethodOk;

        #endregion
    }
}
