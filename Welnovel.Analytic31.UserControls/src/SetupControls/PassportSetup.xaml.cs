/*
 * Edits a project's passport field list. On the first Loaded event it wraps each field of
 * ProjectSettings.PassportFields, in Order sequence, in a PassportFieldSetup and publishes them as
 * FieldSetups. It also builds the add-field menus from support projects, plugins, the plugin field
 * tree and numbered user slots. Any change to an item's Order rebuilds the collection sorted, and
 * adding to the collection renumbers all items. Add and Remove change the underlying field list
 * and then call Init to rebuild the wrappers. UnSubscribe detaches everything and re-arms Loaded,
 * so ProjectSettings must be set before each load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Common = Welnovel.Analytic31.CommonClasses.Common;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    public partial class PassportSetup: INotifyPropertyChanged, IAnalytic31UnSubscribe, IAnalytic31ViewControl, IAnalytic31ScrollableControl
    {
        /// <summary>
        /// Commands are created first because the submenu items built in CreateCommands and the
        /// menus built on load reference Add. Field setup waits for Loaded.
        /// </summary>
        public PassportSetup()
        {
            InitializeComponent();
            CreateCommands();
            SubscribeToLoaded(true);
        }

        /// <summary>
        /// One-shot handler. It detaches itself first, so a later Loaded does not rebuild the list
        /// again until UnSubscribe re-arms it.
        /// </summary>
        private void PassportSetupLoaded(object sender, RoutedEventArgs e)
        {
            SubscribeToLoaded(false);
            Init();
            CreateSupportProjects();
        }

        /// <summary>
        /// Removing before adding means repeated calls with true never attach the handler twice,
        /// and false simply detaches it. SubscribeCollection and Subscribe use the same pattern.
        /// </summary>
        private void SubscribeToLoaded(bool flg)
        {
            Loaded -= PassportSetupLoaded;
            if (!flg)
                return;
            Loaded += PassportSetupLoaded;
        }

        public ProjectSettings ProjectSettings { get; set; }

        /// <summary>
        /// Old wrappers are detached from this control and from their fields before new ones are
        /// built, because the old ones would otherwise keep receiving field change events.
        /// </summary>
        private void Init()
        {
            var oldSetups = FieldSetups;
            if (oldSetups != null)
            {
                SubscribeCollection(oldSetups, false);
                foreach (var oldSetup in oldSetups)
                {
                    Subscribe(oldSetup, false);
                    oldSetup.UnSubscribe();
                }
            }
            ProjectSettings.PassportFields.BuildMergeCollection();
            // The snapshot is sorted by Order, so the new collection starts in display order and
            // needs no ReOrder.
            var fields = (from a in ProjectSettings.PassportFields.Fields orderby a.Order select a).ToArray();
            var fSetups = new ObservableCollection<PassportFieldSetup>();
            foreach (var field in fields)
            {
                var fSetup = new PassportFieldSetup(field);
                fSetups.Add(fSetup);
                Subscribe(fSetup, true);
            }
            // The collection handler is attached only after filling, so the Adds above do not
            // trigger ReSetOrder and the fields keep their stored Order values.
            SubscribeCollection(fSetups, true);
            FieldSetups = fSetups;
        }

        /// <summary>
        /// Menu groups, each shown only if non-empty: support projects with passport fields, then
        /// plugins, then the plugin field tree. Separators go between groups, and the button is
        /// hidden when no item exists at all.
        /// </summary>
        private void CreateSupportProjects()
        {
            btnMenu.MenuItems.Clear();

            var projs = StorageUI.SupportProjects;
            
            var items = new List<object>();

            foreach (var proj in projs.Projects)
                AddToList(proj, items);

            // flg is true only when support-project items exist, and it is cleared at the first
            // plugin. One separator is therefore inserted, e.g. 2 projects and 3 plugins give P,
            // P, separator, Q, Q, Q.
            var flg = items.Any();

            var plugins = Calculation.Classes.PluginsCache.GetPassportFieldsPlugin();

            foreach (var sProj in plugins)
            {
                if (flg)
                {
                    flg = false;
                    items.Add(new Separator());
                }
                AddToList(sProj, items);
            }

            var pField = Storage.GlobalSettings.PluginFields.GetRoot().GetMenuItems();
            if (pField.Length > 0)
            {
                // A separator is added only if earlier groups produced items.
                if (items.Any())
                    items.Add(new Separator());
                AddToList(items, pField);
            }
            if (items.Any())
                UserControlClasses.CreateMenuItems(btnMenu.MenuItems, items.ToArray());
            else
                btnMenu.Visibility = Visibility.Hidden;
            btnMenu.RefreshMenuItems();
        }

        private void AddToList(List<object> list, PassportMenuItem[] menuItems)
        {
            foreach (var menuItem in menuItems)
                list.Add(ToMenuItem(menuItem));
        }

        /// <summary>
        /// Recursive conversion. A node gets the Add command, with its field array as parameter,
        /// only when it supplies fields, and its children are always appended, so a node can both
        /// add fields and open a submenu.
        /// </summary>
        private MenuItem ToMenuItem(PassportMenuItem item)
        {
            var menu = new MenuItem { Header = item.Caption };
            var fields = item.GetPassportFields();
            if (fields != null)
            {
                menu.Command = Add;
                menu.CommandParameter = fields;
            }
            
            var menuItem = item.GetMenuItems();
            foreach (var m in menuItem)
                menu.Items.Add(ToMenuItem(m));
            return menu;
        }

        /// <summary>
        /// Projects without passport fields are skipped. The parameter is the project itself, which
        /// AddExecute recognises as SupportProjectBase.
        /// </summary>
        private void AddToList(SupportProjectBase sProj, List<object> list)
        {
            if (sProj.PassportFields.Any())
            {
                var item = new MenuItem
                               {
                                   Header = sProj.Name,
                                   Icon = UserControlClasses.CreateRectangle(sProj.Icon, ControlType.MenuItem),
                                   Command = Add,
                                   CommandParameter = sProj
                               };
                MenuAttr.SetIgnoreIconKey(item, true);
                list.Add(item);
            }
        }

        private void SubscribeCollection(INotifyCollectionChanged collection, bool flg)
        {
            collection.CollectionChanged -= fields_CollectionChanged;
            if (!flg)
                return;
            collection.CollectionChanged += fields_CollectionChanged;
        }

        private void Subscribe(INotifyPropertyChanged source, bool flg)
        {
            source.PropertyChanged -= FieldPropertyChanged;
            if (!flg)
                return;
            source.PropertyChanged += FieldPropertyChanged;
        }
        
        /// <summary>
        /// Only Order changes trigger a resort, so editing a name or a default value leaves the
        /// list as it is.
        /// </summary>
        private void FieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != @"Order")
                return;
            ReOrder();
        }

        /// <summary>
        /// Only Add is handled, so removing or moving items does not renumber the others.
        /// </summary>
        private void fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ReSetOrder();
                    break;
            }
        }

        /// <summary>
        /// Renumbers in the current collection sequence as 10, 20, 30, … (three items get 10, 20,
        /// 30). The item handler is detached while writing so each assignment does not fire
        /// ReOrder.
        /// </summary>
        private void ReSetOrder()
        {
            var fields = FieldSetups;
            var i = 0;
            foreach (var item in fields)
            {
                Subscribe(item, false);
                item.Order = i += 10;
                Subscribe(item, true);
            }
        }

        /// <summary>
        /// Sorting replaces the collection rather than moving items, so the collection handler
        /// moves from the old instance to the new one. Afterwards the selected item is scrolled
        /// back into view.
        /// </summary>
        private void ReOrder()
        {
            SubscribeCollection(FieldSetups, false);
            // orderby is stable, so items with equal Order keep their current relative position.
            var items = (from item in FieldSetups orderby item.Order select item).ToList();
            FieldSetups = new ObservableCollection<PassportFieldSetup>(items);
            SubscribeCollection(FieldSetups, true);
            ScrollToSelected();
        }

        private PassportFieldSetup _selectedItem;
        public PassportFieldSetup SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(@"SelectedItem");
            }
        }

        private ObservableCollection<PassportFieldSetup> _fieldSetups;
        public ObservableCollection<PassportFieldSetup> FieldSetups
        {
            get { return _fieldSetups; }
            private set
            {
                _fieldSetups = value;
                OnPropertyChanged(@"FieldSetups");
            }    
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Every drag in the field list is accepted.
        /// </summary>
        private void CheckAllowDrag(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Every drop is accepted as well.
        /// </summary>
        private void CheckAllowDrop(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Any notification from PropertyChangedEventManager resorts the list. True is returned for
        /// every manager type.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof (PropertyChangedEventManager))
            {
                ReOrder();
            }
            return true;
        }

        private void DropComplited(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            // Selecting the dropped item makes the ScrollToSelected call after the next resort
            // follow it.
            SelectedItem = e.DragItem as PassportFieldSetup;
        }

        private void ScrollToSelected()
        {
            var item = SelectedItem;
            if (item == null)
                return;
            lstBox.ScrollIntoView(item);
        }

        /// <summary>
        /// Teardown. The collection handler is detached before Clear, each wrapper is detached from
        /// its field, and Loaded is re-armed so the next load rebuilds from ProjectSettings through
        /// Init.
        /// </summary>
        public void UnSubscribe()
        {
            var items = FieldSetups;
            if (items == null)
                return;
            SubscribeCollection(items, false);
            foreach (var item in items)
            {
                Subscribe(item, false);
                item.UnSubscribe();
            }
            items.Clear();
            SubscribeToLoaded(true);
        }

        private void CreateCommands()
        {
            // Add is always enabled. User rights are checked inside AddExecute so that a warning
            // can be shown.
            Add = Analytic31Command.CreateCommand(AddExecute, a => true, Properties.Resources.PassportSetup_CreateCommands_Добавить_поле_пасспорта);
            Remove = Analytic31Command.CreateCommand(RemoveExecute, RemoveCanExecute, @"MinusBtnIcon", @"MinusBtnDisabledIcon", Properties.Resources.PassportSetup_CreateCommands_Удалить_поле_паспорта);
            RemoveStoredStrings = Analytic31Command.CreateCommand(RemoveStoredStringsExecute, RemoveStoredStringsCanExecute, @"DeleteIcon", @"DeleteDisabledIcon", Properties.Resources.PassportSetup_CreateCommands_Удалить_значения).SetText(Properties.Resources.PassportSetup_CreateCommands_Удалить_значения);
            // Ten entries, 0 to 9, in each submenu, with paths such as Doubles.Value3. Each
            // parameter is an AddUserFieldParam, which AddExecute passes to CreateNew.
            for (var i = 0; i < 10; i++)
            {
                AddMenuItem(miDoubles, Properties.Resources.PassportSetup_CreateCommands_Число_ + @" " + i, @"Doubles.Value" + i);
                AddMenuItem(miStrings, Properties.Resources.PassportSetup_CreateCommands_Строка_ + @" " + i, @"Strings.Value" + i);
                AddMenuItem(miFormulaResults, Properties.Resources.PassportSetup_CreateCommands_Результат_формулы + @" " + i, @"FormulaResult.Value" + i);
            }
        }

        private void AddMenuItem(MenuItem mi, string header, string path)
        {
            mi.Items.Add(new MenuItem
            {
                Header = header,
                Command = Add,
                CommandParameter = new AddUserFieldParam { Path = path, Name = header }
            });
        }
            
        public IAnalytic31Command Add { get; private set; }

        /// <summary>
        /// Dispatch by parameter type: a SupportProjectBase creates a field from its fields, a
        /// PassportField array is passed to CreateFrom directly, and any other parameter is cast to
        /// AddUserFieldParam for CreateNew. The list is then rebuilt and the new field selected.
        /// </summary>
        private void AddExecute(object obj)
        {
            if (!Common.UserRights.ManageUserFields)
            {
                GuiUtils.ShowWarningMessageBox(Properties.Resources.PassportSetup_AddExecute_Добавлять_удалять_пользовательские_поля_запрещено_администратором);
                return;
            }

            var item = obj as SupportProjectBase;
            PassportField field = null;
            if (item == null)
            {
                var arr = obj as PassportField[];
                field = arr == null ? ProjectSettings.PassportFields.CreateNew(obj as AddUserFieldParam) : ProjectSettings.PassportFields.CreateFrom(arr);
            }
            else
            {
                field = ProjectSettings.PassportFields.CreateFrom(item.PassportFields.ToArray());
            }
            Init();
            // The new wrapper is found by reference to the returned field, and SelectedItem
            // becomes null if the rebuilt list does not contain it.
            SelectedItem = FieldSetups.FirstOrDefault(a => a.Field == field);
            ScrollToSelected();
        }

        public IAnalytic31Command Remove { get; private set; }

        private bool RemoveCanExecute(object obj)
        {
            var fieldSet = SelectedItem;
            // Fixed fields can never be removed, and nothing can be removed without a selection.
            return fieldSet != null && !fieldSet.IsFixed;
        }

        private void RemoveExecute(object obj)
        {
            if (!Common.UserRights.ManageUserFields)
            {
                GuiUtils.ShowWarningMessageBox(Properties.Resources.PassportSetup_AddExecute_Добавлять_удалять_пользовательские_поля_запрещено_администратором);
                return;
            }

            var item = SelectedItem;
            if (item == null) return;
            // The field is deleted from the model, and Init then rebuilds the wrappers from the
            // remaining fields.
            ProjectSettings.PassportFields.Delete(item.Field);
            Init();
        }

        public IAnalytic31Command RemoveStoredStrings { get; set; }

        private bool RemoveStoredStringsCanExecute(object obj)
        {
            // Enabled whenever at least one stored value is selected in the values list.
            return lstBoxStoredValues.SelectedItems.Count > 0;
        }

        private void RemoveStoredStringsExecute(object obj)
        {
            var sPFS = SelectedItem;
            if (sPFS == null) return;
            // The selected entries are cast to string and removed from the selected field's stored
            // values.
            var dels = lstBoxStoredValues.SelectedItems.Cast<string>().ToArray();
            sPFS.Remove(dels);
        }
    }

    /// <summary>
    /// Binding wrapper around a PassportField. It re-raises the field's PropertyChanged under the
    /// same name, which is how Order edits reach PassportSetup. For stored-string fields it
    /// registers its value list with project storage.
    /// </summary>
    public class PassportFieldSetup : BasePropertyChanged
    {
        public PassportFieldSetup(PassportField field)
        {
            _field = field;
            _field.PropertyChanged += FieldPropertyChanged;

            if (field.ValueType == PassportValueType.StoredString)
            {
                // Registers a getter that joins StoredValues into one string and a setter that
                // parses the stored string back into a list. Other value types keep StoredValues
                // null.
                ProjectStorage.Register(field.StoredStringStoragePath,
                    () => Utils.ValuesToString(StoredValues),
                    a => StoredValues = (a as string).StringToValues().ToList());
            }
            else StoredValues = null;
        }

        private void FieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Must be called when the wrapper is discarded, because the field's event keeps a
        /// reference to this wrapper.
        /// </summary>
        public void UnSubscribe()
        {
            _field.PropertyChanged -= FieldPropertyChanged;
        }

        private List<string> _storedValues;
        public List<string> StoredValues
        {
            get { return _storedValues; }
            set
            {
                _storedValues = value;
                OnPropertyChanged(@"StoredValues");
            }
        }

        private readonly PassportField _field;
        public PassportField Field { get { return _field; } }
        public string Name { get { return _field.Name; } set { _field.Name = value; } }
        public string Path { get { return _field.Path; } set { _field.Path = value; } }
        public string OriginalName { get { return _field.OriginalName; } }

        public PassportValueType ValueType
        {
            get { return _field.ValueType; }
            // The type is changed first, then a default fitting the new type is set, and then
            // ValueType is announced.
            set
            {
                _field.SetValueType(value);
                SetupDefaultValue();
                OnPropertyChanged(@"ValueType");
            }
        }

        public object DefaultValue { get { return _field.DefaultValue; } set { _field.DefaultValue = value; } }
        public bool IsVisible { get { return _field.IsVisible; } set { _field.IsVisible = value; } }
        public bool IsFixed { get { return _field.IsFixed; } }
        public PassportFieldType FieldType { get { return _field.FieldType; } }
        public int Order { get { return _field.Order; } set { _field.Order = value; } }

        /// <summary>
        /// DateTime, String and Double get fresh defaults (current time, empty string, 0.0). Any
        /// other type keeps its existing DefaultValue.
        /// </summary>
        private void SetupDefaultValue()
        {
            switch (ValueType)
            {
                case PassportValueType.DateTime:
                    DefaultValue = DateTime.Now;
                    break;
                case PassportValueType.String:
                    DefaultValue = string.Empty;
                    break;
                case PassportValueType.Double:
                    DefaultValue = 0.0;
                    break;
            }
        }

        /// <summary>
        /// Keeps only values not listed in delItems, so every duplicate copy of a deleted string
        /// goes. The new list is assigned through the property so that its change notification
        /// fires.
        /// </summary>
        public void Remove(string [] delItems)
        {
            StoredValues = StoredValues.Where(a => !delItems.Contains(a)).ToList();
        }
    }

    /// <summary>
    /// Turns a PassportValueType into a new editor control bound to DefaultValue of that control's
    /// data context.
    /// </summary>
    public class ValueTypeEditorConverter : Welnovel.Controls.Common.ValueConverter
    {
        /// <summary>
        /// One Binding object is shared by all the editors created. Each SetBinding call creates
        /// its own binding expression against that control's DataContext.
        /// </summary>
        private readonly Binding _binding = new Binding(@"DefaultValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a PassportValueType, or the cast throws. Types without a dedicated
            // editor get a TextBlock that only displays the value.
            switch ((PassportValueType)value)
            {
                case PassportValueType.DateTime:
                    var picker = new SpecialControls.DateTimePicker();
                    BindingOperations.SetBinding(picker, SpecialControls.DateTimePicker.DateTimeProperty, _binding);
                    return picker;
                case PassportValueType.String:
                    var textDateTime = new Welnovel.Controls.Common.SpecialTextBox();
                    BindingOperations.SetBinding(textDateTime, TextBox.TextProperty, _binding);
                    return textDateTime;
                case PassportValueType.Double:
                    var textBox = new Welnovel.Controls.Common.DoubleTextBox();
                    BindingOperations.SetBinding(textBox, Welnovel.Controls.Common.DigitTextBox<double>.ValueProperty, _binding);
                    return textBox;
                default:
                    var textBlock = new TextBlock();
                    BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, _binding);
                    return textBlock;
            }
        }
    }
}
