/*
 * Shows a mass spectrum on a chart, either as centroid data (labelled markers plus a spectrum
 * line) or as profile data (a polyline plus peak markers from a function supplied by the caller).
 * SetSpectrum puts the incoming data into one of two fields, updates the export command, writes
 * the point labels and draws everything at once. Later changes to the settings object go through
 * _asyncRuner to ReRender, which rewrites labels only when the rounding precision changed. A right
 * click builds a fresh context menu, and text export writes tab-separated m/z and abundance rows
 * and remembers the chosen folder. A small box pinned to the top right of the chart shows the
 * cursor position from the chart's MousePosition changes.
 */
namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    using Welnovel.A4MSD.SearchResult.Common;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.CommonClasses.UI;
    using Welnovel.Analytic31.UserControls.Classes;
    using Welnovel.Analytic31.UserControls.Properties;
    using Welnovel.Analytic31.UserControls.SpecialControls;
    using Welnovel.Controls.Common;
    using Welnovel.Controls.Common.UserControls;
    using Welnovel.UI.Chart;

    using Brushes = System.Windows.Media.Brushes;
    using Panel = System.Windows.Controls.Panel;
    using UserControl = System.Windows.Controls.UserControl;
    using Utils = Welnovel.Analytic31.CommonClasses.Utils;
    using Common = Welnovel.Analytic31.UserControls.Classes.Common;
    using Converters = Welnovel.Analytic31.UserControls.Classes.Converters;

    /// <summary>
    /// Interaction logic for Spectr.xaml
    /// </summary>
    public partial class Spectr : UserControl, IAnalytic31SpectrControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Настройки спектра
        /// </summary>
        private SpectrSettings _spectrSettings;

        /// <summary>
        /// Асинхронный запускальщик
        /// </summary>
        private readonly AsyncRuner _asyncRuner;

        /// <summary>
        /// Точность округления меток графика
        /// </summary>
        private int _roundDigit;

        /// <summary>
        /// Расширение txt файлов
        /// </summary>
        private const string txtExt = ".txt";

        /// <summary>
        /// Данные, которые отображаются спектрограммой
        /// </summary>
        private SpectrResult _spectr;

        /// <summary>
        /// Профиль, который отображается спектрограммой
        /// </summary>
        private SpectrResult _profile;

        /// <summary>
        /// Метод, с помощью которого вычисляются пики
        /// </summary>
        private Func<SpectrResult, SpectrPeak[]> _peakCalcFunc;

        /// <summary>
        /// Текст, который отображается на спектрограмме <b>Без масштабирования с низу</b>
        /// По умолчанию спектрограмма масшатбируется до 100%, с целью отрисовки
        /// отдельной строки <see cref="ProgressText"/> в низу спектрограммы, была введена
        /// дополнительная игральная Canvas объект внутри которой отрисовывается спектрограмма.
        /// Таким образом не происходит равномерного масштабирования и появляется полоса
        /// для вывода информации о текущем обращении к БД для получения спектрограммы.
        /// </summary>
        private string _progressText;

        /// <summary>
        /// LabeledBox с информацией о положении курсора
        /// </summary>
        private LabeledBox _labeledBox;

        /// <summary>
        /// Привязка хроматограммы, представление классов <see cref="ChromatogramBind"/>
        /// </summary>
        private ChromatogramBind _chromatogramBind = new ChromatogramBind();

        /// <summary>
        /// Флаг, отвечающий за отключение показа профильной информации
        /// </summary>
        private bool _disableProfilePoints;

        /// <summary>
        /// Конструктор
        /// </summary>
        public Spectr()
        {
            // XAML elements must exist first, because InitSpectrInfo and CreateCommands both use
            // _pointsPlotChart.
            InitializeComponent();
            InitSpectrInfo();
            CreateCommands();
            _pointsPlotChart.ViewAll();

            // The runner is created before SpectrSettings is assigned below, so the settings'
            // PropertyChanged handler, which calls AsyncExecute, never finds a null runner.
            // ReRender is the work it runs.
            _asyncRuner = new AsyncRuner(ReRender, true, 100);

            // Assigning through the property, not the field, also subscribes to the settings'
            // change events.
            SpectrSettings = new SpectrSettings();

            // Привязка хроматограммы
            DataContextChanged += Spectr_DataContextChanged;
        }

        /// <summary>
        /// Настройки спектра
        /// </summary>
        public SpectrSettings SpectrSettings
        {
            get { return _spectrSettings; }
            set
            {
                // A null value is replaced with default settings, so _spectrSettings is never null
                // and the render and export code can read it without checks.
                var v = value ?? new SpectrSettings();
                _spectrSettings = v;
                SubscribeSpectrSettings();
            }
        }

        /// <summary>
        /// Подписывает свойство <see cref="SpectrSettings"/> на события
        /// </summary>
        private void SubscribeSpectrSettings()
        {
            // Removing before adding keeps a single subscription when the same instance is
            // assigned again, so one change does not queue ReRender twice.
            _spectrSettings.PropertyChanged -= SpectrSettingsOnPropertyChanged;
            _spectrSettings.PropertyChanged += SpectrSettingsOnPropertyChanged;
        }

        /// <summary>
        /// Вызывает прорисовку спектрограммы
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="propertyChangedEventArgs">Аргументы события</param>
        void SpectrSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every settings property change, whatever its name, leads to the same full redraw
            // through the runner. ReRender ignores the null parameter.
            _asyncRuner.AsyncExecute(null);
        }

        #region IAnalytic31ViewControl Members

         /// <summary>
         /// Текст, который отображается на спектрограмме <b>Без масштабирования с низу</b>
         /// По умолчанию спектрограмма масшатбируется до 100%, с целью отрисовки
         /// отдельной строки <see cref="ProgressText"/> в низу спектрограммы, была введена
         /// дополнительная игральная Canvas объект внутри которой отрисовывается спектрограмма.
         /// Таким образом не происходит равномерного масштабирования и появляется полоса
         /// для вывода информации о текущем обращении к БД для получения спектрограммы.
         /// </summary>
        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                // Returning on an equal value stops both change events from being raised for no
                // change.
                if (_progressText == value) return;
                _progressText = value;
                OnPropertyChanged("ProgressText");
                // ProgressTextVisibility is computed from _progressText, so it is announced
                // together with it for its bindings to re-read.
                OnPropertyChanged("ProgressTextVisibility");
            }
        }

        /// <summary>
        /// Видимость элемента отображения дополнительной информации
        /// для пользователя
        /// </summary>
        public Visibility ProgressTextVisibility
        {
            get
            {
                // A null or empty text collapses the strip at the bottom. Any other text shows it.
                return string.IsNullOrEmpty(_progressText)
                       ? Visibility.Collapsed
                       : Visibility.Visible;
            }
        }

        /// <summary>
        /// Устанавливает текст <see cref="ProgressText"/>
        /// </summary>
        /// <param name="value">Текст</param>
        public void SetProgressText(string value)
        {
            ProgressText = value;
        }
        #endregion

        #region IAnalytic31SpectrControl Members

        /// <summary>
        /// Устанавливает метод вычисления пиков
        /// </summary>
        /// <param name="func">Метод, экземпляр <see cref="Func{SpectrResult,SpectrPeak}"/></param>
        public void SetPeakCalc(Func<SpectrResult, SpectrPeak[]> func)
        {
            // Only RenderProfilePeaks reads the delegate, on the next render. Null means no peak
            // markers are drawn.
            _peakCalcFunc = func;
        }
        #endregion

        #region Непубличные методы

        /// <summary>
        /// Устанавливает спектр
        /// </summary>
        /// <param name="spectr">Спектр</param>
        public void SetSpectrum(SpectrResult spectr)
        {
            // Centroid data goes to _spectr and any other data to _profile, so at most one of them
            // is set afterwards. A null spectr clears both, and InternalRender then leaves the
            // chart empty.
            if (spectr != null && spectr.IsCentroid)
            {
                _spectr = spectr;
                _profile = null;
            }
            else
            {
                _spectr = null;
                _profile = spectr;
            }

            // The export command's CanExecute test reads _spectr, so the command is refreshed here
            // after the fields change.
            ExportToTxt.Refresh();
            // Labels must be written before rendering, because GetLabeledSpectr copies each
            // point's Label into the chart points.
            RenderLabel();
            InternalRender();
        }

        /// <summary>
        /// Флаг, отвечающий за отключение показа профильной информации
        /// Если true - показавыать нельзя
        /// </summary>
        public bool DisableProfilePoints
        {
            get { return true; }
            set { _disableProfilePoints = value; }
        }

        /// <summary>
        /// Отображает подписи на графике
        /// </summary>
        private void RenderLabel()
        {
            // Only centroid data gets text labels. Profile data is left untouched.
            if (_spectr == null)
                return;
            var points = _spectr.Points;
            var df = DigitFormat.DefaultFormat;
            // The precision used is kept in _roundDigit, so ReRender can compare it with the
            // settings and rewrite labels only when RoundDigits has changed.
            df.DecimalPlaces = _roundDigit = SpectrSettings.RoundDigits;
            // Each label is the point's X formatted with RoundDigits decimals. A null point list
            // leaves nothing labelled.
            if (points != null)
                foreach (var spectrPoint in points)
                    spectrPoint.Label = df.ToString(spectrPoint.X);
        }

        /// <summary>
        /// Отображает спектротограмму
        /// </summary>
        private void InternalRender()
        {
            // The chart and text box are cleared first, so with no data at all the control ends up
            // empty.
            _pointsPlotChart.Clear();
            txtBox.Text = string.Empty;
            if (_spectr == null && _profile == null)
                return;
            // The view is saved before points are added and restored at the end, so after a redraw
            // the visible range is the same as before it.
            var viewState = _pointsPlotChart.ViewState;
            var ss = SpectrSettings;
            if (_spectr != null)
            {
                var points = _spectr.Points;
                // One percent of the maximum. Dividing Y by it gives percent of the maximum: with
                // Max 2000, max100 is 20 and Y 500 plots at 25.
                var max100 = _spectr.Max / 100;
                if (points != null)
                {
                    // On a RetentionTime axis Y is drawn raw. Any other axis type draws Y as
                    // percent of the maximum.
                    var c = ss.AxisType == SpectrAxis.RetentionTime
                                ? points.Select(a => Common.CreateLabeledPoint(a.X, a.Y))
                                : points.Select(a => Common.CreateLabeledPoint(a.X, a.Y / max100));
                    // When the label mode is not recognised, GetLabeledSpectr returns null and the
                    // unlabelled points are used as markers. The same coordinates are then drawn a
                    // second time as the spectrum line.
                    var labeledPoints = GetLabeledSpectr() ?? c;
                    _pointsPlotChart.AddPoints(labeledPoints, ss.LabelColor, false);
                    _pointsPlotChart.AddSpectrum(c, ss.SpectrLineColor);
                }
            }

            var points1 = _profile;
            if (points1 != null)
            {
                if (points1.Points != null)
                {
                    // Profile data is scaled the same way as centroid data and drawn as a
                    // connected polyline, not as separate markers.
                    var points = _profile.Points;
                    var max100 = _profile.Max / 100;
                    var c = ss.AxisType == SpectrAxis.RetentionTime
                                ? points.Select(a => Common.CreateLabeledPoint(a.X, a.Y))
                                : points.Select(a => Common.CreateLabeledPoint(a.X, a.Y / max100));
                    _pointsPlotChart.AddPolyline(c, ss.ProfileColor, false);
                    // The peak function gets the raw profile. Peak heights are scaled separately
                    // in RenderProfilePeaks.
                    RenderProfilePeaks(points1);
                }
            }
            // Puts back the view saved before the points were added.
            _pointsPlotChart.ViewState = viewState;
            // The text box shows the centroid data when present, otherwise the profile.
            txtBox.Text = SpectrResult.GetText(_spectr ?? _profile);
        }

        /// <summary>
        /// Рисует пики профиля
        /// </summary>
        /// <param name="profilePoints">Данные профиля</param>
        private void RenderProfilePeaks(SpectrResult profilePoints)
        {
            // The delegate is read once into a local, so the null check and the call use the same
            // value.
            var func = _peakCalcFunc;
            if (func == null) return;
            var peaks = func(profilePoints);
            // An empty peak array adds no marker series.
            if (peaks.Any())
            {
                List<LabeledPoint> points = new List<LabeledPoint>();
                // Each peak becomes a marker at its top time, scaled like the profile. Its label
                // keeps the raw height: with profile Max 3000 and top response 1500, the marker
                // sits at 50 on a percent axis while the label reads H = 1500.000, with WidthH2
                // shown as FWHM.
                foreach (var peak in peaks)
                    points.Add(
                        Common.CreateLabeledPoint(
                            peak.Points.Top.Time,
                            SpectrSettings.AxisType == SpectrAxis.RetentionTime
                                ? peak.Points.Top.Response
                                : peak.Points.Top.Response / (profilePoints.Max / 100),
                            string.Format("FWHM = {0:F3}\nH = {1:F3}", peak.WidthH2, peak.Points.Top.Response)));
                // Peak markers are drawn in red, whatever the settings' colours are.
                _pointsPlotChart.AddPoints(points, Colors.Red, false);
            }
        }

        /// <summary>
        /// Получает список меткок для графика
        /// </summary>
        /// <returns></returns>
        private IEnumerable<LabeledPoint> GetLabeledSpectr()
        {
            // Called only from InternalRender when _spectr and its Points are non-null, so neither
            // is checked here.
            var points = _spectr.Points;
            var max = _spectr.Max;
            var max100 = max / 100;
            var set = SpectrSettings;
            // In each mode Y is scaled as in InternalRender, and the mode decides only which
            // points keep their label. Points that lose it get an empty string.
            switch (set.SpectrLabels)
            {
                case SpectrLabels.Always:
                    return set.AxisType != SpectrAxis.RetentionTime
                               ? points.Select(a => Common.CreateLabeledPoint(a.X, a.Y / max100, a.Label))
                               : points.Select(a => Common.CreateLabeledPoint(a.X, a.Y, a.Label));
                case SpectrLabels.Percent:
                    // The percent threshold is read once here, while the Units threshold below is
                    // read from the settings each time the lazy sequence is enumerated.
                    var per = set.PercentValue / 100d;
                    // A label is kept only when Y/max is strictly greater than the threshold: with
                    // PercentValue 10 and max 2000, Y 150 gives 0.075 (no label) and Y 300 gives
                    // 0.15 (labelled). A point at exactly 10 percent gets no label.
                    return set.AxisType != SpectrAxis.RetentionTime
                               ? points.Select(
                                   a => Common.CreateLabeledPoint(a.X, a.Y / max100, (a.Y / max) > per ? a.Label : string.Empty))
                               : points.Select(a => Common.CreateLabeledPoint(a.X, a.Y, (a.Y / max) > per ? a.Label : string.Empty));
                case SpectrLabels.Units:
                    // Here raw Y is compared with UnitValue even when the plot shows percent, so
                    // the threshold is in data units on every axis type.
                    return set.AxisType != SpectrAxis.RetentionTime
                               ? points.Select(
                                   a => Common.CreateLabeledPoint(a.X, a.Y / max100, a.Y > set.UnitValue ? a.Label : string.Empty))
                               : points.Select(a => Common.CreateLabeledPoint(a.X, a.Y, a.Y > set.UnitValue ? a.Label : string.Empty));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Вызывает перерисовку спектрограммы
        /// </summary>
        /// <param name="param">Параметры</param>
        private void ReRender(object param)
        {
            // Labels are rewritten only when the rounding precision differs from the one last
            // applied. Any other setting change only redraws.
            if (SpectrSettings.RoundDigits != _roundDigit)
                RenderLabel();
            InternalRender();
        }
        #endregion

        #region События

        /// <summary>
        /// Постороение контекостного меню спектра
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void SpectrPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a right-button release opens the menu.
            if (e.ChangedButton != MouseButton.Right)
                return;
            // The menu is built again on every right click, so the profile item's check mark shows
            // the current ShowProfile. That item is added only when DisableProfilePoints is false.
            var contextMenu = Classes.UserControlClasses.CreateContextMenu(null, new CommandWithParam(Analytic31Commands.GetCommand(Analytic31CommandType.CopyData), ViewType.MSDSpectr), Analytic31Commands.GetCommand(Analytic31CommandType.ViewAll), new Separator(),
                                                                           CopyToClipboard, CopyToClipboardExcel, !DisableProfilePoints ? new MenuItem { Command = ShowHideProfile, IsCheckable = true, IsChecked = SpectrSettings.ShowProfile } : null, new Separator(),
                                                                           new CommandWithParam(Analytic31Commands.GetCommand(Analytic31CommandType.SpectrSettings), SpecialControls.SettingsWindowControls.SettingsIds.Spectr, Properties.Resources.Spectr_SpectrPreviewMouseUp_Настройка_спектра));
            // The menu is attached to the chart and opened right away, not left for WPF to open.
            _pointsPlotChart.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }
        #endregion

        /// <summary>
        /// Возникает при изменении свойства
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Происходит при изменении свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region CopyToClipboard

        /// <summary>
        /// Команда копирования изображения в буфер обмена
        /// </summary>
        public IAnalytic31Command CopyToClipboard { get; private set; }

        /// <summary>
        /// Создает комманды
        /// </summary>
        private void CreateCommands()
        {
            // Copying the image, the Excel data and the profile toggle can always run. Export to
            // text can run only while centroid data is loaded and not empty.
            CopyToClipboard =
                Analytic31Command.CreateCommand(a => CopyToClipboardExecuted(), a => true,
                                                "CopyIcon", "CopyIcon", Properties.Resources.Spectr_CreateCommands_Копировать_изображение_в_буфер_обмена,
                                                Analytic31CommandType.File);
            ShowHideProfile = Analytic31Command.CreateCommand(a => ShowHideProfileExecute(), a => true, Properties.Resources.Spectr_CreateCommands_Показывать_данные_профиля, Analytic31CommandType.File);
            CopyToClipboardExcel = Analytic31Command.CreateCommand(CopyToClipboardExcelExecuted, a => true, "CopyIcon", "CopyIcon", Properties.Resources.SynchroGraph_CreateCommands_Копировать_данные_в_буфер_обмена, Analytic31CommandType.File);
            ExportToTxt = Analytic31Command.CreateCommand(a => ExportToTxtExecuted(), a => _spectr != null && !_spectr.IsEmpty, "Export2TxtIcon", "Export2TxtIconDisabled", Properties.Resources.Spectr_CreateCommands_Экспортировать_данные_в_txt_файл, Analytic31CommandType.File);
        }

        /// <summary>
        /// Вызывает копирование изображения в буфер обмена
        /// </summary>
        private void CopyToClipboardExecuted()
        {
            // Copies an image of the whole control, not just the chart.
            Classes.UserControlClasses.CopyToClipboard(this, true);
        }
        #endregion

        #region ExportToTxt

        /// <summary>
        /// Экспорт данных в txt
        /// </summary>
        public IAnalytic31Command ExportToTxt { get; private set; }

        /// <summary>
        /// Экспортирует данные спектра в файл формаж txt
        /// </summary>
        private void ExportToTxtExecuted()
        {
            try
            {
                // The file name uses the midpoint of the signal time range: TimeStart 5.0 and
                // TimeEnd 5.5 give 5.25, so the name is the source file name without extension
                // followed by " - 5.25".
                var w = (_spectr.Info.Signal.TimeStart + _spectr.Info.Signal.TimeEnd) / 2.0d;
                var provider = _chromatogramBind.Chromatogram.Provider;
                provider = Utils.UnPrefix(provider);
                string fileNameWithoutExt = string.Format("{0} - {1:F2}", Path.GetFileNameWithoutExtension(Utils.UnPrefix(provider)), w);

                var txtPath = SpectrSettings.ExportTxtPath;
                // A failure to create the export folder is only logged, and the save dialog still
                // opens.
                try
                {
                    // With no remembered path, no folder is created and the dialog picks its own
                    // start folder.
                    if (!string.IsNullOrEmpty(txtPath) && !Directory.Exists(txtPath))
                        Directory.CreateDirectory(txtPath);
                }
                catch (Exception ex)
                {
                    ex.Log(true);
                }

                var saveFileDialog = GuiUtils.ShowSaveFileDialog(null, new SystemDialogParam
                                                                       {
                                                                           DefaultExt = txtExt,
                                                                           InitialDirectory = txtPath,
                                                                           FileName = fileNameWithoutExt,
                                                                           Filter =
                                                                               GuiUtils.GetDescriptionFromExtension(txtExt,
                                                                                                                    Properties.Resources.
                                                                                                                        Spectr_ExportToTxtExecuted_Текстовые_файлы)
                                                                       });
                // Result is compared with true, so a cancelled dialog, whether false or null,
                // writes nothing.
                if (saveFileDialog.Result == true)
                {
                    // The chosen folder is stored in the settings and is used as the start folder
                    // for the next export.
                    SpectrSettings.ExportTxtPath = Path.GetDirectoryName(saveFileDialog.FileName);
                    ExportTxtData(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // Any failure in building the name, showing the dialog or writing the file is
                // logged here instead of being thrown out of the command.
                ex.Log(false);
            }
        }

        /// <summary>
        /// Экспортирует данные в кодировке UTF8
        /// </summary>
        /// <param name="fileName">Название файла</param>
        private void ExportTxtData(string fileName)
        {
            // The first line is the header, with columns separated by a tab.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("m/z{0}Abundance", '\t'));
            var df = DigitFormat.DefaultFormat;
            // Export precision comes from ExportDigits, which is a separate setting from the
            // display precision RoundDigits.
            df.DecimalPlaces = SpectrSettings.ExportDigits;
            // Values are written raw, not scaled to percent, so the file holds the original
            // abundances even when the chart shows percentages.
            foreach (var point in _spectr.Points)
            {
                sb.AppendLine(string.Format("{0}{1}{2}", df.ToString(point.X), '\t', df.ToString(point.Y)));
            }
            // Encoding.UTF8 makes WriteAllText put a byte order mark at the start of the file. The
            // file is then opened with Utils.ShowFile.
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
            Utils.ShowFile(fileName);
        }
        #endregion

        /// <summary>
        /// Команда скрытия профильной информаиции
        /// </summary>
        public IAnalytic31Command ShowHideProfile { get; private set; }
        
        /// <summary>
        /// Показывает или скрывает профильную информацию
        /// </summary>
        public void ShowHideProfileExecute()
        {
            // Only flips the setting. The menu item's check mark picks up the new value the next
            // time the menu is built.
            SpectrSettings.ShowProfile = !SpectrSettings.ShowProfile;
        }

        /// <summary>
        /// Команда CopyToClipboardExcel
        /// </summary>
        public IAnalytic31Command CopyToClipboardExcel { get; private set; }

        /// <summary>
        /// Вызывает копирование данных в буфер обмена в формате Excel
        /// </summary>
        private void CopyToClipboardExcelExecuted(object param)
        {
            // Copies the chart's data, not the control's image.
            Classes.UserControlClasses.CopyToClipboardExcel(_pointsPlotChart);
        }

        /// <summary>
        /// При изменении DataContext
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы</param>
        private void Spectr_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Binds again on every DataContext change. The bound chromatogram's Provider is what
            // ExportToTxtExecuted uses for file names.
            _chromatogramBind.Bind(DataContext);
        }

        #region Расширенная информация о графике

        /// <summary>
        /// Subscribes InfoChanged to the chart's MousePosition and adds a read-only cursor box in a
        /// light blue border, pinned 5 units from the chart's top and right edges. Must run after
        /// InitializeComponent, since it uses _pointsPlotChart.
        /// </summary>
        protected void InitSpectrInfo()
        {
            // Value changes are watched through a property descriptor, so cursor moves reach
            // InfoChanged without a dedicated event.
            DependencyPropertyDescriptor.FromProperty(Plot.MousePositionProperty, typeof(ChromatogramPlot)).AddValueChanged(_pointsPlotChart, InfoChanged);
            var backBorder = new Border { Background = Brushes.AliceBlue };
            var lb = new LabeledBox
                     {
                         IsReadOnly = true,
                         Text = Properties.Resources.GraphInfo_Курсор_,
                         CaptionFontWeight = FontWeights.Bold,
                         IsChecked = true,
                         HideBorder = true,
                         ViewType = LabeledViewType.OnlyValue
                     };
            // The box's Visibility is bound to its own Value through the ObjToVisibility
            // converter, so it changes as InfoChanged writes new values.
            var binding = new Binding("Value") { Source = lb, Converter = Converters.ObjToVisibility };
            BindingOperations.SetBinding(lb, VisibilityProperty, binding);
            _labeledBox = lb;
            backBorder.Child = lb;
            Canvas.SetRight(backBorder, 5);
            Canvas.SetTop(backBorder, 5);
            _pointsPlotChart.Children.Add(backBorder);
        }

        private void InfoChanged(object sender, EventArgs e)
        {
            var plot = _pointsPlotChart;
            // Invariant culture fixes '.' as the decimal point, and both coordinates get two
            // decimals, for example "X=12.35 Y=40.00".
            _labeledBox.Value = string.Format(CultureInfo.InvariantCulture, "X={0} Y={1}", plot.MousePosition.X.ToStringEx("F2", CultureInfo.InvariantCulture), plot.MousePosition.Y.ToStringEx("F2", CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
