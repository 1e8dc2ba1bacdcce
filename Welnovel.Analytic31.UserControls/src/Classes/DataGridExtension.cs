/*
 * Static WPF attached properties and extension methods that keep per-grid state on a DataGrid and
 * add behaviour to it. Most properties only store a value, but several have change callbacks that
 * attach event handlers. StorePath remembers the selected row's key value and reselects the
 * matching row after ItemsSource changes. AdvancedRowHeader swaps in a generated row-header style
 * and scrolls to the selected row. DefaultContextMenu builds a new context menu on each right
 * click. Setting Id adds the grid to the static RegisteredDataGrid collection, and the profile
 * menus depend on the delegate passed to RegisterProfileDelegate, a static setting shared by every
 * grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Controls.Common;
using Welnovel.A4MSD.UI.Classes;
using Utils = Welnovel.Controls.Common.Utils;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Содержит ряд методов для также свойств расширения для <see cref="System.Windows.Controls.DataGrid" />.
    /// </summary>
    public static class DataGridExtension
    {   
        /// <summary>
        /// Used by CreateHiddenMenuItems for renamed grouped columns: the user's name first, the
        /// default name in parentheses, so UserName "Weight" and Name "Number 3" give "Weight
        /// (Number 3)".
        /// </summary>
        public const string RenameFormat = "{0} ({1})";

        /// <summary>
        /// Set to true only by RegisterProfileDelegate and never reset here; while true,
        /// CreateProfileMenus puts a profile-management item and a separator at the top of every
        /// grid's profile list.
        /// </summary>
        private static bool _registered;

        /// <summary>
        /// Действие редактирования профиля.
        /// </summary>
        private static Action<DataGrid> _editProfile;

        /// <summary>
        /// Инициализирует список зарегистрированных таблиц.
        /// </summary>
        static DataGridExtension()
        {
            // Created once, before any Id change callback can run, because ValueChanged reads and
            // writes this collection; the setter is private, so this is the only assignment.
            RegisteredDataGrid = new ObservableCollection<DataGrid>();
        }

        #region OnMenuClick

        /// <summary>
        /// Идентифицирует свойство OnMenuClickProperty расширения DataGrid.
        /// </summary>
        public static readonly DependencyProperty OnMenuClickProperty =
            DependencyProperty.RegisterAttached(
                "OnMenuClick",
                typeof(Action<object>),
                typeof(DataGridExtension),
                new PropertyMetadata(null, OnMenuItemClickChanged));

        /// <summary>
        /// Pushes the new action into the OnVisibleChanged of each column handler that exists at
        /// this moment; a null value clears them, and columns added to the grid later do not
        /// receive the action from here. Targets that are not DataGrids are ignored.
        /// </summary>
        private static void OnMenuItemClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = d as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            foreach (ColumnHandler handler in GetAllColumnHandlers(dataGrid))
            {
                handler.OnVisibleChanged = e.NewValue as Action<object>;
            }
        }

        /// <summary>
        /// Получить <see cref="ColumnHandler" /> связанный с <see cref="DataGridColumn" />.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект <see cref="DataGrid" />
        /// </param>
        /// <returns>
        /// Объект <see cref="ColumnHandler" />
        /// </returns>
        public static ColumnHandler[] GetAllColumnHandlers(this DataGrid dataGrid)
        {
            // Looks up the attached ColumnHandler of each column in Columns order and drops
            // columns that have none; the result is a snapshot array, so later column changes are
            // not reflected in it.
            return dataGrid.Columns
                .Select(ColumnHandlerProps.GetColumnHandler)
                .Where(handler => handler != null)
                .ToArray();
        }

        /// <summary>
        /// Устанавливает действие, вызываемое при изменении видимости колонок
        /// <see cref="DataGrid" />.
        /// </summary>
        /// <param name="element">
        /// Объект <see cref="DataGrid" />.
        /// </param>
        /// <param name="value">
        /// Значение Действие.
        /// </param>
        public static void SetOnMenuClick(UIElement element, Action<object> value)
        {
            element.SetValue(OnMenuClickProperty, value);
        }

        /// <summary>
        /// Возвращает действие, вызываемое при изменении видимости колонок
        /// <see cref="DataGrid" />.
        /// </summary>
        /// <param name="element">
        /// Объект <see cref="DataGrid" />.
        /// </param>
        /// <returns>
        /// Действие, вызываемое при изменении видимости колонок.
        /// </returns>
        public static Action<object> GetOnMenuClick(UIElement element)
        {
            // Returns null when nothing was set, because the property is registered with a null
            // default.
            return (Action<object>)element.GetValue(OnMenuClickProperty);
        }

        /// <summary>
        /// Устанавливает значение <see cref="OnMenuClickProperty" /> в объекте видимости.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект <see cref="DataGrid" />.
        /// </param>
        /// <param name="view">
        /// Вид,который отвечает за показ <see cref="DataGrid" />.
        /// </param>
        /// <returns>
        /// Объект <see cref="DataGrid" />.
        /// </returns>
        public static DataGrid ApplyOnMenuItemClick(this DataGrid dataGrid, object view)
        {
            // Only views implementing IAnalytic31SpecialView supply an action, their
            // OnColumnHandlerVisibleChanged method; any other view, including null, yields a null
            // action, which OnMenuItemClickChanged then passes to the handlers and so clears them.
            var analytic31SpecialView = view as IAnalytic31SpecialView;
            Action<object> action = analytic31SpecialView == null
                                        ? (Action<object>)null
                                        : analytic31SpecialView.OnColumnHandlerVisibleChanged;
            // Setting the attached property is what reaches the column handlers, through the
            // OnMenuItemClickChanged callback; the grid is returned so the call can be chained.
            SetOnMenuClick(dataGrid, action);

            return dataGrid;
        }

        #endregion // OnMenuClick

        #region FirstSort/LastSort

        /// <summary>
        /// Идентифицирует свойство FirstSortProperty DataGridExtension.
        /// </summary>
        public static readonly DependencyProperty FirstSortProperty =
            DependencyProperty.RegisterAttached(
                "FirstSort",
                typeof(IEnumerable<SortDescription>),
                typeof(DataGridExtension),
                new PropertyMetadata(null));

        /// <summary>
        /// Идентифицирует свойство LastSortProperty DataGridExtension.
        /// </summary>
        public static readonly DependencyProperty LastSortProperty =
            DependencyProperty.RegisterAttached(
                "LastSort",
                typeof(IEnumerable<SortDescription>),
                typeof(DataGridExtension),
                new PropertyMetadata(null));

        /// <summary>
        /// Устанавливает свойство FirstSortProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetFirstSort(DataGrid element, IEnumerable<SortDescription> value)
        {
            // FirstSort and LastSort have no change callback; the value is stored as given and not
            // copied.
            element.SetValue(FirstSortProperty, value);
        }

        /// <summary>
        /// Получает описание FisrtSortProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание FirstSortProperty.
        /// </returns>
        public static IEnumerable<SortDescription> GetFirstSort(this DataGrid element)
        {
            // Returns null when unset, because the registered default is null.
            return (IEnumerable<SortDescription>)element.GetValue(FirstSortProperty);
        }

        /// <summary>
        /// Устанавливает свойство LastSortProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetLastSort(DataGrid element, IEnumerable<SortDescription> value)
        {
            element.SetValue(LastSortProperty, value);
        }

        /// <summary>
        /// Получает описание свойства LastSortProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание LastSortProperty.
        /// </returns>
        public static IEnumerable<SortDescription> GetLastSort(this DataGrid element)
        {
            return (IEnumerable<SortDescription>)element.GetValue(LastSortProperty);
        }

        #endregion // FirstSort/LastSort

        #region ProfilesList/ActiveProfile

        /// <summary>
        /// Идентифицирует свойство ProfilesList NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty ProfilesListProperty =
            DependencyProperty.RegisterAttached(
                "ProfilesList",
                typeof(List<string>),
                typeof(DataGridExtension));

        /// <summary>
        /// Идентифицирует свойство ActiveProfile NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty ActiveProfileProperty =
            DependencyProperty.RegisterAttached(
                "ActiveProfile",
                typeof(string),
                typeof(DataGridExtension),
                new PropertyMetadata(null));

        /// <summary>
        /// Регистрирует делегат для редактирования профиля.
        /// </summary>
        /// <param name="createNewProfile">
        /// Действие.
        /// </param>
        public static void RegisterProfileDelegate(Action<DataGrid> createNewProfile)
        {
            // A single static delegate serves every grid, so a later registration replaces the
            // earlier one for all grids, including menus already built, since the click handler
            // reads the field when it runs.
            _registered = true;
            _editProfile = createNewProfile;
        }

        /// <summary>
        /// Устанавливает свойство ProfilesListProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetProfilesList(this DataGrid element, List<string> value)
        {
            element.SetValue(ProfilesListProperty, value);
        }

        /// <summary>
        /// Получает описание ProfilesListProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта ProfilesListProperty.
        /// </returns>
        public static List<string> GetProfilesList(this DataGrid element)
        {
            // When the property is unset, a new empty list is returned but not stored, so changes
            // to it are lost unless written back with SetProfilesList, as AddToProfileList does.
            return (List<string>)element.GetValue(ProfilesListProperty) ?? new List<string>();
        }

        /// <summary>
        /// Adds a profile id once: an id already in the list, compared with exact string equality,
        /// is ignored. When the grid already has a list it is changed in place and the same
        /// reference is stored again; when it has none, the new list from GetProfilesList becomes
        /// the stored value. Example: list ["A"], adding "B" gives ["A", "B"], and adding "A"
        /// changes nothing.
        /// </summary>
        public static void AddToProfileList(this DataGrid dataGrid, string profileId)
        {
            List<string> list = GetProfilesList(dataGrid);

            if (list.Contains(profileId))
            {
                return;
            }

            list.Add(profileId);
            SetProfilesList(dataGrid, list);
        }

        /// <summary>
        /// Устанавливает свойство ActiveProfileProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetActiveProfile(this DataGrid element, string value)
        {
            element.SetValue(ActiveProfileProperty, value);
        }

        /// <summary>
        /// Получает описание ActiveProfileProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта ActiveProfileProperty.
        /// </returns>
        public static string GetActiveProfile(this DataGrid element)
        {
            // Null until a profile is chosen or set; CreateProfileMenus compares each profile id
            // with this value to decide which item is checked.
            return (string)element.GetValue(ActiveProfileProperty);
        }

        #endregion // ProfilesList/ActiveProfile

        #region Id

        /// <summary>
        /// Идентифицирует свойство Id NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.RegisterAttached(
                "Id",
                typeof(string),
                typeof(DataGridExtension),
                new PropertyMetadata(null, ValueChanged));

        /// <summary>
        /// Runs whenever the Id value changes and keeps at most one entry per Id by replacement. It
        /// reads the new Id back from the grid, removes the first registered grid whose current Id
        /// equals it, then appends this grid. Because this grid already reports its new Id, the
        /// removed entry can be this grid itself; a null Id also matches other grids whose Id is
        /// null. Example: G1 registered with "orders", then G2 given "orders": G1 is removed and G2
        /// is appended.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid)d;
            string id = GetId(dataGrid);

            DataGrid registeredDataGrid = RegisteredDataGrid.FirstOrDefault(a => GetId(a) == id);

            if (registeredDataGrid != null)
            {
                RegisteredDataGrid.Remove(registeredDataGrid);
            }

            RegisteredDataGrid.Add(dataGrid);
        }

        /// <summary>
        /// Устанавливает свойство IdProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetId(this DataGrid element, string value)
        {
            element.SetValue(IdProperty, value);
        }

        /// <summary>
        /// Получает описание IdProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта IdProperty.
        /// </returns>
        public static string GetId(this DataGrid element)
        {
            // Null when unset; the as-cast also yields null for any non-string value.
            var result = element.GetValue(IdProperty);

            if (result == null)
            {
                return null;
            }

            return result as string;
        }

        #endregion // Id

        #region HaveResult

        /// <summary>
        /// Идентифицирует свойство HaveResult NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty HaveResultProperty =
            DependencyProperty.RegisterAttached(
                "HaveResult",
                typeof(bool),
                typeof(DataGridExtension),
                new PropertyMetadata(true));

        /// <summary>
        /// Устанавливает свойство HaveResultProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetHaveResult(DataGrid element, bool value)
        {
            element.SetValue(HaveResultProperty, value);
        }

        /// <summary>
        /// Получает описание HaveResultProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта HaveResultProperty.
        /// </returns>
        public static bool GetHaveResult(this DataGrid element)
        {
            // The registered default is true, so this returns true for every grid that never set
            // it.
            return (bool)element.GetValue(HaveResultProperty);
        }

        #endregion // HaveResult

        #region Storage

        /// <summary>
        /// Идентифицирует свойство Storage NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty StorageProperty =
            DependencyProperty.RegisterAttached(
                "Storage",
                typeof(StorageType),
                typeof(DataGridExtension),
                new PropertyMetadata(StorageType.Project));

        /// <summary>
        /// Устанавливает свойство StorageProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetStorage(this DataGrid element, StorageType value)
        {
            element.SetValue(StorageProperty, value);
        }

        /// <summary>
        /// Получает описание StorageProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта StoragePropertyProperty.
        /// </returns>
        public static StorageType GetStorage(this DataGrid element)
        {
            // The registered default is StorageType.Project.
            return (StorageType)element.GetValue(StorageProperty);
        }

        /// <summary>
        /// Получает описание объекта хранения, связанного с представлением данных.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта хранения, связанного с представлением данных.
        /// </returns>
        public static UniversalStorage GetStorageObject(DataGrid element)
        {
            // Only StorageType.Global selects Storage.UniversalStorage; every other value selects
            // Storage.ProjectStorage.
            return GetStorage(element) == StorageType.Global ? Storage.UniversalStorage : Storage.ProjectStorage;
        }
        #endregion // Storage

        #region IsInit

        /// <summary>
        /// Идентифицирует свойство IsInit NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty IsInitProperty =
            DependencyProperty.RegisterAttached(
                "IsInit",
                typeof(bool),
                typeof(DataGridExtension),
                new PropertyMetadata(false));

        /// <summary>
        /// Устанавливает свойство IsInitProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetIsInit(this DataGrid element, bool value)
        {
            element.SetValue(IsInitProperty, value);
        }

        /// <summary>
        /// Получает описание IsInitProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта IsInitProperty.
        /// </returns>
        public static bool GetIsInit(this DataGrid element)
        {
            // The registered default is false.
            return (bool)element.GetValue(IsInitProperty);
        }

        #endregion // IsInit

        #region Name

        /// <summary>
        /// Идентифицирует свойство Name NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached(
                "Name",
                typeof(string),
                typeof(DataGridExtension),
                new PropertyMetadata(null));

        /// <summary>
        /// Устанавливает свойство NameProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetName(this DataGrid element, string value)
        {
            element.SetValue(NameProperty, value);
        }

        /// <summary>
        /// Получает описание NameProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта NameProperty.
        /// </returns>
        public static string GetName(DataGrid element)
        {
            // CreateDefaultDataGridContextMenu appends the table setup command only when this
            // value is non-empty.
            return (string)element.GetValue(NameProperty);
        }

        #endregion // Name

        #region KeepSelection

        /// <summary>
        /// Идентифицируетет свойство StorePath NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty StorePathProperty =
            DependencyProperty.RegisterAttached(
                "StorePath",
                typeof(string), 
                typeof(DataGridExtension),
                new PropertyMetadata(null, OnStorePathChanged));

        /// <summary>
        /// Устанавливае свойство StorePathProperty.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект для установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetStorePath(this DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(StorePathProperty, value);
        }

        /// <summary>
        /// Получает описание StorePathProperty.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание объекта StoragePath.
        /// </returns>
        public static string GetStorePath(DataGrid dataGrid)
        {
            // A non-empty path turns on selection keeping through OnStorePathChanged; it is passed
            // to CommonClasses.Common.GetValue to read each item's key value.
            return (string)dataGrid.GetValue(StorePathProperty);
        }

        /// <summary>
        /// Holds the key value read from the last stored item, not the item itself, so a reloaded
        /// source with new objects can still be matched by an equal key.
        /// </summary>
        internal static readonly DependencyProperty SelectedProperty =
            DependencyProperty.RegisterAttached(
                "Selected",
                typeof(object),
                typeof(DataGridExtension),
                new PropertyMetadata(null));

        internal static void SetSelected(DataGrid dataGrid, object value)
        {
            dataGrid.SetValue(SelectedProperty, value);
        }

        internal static object GetSelected(DataGrid dataGrid)
        {
            return dataGrid.GetValue(SelectedProperty);
        }

        /// <summary>
        /// Counter of selection changes to ignore: while positive, each SelectionChanged event with
        /// added items decrements it instead of storing. Example: set to 2, the next two selections
        /// are not stored and the third one is. The default is 0.
        /// </summary>
        internal static readonly DependencyProperty ScipPropertyChangedProperty =
            DependencyProperty.RegisterAttached(
                "ScipPropertyChanged",
                typeof(int),
                typeof(DataGridExtension),
                new PropertyMetadata((int)0));

        internal static void SetScipPropertyChanged(DataGrid dataGrid, int value)
        {
            dataGrid.SetValue(ScipPropertyChangedProperty, value);
        }

        internal static int GetScipPropertyChanged(DataGrid dataGrid)
        {
            return (int)dataGrid.GetValue(ScipPropertyChangedProperty);
        }

        /// <summary>
        /// Re-runs the selection-keeping setup whenever the path changes. The SelectionChanged
        /// handler is removed first, so changing the path repeatedly never attaches it twice. The
        /// ItemsSource hook goes through GuiUtils.Subscribe with false, and both handlers are
        /// attached again only for a non-empty path, so clearing the path leaves the grid without
        /// selection keeping.
        /// </summary>
        private static void OnStorePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            var storePath = e.NewValue as string;

            dataGrid.SelectionChanged -= DataGridSelectionChanged;
            GuiUtils.Subscribe(
                ItemsControl.ItemsSourceProperty,
                typeof(DataGrid),
                dataGrid,
                ItemsSourceChanged,
                false);

            if (!string.IsNullOrEmpty(storePath))
            {
                // Stops the grid from following the collection view's current item, leaving
                // RestoreSelection to choose the row; this setting is not reverted when the path
                // is later cleared.
                dataGrid.IsSynchronizedWithCurrentItem = false;
                dataGrid.SelectionChanged += DataGridSelectionChanged;
                GuiUtils.Subscribe(
                    ItemsControl.ItemsSourceProperty,
                    typeof(DataGrid),
                    dataGrid,
                    ItemsSourceChanged);
            }
        }

        /// <summary>
        /// Stores the key of the first added item. Events that only remove items are ignored, so
        /// clearing the selection keeps the previously stored key. The skip counter is consumed
        /// only by events that add items.
        /// </summary>
        private static void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var scipChanged = GetScipPropertyChanged(dataGrid);

            if (scipChanged > 0)
            {
                SetScipPropertyChanged(dataGrid, scipChanged - 1);
                return;
            }

            object item = e.AddedItems[0];
            string storePath = GetStorePath(dataGrid);

            if (item == null || string.IsNullOrEmpty(storePath))
            {
                return;
            }

            StoreSelection(dataGrid, item, storePath);
        }

        /// <summary>
        /// A null key value is not stored, so the previously stored key stays in place.
        /// </summary>
        private static void StoreSelection(DataGrid dataGrid, object item, string storePath)
        {
            object value = CommonClasses.Common.GetValue(item, storePath);

            if (value == null)
            {
                return;
            }

            SetSelected(dataGrid, value);
        }

        private static void ItemsSourceChanged(object sender, EventArgs e)
        {
            // The ItemsSource notification for a grid with a StorePath ends here, restoring the
            // selection after the new items arrive.
            RestoreSelection((DataGrid)sender);
        }

        /// <summary>
        /// Finds the item whose key value equals the stored key and selects it after a delay; it is
        /// public so it can also be called directly after items reload. If no key is stored yet but
        /// the grid has a selection, that selection's key is stored first. oldSelection was read
        /// before that, so this call still finds no match and the deferred step leaves the existing
        /// selection in place.
        /// </summary>
        public static void RestoreSelection(DataGrid dataGrid)
        {
            ItemCollection items = dataGrid.Items;
            object oldSelection = GetSelected(dataGrid);
            string storePath = GetStorePath(dataGrid);

            if (items == null || string.IsNullOrEmpty(storePath))
            {
                return;
            }

            var dgSelectedItem = dataGrid.SelectedItem;

            if (oldSelection == null && dgSelectedItem != null)
            {
                StoreSelection(dataGrid, dgSelectedItem, storePath);
            }

            object newSelected = null;

            foreach (object item in items)
            {
                object value = CommonClasses.Common.GetValue(item, storePath);

                // The match uses Equals, so key types need value equality: a boxed int 42 from the
                // old item equals a boxed 42 from a new one.
                if (value != null && value.Equals(oldSelection))
                {
                    newSelected = item;
                    break;
                }
            }

            // Selection is applied later through GuiUtils.BeginInvoke, so it runs after the grid
            // has processed the new items. newSelected is captured by the delegate and may still
            // be replaced inside it.
            GuiUtils.BeginInvoke(
                delegate
                {
                    // Any selection made before the delegate runs, by the user or by the grid,
                    // takes precedence and is kept.
                    if (dataGrid.SelectedItem != null)
                    {
                        return;
                    }

                    if (newSelected == null)
                    {
                        // With no key match, the first item of the default view is taken,
                        // following the view's order, and its key is stored so later restorations
                        // aim at it. Example: stored key 5, new items with keys 3 and 2: the item
                        // with key 3 is selected and 3 becomes the stored key.
                        newSelected = CollectionViewSource.GetDefaultView(dataGrid.Items).OfType<object>().FirstOrDefault();

                        if (newSelected != null)
                        {
                            StoreSelection(dataGrid, newSelected, storePath);
                        }
                    }

                    if (newSelected != null)
                    {
                        dataGrid.SelectedItem = newSelected;
                        // Scrolling makes the restored row visible even when it lies outside the
                        // current viewport.
                        dataGrid.ScrollIntoView(newSelected);
                    }
                },
                200);
        }
        #endregion // KeepSelection

        #region AdvancedRowHeader

        /// <summary>
        /// Идентифицирует свойство AdvancedRowHeader NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty AdvancedRowHeaderProperty =
            DependencyProperty.RegisterAttached(
                "AdvancedRowHeader",
                typeof(bool),
                typeof(DataGridExtension),
                new PropertyMetadata(false, AdvancedRowHeaderChanged));

        /// <summary>
        /// Builds a new row-header style for one grid, based on the "DefaultDataGridRowHeaderStyle"
        /// resource (BasedOn is null when that resource is missing or not a Style). Width is bound
        /// to UserControlClasses.Gui's Mult through Converters.GuiConverter with parameter 12.0.
        /// Content comes from AdvancedRowHeaderConverter fed three values in this order: the row's
        /// item, the row's IsSelected, and the grid's SelectedItem. The last binding makes every
        /// header re-evaluate when the selection changes.
        /// </summary>
        public static Style GetAdvancedRowHeaderStyle(DataGrid dataGrid)
        {
            var result = new Style(typeof(DataGridRowHeader))
                         {
                             BasedOn = GuiUtils.TryFindResource("DefaultDataGridRowHeaderStyle") as Style
                         };

            result.Setters.Add(
                new Setter(
                    FrameworkElement.WidthProperty,
                    new Binding("Mult")
                    {
                        Source = UserControlClasses.Gui,
                        Converter = Converters.GuiConverter,
                        ConverterParameter = 12.0
                    }));

            var contentSetter = new Setter { Property = ContentControl.ContentProperty };

            var multiBinding = new MultiBinding { Converter = new AdvancedRowHeaderConverter() };
            // A Binding with no path and no source takes the header's DataContext, which is the
            // row's item.
            multiBinding.Bindings.Add(new Binding());
            // Ancestor level 1 is the nearest DataGridRow above the header, the row this header
            // belongs to.
            multiBinding.Bindings.Add(new Binding { Path = new PropertyPath("IsSelected"), RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) });
            multiBinding.Bindings.Add(new Binding { Path = new PropertyPath("SelectedItem"), Source = dataGrid });

            contentSetter.Value = multiBinding;
            result.Setters.Add(contentSetter);

            return result;
        }

        /// <summary>
        /// Runs only when the value actually changes, so SelectionChanged is never attached twice.
        /// Turning it off removes the handler and resets RowHeaderStyle to null, which also
        /// discards any style set on the grid by other means.
        /// </summary>
        private static void AdvancedRowHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                dataGrid.RowHeaderStyle = GetAdvancedRowHeaderStyle(dataGrid);
                dataGrid.SelectionChanged += DgSelectionChanged;
            }
            else
            {
                dataGrid.SelectionChanged -= DgSelectionChanged;
                dataGrid.RowHeaderStyle = null;
            }
        }

        /// <summary>
        /// Scrolls only when exactly one item is selected; multi-selections and empty selections
        /// leave the scroll position alone.
        /// </summary>
        private static void DgSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            var selectedItems = dataGrid.SelectedItems;

            if (selectedItems == null)
            {
                return;
            }

            if (selectedItems.Count != 1)
            {
                return;
            }

            dataGrid.ScrollIntoView(selectedItems[0]);
        }

        public static void SetAdvancedRowHeader(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(AdvancedRowHeaderProperty, value);
        }

        public static bool GetAdvancedRowHeader(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(AdvancedRowHeaderProperty);
        }

        #endregion // AdvancedRowHeader

        #region DefaultContextMenu

        /// <summary>
        /// Идентифицирует свойство DefaultContextMenuProperty NadGridExtension.
        /// </summary>
        public static readonly DependencyProperty DefaultContextMenuProperty =
            DependencyProperty.RegisterAttached(
                "DefaultContextMenu",
                typeof(bool),
                typeof(DataGridExtension),
                new PropertyMetadata(false, DefaultContextMenuChanged));

        /// <summary>
        /// The handler is always detached first and re-attached only when the property is true, so
        /// a grid holds at most one subscription.
        /// </summary>
        private static void DefaultContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            dataGrid.PreviewMouseUp -= dataGrid_PreviewMouseUp;

            if (!GetDefaultContextMenu(dataGrid))
            {
                return;
            }

            dataGrid.PreviewMouseUp += dataGrid_PreviewMouseUp;
        }

        /// <summary>
        /// Only right-button releases are handled. The event is marked handled, and a new menu is
        /// built on every click for the column under the pointer, found from OriginalSource; that
        /// column is null when the click is outside any column. The menu is assigned to the grid's
        /// ContextMenu, and any edit is cancelled before it opens.
        /// </summary>
        private static void dataGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            e.Handled = true;
            ContextMenu menu = CreateDefaultDataGridContextMenu(
                sender as DataGrid,
                VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement));
            dataGrid.ContextMenu = menu;
            dataGrid.AbortEdit();
            menu.IsOpen = true;
        }

        public static void AbortEdit(this DataGrid dataGrid)
        {
            // The parameterless CancelEdit ends one level of editing per call, so the first call
            // cancels the cell edit and the second the row edit; one call would leave the row in
            // edit mode.
            dataGrid.CancelEdit();
            dataGrid.CancelEdit();
        }

        /// <summary>
        /// Устанавливает значение DefaultContextMenuProperty.
        /// </summary>
        /// <param name="element">
        /// Объект установки свойства.
        /// </param>
        /// <param name="value">
        /// Значение свойства.
        /// </param>
        public static void SetDefaultContextMenu(DataGrid element, bool value)
        {
            element.SetValue(DefaultContextMenuProperty, value);
        }

        /// <summary>
        /// Получает описание объекта DefaultContextMenuProperty.
        /// </summary>
        /// <param name="element">
        /// Объект для получения свойства.
        /// </param>
        /// <returns>
        /// Описание DefaultContextMenuProperty.
        /// </returns>
        public static bool GetDefaultContextMenu(DataGrid element)
        {
            return (bool)element.GetValue(DefaultContextMenuProperty);
        }

        #endregion // DefaultContextMenu

        #region MinWidth

        /// <summary>
        /// Идентифицирует свойство MinWidth DataGridExntensions.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached(
                "MinWidth", 
                typeof(double),
                typeof(DataGridExtension),
                new PropertyMetadata(0.0, MinWidthChanged));

        private static void MinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The attached value is not applied directly: the column's MinWidth is bound to
            // UserControlClasses.GetSizeBinding(value), replacing any MinWidth value or binding
            // the column already had.
            var value = (double)e.NewValue;
            
            var binding = UserControlClasses.GetSizeBinding(value);

            BindingOperations.SetBinding(d, DataGridColumn.MinWidthProperty, binding);
        }

        /// <summary>
        /// Устанавливает значение свойства MinWidthProperty.
        /// </summary>
        /// <param name="column">Объект установки свойства.</param>
        /// <param name="value">Значение свойства.</param>
        public static void SetMinWidth(DataGridColumn column, double value)
        {
            column.SetValue(MinWidthProperty, value);
        }

        /// <summary>
        /// Получает значение свойства MinWidthProperty.
        /// </summary>
        /// <param name="column">Объект установки свойства.</param>
        /// <returns>Значение MinWidthProperty.</returns>
        public static double GetMinWidth(DataGridColumn column)
        {
            return (double)column.GetValue(MinWidthProperty);
        }

        #endregion // MinWidth

        #region КСП

        /// <summary>
        /// Отключает колонки у которых в качестве свойства Key используются переданные значения.
        /// </summary>
        /// <param name="dataGrid">Объект <see cref="DataGrid"/>,
        /// colуmns которого необходимо выключить.</param>
        /// <param name="columnKeys">Объекты Key для получения колонок которые нужно отключить.</param>
        public static void PermanentHideColumns(this DataGrid dataGrid, params string[] columnKeys)
        {
            // Marks every column whose Key is in the list as permanently hidden, which also keeps
            // it out of the "show hidden columns" menu built by FindHidden. An empty list does
            // nothing, and the flag is only ever set to true here.
            if (!columnKeys.Any())
            {
                return;
            }

            foreach (DataGridColumn dataGridColumn in dataGrid.Columns)
            {
                if (columnKeys.Contains(ColumnHandlerProps.GetKey(dataGridColumn)))
                {
                    ColumnHandlerProps.SetIsPermanentHide(dataGridColumn, true);
                }
            }
        }

        /// <summary>
        /// Присоединяет объект <see cref="IBackgroundColorer" /> к колонке <see cref="DataGridBaseColumn" />,
        /// использующейся в качестве ключа переданное значение.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект <see cref="DataGrid" />.
        /// </param>
        /// <param name="key">
        /// Ключ для получения <see cref="DataGridBaseColumn" />.
        /// </param>
        /// <param name="colorer">
        /// Объект, определяющий стиль фона для колонки.
        /// </param>
        /// <param name="width">
        /// Ширина закрашиваемой зоны фона.
        /// </param>
        public static void AttachBackgroundColorer(this DataGrid dataGrid, string key, IBackgroundColorer colorer, double width = 100.0)
        {
            // Every DataGridBaseColumn with the given key gets the colorer, not just the first
            // one; other column types are skipped even when their key matches. The width defaults
            // to 100.0.
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                var dgColumn = column as DataGridBaseColumn;
                if (dgColumn != null && ColumnHandlerProps.GetKey(dgColumn) == key)
                {
                    dgColumn.BackgroundColorer = colorer;
                    dgColumn.ColorWidth = width;
                }
            }
        }

        /// <summary>
        /// Задает без проверок имя колонки и видимость для <see cref="DataGridExtension"/>.
        /// </summary>
        /// <param name="dataGrid">
        /// Объект <see cref="DataGrid" />.
        /// </param>
        /// <param name="columnKey">
        /// Колонка для переименования.
        /// </param>
        /// <param name="name">
        /// Имя которое необходимо установить.
        /// </param>
        /// <param name="isVisible">
        /// Видимость колонки
        /// </param>
        public static void HardSetupColumn(this DataGrid dataGrid, string columnKey, string name, bool isVisible)
        {
            foreach (DataGridColumn dataGridColumn in dataGrid.Columns)
            {
                if (ColumnHandlerProps.GetKey(dataGridColumn) == columnKey)
                {
                    ColumnHandler columnHandler = ColumnHandlerProps.GetColumnHandler(dataGridColumn);
                    if (columnHandler != null)
                    {
                        // IsHardSetup is cleared before UserName and IsVisible are assigned and
                        // set again afterwards, so both assignments are made with the flag off and
                        // the handler is left with it on; keep new assignments inside this pair.
                        columnHandler.IsHardSetup = false;
                        columnHandler.UserName = name;
                        columnHandler.IsVisible = isVisible;
                        columnHandler.IsHardSetup = true;
                    }
                }
            }
        }

        #endregion КСП
        
        #region Dialogs

        /// <summary>
        /// Получает таблицу, которой принадлежит колонка.
        /// </summary>
        /// <param name="column">Колонка таблицы.</param>
        /// <returns>Таблица-владелец колонки.</returns>
        public static DataGrid GetDataGridParent(DataGridColumn column)
        {
            // Reads the non-public DataGridOwner property of the column through reflection. The
            // as-cast returns null when the owner is not a DataGrid.
            return column.GetType()
                .GetProperty("DataGridOwner", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(column, null) as DataGrid;
        }

        /// <summary>
        /// Copies the grid's selection with headers through the standard Copy command, then
        /// rewrites the clipboard text with every "." replaced by the installed UI culture's
        /// decimal separator, headers and text cells included. Example: "12.5" becomes "12,5" when
        /// that separator is ",". The copy mode stays IncludeHeader afterwards. Any exception is
        /// logged through StaticLog.Log and not rethrown.
        /// </summary>
        public static void CopyDataGridToClipboard(this DataGrid grid)
        {
            try
            {
                grid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
                ApplicationCommands.Copy.Execute(null, grid);
                string decimalSeparator = System.Globalization.CultureInfo.InstalledUICulture.NumberFormat.NumberDecimalSeparator;
                GuiUtils.ClipboardSafeSetText(Utils.ReplaceEx(GuiUtils.ClipboardSafeGetText(), ".", decimalSeparator));
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }

        /// <summary>
        /// Adds twenty columns: ten numeric ones bound to prefix + ".Doubles.Value0" to ".Value9"
        /// with key links d0 to d9, and ten text ones bound to ".Strings.Value0" to ".Value9" with
        /// key links s0 to s9.
        /// </summary>
        public static void CreateDefaultUserFieldColumns(this DataGrid dataGrid, [Localizable(false)] string prefix)
        {
            dataGrid.CreateUserFieldColumns(
                    prefix + ".Doubles.Value",
                    true,
                    Resources.DataGridExtension_CreateDefaultUserFieldColumns_Число,
                    "d");

            dataGrid.CreateUserFieldColumns(
                    prefix + ".Strings.Value",
                    false,
                    Resources.DataGridExtension_CreateDefaultUserFieldColumns_Строка,
                    "s");
        }

        public static void CreateUserFieldColumns(this DataGrid dataGrid, [Localizable(false)] string startPath, bool isDigit, string group, [Localizable(false)]string keyLink)
        {
           
            // The index 0 to 9 is appended to the binding path, the key link and the header.
            // Example: startPath "Row.Doubles.Value", keyLink "d", i 3 give path and key
            // "Row.Doubles.Value3", key link "d3" and header group + " 3".
            for (int i = 0; i < 10; i++)
            {
                string header = startPath + i;

                // DataGridDoubleColumn is assignable to DataGridTextColumn, so both kinds share
                // the setup below.
                DataGridTextColumn column = isDigit ? new DataGridDoubleColumn() : new DataGridTextColumn();
                
                column.MinWidth = 50.0;
                column.SortMemberPath = header;
                column.Header = group  + " " + i;
                column.Binding = new Binding(header);
                ColumnHandlerProps.SetKey(column, header);
                ColumnHandlerProps.SetKeyLink(column, keyLink + i);
                // Hidden by default, so until shown these columns appear in the context menu's
                // hidden list, grouped under the group name set below.
                ColumnHandlerProps.SetDefaultVisible(column, false);
                ColumnHandlerProps.SetDefaultName(column, (string)column.Header);
                ColumnHandlerProps.SetCanChangeName(column, true);
                ColumnHandlerProps.SetGroup(column, group);
                ColumnHandlerProps.SetDataGrid(column, dataGrid);
                dataGrid.Columns.Add(column);
            }
        }

        /// <summary>
        /// Static event raised at the start of every CreateDefaultDataGridContextMenu call, before
        /// any item is built.
        /// </summary>
        public static event Action OnCreateDefaultDataGridContextMenu;

        private static void CallOnCreateDefaultDataGridContextMenu()
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if a subscriber detaches in between.
            Action action = OnCreateDefaultDataGridContextMenu;

            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Builds the grid menu in this order: the given commands, a profile submenu, a "show
        /// hidden columns" submenu, the clicked column's own item, and the table setup command. It
        /// works with two references: result, which is returned, and menu, which
        /// UserControlClasses.CreateContextMenu returns after receiving result and commands. The
        /// hidden-column section and the column item go into menu, the profiles and setup command
        /// into result, and each separator is added only when result already has items.
        /// </summary>
        public static ContextMenu CreateDefaultDataGridContextMenu(this DataGrid dataGrid, DataGridColumn column, params object[] commands)
        {
            CallOnCreateDefaultDataGridContextMenu();
            ContextMenu result = UserControlClasses.CreateContextMenu();
            ColumnHandler handler = column == null ? null : ColumnHandlerProps.GetColumnHandler(column);

            ContextMenu menu = UserControlClasses.CreateContextMenu(result, commands);

            MenuItem mnuItemAll = null;

            List<object> profileMenus = CreateProfileMenus(dataGrid);

            // The submenu needs more than one entry, and a registered profile delegate already
            // adds two (the management item and a separator). Example: registered with no profiles
            // gives a submenu with just those two; unregistered with one profile gives no submenu.
            // The parent item is created lazily on the first entry.
            if (profileMenus != null && profileMenus.Count > 1)
                {
                foreach (object profileMenu in profileMenus)
                {
                    if (mnuItemAll == null)
                    {
                        mnuItemAll = new MenuItem { Header = Resources.DataGridExtension_CreateDefaultDataGridContextMenu_Профиль_колонок };
                        result.Items.Add(mnuItemAll);
                    }

                    mnuItemAll.Items.Add(profileMenu);
                }
            }

            // FindHidden runs once here and returns a list; OrderBy is deferred over that list, so
            // the "All" handler shows the handlers captured when this menu was built.
            IOrderedEnumerable<ColumnHandler> hidden = FindHidden(dataGrid).OrderBy(a => a.Name);

            if (hidden.Any())
            {
                if (!result.Items.IsEmpty)
                {
                    menu.Items.Add(new Separator());
                }

                var visibilityMenuItem = new MenuItem
                                         {
                                             Header =
                                                 Resources
                                                     .DataGridExtension_CreateDefaultDataGridContextMenu_Показать_скрытые_колонки
                                         };

                menu.Items.Add(visibilityMenuItem);
                var allMenuItem = new MenuItem
                                  {
                                      Header =
                                          Resources
                                              .DataGridExtension_CreateDefaultDataGridContextMenu_Все
                                  };

                allMenuItem.Click += delegate
                {
                    foreach (ColumnHandler columnHandler in hidden)
                    {
                        columnHandler.SetVisibile(true);
                    }
                };

                visibilityMenuItem.Items.Add(allMenuItem);
                visibilityMenuItem.Items.Add(new Separator());
                
                // Top-level entries, whether single columns or group submenus, are sorted together
                // by their Tag, which holds the title; columns inside a group keep the Name order
                // from hidden.
                foreach (MenuItem hiddenMenuItem in CreateHiddenMenuItems(hidden).OrderBy(a => a.Tag))
                {
                    visibilityMenuItem.Items.Add(hiddenMenuItem);
                }
            }

            // A null column gives a null handler, so clicks outside any column get no
            // column-specific item.
            if (handler != null)
            {
                MenuItem columnMenuItem = handler.CreateMenuItem(column);

                if (columnMenuItem != null)
                {
                    if (!result.Items.IsEmpty)
                    {
                        menu.Items.Add(new Separator());
                    }

                    UserControlClasses.CreateContextMenu(menu, columnMenuItem);
                }
            }

            if (!string.IsNullOrEmpty(GetName(dataGrid)))
            {
                if (!result.Items.IsEmpty)
                {
                    menu.Items.Add(new Separator());
                }

                // The setup command carries the grid's Id as its parameter through
                // GetSetupCommand.
                UserControlClasses.CreateContextMenu(result, GetSetupCommand(dataGrid));
            }

            return result;
        }

        /// <summary>
        /// Получить команду открывающую окно для конфигурации грида.
        /// </summary>
        /// <param name="dataGrid">Таблица для которой создается меню.</param>
        /// <returns>
        /// Команда для вызова окна конфигурации грида.
        /// </returns>
        public static CommandWithParam GetSetupCommand(this DataGrid dataGrid)
        {
            // Pairs the TableSetup command with the grid's Id, which is null when unset, and the
            // localized "table setup" header.
            var result = new CommandWithParam(
                Analytic31Commands.GetCommand(Analytic31CommandType.TableSetup),
                GetId(dataGrid),
                Resources.DataGridExtension_CreateDefaultDataGridContextMenu_Настройка_таблицы);

            return result;
        }

        /// <summary>
        /// Columns without a Group become top-level items titled with their Name. Grouped columns
        /// go under one submenu per group, created on the first column of that group and remembered
        /// in groups; inside it, a renamed column shows RenameFormat text such as "Weight (Number
        /// 3)". Group parents get no click action, and every child click makes its column visible.
        /// </summary>
        private static List<MenuItem> CreateHiddenMenuItems(IEnumerable<ColumnHandler> hidden)
        {
            var groups = new Dictionary<string, MenuItem>();
            var result = new List<MenuItem>();

            foreach (ColumnHandler handler in hidden)
            {
                // Each lambda captures this per-iteration local, so every menu item shows its own
                // column.
                ColumnHandler columnHandler = handler;
                string group = columnHandler.Group;

                if (string.IsNullOrEmpty(group))
                {
                    result.Add(
                        CreateMenuItem(
                            columnHandler.Name,
                            () => columnHandler.SetVisibile(true)));

                    continue;
                }

                MenuItem parent;

                if (!groups.TryGetValue(group, out parent))
                {
                    parent = CreateMenuItem(group, null);
                    result.Add(parent);
                    groups[group] = parent;
                }

                parent.Items.Add(
                    CreateMenuItem(
                        string.IsNullOrEmpty(columnHandler.UserName)
                            ? columnHandler.Name
                            : string.Format(RenameFormat, 
                            columnHandler.UserName, 
                            columnHandler.Name),
                        () => columnHandler.SetVisibile(true)));
            }

            return result;
        }

        private static MenuItem CreateMenuItem(string title, Action click)
        {
            // Tag repeats the title so CreateDefaultDataGridContextMenu can sort top-level items
            // by it.
            var result = new MenuItem { Header = title, Tag = title };

            if (click != null)
            {
                result.Click += delegate
                                {
                                    click();
                                };
            }

            return result;
        }

        /// <summary>
        /// Collects handlers of columns whose Visibility is Hidden or Collapsed. Columns without a
        /// handler or marked permanently hidden are skipped, and a handler shared by several
        /// columns is listed once.
        /// </summary>
        private static IEnumerable<ColumnHandler> FindHidden(DataGrid dataGrid)
        {
            var result = new List<ColumnHandler>();

            foreach (DataGridColumn column in 
                dataGrid.Columns.Where(a => a.Visibility != Visibility.Visible))
            {
                ColumnHandler columnHandler = ColumnHandlerProps.GetColumnHandler(column);

                if (columnHandler == null || columnHandler.IsPermanentHide || result.Contains(columnHandler))
                {
                    continue;
                }

                result.Add(columnHandler);
            }

            return result;
        }
        #endregion Dialogs

        #region profiles menu

        /// <summary>
        /// Returns menu entries, not a menu: an optional management item plus separator, then one
        /// checkable item per profile id, checked when it equals the active profile. Headers come
        /// from Converters.PropfileIdToString; a click sets that profile as the grid's
        /// ActiveProfile.
        /// </summary>
        public static List<object> CreateProfileMenus(DataGrid dataGrid)
        {
            var result = new List<object>();

            if (_registered)
            {
                var mnuEditProfile = new MenuItem { Header = Resources.DataGridExtension_CreateProfileMenus_Управление_профилями};
                mnuEditProfile.Click += delegate
                {
                    // The static delegate is read when the item is clicked, not when the menu is
                    // built.
                    _editProfile(dataGrid);
                };
                result.Add(mnuEditProfile);
                result.Add(new Separator());
            }

            List<string> profilesList = GetProfilesList(dataGrid);
            string activeProfile = GetActiveProfile(dataGrid);

            if (profilesList == null)
            {
                return result;
            }

            foreach (var profileItem in profilesList)
            {
                string profile = profileItem;
                var mnuItem = new MenuItem { Header = Converters.PropfileIdToString.Convert(profile), IsCheckable = true, IsChecked = activeProfile == profile };
                mnuItem.Click += delegate
                {
                    // Only the ActiveProfile attached property changes; it has no change callback
                    // in this class, so nothing else happens here.
                    SetActiveProfile(dataGrid, profile);
                };
                result.Add(mnuItem);
            }

            return result;
        }

        /// <summary>
        /// Filled by the Id change callback; this class removes a grid only when another grid with
        /// the same Id is assigned, so grids with distinct Ids stay referenced here. As an
        /// ObservableCollection it reports each replacement as a Remove followed by an Add.
        /// </summary>
        public static ObservableCollection<DataGrid> RegisteredDataGrid { get; private set; }
        #endregion
    }
}
