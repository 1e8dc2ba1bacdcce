/*
 * A WPF control for editing report settings, built as an ordered list of settings sections, each
 * holding parameters, next to a hosted WinForms web browser. The section and parameter context
 * menus all open one main menu, which is rebuilt on every opening. It saves, loads or resets the
 * whole section list, adds or deletes sections, and renames parameters. A per-parameter action
 * button picks an editor from the parameter's ActionId: a choice menu, a folder, file, date or
 * text dialog, or a rounding menu. Every handler reads SelectedSettingsSection and
 * SelectedParameter when it runs, not when its menu was built. Load, reset and adding a
 * peaks-result section raise SectionsChanged with the current list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.ReportHelper.UserControls;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Report2.Sections;
using Welnovel.Chromatogram.SmartReport.Process.UI.Helpers;
using DragDropHelper = Welnovel.Chromatogram.SmartReport.Process.UI.Helpers.DragDropHelper;
using Path = System.IO.Path;
using Report2Resources = Welnovel.Chromatogram.Report2.Properties.Resources;

namespace Welnovel.Chromatogram.Report2.Process.UI
{
    public partial class ReportUC : INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// Report settings object; the reset action writes the serialized sections into it and the
        /// password editor stores the real password on it.
        /// </summary>
        private ReportSettings _settings;
        /// <summary>
        /// Ordered section list shown by the control; drag-and-drop rules keep its first entry in
        /// place.
        /// </summary>
        private ObservableCollection<SettingsSection> _sections;
        private SettingsSection _selectedSettingsSection;
        private Parameter _selectedParameter;
        private System.Windows.Forms.WebBrowser _browser;
        private string _settingsResetMessage;
        private readonly Welnovel.Chromatogram.Model.PluginData _data;
        #endregion

        #region Properties
        public ReportSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }
        public ObservableCollection<SettingsSection> Sections
        {
            get
            {
                return _sections;
            }
            set
            {
                _sections = value;
                OnPropertyChanged("Sections");
            }
        }
        public SettingsSection SelectedSettingsSection
        {
            get
            {
                return _selectedSettingsSection;
            }
            set
            {
                _selectedSettingsSection = value;
                OnPropertyChanged("SelectedSettingsSection");
            }
        }
        public Parameter SelectedParameter
        {
            get
            {
                return _selectedParameter;
            }
            set
            {
                _selectedParameter = value;
                OnPropertyChanged("SelectedParameter");
            }
        }
        /// <summary>
        /// Assigning a browser also makes it the child of GraphHost, so the setter needs the XAML
        /// elements to exist already.
        /// </summary>
        public System.Windows.Forms.WebBrowser Browser
        {
            get
            {
                return _browser;
            }
            set
            {
                _browser = value;
                GraphHost.Child = _browser;
                OnPropertyChanged("Browser");
            }
        }
        public string SettingsResetMessage
        {
            get
            {
                return _settingsResetMessage;
            }
            set
            {
                _settingsResetMessage = value;
                OnPropertyChanged("SettingsResetMessage");
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised with the new or changed section list after load, reset and adding a peaks-result
        /// section.
        /// </summary>
        public event Action<ObservableCollection<SettingsSection>> SectionsChanged;
        public event Action<Welnovel.Chromatogram.Model.PluginData> DataChanged;
        #endregion

        /// <summary>
        /// InitializeComponent runs first because the Browser setter writes to GraphHost; the first
        /// section, if any, starts out selected.
        /// </summary>
        public ReportUC(Welnovel.Chromatogram.Model.PluginData data, ReportSettings settings, ObservableCollection<SettingsSection> sections, System.Windows.Forms.WebBrowser browser, string settingsResetMessage)
        {
            InitializeComponent();
            Settings = settings;
            Sections = sections;
            Browser = browser;
            SettingsResetMessage = settingsResetMessage;
            SelectedSettingsSection = Sections?.FirstOrDefault();
            _data = data;
        }

        /// <summary>
        /// The menu button, the section list's context request and a right click on the parameters
        /// all open the same main menu.
        /// </summary>
        private void MainMenuClick(object sender, RoutedEventArgs e)
        {
            OpenMainMenu();
        }

        private void SectionsContexMenuOpen(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenMainMenu();
        }

        private void ParametersMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenMainMenu();
        }

        /// <summary>
        /// Builds a new context menu on every call, so item enabling, the peaks-result count and
        /// section names reflect the selection at the moment the menu opens.
        /// </summary>
        private void OpenMainMenu()
        {
            var cm = new ContextMenu();

            //Save
            var menuItem = new MenuItem
            {
                Header = Properties.Resources.MenuSaveSettings,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("SaveIcon") as Brush, Width = 16, Height = 16 }
            };
            // Writes the current Sections to the chosen XML file; dlg.FileName is already a full
            // path, so Path.Combine returns it unchanged.
            menuItem.Click += (o, args) =>
            {
                var initDir = Report.ReportSettingsDir;
                var dlg = new System.Windows.Forms.SaveFileDialog
                {
                    InitialDirectory = initDir,
                    Filter = "XML files|*.xml"
                };
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ReportSettings.SaveReportSettingsToFile(Path.Combine(initDir, dlg.FileName), Sections);
                }
            };
            cm.Items.Add(menuItem);

            //Load
            menuItem = new MenuItem
            {
                Header = Properties.Resources.MenuLoadSettings,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("OpenIcon") as Brush, Width = 16, Height = 16 }
            };
            // Loads a section list from XML and restores its enum values before it replaces
            // Sections. Any failure is shown in an error message box and leaves the current
            // sections as they were.
            menuItem.Click += (o, args) =>
            {
                var initDir = Report.ReportSettingsDir;
                var dlg = new System.Windows.Forms.OpenFileDialog
                {
                    InitialDirectory = initDir,
                    Filter = "XML files|*.xml"
                };
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        var sections = Serializer.DeserializeFromXml<ObservableCollection<SettingsSection>>(Path.Combine(initDir, dlg.FileName));
                        ReportSettings.RestoreEnums(sections);
                        Sections = sections;
                        SelectedSettingsSection = sections.FirstOrDefault();
                        SectionsChanged?.Invoke(Sections);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            };
            cm.Items.Add(menuItem);

            //Reset
            menuItem = new MenuItem
            {
                Header = Properties.Resources.MenuReset
            };
            // Replaces the sections with the defaults from ReportSettings.InitSections and stores
            // them in Settings.SectionsString as a Base64 serialization. It then selects the first
            // section and notifies listeners.
            menuItem.Click += (o, args) =>
            {
                Sections = ReportSettings.InitSections();
                Settings.SectionsString = Serializer.SerializeToBase64String(Sections);
                SelectedSettingsSection = Sections.FirstOrDefault();
                SectionsChanged?.Invoke(Sections);
            };
            cm.Items.Add(menuItem);

            cm.Items.Add(new Separator());

            //Add Sections
            var subMenu = new MenuItem
            {
                Header = Properties.Resources.MenuAdd,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("16PlusIcon") as Brush, Width = 16, Height = 16 }
            };
            // Counted once, when the menu opens. The new section's name uses it: with two
            // PeaksResult sections already present, the new one is named with "(2)" after the
            // localized PeaksResult text.
            var peaksResultCount = Sections.Count(s => s.Id == "PeaksResult");
            var menuItemPeaksResult = new MenuItem
            {
                Header = Properties.Resources.MenuAddComponents,
                Icon = new Rectangle { Fill = TryFindResource("IconMenu") as Brush, Width = 16, Height = 16 }
            };
            menuItemPeaksResult.Click += (sender, args) =>
            {
                var section = PeaksResult.Default();
                section.Name = $"{Report2Resources.PeaksResult} ({peaksResultCount})";
                if (SelectedSettingsSection == null) Sections.Add(section);
                else
                {
                    var index = Sections.IndexOf(SelectedSettingsSection);
                    // Inserted before the selected section, which pushes the selected section one
                    // place down; when the first section is selected or the selection is not in
                    // the list, it goes before the last section so the first section stays first.
                    if (index <= 0) index = Math.Max(Sections.Count - 1, 0);
                    Sections.Insert(index, section);
                }

                SectionsChanged?.Invoke(Sections);
            };
            subMenu.Items.Add(menuItemPeaksResult);
            subMenu.Items.Add(new Separator());
            // One item per special section id. The header comes from the resource named by the id
            // with "Special" removed, and the icon brush from the resource named by the id plus
            // "Icon".
            foreach (var id in ReportSettings.SpecialSectionIds())
            {
                var header = Report2Resources.ResourceManager.GetString(id.Replace("Special", ""));
                var iconResName = Report2Resources.ResourceManager.GetString(id + "Icon");
                var mi = new MenuItem()
                {
                    Header = header,
                    Tag = id,
                    Icon = new Rectangle { Fill = GuiUtils.ConvertToBrush(iconResName), Width = 16, Height = 16 }
                };
                // The id is read back from the clicked item's Tag. An unknown id yields no section
                // and nothing changes; otherwise the same placement as for peaks-result sections
                // is used, without raising SectionsChanged.
                mi.Click += (sender, args) =>
                {
                    var section = ReportSettings.GetSection(((MenuItem)sender)?.Tag?.ToString() ?? "");
                    if (section == null) return;
                    if (SelectedSettingsSection == null)
                    {
                        Sections.Add(section);
                        return;
                    }
                    var index = Sections.IndexOf(SelectedSettingsSection);
                    if (index <= 0) index = Sections.Count - 1;
                    Sections.Insert(index, section);
                };
                subMenu.Items.Add(mi);
            }
            cm.Items.Add(subMenu);

            //Delete Section
            var mustLeaveOne = SelectedSettingsSection != null && (SelectedSettingsSection.Id == "PeaksResult" && peaksResultCount > 1 || SelectedSettingsSection.Id.Contains("Special"));
            menuItem = new MenuItem
            {
                Header = Properties.Resources.MenuDelete,
                IsEnabled = mustLeaveOne,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("16MinusIcon") as Brush, Width = 16, Height = 16 }
            };
            // After removal, the selection moves to the first remaining section, or null when the
            // list is empty.
            menuItem.Click += (sender, args) =>
            {
                if (SelectedSettingsSection != null)
                {
                    Sections.Remove(SelectedSettingsSection);
                    SelectedSettingsSection = Sections.FirstOrDefault();
                }
            };
            cm.Items.Add(menuItem);

            cm.Items.Add(new Separator());

            //Rename Parameter
            var enableRenameParameter = SelectedSettingsSection != null && SelectedParameter != null;
            menuItem = new MenuItem
            {
                Header = Properties.Resources.MenuRenameParameter,
                IsEnabled = enableRenameParameter,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("PencilIcon") as Brush, Width = 16, Height = 16 }
            };
            // Opens a modal editor seeded with the localized parameter name when a resource
            // exists, else the raw name. The edited text replaces the parameter's Name and closes
            // the window.
            menuItem.Click += (o, args) =>
            {
                var window = new Window
                {
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.ToolWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Title = Properties.Resources.MenuRenameParameter,
                };
                var sampleTextEditor = new SimpleTextEditor(Report2Resources.ResourceManager.GetString(SelectedParameter.Name) ?? SelectedParameter.Name);
                window.Content = sampleTextEditor;
                sampleTextEditor.Result += name =>
                {
                    SelectedParameter.Name = name;
                    window.Close();
                };
                window.ShowDialog();
            };
            // Unlike the other items, the separator is added before the rename item, so rename
            // ends the menu.
            cm.Items.Add(new Separator());
            cm.Items.Add(menuItem);

            cm.IsOpen = true;
        }

        /// <summary>
        /// True only for a non-null Parameter whose IsLock is set.
        /// </summary>
        public bool CheckLock(object sender, object item)
        {
            var p = (Parameter)item;
            return p != null && p.IsLock;
        }
        /// <summary>
        /// Writes every edit of the name box straight into the selected section. An empty box does
        /// not give an empty name: the name is derived through ReportHelper.GetResValue from the
        /// section's previous name.
        /// </summary>
        private void SectionNameTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (textBox == null || SelectedSettingsSection == null) return;

            var value = textBox.Text;
            if (string.IsNullOrEmpty(value))
            {
                value = ReportHelper.GetResValue(SelectedSettingsSection.Name);
            }
            SelectedSettingsSection.Name = value;
        }
        /// <summary>
        /// Every section can be dragged except the one with Id "ReportEngine"; leaving CanDo unset
        /// refuses the drag.
        /// </summary>
        private void AllowDragSection(object sender, DragDropListEventArgs e)
        {
            var s = (SettingsSection)e.DragItem;
            if (s == null || s.Id == "ReportEngine") return;
            e.CanDo = true;
        }
        /// <summary>
        /// Drops at position 0 are refused and marked handled, so no section can be placed before
        /// the first one.
        /// </summary>
        private void AllowDropSection(object sender, DragDropListEventArgs e)
        {
            if (e.InsertPosition < 1)
            {
                e.CanDo = false;
                e.Handled = true;
                return;
            }
            e.CanDo = e.DragItem is SettingsSection;
        }
        /// <summary>
        /// Only parameters flagged IsMovable can be dragged.
        /// </summary>
        private void AllowDragParameter(object sender, DragDropListEventArgs e)
        {
            var p = (Parameter)e.DragItem;
            if (p == null || !p.IsMovable) return;
            e.CanDo = true;
        }
        /// <summary>
        /// Refuses drops before index N, where N is the number of non-movable parameters in the
        /// selected section. With two fixed parameters, positions 0 and 1 are refused and position
        /// 2 or later is accepted.
        /// </summary>
        private void AllowDropParameter(object sender, DragDropListEventArgs e)
        {
            if (SelectedSettingsSection == null) return;
            if (e.InsertPosition < SelectedSettingsSection.Parameters.Count(p => !p.IsMovable))
            {
                e.CanDo = false;
                e.Handled = true;
                return;
            }
            e.CanDo = e.DragItem is Parameter;
        }
        /// <summary>
        /// Picks the editor from the selected parameter's Action; action ids not listed here do
        /// nothing.
        /// </summary>
        private void ParameterActionButtonClick(object sender, RoutedEventArgs e)
        {
            var b = (Button)sender;
            var p = SelectedParameter;
            if (b == null || p == null) return;
            switch (p.Action)
            {
                case ActionId.SelectItem:
                    SelectMenu();
                    break;
                case ActionId.SelectSeveralItems:
                    // Space-separated multi-select; the menu is kept on the button and opened at
                    // once, unless there are no values.
                    b.ContextMenu = GetMultiSelectMenu(' ');
                    if (b.ContextMenu != null) b.ContextMenu.IsOpen = true;
                    break;
                case ActionId.SelectMultiLn:
                    // Newline-separated multi-select, which also gets a "show all" item.
                    b.ContextMenu = GetMultiSelectMenu('\n');
                    if (b.ContextMenu != null) b.ContextMenu.IsOpen = true;
                    break;
                case ActionId.SelectDir:
                    SelectDir();
                    break;
                case ActionId.SelectAndEditFile:
                    SelectAndEditFile();
                    break;
                case ActionId.SelectDate:
                    SelectDate();
                    break;
                case ActionId.TextAsync:
                    EditLongText();
                    break;
                case ActionId.RoundAndTotals:
                    RoundAndTotalsMenu();
                    break;
                case ActionId.AdvancedEditor:
                    AdvancedEditor();
                    break;
            }
        }
        /// <summary>
        /// Each entry of Values has the form header|resourceKey. The header becomes the choice, and
        /// the optional key is looked up and shown as the item's right-hand gesture text. Clicking
        /// stores only the header as the value.
        /// </summary>
        private void SelectMenu()
        {
            if (SelectedParameter == null || SelectedParameter.Values == null) return;
            var ctxMenu = new ContextMenu();
            foreach (var value in SelectedParameter.Values)
            {
                var v = value.Split('|');
                var header = v[0];
                var inputGestureText = v.Length > 1 ? Report2Resources.ResourceManager.GetString(v[1]) : "";
                var mi = new MenuItem
                {
                    Header = header,
                    InputGestureText = inputGestureText
                };
                mi.Click += (sender, args) =>
                {
                    var m = (MenuItem)sender;
                    SelectedParameter.Value = (string)m.Header;
                };
                ctxMenu.Items.Add(mi);
            }
            ctxMenu.IsOpen = true;
        }
        /// <summary>
        /// Builds a checkable menu over Values. An item starts checked when its header text appears
        /// anywhere in the current value string. Returns null when there are no values.
        /// </summary>
        private ContextMenu GetMultiSelectMenu(char sep)
        {
            var ctxMenu = new ContextMenu();
            if (SelectedParameter?.Values == null) return null;
            if (sep == '\n')
            {
                var miAll = new MenuItem
                {
                    Header = Report2Resources.CommonReportShowAll
                };
                // Shown only for the newline form; it replaces the whole value with the "show all"
                // text.
                miAll.Click += (sender, args) =>
                {
                    SelectedParameter.Value = Report2Resources.CommonReportShowAll;
                };
                ctxMenu.Items.Add(miAll);
                ctxMenu.Items.Add(new Separator());
            }
            foreach (var value in SelectedParameter.Values)
            {
                var v = value.Split('|');
                var header = v[0];
                var inputGestureText = v.Length > 1 ? Report2Resources.ResourceManager.GetString(v[1]) : "";
                var isChecked = ((string)SelectedParameter.Value).Contains(header);
                var mi = new MenuItem
                {
                    Header = header,
                    InputGestureText = inputGestureText,
                    IsCheckable = true,
                    IsChecked = isChecked
                };
                // WPF toggles IsChecked before Click, so the state read here is the new one.
                // Example with a space separator: value "" splits to [""]; checking RT gives ["",
                // "RT"], which joins to " RT" and trims to "RT". Example with newlines: "ShowAll"
                // plus Area joins to "ShowAll\nArea"; removing the show-all text and trimming
                // gives "Area".
                mi.Click += (sender, args) =>
                {
                    var m = (MenuItem)sender;
                    var displayOptions = ((string)SelectedParameter.Value).Split(sep).ToList();
                    var valueToSave = (string)m.Header;
                    if (m.IsChecked)
                    {
                        displayOptions.Add(valueToSave);
                    }
                    else
                    {
                        displayOptions.Remove(valueToSave);
                    }
                    SelectedParameter.Value = string.Join(sep.ToString(), displayOptions).Replace(Report2Resources.CommonReportShowAll, "").Trim(sep);
                };
                ctxMenu.Items.Add(mi);
            }
            return ctxMenu;
        }
        /// <summary>
        /// Runs only when the current value is a string. Cancelling the folder dialog, or choosing
        /// no path, leaves the value untouched.
        /// </summary>
        private void SelectDir()
        {
            if (SelectedParameter == null || SelectedParameter.Value.GetType().Name != "String") return;
            var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.MyComputer
            };
            var result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath)) return;
            SelectedParameter.Value = dialog.SelectedPath;
        }
        /// <summary>
        /// Shows a menu to pick a file, edit it in place and, for the report template, write the
        /// built-in template to disk.
        /// </summary>
        private void SelectAndEditFile()
        {
            if (SelectedParameter == null) return;
            var cm = new ContextMenu();

            // Edit starts enabled for any non-empty value. When the value names an existing
            // directory, editing is turned off and the folder becomes the dialog's start. For an
            // existing file, the file's folder is used. Otherwise the dialog starts at C:\.
            var toEdit = !string.IsNullOrEmpty((string)SelectedParameter.Value);
            var initDir = @"C:\";
            var v = (string)SelectedParameter.Value;
            if (!string.IsNullOrEmpty(v))
            {
                if (File.Exists(v) || Directory.Exists(v))
                {
                    var isDir = (File.GetAttributes(v) & FileAttributes.Directory) == FileAttributes.Directory;
                    toEdit = !isDir;
                    initDir = isDir ? v : Path.GetDirectoryName(v);
                }
            }

            if (SelectedParameter.Name == "ReportEngineTemplate")
            {
                var subMenuSampleHtml = new MenuItem
                {
                    Header = Properties.Resources.MenuSaveFromResource,
                    Icon = new Rectangle { Fill = Application.Current.TryFindResource("SaveIcon") as Brush, Width = 16, Height = 16 }
                };
                // Saves the built-in report template, then points the parameter at
                // ReportTemplate.html in the templates folder.
                subMenuSampleHtml.Click += (sender, args) =>
                {
                    ReportEngine.SaveReportTemplate(true);
                    SelectedParameter.Value = Path.Combine(Analytic3DataPath.Templates, "ReportTemplate.html");
                };
                cm.Items.Add(subMenuSampleHtml);
            }
            // Select file
            var subMenuSelectFile = new MenuItem
            {
                Header = Properties.Resources.ActionSelectFile,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("OpenIcon") as Brush, Width = 16, Height = 16 }
            };
            // The filter is chosen by parameter name; a cancelled dialog keeps the old value.
            subMenuSelectFile.Click += (sender, args) =>
            {
                var filter = GetFileFilter(SelectedParameter.Name);
                var dlg = new System.Windows.Forms.OpenFileDialog
                {
                    InitialDirectory = initDir,
                    Filter = filter
                };
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                SelectedParameter.Value = dlg.FileName;
            };
            cm.Items.Add(subMenuSelectFile);
            
            //  Edit
            var menuItemEdit = new MenuItem
            {
                Header = Properties.Resources.CommonEdit,
                IsEnabled = toEdit,
                Icon = new Rectangle { Fill = Application.Current.TryFindResource("PencilIcon") as Brush, Width = 16, Height = 16 }
            };
            // The file is checked again on click, since the value may have changed. HTML files
            // open in Notepad from the system directory; any other file is started with its
            // associated program.
            menuItemEdit.Click += (sender, args) =>
            {
                var filePath = (string)SelectedParameter.Value;
                if (!File.Exists(filePath)) return;
                if (Path.GetExtension(filePath) == ".html")
                {
                    System.Diagnostics.Process.Start(Path.Combine(Environment.SystemDirectory, "notepad.exe"), filePath);
                }
                else
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            };
            cm.Items.Add(menuItemEdit);
            cm.IsOpen = true;
        }
        /// <summary>
        /// Only ReportEngineTemplate is limited to HTML files; every other key gets an all-files
        /// filter.
        /// </summary>
        private string GetFileFilter(string key)
        {
            switch (key)
            {
                case "ReportEngineTemplate":
                    return "HTML files|*.html";
            }
            return "All files|*.*";
        }
        /// <summary>
        /// Places a calendar popup at the mouse position in screen coordinates, shifted 160 left
        /// and 20 up. Picking a date stores it as yyyy-MM-dd, for example 2-Mar-2024 becomes
        /// "2024-03-02". The popup closes on a pick or when the mouse leaves it.
        /// </summary>
        private void SelectDate()
        {
            var p = System.Windows.Input.Mouse.GetPosition(this);
            var d = PointToScreen(p);
            var pop = new Popup
            {
                HorizontalOffset = d.X - 160,
                VerticalOffset = d.Y - 20
            };
            var c = new Calendar();
            c.SelectedDatesChanged += (sender, args) =>
            {
                var calendar = (Calendar)sender;
                if (calendar == null || SelectedParameter == null) return;
                var v = calendar.SelectedDate;
                if (!v.HasValue) return;

                SelectedParameter.Value = v.Value.ToString("yyyy-MM-dd");
                pop.IsOpen = false;
            };
            pop.MouseLeave += (sender, args) =>
            {
                pop.IsOpen = false;
            };
            pop.Child = c;
            pop.IsOpen = true;
        }
        /// <summary>
        /// Opens a modal text editor on the current string value. The result replaces the value and
        /// closes the window; closing it otherwise keeps the old value.
        /// </summary>
        private void EditLongText()
        {
            if (SelectedParameter == null) return;
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = ReportHelper.GetResValue(SelectedParameter.Name),
            };
            var sampleTextEditor = new SimpleTextEditor((string)SelectedParameter.Value);
            window.Content = sampleTextEditor;
            sampleTextEditor.Result += value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            };
            window.ShowDialog();
        }
        /// <summary>
        /// Picks the editor by parameter name; other names do nothing.
        /// </summary>
        private void AdvancedEditor()
        {
            if (SelectedParameter == null) return;
            switch (SelectedParameter.Name)
            {
                case "ReportEnginePfdMargins":
                    EditPdfMargins();
                    break;
                case "ReportHeaderLayout":
                case "UserSignatureLayout":
                    EditHeaderLayout();
                    break;
                case "LimsPassword":
                    SetPassword();
                    break;
            }
        }
        /// <summary>
        /// Same modal pattern as EditLongText, but with the PDF margins editor working on the value
        /// string.
        /// </summary>
        private void EditPdfMargins()
        {
            if (SelectedParameter == null) return;
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = ReportHelper.GetResValue(SelectedParameter.Name),
            };
            var sampleTextEditor = new PdfMarginsEditor((string)SelectedParameter.Value);
            window.Content = sampleTextEditor;
            sampleTextEditor.Result += value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            };
            window.ShowDialog();
        }
        /// <summary>
        /// Gives the layout editor a sample text to preview. For the ReportHeader section, that is
        /// the "[title]" tag followed by the section's ReportHeader value. Otherwise it is an
        /// analyst signature line with an "[analyst]" tag.
        /// </summary>
        private void EditHeaderLayout()
        {
            if (SelectedSettingsSection == null || SelectedParameter == null) return;
            var logoPath = SelectedSettingsSection.Id == "ReportHeader" ? "[title]" + ReportHelper.GetValue<string>(SelectedSettingsSection, "ReportHeader", "") : $"{Report2Resources.SampleInfoAnalyst}: _______________ / [analyst] /";
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Report2Resources.ResourceManager.GetString(SelectedParameter.Name),
            };
            var layout = (string)SelectedParameter.Value;
            var d = new LogoLayoutEditor(logoPath, layout, false);
            window.Content = d;

            d.Result += value =>
            {
                SelectedParameter.Value = value;
                window.Close();
            };
            window.ShowDialog();
        }
        /// <summary>
        /// Asks for a password in a small modal window. Apply stores the typed text in
        /// Settings.LimsPassword. The parameter value gets one asterisk per character instead, so a
        /// five-letter password displays as "*****".
        /// </summary>
        private void SetPassword()
        {
            if (SelectedParameter == null) return;
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = ReportHelper.GetResValue(SelectedParameter.Name),
            };
            var wp = new WrapPanel { Margin = new Thickness(5) };
            var passwordBox = new PasswordBox { Width = 300 };
            var passwordLabel = new Button { Content = Properties.Resources.Apply, Margin = new Thickness(4, 0, 0, 0) };
            passwordLabel.Click += (sender, args) =>
            {
                var v = passwordBox.Password;
                var secret = string.Join("", v.Select(p => "*"));
                Settings.LimsPassword = v;
                SelectedParameter.Value = secret;
                window.Close();
            };
            wp.Children.Add(passwordBox);
            wp.Children.Add(passwordLabel);
            window.Content = wp;
            window.ShowDialog();
        }
        /// <summary>
        /// Builds the rounding and totals menu for the selected parameter.
        /// </summary>
        private void RoundAndTotalsMenu()
        {
            if (SelectedParameter == null) return;
            var ctxMenu = new ContextMenu();
            // A negative DisplayTotals hides the totals option. Otherwise clicking it switches
            // between 0 and 1, and a value above 0 shows it checked.
            if (SelectedParameter.DisplayTotals >= 0)
            {
                var miTotals = new MenuItem
                {
                    Header = Properties.Resources.MenuDisplayTotals,
                    IsCheckable = true,
                    IsChecked = SelectedParameter.DisplayTotals > 0
                };
                miTotals.Click += (sender, args) =>
                {
                    SelectedParameter.DisplayTotals = (sbyte)(SelectedParameter.DisplayTotals > 0 ? 0 : 1);
                };
                ctxMenu.Items.Add(miTotals);
                ctxMenu.Items.Add(new Separator());
            }
            var miNone = new MenuItem
            {
                Header = Properties.Resources.MenuRoundNone
            };
            miNone.Click += (sender, args) =>
            {
                // "R" is the value for no rounding.
                SelectedParameter.Value = "R";
            };
            ctxMenu.Items.Add(miNone);
            var miF = new MenuItem
            {
                Header = Properties.Resources.MenuRoundF
            };
            // The F submenu offers 0 to 9 digits, while G and E below offer 1 to 9. The clicked
            // number is appended to the letter, so picking 3 under F stores "F3".
            for (var i = 0; i <= 9; i++)
            {
                var mi = new MenuItem { Header = i };
                mi.Click += (sender, args) =>
                {
                    var m = (MenuItem)sender;
                    SelectedParameter.Value = $"F{m?.Header}";
                };
                miF.Items.Add(mi);
            }
            ctxMenu.Items.Add(miF);
            var miG = new MenuItem
            {
                Header = Properties.Resources.MenuRoundG
            };
            for (var i = 1; i <= 9; i++)
            {
                var mi = new MenuItem { Header = i };
                mi.Click += (sender, args) =>
                {
                    var m = (MenuItem)sender;
                    SelectedParameter.Value = $"G{m?.Header}";
                };
                miG.Items.Add(mi);
            }
            ctxMenu.Items.Add(miG);
            var miE = new MenuItem
            {
                Header = Properties.Resources.MenuRoundE
            };
            for (var i = 1; i <= 9; i++)
            {
                var mi = new MenuItem { Header = i };
                mi.Click += (sender, args) =>
                {
                    var m = (MenuItem)sender;
                    SelectedParameter.Value = $"E{m?.Header}";
                };
                miE.Items.Add(mi);
            }
            ctxMenu.Items.Add(miE);
            ctxMenu.IsOpen = true;
        }
        /// <summary>
        /// Raises PropertyChanged so bindings to the properties above refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
