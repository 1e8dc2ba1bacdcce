/*
 * Lets the user pick a scheduler log or an open project, gather the chromatogram files it refers
 * to, and show per-peak results in a grouped grid. It can also rewrite the instrument text and
 * channel names of a project's chromatograms between Russian and English. ViewDetailOnClick
 * collects file paths on the UI thread and queues GetComponents on the thread pool, and
 * MethodTranslatorStart does the same for MethodTranslationProcess. Those workers deserialize each
 * file and reach the Progress bar and the grids only through Dispatcher.Invoke. Log retention is
 * kept in BrowserSettings and applied at construction and whenever a retention menu item is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using Browser.Helpers;
using Browser.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Panel.Scheduler.Log;
using Welnovel.Panel.Scheduler.Log.Helpers;
using Process = System.Diagnostics.Process;

namespace Browser
{
    /// <summary>
    /// One row of the detail grid: a single permanent peak from one integrable channel of one
    /// chromatogram file. The Graph* fields are computed afterwards, relative to the other rows
    /// that share the same Name.
    /// </summary>
    public class Component
    {
        public string File { get; set; }
        public string Name { get; set; }
        public ChromatogramPurpose Type { get; set; }
        public string SampleName { get; set; }
        public int    Number { get; set; }
        public DateTime Date { get; set; }
        public double RetTime { get; set; }
        public double Height { get; set; }
        public double Area { get; set; }
        public string Function { get; set; }
        public double Concentration { get; set; }
        public string Unit { get; set; }
        public double AccuracyCalibration { get; set; }
        public double Rsd { get; set; }
        public double R2 { get; set; }
        public double Plates { get; set; }
        public double PlatesPerMeter { get; set; }
        public double Asymmetry { get; set; }
        public double Resolution { get; set; }
        public double Width { get; set; }
        public double SignalNoise { get; set; }
        public double GraphAreaPercent { get; set; }
        public double GraphAreaScatter { get; set; }
        public double GraphTime { get; set; }
    }
    
    public partial class PageSequences : INotifyPropertyChanged
    {
        //--------  СВОЙСТВА  --------
        #region Properties
        
        ObservableCollection<SchedulerLogPlace> _schedulerLogCollection;
        /// <summary>
        /// Each read builds a new SchedulerLogReader and replaces the backing field with its
        /// LogPlaces, so the list is re-read on every access and an assigned value lasts only until
        /// the next get.
        /// </summary>
        public ObservableCollection<SchedulerLogPlace> SchedulerLogCollection
        {
            get {
                var reader = new SchedulerLogReader();
                _schedulerLogCollection = reader.LogPlaces;
                return _schedulerLogCollection;
            }
            set { _schedulerLogCollection = value;}
        }

        string _selectedChromatogramMethod;
        public string SelectedChromatogramMethod
        {
            get { return _selectedChromatogramMethod; }
            set
            {
                _selectedChromatogramMethod = value;
                OnPropertyChanged("SelectedChromatogramMethod");
            }
        }

        SchedulerLogPlace _selectedLogPlace;
        public SchedulerLogPlace SelectedLogPlace
        {
            get
            {
                // Searches the backing field left by the last read of SchedulerLogCollection for
                // the place last reviewed, matched on Path, and falls back to the first place of a
                // fresh read when none matches.
                _selectedLogPlace = _schedulerLogCollection.FirstOrDefault(s => s.Path == BrowserSettings.Instance.LastReviewedSequence)
                                    ?? SchedulerLogCollection.FirstOrDefault();
                return _selectedLogPlace;
            }
            set
            {
                _selectedLogPlace = value;
                // Remembers the choice so that later reads of the getter select it again; the
                // value must not be null because its Path is read here.
                BrowserSettings.Instance.LastReviewedSequence = _selectedLogPlace.Path;
                OnPropertyChanged("SelectedLogPlace");
            }
        }

        private ObservableCollection<Component> _components;
        #endregion
        #region PrivateMethods

        /// <summary>
        /// Runs on a thread-pool thread, so every touch of Progress, ComponentsGrid and TabDetail
        /// goes through Dispatcher.Invoke. A file that does not exist is skipped without moving the
        /// progress bar, while a file that fails to load is logged and still counts.
        /// </summary>
        private void GetComponents(List<string> chromatograms)
        {
            var files = chromatograms;
            Dispatcher.Invoke(new Action(()=>
            {
                Progress.Visibility = Visibility.Visible;
                Progress.Value = 0;
                Progress.Maximum = files.Count;
            }));
            var components = new ObservableCollection<Component>();
            foreach (var path in files)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        // Deserializing only to peak depth is enough here, since only chromatogram
                        // header data, channels and peaks are read below.
                        var package = ChromatogramPackageSerializer.Deserialize(path, ChromatogramPackageDepth.Peaks);
                        var chromatogram = package.Chromatogram;
                        var number = chromatogram.Number;
                        var date = chromatogram.AnalyseDate;
                        var channels = chromatogram.Channels.Where(c => c.IsIntegrable);
                        foreach (var channel in channels)
                        {
                            // Only permanent peaks with a Points object become rows, because the
                            // retention time is read from Points.Top.
                            var peaks = channel.Peaks.Where(p => p.IsPermanent && p.Points != null);
                            foreach (var peak in peaks)
                            {
                                // Channel name, peak name and optional group make up the row Name.
                                // The same peak in several files therefore gets the same Name and
                                // falls into one group below.
                                var peakGroup = string.IsNullOrEmpty(peak.Group) ? string.Empty : $" [{peak.Group}]";
                                var calibration = peak.CalibrationFunc as PolynomialCalibrationFunction;
                                // Relative standard deviation and R² are taken only from a
                                // polynomial calibration; any other calibration, or none, shows 0.
                                var rsd = calibration == null ? 0 : calibration.Statistics.RelativeStandardDeviation;
                                var r2  = calibration == null ? 0 : calibration.Statistics.Determination;
                                var component = new Component
                                {
                                    File       = path,
                                    Number     = number,
                                    Date       = date,
                                    Type       = chromatogram.Purpose,
                                    Name       = $"{channel.Name}: {peak.Name}{peakGroup}",
                                    SampleName = chromatogram.Sample.Name,
                                    RetTime    = peak.Points.Top.Time,
                                    Height     = peak.Calculation.Height,
                                    Area       = peak.Calculation.Area,
                                    Function   = GetFunctionString(peak.CalibrationFunc),
                                    Concentration = peak.Calculation.Concentration.Value,
                                    Unit = peak.Concentration.Unit,
                                    AccuracyCalibration = peak.Calculation.CalibrationAccuracyPercent,
                                    Rsd = rsd,
                                    R2 = r2,
                                    Plates = peak.Calculation.Plates,
                                    PlatesPerMeter = peak.Calculation.PlatesPerMeter,
                                    Asymmetry = peak.Calculation.Asymmetry,
                                    Resolution = peak.Calculation.Resolution,
                                    Width = peak.Calculation.Width,
                                    SignalNoise = peak.Calculation2.SignalNoise
                                };
                                components.Add(component);
                            }
                        }
                    }
                    catch
                    {
                        StaticLog.LogError("Ошибка десериализации хроматограмм при просмотре плана/проекта");
                    }
                    Dispatcher.Invoke(new Action(delegate { Progress.Value++; }));
                }
            }
            
            // Scales each group for the in-grid bars. For example, areas 10, 20 and 30 give
            // GraphAreaPercent 33.3, 66.7 and 100, and GraphAreaScatter 5, 52.5 and 100. Retention
            // times 1.0, 1.5 and 2.0 give GraphTime 0, 25 and 50.
            var componentGroups = components.GroupBy(с => с.Name);
            foreach (var componentGroup in componentGroups)
            {
                var minArea = componentGroup.Min(g => g.Area);
                var maxArea = componentGroup.Max(g => g.Area);
                var maxRetTime = componentGroup.Max(g => g.RetTime);
                var minRetTime = componentGroup.Min(g => g.RetTime);
                var retTimeLength = maxRetTime - minRetTime;
                var areaLength = maxArea - minArea;
                foreach (var component in componentGroup)
                {
                    component.GraphAreaPercent = 100 * component.Area / maxArea;
                    // When all areas in a group are equal, the scatter bar is full at 100.
                    // Otherwise it runs from 5 for the smallest area to 100 for the largest, so
                    // the smallest stays visible.
                    component.GraphAreaScatter = areaLength == 0 ? 100 : 5 + 95 * (component.Area - minArea) / areaLength;
                    component.GraphTime = retTimeLength == 0 ? 0 : 50 * (component.RetTime - minRetTime) / retTimeLength;
                }
            }

            Dispatcher.Invoke(new Action(() =>
            {
                Progress.Visibility = Visibility.Hidden;
                // Rows are sorted by Name and grouped on it, which produces one collapsible block
                // per channel and peak across all files.
                var cv = new ListCollectionView(components.OrderBy(c=>c.Name).ToList());
                cv.GroupDescriptions?.Add(new PropertyGroupDescription("Name"));
                ComponentsGrid.ItemsSource = cv;
                TabDetail.Visibility = Visibility.Visible;
                TabDetail.IsSelected = true;
            }));

        }

        /// <summary>
        /// Gives a readable calibration formula. A tabular function shows its K formatted with G3,
        /// and a function that is neither tabular nor polynomial gives an empty string.
        /// </summary>
        private static string GetFunctionString(CalibrationFunction function)
        {
            var p = function as PolynomialCalibrationFunction;
            if (p == null)
            {
                var c = function as TabularCalibrationFunction;
                return c != null ? c.K.ToString("G3") : string.Empty;
            }
            if (p.IsLogarithmic)
            {
                // The free term is appended only when it is non-zero: "Lg(y) = k1Lg(x) + k0".
                var  l = p.K[0] > 0 ? " + "+p.K[0].ToString("G3") : p.K[0] < 0 ? " - "+(-p.K[0]).ToString("G3") : "";
                // For example, K = [-0.2, 1.5] gives "Lg(y) = 1.5Lg(x) - 0.2".
                return "Lg(y) = "+p.K[1].ToString("G3") + "Lg(x)" + l;
            }
            var function_string = "";
            for (var i = 0; i <= p.K.Count - 1; i++)
            {
                // Terms are prepended, so the highest power comes first. Coefficients below
                // double.Epsilon in magnitude are omitted, which includes zero ones. For example,
                // K = [0.5, 2, 3] gives "y = 3x^2 + 2x + 0.5".
                if (Math.Abs(p.K[i]) >= double.Epsilon) function_string = (p.K[i] < 0 ? " - " : " + ") + Math.Abs(p.K[i]).ToString("G3") + GetX(i) + function_string;
            }
            function_string = "y = "+ function_string;
            // Each term starts with " + " or " - ", so the first one leaves a doubled space after
            // "y =". This step removes the leading plus or joins the minus to the first
            // coefficient; for example, "y =  - 2x" becomes "y = -2x". If every coefficient was
            // skipped, the result is just "y = ".
            function_string = function_string.Replace("y =  + ", "y = ").Replace("y =  - ", "y = -");
            return function_string;
        }

        /// <summary>
        /// Gives the power suffix for the term at a given coefficient index: nothing for index 0,
        /// "x" for 1, and "x^n" from 2 up.
        /// </summary>
        private static string GetX(int index)
        {
            switch (index)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return "x";
                default:
                    return "x^" + index;
            }
        }

        #endregion

        //--------  КОНСТРУКТОР  --------
        #region Constructor
        public PageSequences() 
        { 
            InitializeComponent();
            // Needs the ContextMenu of LogsList, so it must run after InitializeComponent has
            // built the XAML tree.
            LogStoreInit();
        }
        #endregion 

        //--------  ОБРАБОТЧИКИ  --------
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        //--------  ЗАЩИЩЕННЫЕ МЕТОДЫ  -------- 
        #region Protected Methods
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        //--------  ПРИВАТНЫЕ МЕТОДЫ  -------- 
        #region Private Methods
        void SchedulerLogPlaceComboOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // When a scheduler log place is chosen, its last log entry, assumed to be the newest,
            // is selected in LogsList. Empty selections and places with no logs leave the list as
            // it is.
            if (e.AddedItems.Count < 1) return;
            var schedulerLog = e.AddedItems[0] as SchedulerLogPlace;
            if (schedulerLog == null) return;
            var logs = schedulerLog.Logs;
            if (logs.Count < 1) return;
            LogsList.SelectedItem = logs[logs.Count - 1];
        }

        void ProjectViewerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Saves the path of the project that is open so it can be offered again later.
            BrowserSettings.Instance.LastUsedProject = ProjectViewer.ProjectPath;
        }

        /// <summary>
        /// Gathers chromatogram paths from whichever tab is active. On the sequences tab they come
        /// from every event of every sequence in the selected log's plan, and on the project tab
        /// from the project viewer. Loading then runs off the UI thread.
        /// </summary>
        void ViewDetailOnClick(object sender, RoutedEventArgs e)
        {
            var chromatograms = new List<string>();
            if (TabSequences.IsSelected)
            {
                var selected = LogsList.SelectedItem as SchedulerLog;
                if (selected == null) return;
                var plan = selected.Plan;
                if (plan == null) return;
                chromatograms.AddRange(plan.Sequences.SelectMany(sequence => sequence.Events).SelectMany(planEvent => planEvent.Chromatograms));
            }
            if (TabProject.IsSelected)
            {
                var chromas = ProjectViewer.Chromatograms;
                if (chromas == null) return;
                chromatograms.AddRange(chromas.Select(chromatogram => chromatogram.Path));
            }
            // The list is filled before queuing and is not changed afterwards, so the worker has
            // it to itself.
            ThreadPool.QueueUserWorkItem(w => GetComponents(chromatograms));
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            if(NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

		/// <summary>
		/// Opens the chromatogram file of the row that was double-clicked by starting the external
		/// program at NavigatorHelper.PathAnalytic30. The quoted path and the UniqueId argument are
		/// passed on its command line, and a failure to start is only logged.
		/// </summary>
		private void LoadChromatogram(object sender, MouseButtonEventArgs e)
        {
            var component = (Component)ComponentsGrid.SelectedItem;
            if (component == null) return;
            var filePath = component.File;
            try
            {
                // The path is quoted so that file names with spaces stay a single argument.
                var argument = $"\"{filePath}\" UniqueId=\"Navigator\"";
                var analytic30Exe = NavigatorHelper.PathAnalytic30;
                Process.Start(analytic30Exe, argument);
            }
            catch
            {
                StaticLog.LogError("Невозможно загрузить хроматограмму");
            }
        }

        /// <summary>
        /// Checks the retention menu item whose Tag equals the saved number of days. Then, unless
        /// that number is 0, it cleans every log place down to that many days. The 0 setting means
        /// logs are kept.
        /// </summary>
        private void LogStoreInit()
        {
            var logsStoreLength = BrowserSettings.Instance.SequenceLogStore;
            // The first item of the LogsList context menu is the submenu holding the retention
            // choices; each child's Tag must convert to an int.
            var logsContextMenu = LogsList.ContextMenu.Items[0] as MenuItem;
            if (logsContextMenu == null) return;
            foreach (MenuItem item in logsContextMenu.Items)
            {
                item.IsChecked = false;
                if(Convert.ToInt32(item.Tag) == logsStoreLength) item.IsChecked = true;
            }
            if (logsStoreLength == 0) return;
            foreach (var place in SchedulerLogCollection)
            {
                SchedulerLogCleaner.Clean(place.Name,logsStoreLength);
            }
        }

        /// <summary>
        /// Works like LogStoreInit, but takes the number of days from the clicked item, saves it to
        /// settings, and applies it to every log place at once.
        /// </summary>
        private void SetLogsStoreTime(object sender, RoutedEventArgs e)
        {
            var daysItem = sender as MenuItem;
            if (daysItem == null) return;
            var storeDays = Convert.ToInt32(daysItem.Tag);
            var logsContextMenu = LogsList.ContextMenu.Items[0] as MenuItem;
            if (logsContextMenu == null) return;
            foreach (var item in logsContextMenu.Items)
            {
                ((MenuItem)item).IsChecked = false;
            }
            daysItem.IsChecked = true;
            BrowserSettings.Instance.SequenceLogStore = storeDays;
            if (storeDays == 0) return;
            foreach (var place in SchedulerLogCollection)
            {
                SchedulerLogCleaner.Clean(place.Name, storeDays);
            }
        }

        /// <summary>
        /// Opens the button's own context menu on a plain click, so the translation direction can
        /// be chosen there.
        /// </summary>
        private void MethodTranslatorClick(object sender, RoutedEventArgs e)
        {
            ((Button)sender).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The item's Tag gives the direction, "toRus" or "toEng". The project's file paths are
        /// copied into a list before the rewrite is queued on the thread pool.
        /// </summary>
        private void MethodTranslatorStart(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var direction = item.Tag.ToString();
            var chromas = ProjectViewer.Chromatograms;
            if (chromas == null) return;
            var files = new List<string>();
            files.AddRange(chromas.Select(c => c.Path));
            ThreadPool.QueueUserWorkItem(w => MethodTranslationProcess(files, direction));
        }

        /// <summary>
        /// Rewrites each file in place. The instrument text and channel names are translated by
        /// dictionary, then the package is serialized back to the same path at peak depth with
        /// normal compression. A file that fails is logged and skipped without moving the progress
        /// bar.
        /// </summary>
        private void MethodTranslationProcess(ICollection<string> files, string direction)
        {
			// Each line of the embedded resource holds a Russian phrase and its English form
			// separated by ';'. Lines with fewer than two fields are ignored, and any fields after
			// the second are dropped.
			var dicts = Properties.Resources.Dictionary.Replace("\r","").Split('\n');
			var tables = new List<Dictionary>();
			foreach (var s in dicts)
			{
				var words = s.Split(';');
				if (words.Length < 2) continue;
				tables.Add(new Dictionary {Rus = words[0], Eng = words[1]});
			}

			// The pairs are sorted descending on the side being searched, so a phrase comes before
			// any shorter phrase that is its prefix. The longer match is then replaced first, and
			// its prefix cannot break it up.
			var dictionary = direction == "toRus" ? tables.OrderByDescending(d => d.Eng) : tables.OrderByDescending(d => d.Rus);
            Dispatcher.Invoke(new Action(() =>
            {
                Progress.Visibility = Visibility.Visible;
                Progress.Value = 0;
                Progress.Maximum = files.Count;
            }));
            foreach (var path in files)
            {
                try
                {
                    var package = ChromatogramPackageSerializer.Deserialize(path, ChromatogramPackageDepth.Peaks);
                    var instrument = package.Chromatogram.Instrument;
                    foreach (var pair in dictionary)
                    {
                        instrument = direction == "toRus" ? instrument.Replace(pair.Eng, pair.Rus) : instrument.Replace(pair.Rus, pair.Eng);
                    }

                    // The unit abbreviations are replaced after the dictionary pass, as plain
                    // substrings, so they also change inside any word that contains them.
                    switch (direction)
                    {
                        case "toRus":
                            instrument = instrument.Replace("sec", "сек");
                            instrument = instrument.Replace("min", "мин");
                            instrument = instrument.Replace("mm", "мм");
                            instrument = instrument.Replace("μV", "мкВ");
                            instrument = instrument.Replace("μA", "мкА");
                            instrument = instrument.Replace("μl", "мкл");
                            instrument = instrument.Replace("kPa", "кПа");
                            break;
                        case "toEng":
                            instrument = instrument.Replace("сек", "sec");
                            instrument = instrument.Replace("мин", "min");
                            instrument = instrument.Replace("мм", "mm");
                            instrument = instrument.Replace("мкВ", "μV");
                            instrument = instrument.Replace("мкА", "μA");
                            instrument = instrument.Replace("мкл", "μl");
                            instrument = instrument.Replace("кПа", "kPa");
                            break;
                    }

                    package.Chromatogram.Instrument = instrument;
                    // Each entry pairs a Russian detector abbreviation with an English one,
                    // separated by ';'. They are replaced as substrings in channel names.
                    var detectors = new[]
                    {
                        "ПИД;FID",
                        "ТИД;NPD",
                        "ППФД;PFPD",
                        "ПФД;FPD",
                        "ДТП;TCD",
                        "ДТХ;CCD",
                        "ЭЗД;ECD",
                        "ФИД;PID",
                        "ПРД;PDD",
                        "ГИД;HID",
                        "МСД;MSD"
                    };
                    var channels = package.Chromatogram.Channels.Where(c => c.IsIntegrable);
                    foreach (var channel in channels)
                    {
                        foreach (var t in detectors)
                        {
                            var t1 = t.Split(';');
                            if (direction == "toRus")
                            {
                                channel.Name = channel.Name.Replace(t1[1], t1[0]);
                                // The response unit is set to millivolts in the target language
                                // for every integrable channel, whether or not any abbreviation
                                // matched.
                                channel.ResponseUnit = "мВ";
                            }
                            else
                            {
                                channel.Name = channel.Name.Replace(t1[0], t1[1]);
                                channel.ResponseUnit = "mV";
                            }
                        }
                    }

                    ChromatogramPackageSerializer.Serialize(package,
                        path,
                        Welnovel.Chromatogram.Model.DataFormat.Auto,
                        ChromatogramPackageDepth.Peaks,
                        CompressionOption.Normal);

                    Dispatcher.Invoke(new Action(delegate { Progress.Value++; }));
                }
                catch
                {
                    StaticLog.LogError("PageSequence | MethodTranslatorStart");
                }
            }
            // Hides and resets the progress bar once every file has been tried, whether or not any
            // of them failed.
            Dispatcher.Invoke(new Action(delegate { Progress.Visibility = Visibility.Hidden; Progress.Value = 0; }));
        }
        #endregion
    }
}
