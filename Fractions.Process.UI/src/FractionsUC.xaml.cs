/*
 * Code-behind for a WPF control that edits fraction bounds, markup-prohibited bounds and a
 * horizontal base level for a chromatogram package. When a numeric field gains focus, its property
 * is wrapped in a NumberAdapter and published under the ChromatogramPlot key, and change
 * notifications from that adapter flow back into PropertyChangedEventHandler, which copies the
 * values into Settings. When the unit is TimeMinutes, each bound is converted through a
 * LinearChange built by ChannelChange from peak times and their Value4 numbers. That mapping is
 * assigned only in ChannelChange, so it must run before any conversion. An XLSX import creates or
 * updates peaks of the selected channel.
 */
using Fractions.Process.UI.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fractions.Process.UI
{
	/// <summary>
	/// Interaction logic for FractionsUC.xaml
	/// </summary>
	public partial class FractionsUC : UserControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Other methods write into this object's members; only replacing the whole object raises
        /// PropertyChanged for Settings.
        /// </summary>
        private FractionsSettings _settings;

        public FractionsSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        /// <summary>
        /// Must be set before ChannelList, ImportXlsxClick or ChannelChange run, since all of them
        /// dereference it.
        /// </summary>
        public ChromatogramPackage Package { get; set; }

        /// <summary>
        /// These bounds hold the values shown on screen and raise no notifications;
        /// PropertyChangedEventHandler and UnitChange copy them into Settings, converting them when
        /// the unit is TimeMinutes.
        /// </summary>
        public double FractionsBegin { get; set; }

        public double FractionsEnd { get; set; }

        public double ProhibitMarkupLeft { get; set; }
        public double ProhibitMarkupRight { get; set; }

        public double HorizontalBaseLevel { get; set; }

        /// <summary>
        /// Maps a time to a value, built from (peak time, Value4) pairs of the selected channel; it
        /// stays null until ChannelChange runs.
        /// </summary>
        private LinearChange _ribbonTemperatures { get; set; }

        /// <summary>
        /// Key under which the number adapters are published to MessageAggregator.
        /// </summary>
        public const string ChromatogramGraph = "ChromatogramPlot";

        private List<string> _channelList = new List<string>();
        public List<string> ChannelList
        {
            // Each read merges into the stored list: the "–" entry, which ChannelChange treats as
            // "first integrable channel", then every integrable channel name not yet present.
            // Names are never removed, and Contains keeps duplicates out. A list assigned without
            // "–" gets it appended at the end on the next read.
            get
            {
                if (!_channelList.Contains("–"))
                    _channelList.Add("–");
                foreach (var c in Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    if (!_channelList.Contains(c.Name))
                        _channelList.Add(c.Name);
                }
                return _channelList;
            }
            set
            {
                _channelList = value;
                OnPropertyChanged("ChannelList");
            }
        }

		public FractionsUC()
        {
            this.InitializeComponent();
		}

        /// <summary>
        /// Событие получения фокуса на поле ввода "Начало фракции"
        /// </summary>
        private void FractionsBeginGotFocus(object sender, RoutedEventArgs e)
        {
            // Each focus event creates and subscribes a fresh adapter whose lambdas read and write
            // the bound property directly.
            var ad = new NumberAdapter(() => FractionsBegin, v => FractionsBegin = v);
            ((INotifyPropertyChanged)ad).PropertyChanged += PropertyChangedEventHandler;
            var mess = new List<INumberAdapter> { ad };
            // The adapter is sent as a one-element sequence, the form the subscriber under this
            // key receives.
            MessageAggregator.Publish<IEnumerable<INumberAdapter>>(mess, ChromatogramGraph);

        }
        /// <summary>
        /// Событие получения фокуса на поле ввода "Конец фракции"
        /// </summary>
        private void FractionsEndGotFocus(object sender, RoutedEventArgs e)
        {
            var ad = new NumberAdapter(() => FractionsEnd, v => FractionsEnd = v);
            ((INotifyPropertyChanged)ad).PropertyChanged += PropertyChangedEventHandler;
            var mess = new List<INumberAdapter> { ad };
            MessageAggregator.Publish<IEnumerable<INumberAdapter>>(mess, ChromatogramGraph);
        }

        private void ProhibitMarkupLeftGotFocus(object sender, RoutedEventArgs e)
        {
            var ad = new NumberAdapter(() => ProhibitMarkupLeft, v => ProhibitMarkupLeft = v);
            ((INotifyPropertyChanged)ad).PropertyChanged += PropertyChangedEventHandler;
            var mess = new List<INumberAdapter> { ad };
            MessageAggregator.Publish<IEnumerable<INumberAdapter>>(mess, ChromatogramGraph);
        }

        private void ProhibitMarkupRightGotFocus(object sender, RoutedEventArgs e)
        {
            var ad = new NumberAdapter(() => ProhibitMarkupRight, v => ProhibitMarkupRight = v);
            ((INotifyPropertyChanged)ad).PropertyChanged += PropertyChangedEventHandler;
            var mess = new List<INumberAdapter> { ad };
            MessageAggregator.Publish<IEnumerable<INumberAdapter>>(mess, ChromatogramGraph);
        }

        private void HorizontalBaseLevelGotFocus(object sender, RoutedEventArgs e)
        {
            var ad = new NumberAdapter(() => HorizontalBaseLevel, v => HorizontalBaseLevel = v);
            ((INotifyPropertyChanged)ad).PropertyChanged += PropertyChangedEventHandler;
            var mess = new List<INumberAdapter> { ad };
            MessageAggregator.Publish<IEnumerable<INumberAdapter>>(mess, ChromatogramGraph);
        }

        /// <summary>
        /// Обработчик события изменения одного из чисел-параметров
        /// </summary>
        private void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // The changed field is found by comparing the adapter's value with each property, not
            // by which adapter sent it. If FractionsBegin and FractionsEnd both equal 3.0, a
            // change to either rewrites both Settings fields.
            if (sender is NumberAdapter number)
            {
                // In TimeMinutes mode the on-screen time is converted through _ribbonTemperatures
                // before storing; otherwise it is copied as is.
                if (number.Value == FractionsBegin)
                    _settings.FractionsBegin = Settings.Unit == UnitEnum.TimeMinutes
                        ? _ribbonTemperatures.Time2Value(FractionsBegin)
                        : FractionsBegin;
                if (number.Value == FractionsEnd)
                    _settings.FractionsEnd = Settings.Unit == UnitEnum.TimeMinutes
                        ? _ribbonTemperatures.Time2Value(FractionsEnd)
                        : FractionsEnd;
                if (number.Value == ProhibitMarkupLeft)
                    _settings.ProhibitMarkupLeft = Settings.Unit == UnitEnum.TimeMinutes
                        ? _ribbonTemperatures.Time2Value(ProhibitMarkupLeft)
                        : ProhibitMarkupLeft;
                if (number.Value == ProhibitMarkupRight)
                    _settings.ProhibitMarkupRight = Settings.Unit == UnitEnum.TimeMinutes
                        ? _ribbonTemperatures.Time2Value(ProhibitMarkupRight)
                        : ProhibitMarkupRight;

                if (number.Value == HorizontalBaseLevel)
                    _settings.HorizontalBaseLevel = HorizontalBaseLevel;
            }
            // The base level is never converted and is copied on every notification, including
            // those from senders that are not NumberAdapters.
            _settings.HorizontalBaseLevel = HorizontalBaseLevel;
        }

        /// <summary>
        /// Событие, уведомляющее об изменении свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Expected columns: A name, B retention time, C time percent, D K, E Value4, F Value5.
        /// Rows with an empty name are skipped.
        /// </summary>
        private void ImportXlsxClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "XLSX files|*.xlsx" };
                if (openFileDialog.ShowDialog() != true)
                    return;

                var package = new ExcelPackage(new System.IO.FileInfo(openFileDialog.FileName));
                var worksheet = package.Workbook.Worksheets.FirstOrDefault();
                if (worksheet == null)
                {
                    MessageBox.Show(Properties.Resources.ErrorNoWorksheet, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Dimension.End.Row is the last used row, so the loop covers every row up to it.
                int rowCount = worksheet.Dimension.End.Row;
                // Header detection: a number in B1 means the sheet has no header. If B1 holds
                // "Time", startRow is 2; if it holds 4.5, startRow is 1.
                var firstType = worksheet.Cells[1, 2].Value?.GetType().Name;
                int startRow = firstType == nameof(Double) || firstType == nameof(Int32) ? 1 : 2;

                // Peaks go only into the channel named in Settings; the "–" entry matches no
                // channel unless one has that name, so an error is shown.
                var chrom = Package.Chromatogram.Channels.FirstOrDefault(c => c.Name == Settings.ChannelName);
                if (chrom == null)
                {
                    MessageBox.Show(string.Format(Properties.Resources.ErrorNoChannel, Settings.ChannelName), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int r = startRow; r <= rowCount; r++)
                {
                    // A non-text cell in column A makes this cast throw, which ends the whole
                    // import through the outer catch.
                    var name = (string)worksheet.Cells[r, 1].Value;
                    if (string.IsNullOrEmpty(name))
                        continue;
                    double time = 0;
                    double timePercent = 0;
                    double k = 0;
                    double stPoint = 0;
                    double enPoint = 0;
                    bool isTime = true;
                    bool isTimePercent = true;
                    bool isType = true;
                    bool isStPoint = true;
                    bool isEnPoint = true;
                    // Each column is read on its own. A failed unboxing cast, such as text or an
                    // empty cell in column B, clears that flag and leaves the field untouched.
                    // Columns C–F are read as nullable, so an empty cell stores NaN. For the row
                    // "A", 4.2, empty, the result is Time.Value 4.2 and Percent NaN.
                    try { time = (double)worksheet.Cells[r, 2].Value; }
                    catch { isTime = false; }
                    try { timePercent = (double?)worksheet.Cells[r, 3].Value ?? double.NaN; }
                    catch { isTimePercent = false; }
                    try { k = (double?)worksheet.Cells[r, 4].Value ?? double.NaN; }
                    catch { isType = false; }
                    try { stPoint = (double?)worksheet.Cells[r, 5].Value ?? double.NaN; }
                    catch { isStPoint = false; }
                    try { enPoint = (double?)worksheet.Cells[r, 6].Value ?? double.NaN; }
                    catch { isEnPoint = false; }
                    // Peaks match by exact name within the channel; a new peak is added only after
                    // all its fields are set.
                    var peak = chrom.Peaks.FirstOrDefault(p => p.Name == name);
                    bool exist = peak != null;
                    if (peak == null)
                        peak = new Peak { Name = name, Identification = PeakIdentification.Usual };
                    if (peak.Retention == null)
                        peak.Retention = new PeakRetention { Time = new PercentValue { Percent = 5 } };
                    if (isTime)
                        peak.Retention.Time.Value = time;
                    if (isTimePercent)
                        peak.Retention.Time.Percent = timePercent;
                    if (isType)
                        peak.CalibrationFunc = new TabularCalibrationFunction { K = k };
                    if (isStPoint)
                        peak.Doubles.Value4 = stPoint;
                    if (isEnPoint)
                        peak.Doubles.Value5 = enPoint;
                    if (!exist)
                        chrom.Peaks.Add(peak);
                }
                MessageBox.Show(Properties.Resources.DataAdded, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                // The original exception is not attached, so only its message reaches the caller.
                throw new Exception(ex.Message);
            }
        }

        private void ChannelChange(object sender, SelectionChangedEventArgs e)
        {
            // "–" selects the first integrable channel, otherwise the integrable channel with the
            // chosen name. Peaks are ordered by apex time, falling back to retention time, then 0.
            // With no match the sequence is null and an empty mapping is built.
            var chrom = Settings.ChannelName == "–"
                ? Package.Chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable)?.Peaks.OrderBy(p => p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0)
                : Package.Chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable && c.Name == Settings.ChannelName)?.Peaks.OrderBy(p => p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0);

            var pointTemperatureRanges = new List<KeyValuePair<double, double>>();

            foreach (var peak in chrom ?? Enumerable.Empty<Peak>())
            {
                // Only permanent peaks with nonzero Value4 and Value5 contribute points.
                if (!peak.IsPermanent || peak.Doubles.Value4 == 0 || peak.Doubles.Value5 == 0)
                    continue;

                // Apex time wins when Points exist; otherwise Value6 if positive, else retention
                // time, else 0. With no Points, Value6 = 0 and retention 7.5 give 7.5; with Value6
                // = 8 the result is 8.
                var time = peak.Points?.Top?.Time ??
                           (peak.Doubles.Value6 <= 0 ? peak.Retention?.Time.Value ?? 0 : peak.Doubles.Value6);

                if (time > 0)
                {
                    // Each pair is keyed by time and holds Value4 as its value.
                    pointTemperatureRanges.Add(new KeyValuePair<double, double>(time, peak.Doubles.Value4));
                }
            }
            // Replaces the previous mapping; this is the only place it is assigned.
            _ribbonTemperatures = new LinearChange(pointTemperatureRanges);
        }

        /// <summary>
        /// The on-screen bounds stay as they are; only Settings receives them in the newly chosen
        /// unit. The base level is not touched.
        /// </summary>
        private void UnitChange(object sender, SelectionChangedEventArgs e)
        {
            if (Settings.Unit == UnitEnum.TimeMinutes)
            {
                _settings.FractionsBegin = _ribbonTemperatures.Time2Value(FractionsBegin);
                _settings.FractionsEnd = _ribbonTemperatures.Time2Value(FractionsEnd);
                _settings.ProhibitMarkupLeft = _ribbonTemperatures.Time2Value(ProhibitMarkupLeft);
                _settings.ProhibitMarkupRight = _ribbonTemperatures.Time2Value(ProhibitMarkupRight);
            }
            else
            {
                _settings.FractionsBegin = FractionsBegin;
                _settings.FractionsEnd = FractionsEnd;
                _settings.ProhibitMarkupLeft = ProhibitMarkupLeft;
                _settings.ProhibitMarkupRight = ProhibitMarkupRight;
            }
        }
    }
}
