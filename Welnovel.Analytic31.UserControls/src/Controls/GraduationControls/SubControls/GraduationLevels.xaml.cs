/*
 * Shows the bound chromatogram's permanent peaks as grid rows, with one value-and-delta column per
 * graduation level, and keeps the chromatogram's levels, level names and peaks in step with the
 * grid. A data context change picks up the controller and rebinds the chromatogram. Each binding
 * change rebuilds the row wrappers and then adds, removes or renames level columns to match the
 * level count. Deleting rows deletes peaks, and an edit made with several rows selected is copied
 * to all of them. A right-click on a level column offers renaming it or filling it from a standard
 * sample, and two buttons move level data to and from XLSX.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OfficeOpenXml;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using Microsoft.Win32;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.Windows;
using System.Windows.Data;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
    /// <summary>
    /// Таблица с уровнями.
    /// </summary>
    public partial class GraduationLevels : INotifyPropertyChanged
    {
        /// <summary>
        /// Commands are created before any right-click can build a menu that points at them; the
        /// binding's Changed event drives every later Refresh.
        /// </summary>
        public GraduationLevels()
        {
            InitializeComponent();
            CreateCommands();
            DataContextChanged += GraduationLevelsDataContextChanged;
            _chromatogramBind.Changed += ChromatogramBindChanged;
        }

        /// <summary>
        /// Used only as the owner of the error box shown when loading a standard sample fails.
        /// </summary>
        public Window HostWindow { get; set; }

        /// <summary>
        /// Taken from the data context when it is an IAnalytic31View; BuildDataGridTable reads the
        /// chromatogram through it, and each row wrapper receives it.
        /// </summary>
        private GraduationLevelController _controller;

        /// <summary>
        /// Null whenever the binding holds no chromatogram, which leaves the grid without rows.
        /// </summary>
        private IEnumerable<GradLevelWrapper> _peakWrappers;


        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

        public ChromatogramBind ChromatogramBind
        {
            get { return _chromatogramBind; }
        }

        /// <summary>
        /// Any change reported by the binding rebuilds both the rows and the level columns.
        /// </summary>
        private void ChromatogramBindChanged(object arg1, string arg2)
        {
            Refresh();
        }

        /// <summary>
        /// Rows are rebuilt from the binding's chromatogram, while the columns are rebuilt from the
        /// controller's chromatogram.
        /// </summary>
        private void Refresh()
        {
            Refresh(_chromatogramBind.Chromatogram);
            BuildDataGridTable();
        }

        /// <summary>
        /// Builds rows only, without touching columns, so the import can call it after each sheet
        /// row without rebuilding the level columns.
        /// </summary>
        private void Refresh(Chromatogram.Model.Chromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                PeakWrappers = null;
                return;
            }
            // Every peak is wrapped in a ChannelEx, and only those whose underlying peak is
            // permanent become rows, each sharing the current controller.
            var res = new ObservableCollection<GradLevelWrapper>(
                chromatogram.GetPlainCollection(p => new ChannelEx(p)).Where(a => a.ExternalItem.IsPermanent).Select(wrapedItem => new GradLevelWrapper(_controller, wrapedItem)));

            // Hooked on each new collection so that rows removed through the grid also remove
            // their peaks from the chromatogram.
            res.CollectionChanged += collection_CollectionChanged;

            PeakWrappers = res;
        }

        /// <summary>
        /// Acts only on removed or replaced items; additions carry no OldItems and are ignored
        /// here.
        /// </summary>
        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var belem = e.OldItems;
            var chromatogram = _chromatogramBind.Chromatogram;

            if (belem == null || chromatogram == null)
            {
                return;
            }

            foreach (var item in belem)
            {
                var wrapper = item as GradLevelWrapper;
                if (wrapper != null)
                {
                    // The peak object is removed from every integrable channel, not only from the
                    // channel it came from; channels that do not hold it are left unchanged.
                    foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
                    {
                        channel.Peaks.Remove(wrapper.WrapedItem.ExternalItem);
                    }
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, so the XAML binding picks up each rebuilt
        /// collection or the null set when no chromatogram is bound.
        /// </summary>
        public IEnumerable<GradLevelWrapper> PeakWrappers
        {
            get { return _peakWrappers; }
            set
            {
                _peakWrappers = value;
                OnPropertyChanged("PeakWrappers");
            }
        }

        /// <summary>
        /// The controller is replaced only when the new context is an IAnalytic31View; a null
        /// context is ignored entirely, and the binding is updated even for other context types.
        /// </summary>
        private void GraduationLevelsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object newValue = DataContext;

            if (newValue == null)
            {
                return;
            }

            var newAnalytic31View = newValue as IAnalytic31View;
            if (newAnalytic31View != null)
            {
                _controller = newAnalytic31View.Controller;
                SubscribeToController(_controller, true);
            }

            _chromatogramBind.Bind(DataContext);
        }

        /// <summary>
        /// Always detaches first, so calling with flg true several times on one controller leaves a
        /// single handler, and flg false only detaches.
        /// </summary>
        private void SubscribeToController(GraduationLevelController controller, bool flg)
        {
            if (controller == null)
            {
                return;
            }

            controller.GraduationLevelSizeChanged -= ControllerGraduationLevelSizeChanged;
            if (flg)
            {
                controller.GraduationLevelSizeChanged += ControllerGraduationLevelSizeChanged;
            }
        }

        /// <summary>
        /// Level columns are recognised by the level number stored on them: columns with level 0 or
        /// below are fixed columns and never touched. Example: the size drops from 3 to 2, so
        /// column 3 is removed and headers 1 and 2 are refreshed; the size rises from 2 to 4, so
        /// columns 3 and 4 are created.
        /// </summary>
        private void BuildDataGridTable()
        {
            var columns = dataGrid.Columns;

            var chromatogram = _controller.Chromatogram;

            if (chromatogram == null)
            {
                return;
            }

            var graduationLevelSize = chromatogram.GraduationLevelSize;

            // Called before GraduationNames is indexed by level below, and before
            // RenameGradLevelExecute indexes it for a column created here.
            chromatogram.ResizeGraduationNames();

            var columnsToBeRemoved = new List<DataGridColumn>();

            // Columns to drop are collected first because removing from the collection while
            // enumerating it would throw.
            foreach (var column in columns)
            {
                var gradLevel = column.GetGradLevel();
                if (gradLevel > graduationLevelSize)
                {
                    columnsToBeRemoved.Add(column);
                }
                else if (gradLevel > 0)
                {
                    SetupHeader(column, gradLevel, chromatogram.GraduationNames[gradLevel - 1]);
                }
            }

            foreach (var column in columnsToBeRemoved)
            {
                columns.Remove(column);
            }

            // The same list is reused to collect the new columns, which are appended after the
            // loop.
            columnsToBeRemoved.Clear();

            for (var i = 1; i <= graduationLevelSize; i++)
            {
                var gradLevelColumn = i;
                if (
                    columns.FirstOrDefault(a => a.GetGradLevel() == gradLevelColumn)
                    == null)
                {
                    columnsToBeRemoved.Add(CreateDataGridColumn(i, chromatogram.GraduationNames[i - 1]));
                }
            }

            foreach (var column in columnsToBeRemoved)
            {
                columns.Add(column);
            }
        }

        /// <summary>
        /// The header is the localized "level" text with the number, and a second line with the
        /// level name only when a name is set.
        /// </summary>
        private void SetupHeader(DataGridColumn column, int i, string name)
        {
            var s = string.Format(Properties.Resources.GraduationLevels_CreateDataGridColumn_Уровень__0_, i);
            if (!string.IsNullOrEmpty(name))
            {
                s = string.Format("{0}{1}{2}", s,  Environment.NewLine, name);
            }
            column.Header = s;
        }

        /// <summary>
        /// Level i binds to the zero-based wrapper indexer entry i-1. Example: level 3 binds to
        /// "[2].Value" and "[2].Delta".
        /// </summary>
        private DataGridColumn CreateDataGridColumn(int i, string name)
        {
            var i1 = i - 1;

            var colDelta = new DataGridDeltaValueColumn
                           {
                               Binding = new Binding(string.Format("[{0}].Value", i1)),
                               BindingDelta = new Binding(string.Format("[{0}].Delta", i1))
                           };

            // The background follows the controller's current graduation level number, with this
            // column's level passed to the converter so the brush can depend on whether they
            // match.
            colDelta.BackgroundBinding = new Binding("Chromatogram.GraduationLevelNumber") {Source = _controller, ConverterParameter = i, Converter = GraduationLevelNumberToBrush.Instance };

            SetupHeader(colDelta, i, name);

            // Tags the column so BuildDataGridTable and the right-click handler can find its
            // level.
            colDelta.SetGradLevel(i);

            return colDelta;
        }

        private void ControllerGraduationLevelSizeChanged()
        {
            BuildDataGridTable();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only detaches from the controller; the binding subscription made in the constructor
        /// stays.
        /// </summary>
        public void Dispose()
        {
            SubscribeToController(_controller, false);
        }

        /// <summary>
        /// Copies an edited cell to every other selected row. It only acts when two or more rows
        /// are selected, and any exception is logged rather than shown.
        /// </summary>
        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                var dataGridLocal = (DataGrid) sender;
                var m = e.Row.DataContext as GradLevelWrapper;
                if (m == null || dataGrid.SelectedItems.Count < 2)
                {
                    return;
                }

                // CommitEdit raises CellEditEnding again, so the handler is detached to avoid
                // re-entering; the first call commits the cell and the second the row, so the
                // edited value is in the wrapper before it is read.
                dataGrid.CellEditEnding -= dataGrid_CellEditEnding;
                dataGrid.CommitEdit();
                dataGrid.CommitEdit();
                dataGrid.CellEditEnding += dataGrid_CellEditEnding;

                var column = e.Column;
                if (column == null)
                {
                    return;
                }
                // The column's SortMemberPath serves as the property path read from the edited row
                // and written to the others; a column without one is not copied.
                var propertyPath = column.SortMemberPath;

                if (string.IsNullOrEmpty(propertyPath))
                {
                    return;
                }

                var value = m.GetValue(propertyPath);
                foreach (GradLevelWrapper curRow in dataGridLocal.SelectedItems)
                {
                    if (curRow == m) continue;
                    curRow.SetValue(propertyPath, value);
                }

                // A value column also carries its paired uncertainty. Example: "[1].Value" becomes
                // "[1].Delta", and that delta is copied as well.
                if (!propertyPath.EndsWith(".Value")) return;
                var propertyPath2 = propertyPath.Replace(".Value", ".Delta");
                var value2 = m.GetValue(propertyPath2);
                foreach (GradLevelWrapper curRow in dataGridLocal.SelectedItems)
                {
                    if (curRow == m) continue;
                    curRow.SetValue(propertyPath2, value2);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Right-clicks on level columns only; the menu is rebuilt on each click because its items
        /// carry the clicked level.
        /// </summary>
        private void DataGridPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }
            var column = VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement);
            if (column == null)
            {
                return;
            }
            var curNumber = column.GetGradLevel();
            if (curNumber <= 0)
            {
                return;
            }
            var mod = DataContext as IAnalytic31ViewGui;
            if (mod == null)
            {
                return;
            }
            // The special item lets the view fill the menu with standard-sample entries, each
            // holding the sample's identifier as a string command parameter.
            var menu = UserControlClasses.CreateContextMenu(null);
            menu.SetSpecialMenuItem(SpecialMenuItem.ApplyStandartSample);
            mod.FillMenu(new UIElement[] { menu });


            foreach (MenuItem item in menu.Items.OfType<MenuItem>())
            {
                item.Command = CopyGradLevel;
                // Only top-level menu items are rewired: each one now runs CopyGradLevel with the
                // clicked level and the sample identifier it was filled with.
                item.CommandParameter = new SetupGradLevelParams { GradLevel = curNumber, StandartSample = (item.CommandParameter as string)};
            }

            if (menu.Items.Count > 0)
            {
                menu.Items.Insert(0, new Separator());
            }

            // Final order is rename item, separator when sample entries exist, then the sample
            // entries.
            menu.Items.Insert(0, new MenuItem { Header = RenameGradLevel.Text, Command = RenameGradLevel, CommandParameter = curNumber });

            // Any previously shown menu is closed before it is replaced, so only one stays open.
            CloseMenu(dataGrid.ContextMenu);

            dataGrid.ContextMenu = menu;
            menu.StaysOpen = false;
            menu.IsOpen = true;
            menu.IsEnabled = true;
            // Marks the click handled so no further handling runs for this right-click.
            e.Handled = true;
        }

        private void CloseMenu(ContextMenu menu)
        {
            if (menu == null)
            {
                return;
            }
            menu.IsOpen = false;
        }

        /// <summary>
        /// Нажатие на кнопку "Import from XLSX"
        /// </summary>
        private void ImportFromXlsx(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog { Filter = "XLSX|*.xlsx" };

                if (dlg.ShowDialog() != true)
                {
                    // нажали "Отмена"
                    return;
                }

                // Only the first worksheet is read.
                var pack = new ExcelPackage(new FileInfo(dlg.FileName));

                var workbook = pack.Workbook;

                // выбираем первый лист
                var worksheet = workbook.Worksheets.FirstOrDefault() ?? workbook.Worksheets.Add("Levels");

                // потом определяем кол-во строк
                var rows = worksheet.Dimension.End.Row;

                // кол-во колонок
                var columns = worksheet.Dimension.End.Column;

                // Sheet layout per row: name, detector (channel name), time, one more numeric cell
                // that is checked but not used, then concentration and uncertainty pairs from
                // column 5 onward.
                for (var i = 1; i <= rows; i++)
                {
                    var name = worksheet.Cells[i, 1].Value;

                    if (name == null)
                    {
                        continue;
                    }

                    var detector = worksheet.Cells[i, 2].Value;
                    // An empty cell becomes NaN, which still counts as a number, so only
                    // non-numeric cells such as header text reject the row.
                    var time = worksheet.Cells[i, 3].Value ?? double.NaN;

                    var levelInfo = worksheet.Cells[i, 4].Value ?? double.NaN;

                    var timeFlag = time is double;
                    var levelFlag =  levelInfo is double;

                    if (!(timeFlag && levelFlag))
                    {
                        continue;
                    }

                    var graduationLevels = new List<PeakConcentration>();

                    // A pair whose cells are not both numeric is skipped, so later pairs move down
                    // a level. Example: pairs (10, 0.5), ("x", 1), (20, 1) give two levels: 10±0.5
                    // and 20±1.
                    for (var j = 5; j <= columns; j += 2)
                    {
                        var conc = worksheet.Cells[i, j].Value ?? double.NaN;
                        var isConcFlag = conc is double;
                        var delta = worksheet.Cells[i, j + 1].Value ?? double.NaN;
                        var isDeltaFlag = delta is double;

                        if (!(isConcFlag && isDeltaFlag))
                        {
                            continue;
                        }

                        graduationLevels.Add(new PeakConcentration{ Value = (double)conc, Delta = (double)delta });
                    }

                    // The level count only grows to fit the longest imported row, never shrinks.
                    if (_chromatogramBind.Chromatogram.GraduationLevelSize < graduationLevels.Count)
                    {
                        _chromatogramBind.Chromatogram.GraduationLevelSize = graduationLevels.Count;
                    }

                    // Name and detector cells are cast to string, so a numeric name or detector
                    // cell raises an exception that stops the import at that row.
                    var channel =
                        _chromatogramBind.Chromatogram.Channels.FirstOrDefault(
                            c => c.Name == (string) detector);

                    var peak = channel == null
                        ? null
                        : channel.Peaks.FirstOrDefault(p => p.Name == (string) name);

                    // A peak that is missing is created with the row's time and levels and added
                    // to the channel's Peaks; an existing peak gets its time and levels
                    // overwritten.
                    if (peak == null)
                    {
                        if (channel == null)
                        {
                            channel = new Channel { Name = (string)detector, Peaks = new Peaks()};
                        }

                        peak = new Peak
                               {
                                   Name = (string) name,
                                   Retention = new PeakRetention { Time = new PercentValue { Value = (double) time } },
                                   GraduationLevels = graduationLevels.ToArray()
                               };
                        
                        channel.Peaks.Add(peak);
                    }
                    else
                    {
                        peak.Retention.Time.Value = (double) time;
                        peak.GraduationLevels = graduationLevels.ToArray();
                    }

                    // The current level number is one-based. Example: level 2 sets the peak's
                    // concentration to the second imported pair, provided the row has at least
                    // two.
                    var concLvl = _chromatogramBind.Chromatogram.GraduationLevelNumber - 1;
                    if (concLvl >= 0 && concLvl < graduationLevels.Count)
                    {
                        peak.Concentration = graduationLevels[concLvl];
                    }



                    // Rows are rebuilt after every sheet row, but the columns are not rebuilt
                    // here.
                    Refresh(_chromatogramBind.Chromatogram);

                }

            }
            catch (Exception ex)
            {
                // Any failure, including a bad cell cast, ends the import with the exception text
                // shown; rows already processed stay applied.
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Нажатие на кнопку "Export to XLSX"
        /// </summary>
        private void ExportToXlsx(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new SaveFileDialog { Filter = "XLSX|*.xlsx"};

                if (dlg.ShowDialog() != true)
                {
                    // нажали "Отмена"
                    return;
                }

                var fileName = dlg.FileName;

                // If the chosen file exists it is loaded, and its first sheet is written into cell
                // by cell.
                var pack = new ExcelPackage(new FileInfo(fileName));

                var workbook = pack.Workbook;

                // выбираем первый лист
                var worksheet = workbook.Worksheets.FirstOrDefault() ?? workbook.Worksheets.Add("Levels");

                // заголовок
                worksheet.Cells[1, 1].Value = Properties.Resources.GraduationLevels_Название;
                worksheet.Cells[1, 2].Value = Properties.Resources.GraduationLevels_Детектор;
                worksheet.Cells[1, 3].Value = Properties.Resources.GraduationLevels_Время__мин;
                worksheet.Cells[1, 4].Value = Properties.Resources.ComponentsTable_Concentration_Purity;

                // Data starts on row 2 under the header row; gradLevel numbers the level headers.
                var countRows = 2;
                var gradLevel = 1;

                foreach (var channel in _chromatogramBind.Chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        worksheet.Cells[countRows, 1].Value = peak.Name;
                        worksheet.Cells[countRows, 2].Value = channel.Name;
                        worksheet.Cells[countRows, 3].Value = peak.Retention.Time.Value;
                        // Column 4 receives the peak's concentration purity, and level pairs
                        // follow from column 5.
                        worksheet.Cells[countRows, 4].Value = peak.Concentration.Purity;

                        var objects = peak.GraduationLevels;
                        var countColumn = 5;
                        foreach (var gLevel in objects)
                        {
                            // Headers are written only while the first exported peak is processed,
                            // since gradLevel becomes -1 afterwards. Example: a first peak with 3
                            // levels gives headers "#1" to "#3" in columns 5 to 10.
                            if (gradLevel > 0)
                            {
                                worksheet.Cells[1, countColumn].Value = string.Format("#{0} {1}", gradLevel, Properties.Resources.GraduationLevels_Концентрация);
                                worksheet.Cells[1, countColumn + 1].Value = string.Format("#{0} {1}", gradLevel, Properties.Resources.GraduationLevels_Неопределённость);
                            }

                            worksheet.Cells[countRows, countColumn].Value = gLevel.Value;
                            worksheet.Cells[countRows, countColumn + 1].Value = gLevel.Delta;

                            countColumn += 2;
                            gradLevel += 1;
                        }

                        gradLevel = -1;
                        countRows += 1;
                    }

                }

                pack.Save();
                pack.Dispose();

                // After saving, the user may choose to open the file with the application the
                // system associates with it.
                var showExeQuestion = MessageBox.Show(Properties.Resources.GraduationLevels_Экспорт_выполнен, "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                if (showExeQuestion != MessageBoxResult.Yes)
                {
                    return;
                }

                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Both commands are always enabled; the rename command's text also serves as its menu
        /// header.
        /// </summary>
        private void CreateCommands()
        {
            CopyGradLevel = Analytic31Command.CreateCommand(CopyGradLevelExecute,
                                                            p => true);
            RenameGradLevel = Analytic31Command.CreateCommand(RenameGradLevelExecute,
                                                              p => true, Properties.Resources.GraduationLevels_CreateCommands_Переименовать);
        }

        public IAnalytic31Command CopyGradLevel { get; private set; }

        /// <summary>
        /// Fills one level from a standard sample. The parameters come from a menu item built in
        /// DataGridPreviewMouseUp, and the sample's main chromatogram is loaded through the view's
        /// data store.
        /// </summary>
        private void CopyGradLevelExecute(object param)
        {
            try
            {
                var av = DataContext as IAnalytic31View;
                var pars = param as SetupGradLevelParams;
                var c = _chromatogramBind.Chromatogram;

                if (av == null || pars == null || c == null)
                    return;

                // Resizing comes before the level name is written, so the names array can be
                // indexed by the level.
                c.ResizeGraduationNames();

                var ds = av.DataStore;

                if (ds == null) return;

                var r = ds.DataProvider.Load(pars.StandartSample, new DataProviderArgsEx(this, LoadOptions.MainChromatogram));

                if (r.IsSuccessful)
                {

                    var chSrc = r.ChromatogramPackage.Chromatogram.Channels;

                    var chDest = c.Channels;

                    // The level takes the sample's short name; level 0 or below has no name slot.
                    if (pars.GradLevel > 0)
                    {
                        c.GraduationNames[pars.GradLevel-1] = r.ShortName;
                    }

                    // Channels and peaks are matched by name. Each matched peak gets Value and
                    // Delta from the sample peak's concentration, written into the chosen level,
                    // or into the concentration itself when the level is 0 or below.
                    foreach (var channel in chDest.Where(a => a.IsIntegrable))
                    {
                        var chanelLink = chSrc.FirstOrDefault(a => a.Name == channel.Name);
                        if (chanelLink != null)
                        {
                            var sampleHits = chanelLink.Peaks;
                            var deletedPeaks = new List<Peak>();

                            foreach (var samplePeak in sampleHits)
                            {
                                var i = channel.Peaks.FirstOrDefault(a => a.Name == samplePeak.Name);
                                if (i == null)
                                {
                                    deletedPeaks.Add(samplePeak);
                                    continue;
                                }

                                var d = pars.GradLevel > 0 ? i.GraduationLevels[pars.GradLevel - 1] : i.Concentration;
                                d.Value = samplePeak.Concentration.Value;
                                d.Delta = samplePeak.Concentration.Delta;
                            }

                            // Sample peaks without a match are added to the destination channel as
                            // the loaded objects themselves, after the loop.
                            foreach (var item in deletedPeaks)
                            {
                                channel.Peaks.Add(item);
                            }
                        }
                    }

                    // Rebuilds rows and columns so new peaks and the new level name appear.
                    Refresh();
                }
                else
                {
                    // A failed load shows the loader's exception text over HostWindow.
                    GuiUtils.ShowErrorMessageBox(HostWindow, r.Exception.ToString());
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        public IAnalytic31Command RenameGradLevel { get; set; }

        /// <summary>
        /// The parameter is the one-based level from the clicked column; any other parameter type
        /// is ignored.
        /// </summary>
        private void RenameGradLevelExecute(object obj)
        {

            var chromatogram = _chromatogramBind.Chromatogram;
            if (chromatogram == null || !(obj is int))
            {
                return;
            }
            var index = (int) obj-1;

            var wnd = new InputTextWindow();

            wnd.InputText = chromatogram.GraduationNames[index];
            // The window is registered in the shared storage under a fixed key.
            GuiUtils.RegisterInStorage(wnd, Storage.UniversalStorage, "StandartSampleWindow");
            wnd.Setup(Properties.Resources.GraduationLevels_RenameGradLevelExecute_Название_градуировочного_уровня, chromatogram.GraduationNames[index], Properties.Resources.GraduationLevels_RenameGradLevelExecute_Название_градуировочного_уровня);

            // The name changes only when the dialog returns true.
            if (GuiUtils.ShowDialog(wnd, true) == true)
            {
                chromatogram.GraduationNames[index] = wnd.InputText;
            }

            // Runs even after a cancelled dialog, so rows and headers are rebuilt either way.
            Refresh();

        }
    }
}
