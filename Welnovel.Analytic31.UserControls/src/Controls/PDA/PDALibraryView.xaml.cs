/*
 * Connects a peak wrapper to the spectral libraries held in DmdStorage. Its commands create,
 * search, add to and remove libraries and their components, and the search results are kept in
 * FoundResults. Row selection in the results grid and each result's ShowInGraph flag are kept in
 * step: grid selection sets the flags, and checkbox clicks change the grid selection. Either path
 * ends in one SelectionChanged notification. The flag _blockFoundResultsGridSelectionChanged is
 * shared by both paths, so the grid handler skips the selection changes that the code makes
 * itself.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using static Welnovel.Analytic31.CommonClasses.PDA.DMD;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.PDA.Windows;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Взаимодействие с представлением библиотеки.
    /// </summary>
    public partial class PDALibraryView : INotifyPropertyChanged
    {

        #region Конструктор

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public PDALibraryView()
        {
            InitializeComponent();

            // Commands are assigned only here; their properties raise no PropertyChanged, so
            // assigning them again later would not reach bindings already made.
            CreateCommands();
        }

        #endregion // Конструктор



        #region Найденные результаты

        /// <summary>
        /// RemoveFromDMDLibrary edits this list in place and then assigns a copy through
        /// FoundResults, because in-place edits raise no notification.
        /// </summary>
        List<DMDFoundResult> _foundResults;
		/// <summary>
		/// Список результатов поиска.
		/// </summary>
        public List<DMDFoundResult> FoundResults
        {
            get
            {
                return _foundResults;
            }
            private set
            {
                _foundResults = value;
                OnPropertyChanged(nameof(FoundResults));
            }
        }

        // Блокировка потока для изменения списка отмеченных пиков
        // обычно список полность переписывается кроме случаев, когда пользователь нажал кнопку добавить или убрать из библиотеки
        bool _blockFoundResultsGridSelectionChanged;

        #endregion // Найденные результаты

        #region Границы перекрытия

        /// <summary>
        /// Passed as the third argument to DmdStorage.Find; each result's own Overlap is the key
        /// for sorting the results.
        /// </summary>
        double _overlap = 700;
        /// <summary>
        /// Значение перекрытия.
        /// </summary>
        public double Overlap
        {
            get
            {
                return _overlap;
            }
            set
            {
                _overlap = value;
                OnPropertyChanged(nameof(Overlap));
            }
        }

        #endregion // Границы перекрытия

        #region События holdOut

        /// <summary>
        /// Событие, уведомляющее о том, что состав элементов найденного результата изменился.
        /// </summary>
        public event Action<IEnumerable<DMDFoundResult>> SelectionChanged;

        /// <summary>
        /// Уведомление об изменении состава найденных результатов.
        /// </summary>
        public void OnSelectionChanged(IEnumerable<DMDFoundResult> result)
        {
            // Copies the delegate to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var evt = SelectionChanged;
            if (evt != null)
            {
                evt(result);
            }
        }

        #endregion // События holdOut

        #region INotifyPropertyChanged

        /// <summary>
        /// Возникает при изменении свойств данного класса.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызывает событие PropertyChanged.
        /// </summary>
        /// <param name="propertyName">Имя свойства, значение которого изменилось.</param>
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var evt = PropertyChanged;

            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged



        #region DataGrid

        // Выделение элемента в таблице найденных результатов
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Set while UpdateSelectedItems edits SelectedItems; without this early return, each
			// edit would reset every ShowInGraph flag and raise a second notification.
			if (_blockFoundResultsGridSelectionChanged)
			{
				return;
			}

            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var selectedItems = dataGrid.SelectedItems;
            // A null selection is reported as null and leaves the ShowInGraph flags unchanged.
            if (selectedItems == null)
            {
                OnSelectionChanged(null);
                return;
            }

            // All flags are cleared first, so afterwards they match the grid selection exactly:
            // with results A, B, C and only B selected, A and C end false and B ends true. A null
            // FoundResults skips the loop.
            foreach (var item in FoundResults ?? new List<DMDFoundResult>())
            {
                item.ShowInGraph = false;
            }
            // The typed foreach casts each selected row, so every grid item must be a
            // DMDFoundResult.
            foreach (DMDFoundResult item in selectedItems)
            {
                item.ShowInGraph = true;
            }

            OnSelectionChanged(selectedItems.Cast<DMDFoundResult>());
        }

        // Двойное нажатие левой кнопки мыши
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grid = (DataGrid)sender;

            // Only the first selected row is shown; with no selection nothing opens.
            var best = grid.SelectedItems.Cast<DMDFoundResult>().FirstOrDefault();
            if (best == null)
            {
                return;
            }

            var info = new PDALibraryPeakInfo()
            {
                Peak = best,
            };
            var wnd = new ContentToolWindow()
            {
                Content = info,
                Title = string.Format(Properties.Resources.PDALibraryView_DataGrid_MouseDoubleClick_Справочная_информация_по___0__, best.Peak.Name),
            };
			// The result of the dialog is ignored; the window only displays details of the peak.
			GuiUtils.ShowDialog(wnd, true);
        }

        #endregion // DataGrid



        #region Выделение найдленого пика

        // Нажатие по галочке флажка в грид
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Marks the routed click as handled so that elements further up do not process it as
            // well.
            e.Handled = true;

            var foundResult = (sender as CheckBox).Tag as DMDFoundResult;
            UpdateSelectedItems(foundResult);
        }

        void UpdateSelectedItems(DMDFoundResult foundResult)
        {
			// Both edits below run with the grid handler blocked, so the ShowInGraph flag of
			// foundResult decides the outcome instead of the grid selection.
			_blockFoundResultsGridSelectionChanged = true;
			var selectedItems = foundResultsGrid.SelectedItems;
            if (foundResult.ShowInGraph)
            {
                // The Contains check keeps a row from being added to the selection twice.
                if (!selectedItems.Contains(foundResult))
                {
                    selectedItems.Add(foundResult);
                }
            }
            else
            {
                selectedItems.Remove(foundResult);
            }
			_blockFoundResultsGridSelectionChanged = false;

			// One notification is sent after the selection is final; the grid handler sent none
			// because it was blocked.
			OnSelectionChanged(((System.Collections.ICollection)selectedItems).Cast<DMDFoundResult>());
        }

        // Нажатие по галочке панели управления
        private void ProcessPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The mouse-down is consumed in the preview stage, so the checkbox does not toggle
            // itself as well; the flag is flipped here instead and then copied to the grid
            // selection.
            e.Handled = true;

            var check = (CheckBox) sender;
            var foundResult = check.Tag as DMDFoundResult;
            if (foundResult != null)
            {
                foundResult.ShowInGraph = !foundResult.ShowInGraph;

                UpdateSelectedItems(foundResult);
            }
        }
        #endregion // Выделение найдленого пика


        #region Команды

        void CreateCommands()
        {
            // Creation is always allowed. Search needs at least one library with IsUse set and a
            // valid peak wrapper. Add needs only a valid peak wrapper.
            CreateNew = Analytic31Command.CreateCommand(CreateNewLibrary, a => true, Properties.Resources.PDALibraryView_CreateCommands_Создать_новую_библиотеку);
            Search = Analytic31Command.CreateCommand(a =>
                {
                    SearchInDMDLibrary();
                }, a =>
                    {
                        return DmdStorage.Libraries.Any(l => l.IsUse) && PeakWrapper != null && PeakWrapper.IsValid;
                    }, Properties.Resources.PDALibraryView_CreateCommands_Искать);
            Add = Analytic31Command.CreateCommand(AddToLibrary, a => PeakWrapper != null && PeakWrapper.IsValid);
            RemoveCheckedComponents = Analytic31Command.CreateCommand(a =>
            {
                RemoveFromDMDLibrary();
            }, Properties.Resources.PDALibraryView_CreateCommands_Удалить_выделенные_компоненты_из_библиотеки);
            RemoveDMDLibrary = Analytic31Command.CreateCommand(RemoveDMDLibraryExecute, Properties.Resources.PDALibraryView_CreateCommands_Удалить_библиотеку);
        }


        #region Создание библиотеки

        /// <summary>
        /// Команда для создания новой библиотеки.
        /// </summary>
        public IAnalytic31Command CreateNew { get; private set; }

        // Создание новой библиотеки
        private void CreateNewLibrary(object param)
        {
            // The dialog is filled in beforehand with the default name, or with the first numbered
            // variant of it that is free.
            var window = new InputTextWindow
            {
                InputText = GetFreeLibraryName(Properties.Resources.PDALibraryView_CreateNewLibrary_Новая_библиотека),
                CaptionInputText = Properties.Resources.PDALibraryView_CreateNewLibrary_Введите_название_новой_библиотеки,
                Title = Properties.Resources.PDALibraryView_CreateNewLibrary_Создание_новой_библиотеки_ДМД,
            };

            // An empty name is rejected with an error. A name that is already taken is rejected
            // with a warning, and the text box is changed to the next free name. For example, if
            // "Lib" and "Lib 1" exist, "Lib" becomes "Lib 2", so a second confirmation accepts it.
            window.CheckDelegate = wnd =>
                {
                    var libName = window.InputText;
                    if (string.IsNullOrEmpty(libName))
                    {
                        GuiUtils.ShowErrorMessageBox(wnd, Properties.Resources.PDALibraryView_CreateNewLibrary_Нельзя_создать_библиотеку_с_пустым_именем, 0);
                        return false;
                    }

                    var freeLibName = GetFreeLibraryName(libName);
                    if (libName == freeLibName)
                    {
                        return true;
                    }

                    GuiUtils.ShowWarningMessageBox(wnd, string.Format(Properties.Resources.PDALibraryView_CreateNewLibrary_Библиотека_с_именем__0__уже_существует, libName), 0);
                    wnd.InputText = freeLibName;
                    return false;
                };
            
			var dialogResult = GuiUtils.ShowDialog(window, true);
            if (dialogResult == true)
            {
                string libName = window.InputText;
                
                // Only NewLibraryResult.Ok is acted on; any other result ends the method without a
                // message.
                var result = DMD.CreateNewLibrary(libName);
                if (result == NewLibraryResult.Ok)
                {
                    // A null parameter means only creation was asked for. Any other parameter
                    // value also adds the current peak to the new library, which is found again by
                    // its name.
                    if (param == null)
					{
						GuiUtils.ShowInformationMessageBox(string.Format(Properties.Resources.PDALibraryView_CreateNewLibrary_Библиотека__0____успешно_создана, libName), 0);
						return;
                    }

					// If the new library is not found, or the add dialog is cancelled or fails,
					// the plain creation message is shown instead.
					if (InternalAddToLibrary(DmdStorage.Libraries.FirstOrDefault(a => a.Name == libName)))
					{
						GuiUtils.ShowInformationMessageBox(string.Format(Properties.Resources.PDALibraryView_CreateNewLibrary_Библиотека__0__успешно_создана_и_спектр_добавлен_в_неё, libName), 0);
						return;
					}
					GuiUtils.ShowInformationMessageBox(string.Format(Properties.Resources.PDALibraryView_CreateNewLibrary_Библиотека__0____успешно_создана, libName), 0);
				}
            }
        }
        #region Делегат создания новой библиоотеки
        /// <summary>
        /// Tries defName first, then "defName 1", "defName 2" and so on, and returns the first one
        /// that no library uses. The names are compared with ordinary string equality, so letter
        /// case matters.
        /// </summary>
        public string GetFreeLibraryName(string defName)
        {
            string result = defName;
            var count = 1;
            while (DmdStorage.Libraries.Any(a => a.Name == result))
            {
                result = string.Format("{0} {1}", defName, count++);
            }
            return result;
        }
        #endregion // Делегат создания новой библиоотеки

        #endregion // Создание библиотеки

        #region Удаление библиоотеки


        /// <summary>
        /// Команда для удаления библиотеки.
        /// </summary>
        public IAnalytic31Command RemoveDMDLibrary { get; private set; }

        /// <summary>
        /// Выбранная библиотека.
        /// </summary>
        public DMDLibrary SelectedLib { get; set;}

        /// <summary>
        /// Метод удаления библиотеки.
        /// </summary>
        /// <param name="lib">Удаляемая библиотека.</param>
        public void RemoveDMDLibraryExecute(object lib)
        {
            // The command parameter is ignored; the library to delete always comes from
            // SelectedLib.
            DMDLibrary libX = SelectedLib;
            if (libX == null)
            {
                return;
            }

            var answer = GuiUtils.ShowQuestionMessageBox(string.Format(Properties.Resources.PDALibraryView_RemoveDMDLibraryExecute_Вы_действительно_хотите_удалить_библиотеку___0_, libX.Name));
            if (answer ==  MessageBoxResult.Yes)
            {
                // After deletion the results may still refer to peaks of the removed library, so
                // the list is cleared and listeners get a null selection.
                DmdStorage.DeleteLibrary(libX);

                // что бы не отлетала ошибка в датагриде 
                FoundResults = null;
                OnSelectionChanged(null);
            }
        }
        #endregion

        #region Удаление выделенных компонентов из библиотеки

        /// <summary>
        /// Команда для удаления выделенных компонентов из библиотеки.
        /// </summary>
        public IAnalytic31Command RemoveCheckedComponents { get; private set; }

        

        /// <summary>
        /// Удаление выбранного пика из DMD библиотеки.
        /// </summary>
        public void RemoveFromDMDLibrary()
        {
	        try
            {
                // The components to delete are the results whose ShowInGraph is set, which the
                // selection handlers keep equal to the grid selection.
                if (_foundResults == null)
                {
                    return;
                }

                // ToArray takes a snapshot, so removing items from FoundResults inside the loop
                // does not change the sequence being enumerated.
                var deletingPeaks = _foundResults.Where(a => a.ShowInGraph).ToArray();
                if (deletingPeaks.Length == 0)
                {
                    return;
                }

				if (GuiUtils.ShowQuestionMessageBox(Properties.Resources.PDALibraryView_RemoveFromDMDLibrary_Вы_действительно_хотите_удалить_компоненты_из_библиотеки) == MessageBoxResult.Yes)
				{
                    foreach (var res in deletingPeaks)
                    {
                        // Each peak is removed from the library of its own result, because one
                        // search can return matches from several libraries; storage is saved once
                        // after the loop.
                        res.Library.Remove(res.Peak);
                        FoundResults.Remove(res);
                    }
                    DmdStorage.Save();
                    // A new list instance makes the setter raise PropertyChanged, so the grid
                    // rebinds to the shortened list.
                    FoundResults = new List<DMDFoundResult>(FoundResults);
                    OnSelectionChanged(FoundResults.Where(a => a.ShowInGraph));
                }
	        }
	        catch (Exception ex)
            {
                // Any exception from removing or saving is logged and not rethrown to the command.
                StaticLog.Log(ex);
            }
        }


        #endregion // Удаление выделеннызх компонентов из библиоотеки

        #region Поиск в DMD библиотеке

        /// <summary>
        /// Команда для поиска в DMD библиотеке.
        /// </summary>
        public IAnalytic31Command Search { get; private set; }

        /// <summary>
        /// Метод поиска в DMD библиотеке.
        /// </summary>
        public void SearchInDMDLibrary()
        {
			// Without a wrapper the previous results stay in place.
			PeakClarityWrapper wrapperPeak = PeakWrapper;
			if (wrapperPeak == null)
			{
				return;
			}

			// The spectrum is passed as Y first, then X. A null result clears the list; otherwise
			// the best overlap comes first, for example 950, 820, 700.
			List<DMDFoundResult> res = DmdStorage.Find(wrapperPeak.OriginalSpectrY, wrapperPeak.OriginalSpectrX, Overlap);
            FoundResults = res == null ? (null) : (res.OrderByDescending(a => a.Overlap).ToList());
        }
        #endregion

        #region PeakWrapper

        /// <summary>
        /// Свойство зависимости.
        /// </summary>
        public static readonly DependencyProperty PeakWrapperProperty = DependencyProperty.Register("PeakWrapper", typeof(PeakClarityWrapper), typeof(PDALibraryView), new PropertyMetadata(null));


        /// <summary>
        /// Обвертка пиков.
        /// </summary>
        public PeakClarityWrapper PeakWrapper
        {
            // The property has no change callback, so a new wrapper leaves the old FoundResults
            // until Search runs again.
            get
            {
                return (PeakClarityWrapper) GetValue(PeakWrapperProperty);
            }
            set
            {
                SetValue(PeakWrapperProperty, value);
            }
        }
        #endregion // PeakWrapper
        #region Добавление в библиотеку
        /// <summary>
        /// Команда добавления в библиотеку.
        /// </summary>
        public IAnalytic31Command Add { get; private set; }

        /// <summary>
        /// The parameter is the library bound through CommandWithParam; the success flag is not
        /// needed here.
        /// </summary>
        private void AddToLibrary(object obj)
        {
            InternalAddToLibrary(obj);
        }

		/// <summary>
		/// Returns true only after the peak is appended and storage is saved. A missing library or
		/// wrapper, a cancelled dialog, an empty name, a missing spectrum or a failed append gives
		/// false; the last three also show an error. Exceptions are logged, and the method then
		/// returns false.
		/// </summary>
		private bool InternalAddToLibrary(object obj)
		{
			try
			{
				var lib = obj as DMDLibrary;
				var peak = PeakWrapper;

				if (lib == null || peak == null)
				{
					return false;
				}

				// Opens with the peak's name and the target library's name; the user may rename
				// the component and set the wavelength bounds.
				var dlg = new PDAAddWindow();

				dlg.PeakName = peak.Peak.Name;
				dlg.LibraryName = lib.Name;
				var dialogR = GuiUtils.ShowDialog(dlg, true);
				if (dialogR == true)
				{
					var name = dlg.PeakName;
					if (string.IsNullOrEmpty(name))
					{
						GuiUtils.ShowErrorMessageBox(Properties.Resources.PDALibraryView_InternalAddToLibrary_Нельзя_добавить_компонент_без_имени, 5);
						return false;
					}

					// The bounds come from the dialog. PDAAddWindow returns null for a stored
					// bound that is zero or less.
					var spectrBundle = peak.GetLibrarySpectr(dlg.MinWave, dlg.MaxWave);
					if (spectrBundle == null)
					{
						GuiUtils.ShowErrorMessageBox(Properties.Resources.PDALibraryView_InternalAddToLibrary_Отсутсвует_спектр_для_добавления, 5);
						return false;
					}

					if (!lib.Append(dlg.PeakName, peak.Peak, spectrBundle.Y, spectrBundle.X))
					{
						GuiUtils.ShowErrorMessageBox(Properties.Resources.PDALibraryView_InternalAddToLibrary_Неудалось_добавить_спектр, 5);
						return false;
					}
					// Storage is saved only after a successful append, so failed attempts write
					// nothing.
					DmdStorage.Save();
					return true;
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
			return false;
		}
        
        /// <summary>
        /// Adds one entry per library to the given list; each entry binds the Add command with that
        /// library as its parameter and its name as its caption.
        /// </summary>
        private void AdditionMenuItems(List<Object> obj)
        {
            foreach (var lib in DmdStorage.Libraries)
            {
                obj.Add(new CommandWithParam(Add, lib, lib.Name));
            }
        }

        #endregion  // Добавление в библиотеку
        #endregion // Команды
    }
}
