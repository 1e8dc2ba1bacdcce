/*
 * Fills the top menu with command buttons once a view arrives as DataContext, and wires the
 * main-view-type menu. The first DataContext that is an IAnalytic31View unhooks the change handler
 * and calls Register, which, guarded by _isRegistered, creates one button per process plugin and
 * per external program, each bound to a command read from the view by name. Both button menus are
 * then registered with RegisterForce(false). Separately, MainViewTypeMenuLoaded turns view-type
 * menu items into check items bound to the view's MainViewType through BoolEnumConverter.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Brushes = System.Windows.Media.Brushes;
using Control = System.Windows.Controls.Control;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
using Common = Welnovel.Analytic31.CommonClasses.Common;

namespace Welnovel.Analytic31.UserControls.Controls.UpMenuControls
{
    /// <summary>
    /// Interaction logic for UpMenu.xaml
    /// </summary>
    public partial class UpMenu
    {
        /// <summary>
        /// Set by Register so buttons are created at most once per control.
        /// </summary>
        private bool _isRegistered;
        public UpMenu()
        {
            InitializeComponent();
            DataContextChanged += UpMenu_DataContextChanged;
        }

        private void UpMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Only detaches itself; the handler does nothing else.
            Loaded -= UpMenu_Loaded;
        }

        private void UpMenu_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is IAnalytic31View)) return;
            // Unhooked once a matching view arrives, so later DataContext changes do not re-run
            // registration.
            DataContextChanged -= UpMenu_DataContextChanged;
            Register();
        }

        private void Register()
        {

            if (_isRegistered)
                return;
            var view = DataContext as IAnalytic31View;
            if (view == null)
                return;
            _isRegistered = true;
            CreateButtons(view);
        }

        private void CreateButtons(IAnalytic31View view)
        {
            // Commands are looked up by property name on the view; a value that is not an ICommand
            // leaves cmd null, so the buttons get no command.
            var cmd = Common.GetValue(view, "RunProcess") as ICommand;
            foreach (var process in ProcessesUtils.GetSingleProcess())
            {
                // Processes whose id already has a button are skipped, so duplicate ids give a
                // single button.
                var old = Find(process.Id);
                if (old != null)
                    continue;
                CreateButton(process, cmd);
            }
            cmd = Common.GetValue(view, "RunExternalProgram") as ICommand;
            // The two built-in programs are added without a file check, unlike the support
            // projects below, which need their file to exist.
            CreateExternalButton(new SupportProject(Properties.Resources.UpMenu_CreateButtons_Конвертер_хроматограмм,
                Path.Combine(Paths.ExePath, "Converter 2.0.exe"),
                GuiUtils.GetBrush("ConverterIcon", true)), cmd);
            CreateExternalButton(new SupportProject(Properties.Resources.UpMenu_CreateButtons_Справочник,
                Path.Combine(Paths.ExePath,
                    "Welnovel.Reference.Dialog.exe"), GuiUtils.GetBrush("DicIcon", true)), cmd);

            foreach (var project in StorageUI.SupportProjects.Projects)
            {
                if (System.IO.File.Exists(project.FileName))
                    CreateExternalButton(project, cmd);
            }
            btnMenu.RegisterForce(false);
            btnMenu2.RegisterForce(false);
        }

        /// <summary>
        /// преобразует иконку процесса и создает кнопку
        /// </summary>
        private void CreateButton(IProcessPlugin process, ICommand command)
        {
            var btn = new Button();
            MenuAttr.SetId(btn, process.Id);
            MenuAttr.SetBrush(btn, GuiUtils.ConvertToBrush(process.Icon));
            // The processes caption and the plugin group are joined by a backslash into a
            // two-level group path.
            MenuAttr.SetGroup(btn, Properties.Resources.UpMenu_CreateButton_Процессы + "\\" + process.Group);
            btn.Command = command;
            // Process buttons pass the process Id as command parameter.
            btn.CommandParameter = process.Id;
            btn.Visibility = Visibility.Collapsed;
            btn.ToolTip = process.Name;
            btnMenu.Items.Add(btn);
        }


        private void CreateExternalButton(SupportProject project, ICommand command)
        {
            var btn = new Button();
            MenuAttr.SetId(btn, project.FileName);
            MenuAttr.SetBrush(btn, project.Icon);
            MenuAttr.SetGroup(btn, Properties.Resources.UpMenu_CreateExternalButton_Программы);
            btn.Command = command;
            // External buttons pass the whole SupportProject, with its file name as id.
            btn.CommandParameter = project;
            btn.Visibility = Visibility.Collapsed;
            btn.ToolTip = project.Name;
            btnMenu.Items.Add(btn);
        }

        /// <summary>
        /// Linear scan of btnMenu items, comparing ids only on Button items; returns the first
        /// match or null.
        /// </summary>
        public Button Find(string id)
        {
            foreach (var item in btnMenu.Items)
            {
                var btn = item as Button;
                if (btn != null)
                    if (MenuAttr.GetId(btn) == id)
                        return btn;
            }
            return null;
        }

        private void MainViewTypeMenuLoaded(object sender, RoutedEventArgs e)
        {
            var mItem = (ButtonMenu)sender;
            // Detached at once, so each menu's items are set up on first load only.
            mItem.Loaded -= MainViewTypeMenuLoaded;
            foreach (var item in mItem.MenuItems)
            {
                var subItem = item as MenuItem;
                if (subItem == null) continue;
                // Only items whose CommandParameter is a MainViewType are converted; others are
                // left as they are.
                if (!(subItem.CommandParameter is MainViewType)) continue;
                var viewType = (MainViewType)subItem.CommandParameter;
                subItem.Loaded += (o, args) =>
                {
                    // Re-reads the binding when the item loads, so its check mark reflects the
                    // current MainViewType.
                    BindingOperations.GetBindingExpression(subItem, MenuItem.IsCheckedProperty).UpdateTarget();
                };
                subItem.IsCheckable = true;
                MenuAttr.SetIgnoreIconKey(subItem, true);
                subItem.Header = UserControlClasses.GetHeaderMenuItem(viewType.ConvertToString(),
                    GuiUtils.GetBrush(MenuAttr.GetIconKey(subItem), true));
                // One-way binding: the item is checked exactly when the view's MainViewType equals
                // this item's viewType.
                var binding = new Binding("MainViewType")
                {
                    Source = DataContext,
                    Converter = BoolEnumConverter.Instance,
                    ConverterParameter = viewType,
                    Mode = BindingMode.OneWay
                };
                BindingOperations.SetBinding(subItem, MenuItem.IsCheckedProperty, binding);
            }
        }
    }

    public class AdminConverter : Welnovel.Controls.Common.ValueConverter
    {
        private static AdminConverter _instance;
        public static AdminConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new AdminConverter());
            }

        }
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives red and false black; a non-bool value throws on unboxing.
            return (bool)value ? Brushes.Red : Brushes.Black;
        }
    }
    public class BoolEnumConverter : Welnovel.Controls.Common.ValueConverter
    {
        private static BoolEnumConverter _instance;
        public static BoolEnumConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new BoolEnumConverter());
            }

        }
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True when the bound value equals the parameter; a null value throws
            // NullReferenceException.
            return value.Equals(parameter);
        }
    }
}
