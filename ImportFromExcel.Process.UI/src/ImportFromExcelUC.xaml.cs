/*
 * Lets the user pick an .xlsx workbook, lists its sheet names and fills a column-to-parameter
 * mapping that is stored as a Base64 string in the shared settings object. Settings, Params and
 * Channels are assigned from outside after construction and must be set before any binding or
 * click reads them. The open-file button calls GetSheet, which opens the package, builds Params
 * through SetParams and then saves them. Edits to the grid selection re-save the same mapping.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Microsoft.Win32;
using OfficeOpenXml;

namespace ImportFromExcel.Process.UI
{
    /// <summary>
    ///     Interaction logic for ImportFromExcelUC.xaml
    /// </summary>
    public partial class ImportFromExcelUC : UserControl, INotifyPropertyChanged
    {
        #region Field
        private List<string> _sheets = new List<string>();
        private List<string> _channelList = new List<string>();
        ImportFromExcelSettings _settings;
        #endregion

        #region Properties

        /// <summary>
        /// Raises a change notification so bindings to the other wrapper properties can re-read
        /// values from the new settings object.
        /// </summary>
        public ImportFromExcelSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public Channels Channels { get; set; }
        public ObservableCollection<Param> Params { get; set; }

        private const string Letter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        int _firstRow;
        /// <summary>
        /// Reads and writes go straight to the settings, so the backing field only mirrors the last
        /// value set and no change notification is raised.
        /// </summary>
        public int FirstRow
        {
            get { return _settings.FirstRow; }
            set
            {
                _firstRow = value;
                _settings.FirstRow = _firstRow;
            }
        }

        string _sheet;
        public string Sheet
        {
            get { return _settings.Sheet; }
            set
            {
                _sheet = value;
                _settings.Sheet = _sheet;
            }
        }

        ExcelWorkbook _workbook;

        /// <summary>
        /// Sheet names of the workbook last picked with the open-file button.
        /// </summary>
        public List<string> Sheets
        {
            get
            {
                return _sheets;
            }
            set
            {
                _sheets = value;
                OnPropertyChanged("Sheets");
            }
        }

        /// <summary>
        /// The getter rebuilds the list from Channels on every read, keeping only channels marked
        /// IsIntegrable; a null Channels throws here.
        /// </summary>
        public List<string> ChannelList
        {
            get
            {
                _channelList.Clear();
                foreach (var c in Channels.Where(c => c.IsIntegrable))
                {
                    _channelList.Add(c.Name);
                }
                return _channelList;
            }
            set { _channelList = value; }
        }

        string _channelName;

        public string ChannelName
        {
            get { return _settings.ChannelName; }
            set
            {
                _channelName = value;
                _settings.ChannelName = _channelName;
            }
        }
        #endregion

        #region Ctor

        public ImportFromExcelUC()
        {
            InitializeComponent();
        }

        #endregion Ctor

        #region Event
        private void OpenFileClick(object sender, RoutedEventArgs e)
        {
            Sheets = GetSheet();
        }
        private List<string> GetSheet()
        {
            var path = _settings.InputFile;
            // An empty stored path falls back to the root of drive C so that the dialog still gets
            // a start directory.
            path = string.IsNullOrEmpty(path) ? "C:\\" : path;
            var directory = Path.GetDirectoryName(path) ?? "C:\\";
            var open = new OpenFileDialog { InitialDirectory = directory, Filter = "XLSX files (.xlsx)|*.xlsx" };

            // On cancel the stored file and mapping are cleared, and returning null leaves Sheets
            // null.
            if (open.ShowDialog() == false)
            {
                _settings.InputFile = "";
                _settings.Params = "";
                Params.Clear();
                return null;
            }
            path = open.FileName;
            // A missing file returns null without clearing the previously stored file or mapping.
            if (!File.Exists(path))
            {
                return null;
            }
            _settings.InputFile = path;
            var excel = new ExcelPackage(new FileInfo(path));
            _workbook = excel.Workbook;
            var sheets = _workbook.Worksheets.Select(sheet => sheet.Name).ToList();
            // Params must be rebuilt before it is serialized so the stored string matches the new
            // workbook.
            SetParams();
            _settings.Params = Serializer.SerializeToBase64String(Params);
            excel.Dispose();
            return sheets;
        }

        
        private void SetParams()
        {
            // With no sheet chosen, the worksheet at index 1 is used; a chosen name not found in
            // this workbook leaves Params unchanged.
            var sheetName = string.IsNullOrEmpty(Sheet) ? _workbook.Worksheets[1].Name : Sheet;
            var sheet = _workbook.Worksheets[sheetName];
            if (sheet == null)
            {
                return;
            }
            Params.Clear();
            var i = 0;
            // A sheet with no used range has a null Dimension and yields no rows.
            var lastColumn = sheet.Dimension == null ? 0 : sheet.Dimension.End.Column;
            for (var j = 1; j <= lastColumn; j++)
            {
                // Columns get a letter suffix only while the counter is under 26, so column 1
                // becomes "1 [A]" and column 27 becomes plain "27".
                var si = i < Letter.Length ? " [" + Letter.Substring(i, 1) + "]" : string.Empty;
                var column = j + si;
                // Columns 9, 10 and 11 map to parameter values 10, 11 and 9; other columns up to
                // 21 keep their own number, and later ones map to 0.
                var ti = j == 9 ? 10 : j == 10 ? 11 : j == 11 ? 9 : j <= 21 ? j : 0;
                var param = new Param { Column = column, Value = (ParamName)ti };
                Params.Add(param);
                i++;
            }
        }

        /// <summary>
        /// Saves again so the mapping in the settings follows changes made in the grid.
        /// </summary>
        private void ParamsGridOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _settings.Params = Serializer.SerializeToBase64String(Params);
        }
        #endregion Event

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }


}
