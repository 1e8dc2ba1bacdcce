/*
 * Code-behind for the window that opens, edits, signs and saves reference packages. The
 * constructors choose a work folder and a starting reference, either from the application's open
 * references or from the caller, and then build a ReferenceManager. The reference combo box drives
 * CurrentReference, which is held as TcReference's DataContext, so every tab binding follows it.
 * The save, save-as, sign and table commands all act on that reference. If ExternalSaveAction is
 * set, it replaces file serialization. A save to disk rebuilds the manager and reselects the saved
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Chromatogram.Manager;
using Welnovel.Reference.Dialog.Helpers;
using Welnovel.Reference.Dialog.Properties;
using Welnovel.Reference.Dialog.TableControls;
using Welnovel.Reference.Helpers;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;

namespace Welnovel.Reference.Dialog
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Backs VisibilityExpertControls, so XAML bindings on expert-only controls update when
        /// CommandBinding_OnExecuted toggles the value.
        /// </summary>
        public static readonly DependencyProperty VisibilityExpertControlsProperty = DependencyProperty.Register("VisibilityExpertControls", typeof(Visibility), typeof(MainWindow));

        /// <summary>
        /// Filled by TablesLoaded with the ExpandableDataUnit children of the tables panel and
        /// exposed read-only through Tables.
        /// </summary>
        private readonly ObservableCollection<UIElement> _tables = new ObservableCollection<UIElement>();
        /// <summary>
        /// Filled by TablesLoaded with the DataUnit children and exposed through Parameters.
        /// </summary>
        private readonly ObservableCollection<UIElement> _parameters = new ObservableCollection<UIElement>();

        /// <summary>
        /// Set when the components grid loads. PreSortedColumn reads its Columns, so that getter
        /// needs the grid to be loaded first.
        /// </summary>
        private DataGrid _componentsTable;
        /// <summary>
        /// Certificate password kept after it is first entered, so later signings do not prompt
        /// again. It is cleared when no certificate can be obtained with it.
        /// </summary>
        private string _passwordCache;
        private Visibility _visibilityExpertControls;
        /// <summary>
        /// Holds a column SortMemberPath. The PreSortedColumn getter turns it into a column header.
        /// </summary>
        private string _preSortedColumn;
        private List<string> _tableOrder;

        public MainWindow()
            : this(true)
        {
        }

        /// <summary>
        /// In hosted mode (isAloneApp false) there is no work folder and no embedded reference, and
        /// the manager is built without a folder. Standalone mode takes the first path the
        /// application was asked to open.
        /// </summary>
        public MainWindow(bool isAloneApp)
        {
            if (!isAloneApp)
            {
                WorkFolder = null;
                EmbeddedReference = null;

                InitializeComponent();

                VisibilityExpertControls = Visibility.Collapsed;
                ReferenceManager = new ReferenceManager();

                return;
            }

            var app = Application.Current as App;
            if (app == null)
                return;

            var mainArg = app.OpenReferences.FirstOrDefault();
            // A first argument that is not an existing file is dropped. The window then has no
            // work folder and no initial reference.
            if (mainArg != null && !File.Exists(mainArg))
                mainArg = null;

            // For example, a path refs\a.refx gives the work folder refs, so the manager lists the
            // references beside the opened file.
            WorkFolder = mainArg == null ? null : Path.GetDirectoryName(mainArg);

            InitializeComponent();

            VisibilityExpertControls = Visibility.Collapsed;
            ReferenceManager = new ReferenceManager(WorkFolder);

            if (mainArg != null)
                InitialReferencePath = ReferenceManager.FullPathToReferenceName(mainArg);
        }

        /// <summary>
        /// Constructor for a caller that supplies its own folder and, optionally, a reference to
        /// show. Unlike the standalone path, it does not check that the first open reference
        /// exists. An embedded reference is shown at once, ahead of any selection made on load.
        /// </summary>
        internal MainWindow(string workFolder = null, ReferenceWrapper embeddedReference = null)
        {
            WorkFolder = workFolder;
            EmbeddedReference = embeddedReference;

            InitializeComponent();
            VisibilityExpertControls = Visibility.Collapsed;
            ReferenceManager = new ReferenceManager(workFolder);

            var app = Application.Current as App;
            if (app == null)
                return;

            var mainArg = app.OpenReferences.ToArray();
            if (mainArg.Any())
                InitialReferencePath = ReferenceManager.FullPathToReferenceName(mainArg.FirstOrDefault());

            if (EmbeddedReference != null)
                CurrentReference = EmbeddedReference;
        }

        /// <summary>
        /// Migrates user settings when IsUpgradeRequired is set. The flag is cleared and saved, so
        /// later calls return at once.
        /// </summary>
        private void UpgradeSettings()
        {
            var settings = Properties.Settings.Default;
            if (!settings.IsUpgradeRequired)
                return;

            settings.Upgrade();
            settings.IsUpgradeRequired = false;
            settings.Save();
        }

        internal ReferenceManager ReferenceManager { get; private set; }

        /// <summary>
        /// When set, every save hands the package and a name or chosen path to this delegate
        /// instead of serializing to a file.
        /// </summary>
        public SaveReferenceAction ExternalSaveAction { get; set; }

        /// <summary>
        /// Blocks saving a copy.
        /// </summary>
        public bool IsNotCopyable { get; set; }

        #region - Dialog Visuals . Basic -

        public Visibility VisibilityExpertControls
        {
            get { return (Visibility) GetValue(VisibilityExpertControlsProperty); }
            set { SetValue(VisibilityExpertControlsProperty, value); }
        }

        #endregion

        #region - Commands . Basic -

        /// <summary>
        /// If there are unsaved changes, the user is asked. Yes saves, No discards, and Cancel
        /// keeps the window open. Settings are saved in every case, including when closing is
        /// cancelled.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (CurrentReference != null && CurrentReference.IsChanged)
            {
                var messageResult = SaveReference(CurrentReference.Name);
                
                if (messageResult == MessageBoxResult.Yes)
                {
                    if (ExternalSaveAction != null)
                        ExternalSaveAction(CurrentReference.Package, CurrentReference.Name);
                    else
                        using (SecureUser.Impersonate())
                            CurrentReference.Serialize();
                }

                if (messageResult == MessageBoxResult.Cancel)
                    e.Cancel = true;
            }

            Properties.Settings.Default.Save();
        }

        public string InitialReferencePath { get; set; }
        public string InitialComponent { get; set; }
        public Action<Component> ComponentInitializer { get; set; }

        public string WorkFolder { get; private set; }
        internal ReferenceWrapper EmbeddedReference { get; private set; }

        private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentReference != null && CurrentReference.IsChanged;
        }

        /// <summary>
        /// The embedded reference is sent to Save As so the user picks a file. The external path
        /// clears IsChanged here, because no serialization does it. Serialize returns the name that
        /// is then reselected.
        /// </summary>
        private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentReference == EmbeddedReference)
            {
                CommandSaveAsExecuted(sender, e);
                return;
            }

            if (ExternalSaveAction != null)
            {
                ExternalSaveAction(CurrentReference.Package, CurrentReference.Name);
                CurrentReference.IsChanged = false;
                return;
            }

            using (SecureUser.Impersonate())
            {
                var selectReference = CurrentReference.Serialize();
                RefreshReferenceManager(selectReference);
            }
        }

        /// <summary>
        /// Dropping EmbeddedReference removes its entry from References. The new manager rescans
        /// the work folder, so a newly written file appears. Raising References rebinds the combo
        /// box before the saved name is selected. That selection then reaches
        /// ReferenceSelectionChanged, which keeps the current reference because the names match.
        /// </summary>
        private void RefreshReferenceManager(string selectReference)
        {
            EmbeddedReference = null;

            ReferenceManager = new ReferenceManager(WorkFolder);
            PropertyChanged.Raise(this, "References");
            CbxReferences.SelectedItem = selectReference;
        }

        private void CommandSaveAsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentReference != null && !IsNotCopyable;
        }

        private void CommandSaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The folder is created first so the dialog can open in it even on first use.
            Directory.CreateDirectory(ReferenceManager.ReferencesPath);
            var dialog = new SaveFileDialog
            {
                DefaultExt = ".refx",
                Filter = string.Format(Properties.Resources.MainWindow_ReferenceFile, ".refx"),
                FileName = CurrentReference.FileName,
                InitialDirectory = ReferenceManager.ReferencesPath,
            };

            if (dialog.ShowDialog(this) != true)
                return;

            if (ExternalSaveAction != null)
            {
                // The external delegate gets the full chosen path. The manager is not rebuilt and
                // IsChanged is left as it is.
                ExternalSaveAction(CurrentReference.Package, dialog.FileName);
                return;
            }

            // Serialize(path) returns the written file. Its name without the extension is the
            // entry selected after the refresh.
            RefreshReferenceManager(Path.GetFileNameWithoutExtension(CurrentReference.Serialize(dialog.FileName)));
        }

        /// <summary>
        /// Also hides the sign button when signing is not possible at all. For an already signed
        /// reference, the button stays visible but disabled.
        /// </summary>
        private void CommandSignCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;
            if (button != null)
                button.Visibility = CertificateHelper.IsSignPossible ? Visibility.Visible : Visibility.Collapsed;

            e.CanExecute = CurrentReference != null && CertificateHelper.IsSignPossible && !CurrentReference.IsSigned;
        }

        private void CommandSignExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentReference == null)
                return;

            if (!CertificateHelper.IsSignPossible)
                return;

            // The password dialog appears only when nothing is cached. A cancelled or empty answer
            // stops signing without any message.
            if (string.IsNullOrEmpty(_passwordCache))
                _passwordCache = PasswordDialog.GetPassword(this);

            if (string.IsNullOrEmpty(_passwordCache))
                return;

            var cert = CertificateHelper.GetCertificate(_passwordCache);
            if (cert == null)
            {
                // Clearing the cache makes the next attempt prompt again instead of reusing the
                // wrong password.
                _passwordCache = null;

                MessageBox.Show(Properties.Resources.MainWindow_WrongPassword,
                                Properties.Resources.MainWindow_SignError, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            CurrentReference.Sign(cert);
        }

        private void CommandAddTableeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentReference != null;
        }

        /// <summary>
        /// Picks the first unused name. If the base name is taken, it tries the base name plus 1,
        /// then plus 2, and so on. GetTable is called only for its effect and its result is
        /// discarded. ResetTabs then rebuilds the tabs.
        /// </summary>
        private void CommandAddTableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentReference == null)
                return;

            var name = Properties.Resources.MainWindow_NewTable;
            var newName = name;
            var increment = 1;

            while (CurrentReference.Package.TableNames.Contains(newName))
            {
                newName = name + increment;
                increment++;
            }

            CurrentReference.Package.GetTable(newName);
            CurrentReference.ResetTabs();
        }

        private void CommandDeleteTableeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only tabs backed by ExTableTabData can be deleted, so the other tab kinds keep the
            // command disabled.
            e.CanExecute = CurrentReference != null && TcReference.SelectedItem is ExTableTabData;
        }

        private void CommandDeleteTableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var data = TcReference.SelectedItem as ExTableTabData;
            if (data == null)
                return;
            if (CurrentReference == null)
                return;

            CurrentReference.Package.RemoveTable(data.Name);
            CurrentReference.ResetTabs();
        }

        /// <summary>
        /// Assigning SelectedItem loads the reference through ReferenceSelectionChanged. After
        /// that, InitialComponent, if given, is made the current item of the components view.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(InitialReferencePath))
                return;

            var r = CbxReferences.SelectedItem = InitialReferencePath;

            if (CurrentReference == null) return;
            if (string.IsNullOrEmpty(InitialComponent)) return;
            if (r == null) return;

            var defaultView = CollectionViewSource.GetDefaultView(CurrentReference.Package.Components);
            if (defaultView == null)
                return;

            // Components is indexed by component name.
            defaultView.MoveCurrentTo(CurrentReference.Package.Components[InitialComponent]);
        }

        /// <summary>
        /// Settings are reset only after the user confirms with OK.
        /// </summary>
        private void CommandResetSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show(this, Properties.Resources.MainWindow_ResetSettings, Properties.Resources.MainWindow_SettingsReseting, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                Properties.Settings.Default.Reset();
        }

        public IEnumerable<UIElement> Tables
        {
            get { return _tables; }
        }

        public IEnumerable<UIElement> Parameters
        {
            get { return _parameters; }
        }

        #endregion

        /// <summary>
        /// Searches in three passes, from exact to loose. The first pass is a case-insensitive
        /// equal synonym, the second a synonym prefix, the third a synonym substring. In each pass
        /// the first component in collection order that has a matching name wins. If nothing
        /// matches, the view is moved to null.
        /// </summary>
        private void SelectComponent(string componentName)
        {
            if (CurrentReference == null)
                return;

            var package = CurrentReference.Package;
            if (package == null)
                return;

            var component = FindComponent(package.Components, syn => syn.ToSynonym().Equals(componentName.ToSynonym(), StringComparison.InvariantCultureIgnoreCase))
                            ?? FindComponent(package.Components, syn => syn.ToSynonym().StartsWith(componentName.ToSynonym()))
                            ?? FindComponent(package.Components, syn => syn.ToSynonym().Contains(componentName.ToSynonym()));

            var defaultView = CollectionViewSource.GetDefaultView(CurrentReference.Package.Components);
            if (defaultView == null)
                return;

            defaultView.MoveCurrentTo(component);
        }

        private static Component FindComponent(IEnumerable<Component> components, Func<string, bool> match)
        {
            // Empty or null names are skipped, so they never match a prefix or substring test.
            return components.FirstOrDefault(c => c.Names.Any() && c.Names.Any(syn => !string.IsNullOrEmpty(syn) && match(syn)));
        }

        private void FinderTextChanged(object sender, EventArgs e)
        {
            var comboBox = sender as FilteredComboBox;
            if (comboBox == null)
                return;

            SelectComponent(comboBox.Text);
        }

        /// <summary>
        /// The getter returns null before InitializeComponent has created TcReference, or when its
        /// DataContext is not a ReferenceWrapper.
        /// </summary>
        internal ReferenceWrapper CurrentReference
        {
            get
            {
                return TcReference == null ? null : TcReference.DataContext as ReferenceWrapper;
            }
            set
            {
                TcReference.DataContext = value;
            }
        }

        public DataGrid ComponentsTable
        {
            get { return _componentsTable; }
            private set
            {
                _componentsTable = value;
                PropertyChanged.Raise(this, "ComponentsTable");
            }
        }

        /// <summary>
        /// Returns a column header, not a sort path. If a column's SortMemberPath equals the stored
        /// value, its header is returned. Otherwise the first column's header is returned. If the
        /// grid has no columns, the stored value itself is returned. The setter stores null as an
        /// empty string.
        /// </summary>
        public string PreSortedColumn
        {
            get
            {
                var defaultOrder = ComponentsTable.Columns.FirstOrDefault();
                if (defaultOrder == null)
                    return _preSortedColumn;

                var firstOrDefault = ComponentsTable.Columns.FirstOrDefault(c => c.SortMemberPath == _preSortedColumn);

                return string.IsNullOrEmpty(_preSortedColumn) || firstOrDefault == null ? (string) defaultOrder.Header : (string) firstOrDefault.Header;
            }
            set { _preSortedColumn = string.IsNullOrEmpty(value) ? "" : value; }
        }

        public List<string> TableOrder
        {
            get { return _tableOrder; }
            // A null list is replaced with an empty one. Until the setter runs, the getter returns
            // null.
            set { _tableOrder = value == null ? new List<string>() : value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lists entries in this order: the embedded reference's name, the manager's names, open
        /// references whose converted name is still a rooted path, and finally the new-reference
        /// item. Open references that FullPathToReferenceName turned into plain names are left out
        /// at that step.
        /// </summary>
        public IEnumerable<string> References
        {
            get
            {
                var referenceNames = ReferenceManager.ReferenceNames;
                var result = new List<string>();

                if (EmbeddedReference != null)
                    result.Add(EmbeddedReference.Name);

                result.AddRange(referenceNames);

                var app = Application.Current as App;
                if (app != null)
                {
                    var openStringValues = app.OpenReferences;
                    result.AddRange(openStringValues.Select(ReferenceManager.FullPathToReferenceName).Where(Path.IsPathRooted));
                }

                result.Add(ReferenceWrapper.NewReferenceItem);
                return result;
            }
        }

        private void ReferenceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The reference already shown, such as a caller's package or one just saved, stays with its edits.
            var name = CbxReferences.SelectedItem as string;
            if (CurrentReference != null && CurrentReference.Name == name)
                return;

            // The converter reads the window from ContextProxy's DataContext: a listed name is loaded, the
            // new-reference item gets a free name, any other name is the embedded reference.
            ContextProxy.DataContext = this;
            var reference = new StringToReferenceConverter().Convert(name, typeof(ReferenceWrapper), ContextProxy, System.Globalization.CultureInfo.CurrentCulture);
            // Binding.DoNothing from the converter means no reference was produced, so the current
            // one stays shown.
            if (reference != Binding.DoNothing)
                CurrentReference = (ReferenceWrapper) reference;
        }

        private static MessageBoxResult SaveReference(string referenceName)
        {
            return MessageBox.Show(string.Format(Properties.Resources.MainWindow_SaveChangesInReference, referenceName),
                                   Properties.Resources.MainWindow_SaveChanges, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// An empty candidate accepts every element and an empty element rejects any non-empty
        /// candidate. Otherwise both strings go through ToSynonym and are compared as an
        /// invariant-culture, case-insensitive prefix.
        /// </summary>
        private bool SearchFilter(string currentelement, string candidate)
        {
            if (string.IsNullOrEmpty(candidate))
                return true;

            if (string.IsNullOrEmpty(currentelement))
                return false;

            return currentelement.ToSynonym().StartsWith(candidate.ToSynonym(), true, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void ComponetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception while scrolling the new selection into view is ignored, so a failed
            // scroll does not interrupt the selection change.
            try
            {
                var grid = sender as DataGrid;
                if (grid == null)
                    return;

                var item = grid.SelectedItem;
                if (item == null)
                    return;

                grid.ScrollIntoView(item);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts only to edits in the first displayed column. The handler is detached around
        /// CommitEdit so the commit's own CellEditEnding does not re-enter it. After the commit,
        /// ExtraNames is raised so bindings that depend on it refresh.
        /// </summary>
        private void ExtrasEndEditing(object sender, DataGridCellEditEndingEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null) return;

            if (e.Column.DisplayIndex > 0)
                return;

            if (CurrentReference == null)
                return;

            grid.CellEditEnding -= ExtrasEndEditing;
            grid.CommitEdit();
            grid.CellEditEnding += ExtrasEndEditing;

            CurrentReference.Package.Components.RaisePropertyChanged("ExtraNames");
        }

        /// <summary>
        /// Lets the caller fill each row the grid adds before the user edits it. ExtraNames is
        /// raised afterwards because the new component can change it.
        /// </summary>
        private void NewComponent(object sender, InitializingNewItemEventArgs e)
        {
            if (ComponentInitializer == null)
                return;

            ComponentInitializer(e.NewItem as Component);
            CurrentReference.Package.Components.RaisePropertyChanged("ExtraNames");
        }

        private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VisibilityExpertControls = VisibilityExpertControls == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The search for a ScrollViewer starts at the sender itself. Delta is positive when the
        /// wheel moves up. One notch of 120 up lowers the offset by 120, scrolling toward the top.
        /// </summary>
        private void ContentControlPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = FindVisualParent<ScrollViewer>((UIElement) sender);
            if (scrollViewer == null)
                return;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        }

        /// <summary>
        /// Checks the element itself before its ancestors. The walk ends with null when a parent is
        /// not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            while (element != null)
            {
                var parent = element as T;
                if (parent != null)
                    return parent;

                element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }

        /// <summary>
        /// Enabled only for a button whose DataContext is a collection other than the components
        /// list.
        /// </summary>
        private void CommandClearTableCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var button = e.OriginalSource as Button;
            if (button == null)
                return;
            var enumerable = button.DataContext as IEnumerable;
            if (enumerable == null)
                return;
            if (enumerable is IEnumerable<Component>)
                return;

            e.CanExecute = true;
        }

        private void CommandClearTableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;
            if (button == null)
                return;

            var expander = FindVisualParent<Expander>(button);
            if (expander == null)
                return;

            var headers = expander.DataContext as IEnumerable;
            if (headers == null)
                return;
        }

        private void ComponentsKeyDown(object sender, KeyEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
                return;

            // Enter commits the current edit and is consumed, so the grid does not also move to
            // the next row.
            if (e.Key == Key.Return)
            {
                grid.CommitEdit();
                e.Handled = true;
                return;
            }

            var row = grid.ItemContainerGenerator.ContainerFromIndex(grid.SelectedIndex) as DataGridRow;
            // Delete outside an edit asks for confirmation, for example with the names A ; B.
            // Answering No marks the key handled, which keeps the grid from deleting. Yes leaves
            // the key unhandled, so the DataGrid's own delete removes the rows.
            if (e.Key == Key.Delete && (row == null || !row.IsEditing))
            {
                var current = grid.SelectedItems.OfType<Component>().ToArray();
                if (current.Length == 0)
                    return;

                var names = string.Join(" ; ", current.Select(c => c.Name));
                var result = MessageBox.Show(string.Format(Properties.Resources.MainWindow_DeleteComponents, names), string.Format(Properties.Resources.MainWindow_ComponentsDeleting, names), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                e.Handled = result == MessageBoxResult.No;
            }
        }

        /// <summary>
        /// Rebuilds both lists from scratch each time the panel loads. The two type checks are
        /// independent, so a child matching both goes into both lists.
        /// </summary>
        private void TablesLoaded(object sender, RoutedEventArgs e)
        {
            var stackPanel = sender as StackPanel;
            if (stackPanel == null)
                return;

            _tables.Clear();
            _parameters.Clear();

            foreach (var child in stackPanel.Children)
            {
                if (child is ExpandableDataUnit)
                    _tables.Add(child as UIElement);
                if (child is DataUnit)
                    _parameters.Add(child as UIElement);
            }
        }

        private void LbxComponents_OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
                return;

            // ComponentsTable is assigned first because the PreSortedColumn getter reads its
            // Columns. The resulting header is then pushed into the grid's DataGridStorage
            // attached property.
            ComponentsTable = grid;
            ComponentsTable.SetValue(DataGridStorage.PreSortedColumnProperty, PreSortedColumn);
        }
    }
}
