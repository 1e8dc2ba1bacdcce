/*
 * Edits a CombineSettings object that arrives as the DataContext. The user can add, remove and
 * reorder its calculation entries, give parameters values through context menus, popups and modal
 * windows, and load, save or delete the settings XML files kept in CombineHelper.SettingsDir. A
 * DataContext change rebuilds Settings.Calculations from its stored string and builds the sorted
 * list of calculations the user can pick. Nearly every handler reads and writes two shared
 * properties, SelectedCalculation and SelectedParameter, which the bound UI sets before a button
 * or menu is used. ParameterActionButtonClick picks the editor that fits the selected parameter's
 * Action, and each editor writes its result back into Parameter.Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.IO.Path;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.UI.Helpers;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.SettingsEdit.UserControls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper.UserControls;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using CombineProperties = Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.SettingsEdit
{
    public partial class CombineSettingsUc : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The settings being edited. It is replaced on each DataContext change, and handlers
        /// change its Calculations list in place.
        /// </summary>
        private CombineSettings _settings;
        /// <summary>
        /// The calculation entry the user is working on. Reorder, delete, report-style and
        /// reference handlers act on it, and handlers that add or load entries set it.
        /// </summary>
        private CalculationSettings _selectedCalculation;
        /// <summary>
        /// The parameter that the action handlers write into. Many handlers return early when it is
        /// null.
        /// </summary>
        private Parameter _selectedParameter;
        /// <summary>
        /// A view over (calculation id, name) pairs, built in OnDataContextChanged. The
        /// add-calculation popup filters it.
        /// </summary>
        private ICollectionView _calculationsView;
        private string _settingsName;
        private string _project;
        /// <summary>
        /// Set once in the constructor by CheckSettingsDir. It is true when the settings directory
        /// holds more than one XML file.
        /// </summary>
        private bool _isSettingFileNotOne;
        private Visibility _selectorVisibility;
        /// <summary>
        /// Set by AddCalculation. It switches the popup filters and the selection handler between
        /// adding a new entry to the list and writing a calculation name into the selected
        /// parameter.
        /// </summary>
        private bool _isAdd2List;
        private IAnalytic31View _view;

        public CombineSettingsUc()
        {
            // CheckSettingsDir runs here, so the directory must exist when the control is created.
            // Directory.GetFiles throws otherwise.
            InitializeComponent();
            CheckSettingsDir();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Runs each time a new settings object is bound. Calculations is rebuilt from its
        /// serialized string before Settings is assigned, so bindings to Settings see the loaded
        /// list.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var settings = DataContext as CombineSettings;
            // A non-CombineSettings DataContext, or null, is ignored, and the previous Settings
            // stays in place.
            if (settings == null)
                return;

            var calcs = CombineHelper.LoadCalculationsFromString(settings.CalculationsAsString);
            settings.Calculations = calcs;
            // The control's current SettingsName is copied into the settings. The host is
            // therefore expected to set SettingsName before the DataContext.
            settings.SettingsName = SettingsName;
            Settings = settings;

            // When the list has an entry with id "ReportEngine", that entry opens selected.
            // Otherwise the previous selection is left as it was.
            var reportEngine = settings.Calculations.FirstOrDefault(c => c.Id == "ReportEngine");
            if (reportEngine != null)
                SelectedCalculation = reportEngine;

            // Builds one (calculation id, name) pair for every name in each calculation's Ids. For
            // example, a calculation with Ids {a, b} gives (id, a) and (id, b). Ids with no
            // settings are skipped.
            var availableCalculations = new List<KeyValuePair<string, string>>();
            foreach (var calcId in Settings.AllCalcIds)
            {
                var calcSettings = Settings.GetCalculationSettings(calcId);
                if (calcSettings == null)
                    continue;

                foreach (var name in calcSettings.Ids)
                {
                    availableCalculations.Add(new KeyValuePair<string, string>(calcSettings.Id, name));
                }
            }

            // The pairs are sorted by the display name that CombineHelper.GetName returns for the
            // pair's name, and then wrapped in the default collection view so they can be
            // filtered.
            CalculationsView = CollectionViewSource.GetDefaultView(availableCalculations.OrderBy(i => CombineHelper.GetName(i.Value)));
        }

        public CombineSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public CalculationSettings SelectedCalculation
        {
            get { return _selectedCalculation; }
            set
            {
                _selectedCalculation = value;
                OnPropertyChanged("SelectedCalculation");
            }
        }

        public Parameter SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;
                OnPropertyChanged("SelectedParameter");
            }
        }

        public ICollectionView CalculationsView
        {
            get { return _calculationsView; }
            set
            {
                _calculationsView = value;
                OnPropertyChanged("CalculationsView");
            }
        }

        /// <summary>
        /// Every character that Path.GetInvalidFileNameChars reports is removed, so the name can
        /// serve as a file name. On Windows, "a/b:c" becomes "abc". The incoming value must not be
        /// null, because Replace is called on it.
        /// </summary>
        public string SettingsName
        {
            get { return _settingsName; }
            set
            {
                _settingsName = value;
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    _settingsName = _settingsName.Replace(c.ToString(), "");
                }
                OnPropertyChanged("SettingsName");
            }
        }

        public string Project
        {
            get { return _project; }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
            }
        }

        public bool IsSettingFileNotOne
        {
            get { return _isSettingFileNotOne; }
            set
            {
                _isSettingFileNotOne = value;
                OnPropertyChanged("IsSettingFileNotOne");
            }
        }

        public Visibility SelectorVisibility
        {
            get { return _selectorVisibility; }
            set
            {
                _selectorVisibility = value;
                OnPropertyChanged("SelectorVisibility");
            }
        }

        public IAnalytic31View View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnPropertyChanged("View");
            }
        }

        public void RegisterIn(UniversalStorage storage)
        {
        }

        public event Action<bool> DataValidChanged;

        /// <summary>
        /// Returns true only for a Parameter whose IsLock is true. SelectValueSource sets IsLock
        /// when the value is taken from the sensor. A null item or a non-locked one gives false.
        /// </summary>
        public bool CheckLock(object sender, object item) { return ((Parameter) item)?.IsLock == true; }

        /// <summary>
        /// Drag handler for the calculation list. The "ReportEngine" and "DataPreparation" entries
        /// can't be dragged, and any other CalculationSettings can.
        /// </summary>
        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            var item = (CalculationSettings)e.DragItem;
            if (item == null || item.Id == "ReportEngine" || item.Id == "DataPreparation")
                return;
            
            e.CanDo = true;
        }

        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            // Insert positions 0 and 1 are refused, so nothing can be dropped ahead of the first
            // two entries. Marking the event handled stops further processing.
            if (e.InsertPosition < 2)
            {
                e.CanDo = false;
                e.Handled = true;
                return;
            }          
            
            e.CanDo = e.DragItem is CalculationSettings;
        }

        /// <summary>
        /// Opened from a parameter button. A button with a Tag starts add-to-list mode and opens
        /// the picker straight away. Without a Tag, a small menu lets the user write the
        /// chromatograms text into the parameter or pick a calculation whose name goes into it.
        /// </summary>
        private void AddCalculation(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            if (button == null)
                return;

            // The flag is kept in a field because the filter lambdas installed later read it when
            // the view refreshes, not when they are created.
            _isAdd2List = button.Tag != null;
            var name = button.Tag?.ToString() ?? "";
            if (_isAdd2List)
            {
                AvailableCalculationsShow(name);
                return;
            }

            var menu = new ContextMenu();
            var itemChromatograms = new MenuItem { Header = CombineProperties.Resources.MenuChromatograms };
            var itemCalc = new MenuItem { Header = CombineProperties.Resources.MenuCalculation };
            itemChromatograms.Click += (o, args) =>
            {
                if (SelectedParameter == null)
                    return;

                SelectedParameter.Value = CombineProperties.Resources.MenuChromatograms;
            };

            itemCalc.Click += (o, args) =>
            {
                AvailableCalculationsShow(name);
            };
            menu.Items.Add(itemChromatograms);
            menu.Items.Add(itemCalc);
            menu.IsOpen = true;

        }

        /// <summary>
        /// Opens the add-calculation popup near the mouse pointer, 10 units left and 70 units above
        /// it, in this control's coordinates. The tag is stored on the popup so
        /// AvailableCalculationsSelectionChanged can tell the two modes apart.
        /// </summary>
        private void AvailableCalculationsShow(string tag)
        {

            var mousePos = Mouse.GetPosition(this);
            PopupAddCalc.HorizontalOffset = mousePos.X - 10;
            PopupAddCalc.VerticalOffset = mousePos.Y - 70;
            var availableCalculationsView = CalculationsView;
            // The new predicate is combined with the current filter using delegate "+". When a
            // multicast Predicate is invoked, its result is the one returned by the last predicate
            // added. In add mode, a pair is hidden when some existing entry's Id contains its id.
            // In the other mode, three ids are hidden.
            availableCalculationsView.Filter = availableCalculationsView.Filter + (Predicate<object>)(o =>
            {
                var id = ((KeyValuePair<string, string>)o).Key;
                return _isAdd2List
                    ? Settings.Calculations.FirstOrDefault(c => c.Id.Contains(id)) == null
                    : id != "ChromatogramChart" && id != "InstrumentMethod" && id != "Distillation";
            });
            PopupAddCalc.Tag = tag;
            PopupAddCalc.IsOpen = true;
            // Clearing the text raises TextChanged when the box held text, which installs the
            // search filter. Focusing lets the user type a search at once.
            CalculationFilter.Text = "";
            CalculationFilter.Focus();
        }

        /// <summary>
        /// Runs when the user picks a pair in the popup. The Key is the calculation id and the
        /// Value is the specific name.
        /// </summary>
        private void AvailableCalculationsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1)
                return;
            var selectedItem = (KeyValuePair<string, string> )e.AddedItems[0];
            if (selectedItem.Key == null)
                return;

            var id = selectedItem.Key;
            var name = selectedItem.Value;

            if (string.IsNullOrEmpty(id))
                return;

            var settings = Settings.GetCalculationSettings(id);
            if (settings == null)
                return;

            // GetRelatedCalcs can return more than one entry. Adding a Dha or distillation
            // calculation for the first time also brings in its parent entry.
            var newCalcSettings = GetRelatedCalcs(settings.Id);

            // "Add2List" is the tag the add button is expected to carry. Any other tag writes into
            // the parameter instead of adding to the list.
            if ((string)PopupAddCalc.Tag == "Add2List")
            {
                foreach (var newCalcSetting in newCalcSettings)
                {
                    // When the chosen name is one of the entry's Ids, the stored parameters for
                    // that id and name replace the defaults, and the entry takes that name.
                    if (newCalcSetting.Ids.Contains(name))
                    {
                        var p = Settings.GetCalculationParameters(id, name);
                        if (p != null)
                            newCalcSetting.Parameters = p;
                        newCalcSetting.Name = name;
                    }
                    // Each new entry is inserted just before the last one, so the last entry stays
                    // last. With 4 entries, the new one goes in at index 3. An empty list would
                    // give index -1 and Insert would throw.
                    var index = Settings.Calculations.Count - 1;
                    Settings.Calculations.Insert(index, newCalcSetting);
                    SelectedCalculation = newCalcSetting;
                }
            }
            else
            {
                // Parameter mode takes only the first related entry and writes its localized
                // display name, looked up by its Name in the resources, into the selected
                // parameter.
                var newCalcSetting = newCalcSettings.FirstOrDefault();
                if (SelectedParameter != null && newCalcSetting != null)
                {
                    if (newCalcSetting.Ids.Contains(name))
                    {
                        newCalcSetting.Name = name;
                    }
                    SelectedParameter.Value = CombineProperties.Resources.ResourceManager.GetString(newCalcSetting.Name);
                }
            }

            // Picking Convergence also calls Convergence.SaveDefaultSettings.
            if (settings.Id == "Convergence")
            {
                Convergence.SaveDefaultSettings();
            }

            // Clearing the list selection lets the same item be picked again later, since
            // SelectionChanged only fires when the selection changes.
            AvailableCalculationList.SelectedItem = null;
            PopupAddCalc.IsOpen = false;
        }

        /// <summary>
        /// Returns the settings to add for a calculation id. Ids that are neither Dha nor
        /// distillation give their own settings, one per matching id in AllCalcIds. The same
        /// happens when the list already holds the matching parent entry.
        /// </summary>
        private IEnumerable<CalculationSettings> GetRelatedCalcs(string id)
        {
            var isDha = CombineHelper.IsDha(id);
            var isDistillation = CombineHelper.IsDistillation(id);
            if (!isDistillation && !isDha)
            {
                return Settings.AllCalcIds.Where(i => i == id).Select(i => Settings.GetCalculationSettings(i)).ToArray();
            }

            // "&&" binds tighter than "||", so this reads (Id is "Distillation" and the id is a
            // distillation one) or (Id is "Dha" and the id is a Dha one).
            if (Settings.Calculations.Any(c => c.Id == "Distillation" && isDistillation || c.Id == "Dha" && isDha))
            {
               return Settings.AllCalcIds.Where(i => i == id).Select(i => Settings.GetCalculationSettings(i)).ToArray();
            }

            // Otherwise a fresh parent entry is built from the defaults (Distillation or Dha), and
            // the requested calculation is added after it when it has settings. The parent is
            // therefore inserted first.
            var calcs = CombineHelper.IsDistillation(id)
                ? new List<CalculationSettings> {Distillation.DefaultSettings()}
                : new List<CalculationSettings> {Dha.DefaultSettings()};

            var chromatogramCalcs = Settings.GetCalculationSettings(id);
            if (chromatogramCalcs != null)
                calcs.Add(chromatogramCalcs);
            return calcs.ToArray();
        }

        /// <summary>
        /// Installs a search filter each time the text changes. The match is case-insensitive:
        /// typing "dist" keeps any pair whose display name, lowercased, contains "dist".
        /// </summary>
        private void CalculationSearchBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox) sender;
            if (tb == null)
                return;

            var str = tb.Text;

            var availableCalculationsView = CalculationsView;
            availableCalculationsView.Filter = availableCalculationsView.Filter + (Predicate<object>)(o =>
            {
                var id = ((KeyValuePair<string, string>)o).Value;
                var name = CombineHelper.GetName(id).ToLower();
                // In add mode, a pair is hidden once an entry with that exact Name is already in
                // the list. The other branch reads SelectedCalculation.Id, so it needs a selected
                // calculation.
                var contains = Settings.Calculations.FirstOrDefault(c => c.Name == id) != null;
                return _isAdd2List
                    ? !contains && name.Contains(str.ToLower())
                    : id != "ChromatogramChart" 
                      && id != "InstrumentMethod" 
                      && id != "Distillation" 
                      && id != "Convergence" 
                      && id != SelectedCalculation.Id 
                      && name.Contains(str.ToLower());
            });
        }

        /// <summary>
        /// Losing focus closes the popup the same way the close button does. The list selection is
        /// cleared first so the next pick raises SelectionChanged.
        /// </summary>
        private void PopupAddCalcLostFocus(object sender, RoutedEventArgs e)
        {
            AvailableCalculationList.SelectedItem = null;
            PopupAddCalc.IsOpen = false;
        }

        private void PopupAddCalcCloseClick(object sender, RoutedEventArgs e)
        {
            AvailableCalculationList.SelectedItem = null;
            PopupAddCalc.IsOpen = false;
        }

        /// <summary>
        /// Removes the selected entry, with guards. The "Dha" entry stays while any entry satisfies
        /// CombineHelper.IsDha, and "Distillation" stays while any entry satisfies IsDistillation.
        /// </summary>
        private void DeleteCalculation(object sender, RoutedEventArgs e)
        {
            if (SelectedCalculation == null)
                return;
            var dha = Settings.Calculations.FirstOrDefault(c => CombineHelper.IsDha(c.Id));
            if (dha != null && SelectedCalculation.Id == "Dha")
                return;
            var distillation = Settings.Calculations.FirstOrDefault(c => CombineHelper.IsDistillation(c.Id));
            if (distillation != null && SelectedCalculation.Id == "Distillation")
                return;

            // Other entries are removed only when their id appears in AllCalcIds. An entry whose
            // id is not listed there is left in place.
            var assigned = Settings.AllCalcIds.FirstOrDefault(id => id == SelectedCalculation.Id) != null;
            var distillationOrDha = SelectedCalculation.Id == "Dha" || SelectedCalculation.Id == "Distillation";
            if (assigned || distillationOrDha)
                Settings.Calculations.Remove(SelectedCalculation);
        }

        private void CalculationContextMenuOpen(object sender, RoutedEventArgs e)
        {
            OpenMenu();
        }

        /// <summary>
        /// Shows a modal list of the XML settings files that allows multiple selection. The entry
        /// for the current SettingsName is disabled, so it can't be picked or deleted. The delete
        /// button removes each picked file and closes the window.
        /// </summary>
        private void SettingsDeleteClick(object sender, RoutedEventArgs e)
        {

            var files = Directory.GetFiles(CombineHelper.SettingsDir, "*.xml");
            var settingsFileName = files.Select(Path.GetFileNameWithoutExtension);

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.DeleteSettings
            };

            var listBox = new ListBox
            {
                SelectionMode = SelectionMode.Multiple,
                MinWidth = 180
            };

            foreach (var name in settingsFileName)
            {
                var lbItem = new ListBoxItem
                {
                    Content = name,
                    IsEnabled = name != SettingsName
                };
                listBox.Items.Add(lbItem);
            }

            var deleteButton = new Button
            {
                Content = Properties.Resources.DeleteSelected,
                Margin = new Thickness(0, 4, 0, 0)
            };

            deleteButton.Click += (o, args) =>
            {
                foreach (var item in listBox.SelectedItems)
                {
                    var n = ((ListBoxItem)item).Content.ToString();
                    // The path is rebuilt from the displayed name plus ".xml", matching how the
                    // list was filled from GetFileNameWithoutExtension.
                    File.Delete(Path.Combine(CombineHelper.SettingsDir, n + ".xml"));
                }
                window.Close();
            };

            var panel = new StackPanel
            {
                Margin = new Thickness(5)
            };

            panel.Children.Add(listBox);
            panel.Children.Add(deleteButton);
            window.Content = panel;
            window.ShowDialog();
        }

        private void MenuButtonClick(object sender, RoutedEventArgs e)
        {
            OpenMenu();
        }

        /// <summary>
        /// Builds the main settings menu each time it opens. The move items, the settings-file list
        /// and the toggle states therefore reflect the state at opening.
        /// </summary>
        private void OpenMenu()
        {
            var menu = new ContextMenu();
            
            var curCalc = SelectedCalculation;
            // The index is captured once, when the menu opens. The move handlers act on this
            // index, not on a fresh lookup.
            var currentIndex = curCalc != null ? Settings.Calculations.IndexOf(curCalc) : -1;

            var files = Directory.GetFiles(CombineHelper.SettingsDir, "*.xml");

            var itemUp = new MenuItem
            {
                Header = Properties.Resources.MenuUp,
                IsEnabled = curCalc != null && curCalc.Id != "ReportEngine" && curCalc.Id != "DataPreparation" && currentIndex > 2,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("ElementUpIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            itemUp.Click += (o, args) =>
            {
                if (curCalc == null || currentIndex == 0)
                    return;
                
                // Moving is done as remove and then insert at the neighbouring index. An
                // ObservableCollection-style list raises a remove and an add rather than a move.
                Settings.Calculations.RemoveAt(currentIndex);
                Settings.Calculations.Insert(currentIndex - 1, curCalc);
            };

            menu.Items.Add(itemUp);

            var itemDown = new MenuItem
            {
                Header = Properties.Resources.MenuDown,
                IsEnabled = curCalc != null && curCalc.Id != "ReportEngine" && curCalc.Id != "DataPreparation" && currentIndex < Settings.Calculations.Count - 1,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("ElementDownIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            itemDown.Click += (o, args) =>
            {
                if (curCalc == null || currentIndex == Settings.Calculations.Count - 1)
                    return;
                Settings.Calculations.RemoveAt(currentIndex);
                Settings.Calculations.Insert(currentIndex + 1, curCalc);
            };
            menu.Items.Add(itemDown);

            menu.Items.Add(new Separator());

            var defaultItem = new MenuItem {Header = Properties.Resources.MenuDefault};

            defaultItem.Click += (o, args) =>
            {
                // Resets the list to CombineSettings.DefaultCalculations, item by item into the
                // existing collection, and selects the first entry.
                var calcs = CombineSettings.DefaultCalculations();

                Settings.Calculations.Clear();
                foreach (var calc in calcs)
                {
                    Settings.Calculations.Add(calc);
                }

                SelectedCalculation = Settings.Calculations.FirstOrDefault();
            };
            menu.Items.Add(defaultItem);


            var openItem = new MenuItem
            {
                Header = Properties.Resources.OpenSettingsFile,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("OpenIcon") as Brush,
                    Width = 16, Height = 16
                }
            };

            var openItemAnyFolder = new MenuItem
            {
                Header = Properties.Resources.OpenSettingsFileAnyDir
            };
            
            // Copies the chosen file into the settings directory under its own file name,
            // overwriting a file of the same name, and then loads the copy. SettingsName follows
            // the copied file, so later saves go to the settings directory.
            openItemAnyFolder.Click += (sender, args) =>
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = $@"XML files|*.xml"
                };
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                var fileIn = openFileDialog.FileName ?? "";
                var fileName = Path.GetFileName(fileIn);
                var file = Path.Combine(CombineHelper.SettingsDir, fileName);

                try
                {
                    System.IO.File.Copy(fileIn, file, true);
                    var calcSettings = CombineHelper.LoadCalculations(Settings, file);
                    SettingsName = Path.GetFileNameWithoutExtension(file);
                    Settings.Calculations = calcSettings;
                    SelectedCalculation = Settings.Calculations.FirstOrDefault();
                }
                catch (Exception ex)
                {
                    // Copy or load failures are shown to the user. The current calculations stay
                    // unchanged, since the assignments come after the load call.
                    MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            };

            openItem.Items.Add(openItemAnyFolder);
            openItem.Items.Add(new Separator());
            // One menu entry per XML file found when the menu opened. MenuOpenSettingsFile
            // disables the entry for the active file.
            foreach (var file in files)
            {
                openItem.Items.Add(MenuOpenSettingsFile(file));
            }
            menu.Items.Add(openItem);

            var saveItem = new MenuItem
            {
                Header = Properties.Resources.MenuSave,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("SaveIcon") as Brush,
                    Width = 16, Height = 16
                }
            };

            // The save dialog pre-fills the current SettingsName. CombineHelper.SaveSettings
            // receives the typed text, so the user can save under a new name.
            saveItem.Click += (sender, args) =>
            {
                var window = new Window
                {
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.ToolWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Title = Properties.Resources.MenuSave
                };
                
                var panel = new StackPanel
                {
                    MinWidth = 300,
                    Margin = new Thickness(5)
                };
                
                var textBox = new TextBox
                {
                    Text = SettingsName,
                    Margin = new Thickness(0,0,0,5)
                };

                var button = new Button
                {
                    Content = Properties.Resources.Save
                };

                button.Click += (o, eventArgs) =>
                {
                    CombineHelper.SaveSettings(Settings, Project, textBox.Text);
                    window.Close();
                    MessageBox.Show(Properties.Resources.SettingsSaved, "", MessageBoxButton.OK, MessageBoxImage.Information);
                };
                panel.Children.Add(textBox);
                panel.Children.Add(button);
                window.Content = panel;
                window.ShowDialog();
            };

            menu.Items.Add(saveItem);

            var saveAsItem = new MenuItem
            {
                Header = Properties.Resources.DeleteSettings,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("DeleteIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            
            // This entry opens the same delete-settings window as SettingsDeleteClick. Both
            // arguments are null, which that handler does not read.
            saveAsItem.Click += (sender, args) => SettingsDeleteClick(null, null);

            menu.Items.Add(saveAsItem);
            menu.Items.Add(new Separator());

            // Each checkable item starts from the current flag. Its Click flips the flag on
            // Settings directly, so the item's check mark and the flag stay in step only while
            // nothing else changes the flag.
            var testModeItem = new MenuItem
            {
                Header = Properties.Resources.MenuTestMode,
                IsCheckable = true,
                IsChecked = Settings.IsTestMode
            };
            testModeItem.Click += (o, args) =>
            {
                Settings.IsTestMode = !Settings.IsTestMode;
            };

            menu.Items.Add(testModeItem);

            var isRoundModeItem = new MenuItem
            {
                Header = Properties.Resources.MenuRoundMode,
                IsCheckable = true,
                IsChecked = Settings.IsNotRound
            };
            isRoundModeItem.Click += (o, args) =>
            {
                Settings.IsNotRound = !Settings.IsNotRound;
            };

            menu.Items.Add(isRoundModeItem);

            var viewInBrowser = new MenuItem
            {
                Header = Properties.Resources.MenuPreviewInBrowser,
                IsCheckable = true,
                IsChecked = Settings.IsPreviewInBrowser
            };
            viewInBrowser.Click += (o, args) =>
            {
                Settings.IsPreviewInBrowser = !Settings.IsPreviewInBrowser;
            };

            menu.Items.Add(viewInBrowser);

            menu.IsOpen = true;
        }

        /// <summary>
        /// Builds the menu entry for one settings file. The full path goes in Tag, and a click
        /// loads that file's calculations, takes its name as SettingsName and selects the first
        /// entry.
        /// </summary>
        private MenuItem MenuOpenSettingsFile(string file)
        {
            // This is a substring test on the path. With SettingsName "a", any path containing
            // "a.xml", such as "xa.xml", is also disabled.
            var isNotActive = !file.Contains(SettingsName + ".xml");
            var item = new MenuItem
            {
                Header = Path.GetFileNameWithoutExtension(file),
                Tag = file,
                IsEnabled = isNotActive
            };

            item.Click += (o, args) =>
            {
                var menuItem = (MenuItem) o;
                var calcs = CombineHelper.LoadCalculations(Settings, menuItem.Tag.ToString());
                SettingsName = Path.GetFileNameWithoutExtension(menuItem.Tag.ToString());
                Settings.Calculations = calcs;
                SelectedCalculation = Settings.Calculations.FirstOrDefault();
            };
            return item;
        }

        /// <summary>
        /// Counts the XML files in the settings directory only once, at construction. Files added
        /// or removed later don't update IsSettingFileNotOne.
        /// </summary>
        private void CheckSettingsDir()
        {
            var files = Directory.GetFiles(CombineHelper.SettingsDir, "*.xml");
            IsSettingFileNotOne = files.Length > 1;
        }

        /// <summary>
        /// Dispatches on the selected parameter's Action. Menus that need to open at the button are
        /// attached to its ContextMenu. Unknown actions do nothing.
        /// </summary>
        private void ParameterActionButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var selectedParameter = SelectedParameter;
            if (button == null || selectedParameter == null)
                return;

            switch (selectedParameter.Action)
            {
                case ActionId.SelectMenu: SelectMenu(); break;
                case ActionId.SelectMultiMenu: 
                    // A space separates the chosen keys for SelectMultiMenu. SelectShowMultiMenu
                    // uses a newline instead, and GetMultiSelectMenu then adds its show-all item.
                    button.ContextMenu = GetMultiSelectMenu(' ');
                    if (button.ContextMenu != null)
                        button.ContextMenu.IsOpen = true;
                    break;
                case ActionId.SelectShowMultiMenu: 
                    button.ContextMenu = GetMultiSelectMenu('\n');
                    if (button.ContextMenu != null)
                            button.ContextMenu.IsOpen = true;
                    break;
                case ActionId.RefEditor: 
                    button.ContextMenu = ShowReferenceEditor();
                    if (button.ContextMenu != null)
                        button.ContextMenu.IsOpen = true;
                    break;
                case ActionId.SelectDir: SelectDir(); break;
                case ActionId.SelectAndEditFile: SelectAndEditFile(); break;
                case ActionId.DateMenu:   SelectDate(); break;
                case ActionId.TextEdit: EditLongText(); break;  
                case ActionId.SelectValueSource: SelectValueSource(); break;
                case ActionId.SelectChromatograms: GetAdditionalChromatograms(); break;
                case ActionId.AddCalculation: AddCalculation(sender, e); break;
                case ActionId.RoundMenu: RoundMenu(); break;
                case ActionId.Other: AdvancedEditor(); break;
                case ActionId.SelectReportStyle: SelectReportStyleMenu(); break;
                case ActionId.PathFilenameEdit: ReportFileName(button);break;
                default: return;
            }
        }

        /// <summary>
        /// Each entry in Values has the form "header|key". The header is shown and stored as the
        /// value, and the optional key is looked up in the resources and shown only as gesture
        /// text. "A|B" shows A with B's resource text beside it.
        /// </summary>
        private void SelectMenu()
        {
            if (SelectedParameter == null || SelectedParameter.Values == null)
                return;
            
            var menu = new ContextMenu();
            foreach (var item in SelectedParameter.Values)
            {
                var splits = item.Split('|');
                var header = splits[0];
                
                var shortCut = splits.Length > 1 ? CombineProperties.Resources.ResourceManager.GetString(splits[1]) : string.Empty;
                var selectItem = new MenuItem {Header = header, InputGestureText = shortCut};
                selectItem.Click +=
                    ((sender, args) =>
                    {
                        var menuItem = (MenuItem) sender;
                        SelectedParameter.Value = (string) menuItem.Header;
                    });
                menu.Items.Add(selectItem);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Each value is a style name. Choosing the standard report name resets the selected
        /// calculation's settings. Any other name applies that style to SelectedCalculation through
        /// CombineExtension.
        /// </summary>
        private void SelectReportStyleMenu()
        {
            if (SelectedParameter == null || SelectedParameter.Values == null)
                return;

            var menu = new ContextMenu();
            foreach (var item in SelectedParameter.Values)
            {
                var selectItem = new MenuItem { Header = item };
                selectItem.Click +=
                    ((sender, args) =>
                    {
                        var menuItem = (MenuItem)sender;
                        var header = (string)menuItem.Header;
                        SelectedParameter.Value = header;
                       if (header == CombineProperties.Resources.CommonReportStandard)
                        {
                            CombineExtension.ResetCalculationSettings(SelectedCalculation);
                        }
                        else
                        {
                            CombineExtension.SelectReportStyle(SelectedCalculation, header);
                        }
                    });
                menu.Items.Add(selectItem);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Adds a "report path" entry to the front of the space-separated multi-select menu. A
        /// chosen folder replaces the leading folders of the current value, and segments with "{"
        /// plus the last segment are kept.
        /// </summary>
        private void ReportFileName(Button button)
        {
            button.ContextMenu = GetMultiSelectMenu(' ');

            var selectDirItem = new MenuItem { Header = CombineProperties.Resources.ReportPath };
            selectDirItem.Click +=
                ((sender, args) =>
                {
                    var dlg = new System.Windows.Forms.FolderBrowserDialog
                    {
                        Description = Properties.Resources.SelectDirDescription,
                        RootFolder = Environment.SpecialFolder.MyComputer
                    };
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dlg.SelectedPath)) return;
                    // For example, choosing "D:\Reports" when the value is
                    // "C:\Old\{Project}\r.pdf" keeps "{Project}" and "r.pdf" and gives
                    // "D:\Reports\{Project}\r.pdf". IndexOf finds a segment's first occurrence, so
                    // the last segment is kept only if it appears nowhere earlier.
                    var secs = dlg.SelectedPath.Split('\\').ToList();
                    var currentSec = ((string)SelectedParameter.Value).Split('\\').ToList();
                    var lastSecs = currentSec
                        .Where(s => s.Contains("{") || currentSec.IndexOf(s) == currentSec.Count - 1).ToList();

                    secs.AddRange(lastSecs);
                    SelectedParameter.Value = string.Join("\\", secs);
                });
            button.ContextMenu?.Items.Insert(0, selectDirItem);
            if (button.ContextMenu == null) return;
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Builds checkable items from Values. Each item's DataContext is a tuple of (localized
        /// text, raw key), and the header binds to Item1. The raw key is what is stored and
        /// compared. Null Values gives a null menu, and callers check for that.
        /// </summary>
        private ContextMenu GetMultiSelectMenu(char sep)
        {
            var menu = new ContextMenu();
            if (SelectedParameter?.Values == null)
                return null;

            var binding = new Binding("Item1");
            if (sep == '\n')
            {
                // The show-all item stores the raw key "CommonReportShowAll". If no resource
                // exists for that key, the key itself is shown.
                var p = new Tuple<string, string>(CombineProperties.Resources.ResourceManager.GetString("CommonReportShowAll") ?? "CommonReportShowAll", "CommonReportShowAll");
                var itemNoneOrAll = new MenuItem
                {
                    DataContext = p
                };
                itemNoneOrAll.SetBinding(HeaderedItemsControl.HeaderProperty, binding);
                itemNoneOrAll.Click +=
                    ((sender, args) =>
                    {
                        var item = (MenuItem)sender;
                        var selectHeader = ((Tuple<string, string>)item.DataContext).Item2;
                        SelectedParameter.Value = selectHeader;
                    });
                menu.Items.Add(itemNoneOrAll);
                menu.Items.Add(new Separator());
            }

            foreach (var p in SelectedParameter.Values)
            {
                var splits = p.Split('|');
                var header = splits[0];
                var data = new Tuple<string, string>(CombineProperties.Resources.ResourceManager.GetString(header) ?? header, header);
                var shortCut = splits.Length > 1 ? CombineProperties.Resources.ResourceManager.GetString(splits[1]) : string.Empty;
                // An item is checked when the current value, split on the separator, contains its
                // raw key exactly.
                var isChecked = ((string)SelectedParameter.Value).Split(sep).Contains(header);
                var selectItem = new MenuItem { InputGestureText = shortCut, IsCheckable = true, IsChecked = isChecked, DataContext = data };
                selectItem.SetBinding(HeaderedItemsControl.HeaderProperty, binding);
                selectItem.Click +=
                    ((sender, args) =>
                    {
                        var item = (MenuItem)sender;
                        var selectHeader = ((Tuple<string, string>)item.DataContext).Item2;
                        var selectedValue = (string) SelectedParameter.Value;
                        if (SelectedParameter.Action == ActionId.SelectShowMultiMenu)
                        {
                            // While the value holds the show-all marker, in localized or raw form,
                            // clicking an item replaces the whole value with just that key.
                            if (selectedValue.Contains(CombineProperties.Resources.CommonReportShowAll) || selectedValue.Contains("CommonReportShowAll"))
                            {
                                SelectedParameter.Value = selectHeader;
                                return;
                            }

                            SelectedParameter.Value = selectedValue.Replace(CombineProperties.Resources.CommonReportShowAll, "").Replace("CommonReportShowAll", "");
                            // Otherwise the key is appended with a newline, or removed with the
                            // doubled newline collapsed. Unchecking B in "A\nB\nC" gives "A\n\nC"
                            // and then "A\nC".
                            SelectedParameter.Value = item.IsChecked
                                ? $"{SelectedParameter.Value}{sep}{selectHeader}".Trim(sep)
                                : ((string) SelectedParameter.Value).Replace(selectHeader, "").Replace($"{sep}{sep}", $"{sep}").Trim(sep);
                            return;

                        }

                        // Space mode appends " key" and trims, or removes the key text and trims.
                        // Unchecking A in "A B" leaves " B", which becomes "B".
                        SelectedParameter.Value = item.IsChecked
                            ? $"{SelectedParameter.Value} {selectHeader}".Trim(' ')
                            : ((string) SelectedParameter.Value).Replace(selectHeader, "").Trim(' ');
                    });
                menu.Items.Add(selectItem);
            }
            return menu;
        }

        /// <summary>
        /// Builds the reference menu for the selected calculation. It has an edit entry, the
        /// embedded choice, and one entry per ".refx" file in References\&lt;calculation id&gt;.
        /// The value must be a string, otherwise an empty menu is returned.
        /// </summary>
        private ContextMenu ShowReferenceEditor()
        {
            var refMenu = new ContextMenu();

            if (SelectedParameter == null || SelectedParameter.Value.GetType().Name != "String")
                return refMenu;

            var id = SelectedCalculation.Id;
            var refDir = Path.Combine(Analytic3DataPath.References, id);
            var refFile = "";

            var itemEdit = new MenuItem
            {
                Header = Properties.Resources.CommonEdit,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("PencilIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            
            itemEdit.Click += (sender, args) =>
            {
                // A value that is not the embedded marker names a file in the reference folder.
                // ".refx" is added when missing, so "base" becomes "...\base.refx".
                if ((string)SelectedParameter.Value != Properties.Resources.CommonEmbedded)
                {
                    refFile = Path.Combine(Analytic3DataPath.References, id,
                        ((string)SelectedParameter.Value).Contains(".refx")
                            ? (string)SelectedParameter.Value
                            : (string)SelectedParameter.Value + ".refx");
                }



                // The dialog name falls back to "<calculation name> (Standard)" when no reference
                // file exists. Without an embedded reference package for the id, the editor
                // doesn't open.
                var std = CombineProperties.Resources.ResourceManager.GetString(SelectedCalculation.Id) + " (" + 
                          Properties.Resources.CommonStandard + ")";
                var name =
                   string.IsNullOrEmpty(refFile) || !File.Exists(refFile) ? std : Path.GetFileNameWithoutExtension(refFile);

                var refPackage = CombineHelper.GetEmbeddedReference(id);
                if (refPackage != null)
                {
                    EditorDialog.OpenDialog(
                        refPackage,
                        std,
                        refDir, name,
                        Application.Current.MainWindow,
                        null,
                        null,
                        () => true,
                        CombineHelper.GetReferenceTables(id),
                        CombineHelper.GetReferenceColumns(id),
                        CombineHelper.GetReferenceTableOrder(id),
                        CombineHelper.GetSortedColumn(id));
                }

            };

            refMenu.Items.Add(itemEdit);
            refMenu.Items.Add(new Separator());


            var itemEmbedded = new MenuItem { Header = Properties.Resources.CommonEmbedded };
            itemEmbedded.Click += (sender, args) =>
            {
                SelectedParameter.Value = Properties.Resources.CommonEmbedded;
            };
            refMenu.Items.Add(itemEmbedded);


            if (!Directory.Exists(refDir))
                return refMenu;

            var refs = Directory.GetFiles(refDir, "*.refx");
            foreach (var item in refs)
            {
                var name = Path.GetFileNameWithoutExtension(item);
                var refItem = new MenuItem
                {
                    Header = name,
                    Icon = new Rectangle
                    {
                        Fill = TryFindResource("IconFromFile") as Brush,
                        Width = 16, Height = 16
                    }
                };
                
                refItem.Click += (sender, args) =>
                {
                    // A picked file is stored as its name with ".refx", the form the edit entry
                    // resolves against the reference folder.
                    SelectedParameter.Value = name + ".refx";
                };
                refMenu.Items.Add(refItem);
            }
            return refMenu;
        }

        private void SelectDir()
        {
            if (SelectedParameter == null || SelectedParameter.Value.GetType().Name != "String")
                return;

            var fbd = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = Properties.Resources.SelectDirDescription,
                RootFolder = Environment.SpecialFolder.MyComputer
            };
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(fbd.SelectedPath))
                return;

            // For the ReportPath parameter, "\{Project}" is appended to the chosen folder.
            // "D:\Reports" becomes "D:\Reports\{Project}".
            SelectedParameter.Value = fbd.SelectedPath;
            if (SelectedParameter.Name == "ReportPath")
            {
                SelectedParameter.Value = SelectedParameter.Value + "\\{Project}";
            }
        }

        /// <summary>
        /// Builds a file menu for the selected parameter. The file dialog starts in C:\ unless the
        /// current value is an existing file or folder. Edit is enabled only when the value is an
        /// existing file.
        /// </summary>
        private void SelectAndEditFile()
        {
            if (SelectedParameter == null)
                return;

            var menu = new ContextMenu();
            var value = (string)SelectedParameter.Value ?? "";
            var isEditable = File.Exists(value);
            var initDir = @"C:\";
            var selectedValueProposed = (string)SelectedParameter.Value;
            if (!string.IsNullOrEmpty(selectedValueProposed))
            {
                if (System.IO.File.Exists(selectedValueProposed) || Directory.Exists(selectedValueProposed))
                {
                    // The attributes tell a folder from a file. A folder opens the dialog inside
                    // it, and a file opens it in the file's own directory.
                    var isFolder = (File.GetAttributes(selectedValueProposed) & FileAttributes.Directory) == FileAttributes.Directory;
                    isEditable = !isFolder;
                    initDir = isFolder ? selectedValueProposed : Path.GetDirectoryName(selectedValueProposed);
                }
            }

            if (SelectedParameter.Name == "ReportTemplate")
            {
                var saveFromResource = new MenuItem
                {
                    Header = Properties.Resources.CommonSaveFromResource,
                    Icon = new Rectangle
                    {
                        Fill = TryFindResource("IconSave") as Brush,
                        Width = 16, Height = 16
                    }
                };
                saveFromResource.Click += (sender, args) =>
                {
                    // Writes the built-in report template out and points the parameter at the
                    // default template name inside the templates folder.
                    ReportEngine.SaveReportTemplate(true);
                    SelectedParameter.Value = Path.Combine(Analytic3DataPath.Templates, ReportEngine.DefaultReportTemplateName);
                };
                menu.Items.Add(saveFromResource);
            }

            var selectFileItem = new MenuItem
            {
                Header = Properties.Resources.ActionSelectFile,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("OpenIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            selectFileItem.Click += (sender, args) =>
            {
                var dlg = new System.Windows.Forms.OpenFileDialog
                {
                    InitialDirectory = initDir
                };
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                SelectedParameter.Value = dlg.FileName;
            };
            menu.Items.Add(selectFileItem);

            var openItem = new MenuItem
            {
                Header = Properties.Resources.CommonEdit,
                IsEnabled = isEditable,
                Icon = new Rectangle
                {
                    Fill = Application.Current.TryFindResource("PencilIcon") as Brush,
                    Width = 16, Height = 16
                }
            };
            // The value checked here is the one captured when the menu was built. HTML files open
            // in Notepad from the system directory, and other files open with the shell's default
            // program.
            openItem.Click += (sender, args) =>
            {
                if (!File.Exists(value))
                    return;

                if ( Path.GetExtension(value)  == ".html")
                    System.Diagnostics.Process.Start(Path.Combine(Environment.SystemDirectory, "notepad.exe"),value);
                else
                    System.Diagnostics.Process.Start(value);

            };
            menu.Items.Add(openItem);

            if (SelectedParameter.Name == "DataPreparationXlsxFile")
            {
                var item = new MenuItem { Header = Properties.Resources.MenuTemplate };
                item.Click += (sender, args) =>
                {
                    var saveDialog = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = @"XLSX|*.xlsx"
                    };
                    if (saveDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    try
                    {
                        // The detector label depends on the current culture: cultures whose name
                        // contains "ru" get the localized label, and any other culture gets
                        // "FID-1".
                        var dtFid1 = Thread.CurrentThread.CurrentCulture.Name.Contains("ru") ? "ПИД-1" : "FID-1";
                        var fi = new FileInfo(saveDialog.FileName);
                        var excelPackage = new ExcelPackage(fi);
                        var workbook = excelPackage.Workbook;
                        // An existing workbook at that path is opened, its sheet "1" is reused
                        // when present, and the cells below are overwritten.
                        var worksheet = workbook.Worksheets["1"] ?? workbook.Worksheets.Add("1");

                        // The template layout is fixed: header keys in rows 3 to 5 (their values in
                        // column B), a "*peaks" marker in row 6, column names in row 7 with one
                        // example peak in row 8, and a "*channels" block from row 9. The import
                        // (CombineBase.CreateDataFromXlsx: B3 sample, B4 volume, B5 main component)
                        // relies on these positions.
                        worksheet.Cells[3, 1].Value = "sample";
                        worksheet.Cells[4, 1].Value = "volume";
                        worksheet.Cells[5, 1].Value = "mainComponent";
                        worksheet.Cells[6, 1].Value = "*peaks";
                        worksheet.Cells[9, 1].Value = "*channels";
                        worksheet.Cells[10, 1].Value = dtFid1;
                        worksheet.Cells[11, 1].Value = 25;

                        var headers = new[]
                            {"number", "name", "group", "timeStd", "time", "area", "height", "conc", "uncert", "concStd", "uncertStd", "identification", "detector"};
                        for (int i = 0; i < headers.Length; i++)
                        {
                            if (headers[i] == "number")
                            {
                                // Only number, identification and detector get example values. The
                                // other columns in row 8 are left blank.
                                worksheet.Cells[8, i + 1].Value = 1;
                            }
                            if (headers[i] == "identification")
                            {
                                worksheet.Cells[8, i + 1].Value = "usual";
                            }
                            if (headers[i] == "detector")
                            {
                                worksheet.Cells[8, i + 1].Value = dtFid1;
                            }
                            worksheet.Cells[7, i + 1].Value = headers[i];
                        }

                        excelPackage.Save();
                        excelPackage.Dispose();
                        // The saved template is opened with the program associated with .xlsx. Any
                        // failure here or earlier is reported in a message box.
                        System.Diagnostics.Process.Start(saveDialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                };
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Shows a calendar popup near the mouse, converted to screen coordinates and shifted 160
        /// units left and 20 up. Picking a day stores it as "yyyy-MM-dd" and closes the popup.
        /// Moving the pointer out also closes it without a change.
        /// </summary>
        private void SelectDate()
        {
            var mousePos = Mouse.GetPosition(this);
            var point = PointToScreen(mousePos);

            var popup = new Popup()
            {
                HorizontalOffset = point.X - 160,
                VerticalOffset = point.Y - 20
            };

            var calendar = new Calendar();
            calendar.SelectedDatesChanged += ((sender, args) =>
            {
                var cal = (Calendar)sender;
                if (cal == null || SelectedParameter == null)
                    return;
                var selectedDate = cal.SelectedDate;
                if (!selectedDate.HasValue)
                    return;

                SelectedParameter.Value = selectedDate.Value.ToString("yyyy-MM-dd");
                popup.IsOpen = false;
            });
            popup.MouseLeave += (sender, args) => popup.IsOpen = false;
            popup.Child = calendar;
            popup.IsOpen = true;
        }

        private void EditLongText()
        {
            if (SelectedParameter == null)
                return;

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = CombineProperties.Resources.ResourceManager.GetString(SelectedParameter.Name)
            };

            var editor = new SimpleTextEditor((string)SelectedParameter.Value);
            window.Content = editor;
            editor.Result += (value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        /// <summary>
        /// Offers two value sources. The sensor choice stores double.NaN and locks the parameter,
        /// which CheckLock reports as true. The manual choice restores CombineBase's default for
        /// the parameter name and unlocks it.
        /// </summary>
        private void SelectValueSource()
        {
            if (SelectedParameter == null)
                return;
            var menu = new ContextMenu();

            var byMnemonicsItem = new MenuItem
            {
                Header = Properties.Resources.ValueSourceFromSensor
            };
            byMnemonicsItem.Click += (sender, args) =>
            {
                SelectedParameter.Value = double.NaN;
                SelectedParameter.IsLock = true;
            };

            var manualItem = new MenuItem
            {
                Header = Properties.Resources.ValueSourceManual
            };
            manualItem.Click += (sender, args) =>
            {
                SelectedParameter.Value = CombineBase.DefaultValue(SelectedParameter.Name);
                SelectedParameter.IsLock = false;
            };

            menu.Items.Add(byMnemonicsItem);
            menu.Items.Add(manualItem);
            menu.IsOpen = true;
        }

        /// <summary>
        /// Opens the chromatogram selector for the current project. The filter and selection mode
        /// depend on the parameter name, and the default is all chromatograms with multiple
        /// selection. Blank and internal-standard parameters allow only one pick.
        /// </summary>
        private void GetAdditionalChromatograms()
        {
            var parameter = SelectedParameter;
            if (parameter == null )
                return;
            var project = Utils.UnPrefix(Project);
            var filter = ChromatogramSelectorFilter.All;
            var mode = DataGridSelectionMode.Extended;

            switch (parameter.Name)
            {
                case "CommonCalibrationChromatograms":
                case "StoRaldeza56DGCalibrationChromatograms":
                case "StoRaldeza56DCCalibrationChromatograms":
                    filter = ChromatogramSelectorFilter.Calibration;
                    break;
                case "CommonChromatogramBlank":
                    filter = ChromatogramSelectorFilter.Blank;
                    mode = DataGridSelectionMode.Single;
                    break;
                case "DistillationChromatogramIstd":
                    filter = ChromatogramSelectorFilter.All;
                    mode = DataGridSelectionMode.Single;
                    break;
                case "StoRaldeza56DGControlSample":
                case "StoRaldeza56DCControlSample":
                case "Gost32918ControlSample":
                    filter = ChromatogramSelectorFilter.Control;
                    break;

                    case "DistillationStandardChromatograms":
                    filter = ChromatogramSelectorFilter.Units;
                    break;
            }

            var selectedChromatograms = GetSelectedChromatograms(project, parameter);

            var selectorControl = new AdditionalChromatogramsSelector(project, mode, filter, selectedChromatograms);
            var window = new Window
            {
                Content = selectorControl,
                Width = 800,
                Height = 600,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.TabChromatograms
            };
            // Numbers are stored comma-separated in Value and file names pipe-separated in
            // ValueEx. GetSelectedChromatograms reads these back to preselect. A null selection
            // clears both.
            selectorControl.Selected += (ids =>
            {
                var value = ids != null ? string.Join(",", ids.Select(i => i.Number)) : "";
                var valueEx = ids != null ? string.Join("|", ids.Select(i => i.File)) : "";
                parameter.Value = value;
                parameter.ValueEx = valueEx;
                window.Close();
            });
            window.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the preselected chromatogram paths under &lt;project&gt;\.chromatograms. When
        /// ValueEx holds file names, they are combined with that folder: "a.chrx|b.chrx" gives two
        /// full paths.
        /// </summary>
        private static string[] GetSelectedChromatograms(string project, Parameter parameter)
        {
            if (parameter == null)
                return null;
            var dir = Path.Combine(project, ".chromatograms");
            if (string.IsNullOrEmpty(parameter.ValueEx))
            {
                // Without ValueEx, numbers in Value are split on spaces or commas. Each is matched
                // to the first .chrx path containing "<number>.chrx", so "3,5" looks for "3.chrx"
                // and "5.chrx". Numbers with no match are dropped.
                var chrFiles = Directory.GetFiles(dir, "*.chrx");
                return ((string)parameter.Value)
                    .Replace(" ", ",")
                    .Split(',')
                    .Select(mask => chrFiles.FirstOrDefault(f => f.Contains(mask + ".chrx")))
                    .Where(file => file != null).ToArray();
            }

            return parameter.ValueEx
                .Split('|')
                .Select(i => Path.Combine(dir, i)).ToArray();
        }

        /// <summary>
        /// Stores a rounding code as a letter plus a digit. "R" means no rounding, F takes 0 to 9,
        /// and G and E take 1 to 9. Clicking 3 under the F item stores "F3".
        /// </summary>
        private void RoundMenu()
        {
            if (SelectedParameter == null)
                return;

            var menu = new ContextMenu();
            var noneItem = new MenuItem
            {
                Header = Properties.Resources.MenuRoundNone
            };
            noneItem.Click += (sender, args) => { SelectedParameter.Value = "R"; };
            menu.Items.Add(noneItem);

            var fItem = new MenuItem
            {
                Header = Properties.Resources.MenuRoundF
            };
            for (int i = 0; i <= 9; i++)
            {
                var item = new MenuItem
                {
                    Header = i
                };
                item.Click += (sender, args) =>
                {
                    var menuItem = (MenuItem) sender;
                    SelectedParameter.Value = $"F{menuItem?.Header}";
                };
                fItem.Items.Add(item);
            }
            menu.Items.Add(fItem);

            var gItem = new MenuItem
            {
                Header = Properties.Resources.MenuRoundG
            };
            for (int i = 1; i <= 9; i++)
            {
                var item = new MenuItem
                {
                    Header = i
                };
                item.Click += (sender, args) =>
                {
                    var menuItem = (MenuItem) sender;
                    SelectedParameter.Value = $"G{menuItem?.Header}";
                };
                gItem.Items.Add(item);
            }
            menu.Items.Add(gItem);

            var eItem = new MenuItem
            {
                Header = Properties.Resources.MenuRoundE
            };
            for (int i = 1; i <= 9; i++)
            {
                var item = new MenuItem
                {
                    Header = i
                };
                item.Click += (sender, args) =>
                {
                    var menuItem = (MenuItem)sender;
                    SelectedParameter.Value = $"E{menuItem?.Header}";
                };
                eItem.Items.Add(item);
            }
            menu.Items.Add(eItem);
            menu.IsOpen = true;
        }

        /// <summary>
        /// Opens a dedicated editor chosen by parameter name. Names not listed here do nothing.
        /// </summary>
        private void AdvancedEditor()
        {
            var parameter = SelectedParameter;
            if (parameter == null)
                return;
            switch (parameter.Name)
            {
                case "MainCalibrationControlRsdR2":
                    CalibrationControlSettingsEditor();
                    break;
                case "MainCalibrationControlAccuracy":
                    ConvergenceSettingsEditor("AccuracyRel");
                    break;
                case "MainCalibrationRsdByLevelsSettingsFile":
                    ConvergenceSettingsEditor("Rsd");
                    break;
                case "ConvergenceRepeatabilitySettingsFile":
                    ConvergenceSettingsEditor("Repeatability");
                    break;
                case "ConvergenceUncertaintySettingsFile":
                    ConvergenceSettingsEditor("Uncertainty");
                    break;
                case "ConvergenceAccuracySettingsFile":
                    ConvergenceSettingsEditor("Accuracy");
                    break;
                case "ConvergenceShowParams":
                case "MainResultParams":
                    CustomColumnsEditor();
                    break;
                case "ReportPfdMargins":
                    EditPdfMargins();
                    break;
                case "ReportHeaderLayout":
                case "UserSignatureLayout":
                    EditHeaderLayout();
                    break;
                case "LimsExternalApp":
                    ExternalApp();
                    break;
                case "LimsPassword":
                    SetPassword();
                    break;
            }
        }

        /// <summary>
        /// Opens the ranges editor for one of the named sub-folders. The file it saves becomes the
        /// parameter value.
        /// </summary>
        private void ConvergenceSettingsEditor(string dir)
        {
            var selectedParameter = SelectedParameter;
            if (selectedParameter == null)
                return;

            var settings = selectedParameter.Value?.ToString();
            
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.ConvergenceEditor
            };

            var editor = new Welnovel.Analytic31.Combine.SettingsEdit.UserControls.ConvergenceRangesEditor(settings, dir);

            window.Content = editor;
            editor.SavedFile += (fileResult =>
            {
                selectedParameter.Value = fileResult;

                if (dir == "Uncertainty")
                {
                    var calcs = SelectedCalculation;
                    var param = calcs?.Parameters?.FirstOrDefault(p => p.Name == "ConvergenceShowParams");

                    // For Uncertainty, when a non-default file is chosen and the show-parameters
                    // list lacks "Uncert", a column line is inserted before each "Unit":
                    // "...\nUnit" becomes "...\nUncert\tF3\t<label>\nUnit". If the list has no
                    // "Unit", nothing is added.
                    if ( param != null &&  !((string) param.Value).Contains("Uncert") && fileResult != CombineProperties.Resources.ConvergenceSettingsDefault)
                    {
                       var newValue = ((string)param.Value).Replace("Unit", "Uncert\tF3\t" + CombineProperties.Resources.PeakParamUncert + "\nUnit");
                        param.Value = newValue;
                    }
                }

                window.Close();
            });
            window.ShowDialog();
        }

        private void CalibrationControlSettingsEditor()
        {
            var selectedParameter = SelectedParameter;
            if (selectedParameter == null)
                return;

            var settings = (string)selectedParameter.Value;

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.CalibrationControlType
            };

            var editor = new Welnovel.Analytic31.Combine.SettingsEdit.UserControls.CalibrationControlSettings(settings);

            window.Content = editor;
            editor.Apply += (value =>
            {
                selectedParameter.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        /// <summary>
        /// Opens the column editor with the available custom columns and the current value. If
        /// CombineHelper returns no columns, nothing opens.
        /// </summary>
        private void CustomColumnsEditor()
        {
            var param = SelectedParameter;
            if (param == null )
                return;
            var columns = CombineHelper.GetCustomTableColumns();
            if (columns == null)
                return;
            
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.ColumnsEditor
            };

            var editor = new ColumnsEditor(columns, (string)param.Value);
            window.Content = editor;
            editor.Setted += (value =>
            {
                param.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        private void EditPdfMargins()
        {
            if (SelectedParameter == null)
                return;

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = CombineProperties.Resources.ResourceManager.GetString(SelectedParameter.Name)
            };

            var editor = new PdfMarginsEditor((string)SelectedParameter.Value);
            window.Content = editor;
            editor.Result += (value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        /// <summary>
        /// Opens the layout editor with a sample title. ReportHeader shows "[title]" followed by
        /// its own header text, and other calculations show an analyst signature line.
        /// </summary>
        private void EditHeaderLayout()
        {
            if (SelectedCalculation == null || SelectedParameter == null)
                return;

            var title = SelectedCalculation.Id == "ReportHeader"
                ? "[title]"+ CombineBase.GetValue<string>(Settings.Calculations, "ReportHeader", "ReportHeader", "") 
                :  CombineProperties.Resources.CommonAnalyst + ": _______________ / [analyst] /";

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = CombineProperties.Resources.ResourceManager.GetString(SelectedParameter.Name),
            };

            var layout = (string) SelectedParameter.Value;
            var editor = new LogoLayoutEditor(title, layout, true);
            window.Content = editor;
            editor.Result += (value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        private void ExternalApp()
        {
            var selectedParameter = SelectedParameter;
            if (selectedParameter == null)
                return;

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Properties.Resources.ExternalApp
            };

            var editor = new ExtermalApp((string)selectedParameter.Value);
            window.Content = editor;
            editor.Result += (value =>
            {
                selectedParameter.Value = value;
                window.Close();
            });
            window.ShowDialog();
        }

        /// <summary>
        /// Stores the typed password in Settings.PasswordLims and shows one asterisk per character
        /// in the parameter, so "abc" is shown as "***". Closing without Apply changes neither.
        /// </summary>
        private void SetPassword()
        {
            if (SelectedParameter == null)
                return;

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = CombineProperties.Resources.LimsPassword
            };


            var panel = new WrapPanel
            {
                Margin = new Thickness(5)
            };
            var passwordBox = new PasswordBox
            {
                Width = 300
            };
            var savePasswordButton = new Button
            {
                Content = Properties.Resources.Apply,
                Margin = new Thickness(4,0,0,0)
            };
            savePasswordButton.Click += (sender, args) =>
            {
                var realPassword = passwordBox.Password;
                var fakePass = string.Join("", realPassword.Select(p => "*"));
                Settings.PasswordLims = realPassword;
                SelectedParameter.Value = fakePass;
                window.Close();
            };

            panel.Children.Add(passwordBox);
            panel.Children.Add(savePasswordButton);
            window.Content = panel;
            window.ShowDialog();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. The setters above pass their own property
        /// names, and bindings refresh on that name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
