/*
 * PassportBaseNew lays out one label/editor row per visible passport field for the Chromatogram
 * found in DataContext. The fields come from ProjectSettings.PassportFields and are sorted by
 * Order. Each DataContext change runs Update, which disposes the ComboBoxControlerEx objects from
 * the previous build and rebuilds the grid. Right-clicking a label opens a menu that shows or
 * hides fields. A single-field change rebuilds the grid and then flashes that field's label
 * through the AsyncRuner. ProjectSettings must be assigned before a non-null chromatogram arrives,
 * because BuildPassport reads it. Dispose releases the runner and the controllers.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using CommonClasses;
    using CommonClasses.UI;
    using Welnovel.Controls.Common;
    using Welnovel.Analytic31.UserControls.SpecialControls;
    using Welnovel.Analytic31.UserControls.Classes;
    using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;

    public partial class PassportBaseNew : IDisposable
    {
        /// <summary>
        /// Runs Flash with the label passed to AsyncExecute; the constructor arguments are passed
        /// through as given.
        /// </summary>
        private readonly AsyncRuner _asyncFlash;
        /// <summary>
        /// Editors created by the last BuildPassport pass; UpdateValues scans them for the one with
        /// keyboard focus.
        /// </summary>
        private readonly List<UIElement> _elements = new List<UIElement>();
        /// <summary>
        /// Controllers wrapping the StoredString combo boxes; null before the first build and after
        /// DisposeControlers.
        /// </summary>
        private ComboBoxControlerEx[] _controllers;

        public PassportBaseNew()
        {
            InitializeComponent();
            TextBlocks = new List<TextBlock>();
            DataContextChanged += PassportBaseNewDataContextChanged;
            _asyncFlash = new AsyncRuner(Flash, true, 100);
        }
        
        /// <summary>
        /// Shared grid lengths: Auto for the label column and rows, Star for the editor column.
        /// </summary>
        private GridLength GLAuto = new GridLength(1, GridUnitType.Auto);
        private GridLength GLStar = new GridLength(1, GridUnitType.Star);

        void PassportBaseNewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update();
        }

        private List<TextBlock> TextBlocks { get; set; }

        public ProjectSettings ProjectSettings { get; set; }

        /// <summary>
        /// Calls UpdateItems(true) on each current stored-value combo controller; does nothing when
        /// no build has produced controllers.
        /// </summary>
        public void UpdateComboboxWithStoredValues()
        {
            var controllers = this._controllers;
            if (controllers == null)
                return;

            foreach (var item in controllers)
            {
                item.UpdateItems(true);
            }
        }

        private void BuildPassport(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            var rd = grd;
            var items = grd.Children;
            // The old labels and children are cleared before the null check, so a null or
            // non-chromatogram DataContext leaves an empty grid.
            TextBlocks.Clear();
            items.Clear();

            if (chromatogram == null)
                return;

            // CheckUserFields runs against this chromatogram before Fields is read below.
            ProjectSettings.PassportFields.CheckUserFields( chromatogram );

            // Columns are added only once and reused across rebuilds: column 0 Auto for labels,
            // column 1 a fixed 10-unit gap, column 2 Star for editors.
            if ( rd.ColumnDefinitions.Count == 0 )
            {
                rd.ColumnDefinitions.Add( new ColumnDefinition() { Width = GLAuto } );
                rd.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength( 10 ) } );
                rd.ColumnDefinitions.Add( new ColumnDefinition() { Width = GLStar } );
            }

            var fields = ProjectSettings.PassportFields.Fields
                .Where(a => a.IsVisible)
                .OrderBy(a => a.Order)
                .ToList();
            var keyTextColumn = 0;
            var valueColumn = 2;

            // Advances only for fields that produce a row, so skipped fields leave no gap. Row
            // definitions are never removed, so rows left over from a longer earlier build remain
            // empty and Auto-sized.
            var row = 0;
            _elements.Clear();
            var comboboxControllers = new List<ComboBoxControlerEx>();
            foreach (PassportField field in fields)
            {
                var path = field.FullPath;
                var valueType = field.ValueType;
                // Resolves Auto: a fixed field asks PassportField.GetType using its path and the
                // chromatogram. Any other field infers the type from DefaultValue: a double gives
                // Double, a DateTime gives DateTime, and anything else gives String, including
                // null or an int such as 5. The inferred type is then passed to SetValueType.
                if (valueType == PassportValueType.Auto)
                {
                    if (field.IsFixed)
                    {
                        valueType = PassportField.GetType(path, chromatogram);
                    }
                    else
                    {
                        var value = field.DefaultValue;
                        if (value is double)
                        {
                            valueType = PassportValueType.Double;
                        }else if (value is DateTime)
                        {
                            valueType = PassportValueType.DateTime;
                        }else
                        {
                            valueType = PassportValueType.String;
                        }
                        field.SetValueType(valueType);
                    }
                }

                // Fields whose type resolves to None get neither a label nor a row.
                if (valueType == PassportValueType.None)
                    continue;

                // Grows the row definitions until the current row index exists, e.g. row 3 with
                // two definitions adds two more.
                while (row >= rd.RowDefinitions.Count)
                {
                    rd.RowDefinitions.Add( new RowDefinition() { Height = GLAuto } );
                }

                var label = FieldsHelper.CreateTextBlock(field.Name);
                // The Tag links the label to its field; Update(PassportField) and the context menu
                // look the field up through it.
                label.Tag = field;
                TextBlocks.Add(label);
                label.VerticalAlignment = VerticalAlignment.Center;

                label.PreviewMouseUp += OnPreviewMouseUp;

                Grid.SetColumn(label, keyTextColumn);
                Grid.SetRow(label, row);
                items.Add(label);

                // For a value type that no case below handles, control stays null and the row
                // shows only the label.
                FrameworkElement control = null;
                switch (valueType)
                {
                    case (PassportValueType.Bool):
                    {
                        // The Bool and Enum combo boxes are created with Focusable set to false.
                        control =
                            FieldsHelper.AddEditor(items,
                                                   new BoolComboBox {Focusable = false},
                                                   BoolComboBox.SelectedValueProperty, path, row, valueColumn);
                            break;
                    }
                    case (PassportValueType.Enum):
                        {
                            control =
                                FieldsHelper.AddEditor(items,
                                                       new EnumComboBox { Focusable = false },
                                                       EnumComboBox.SelectedValueProperty, path, row, valueColumn);
                            break;
                        }

                    case (PassportValueType.Double):
                        {
                            // Read-only fields get a display-only block; editable ones get a text
                            // box.
                            if (field.IsReadOnly)
                            {
                                control = FieldsHelper.AddEditor(items, new DoubleTextBlock(), DoubleTextBlock.ValueProperty, path,
                                    row, valueColumn);
                            }
                            else
                            {
                                control = FieldsHelper.AddEditor(items,
                                                         new DoubleTextBox { IsReadOnly = field.IsReadOnly },
                                                         DoubleTextBox.ValueProperty, path, row, valueColumn);
                            }
                            break;
                        }

                    case (PassportValueType.Int):
                        {
                            if (field.IsReadOnly)
                            {
                                control = FieldsHelper.AddEditor(items, new IntTextBlock(), IntTextBlock.ValueProperty, path,
                                    row, valueColumn);
                            }
                            else
                            {
                                control = FieldsHelper.AddEditor(items, new IntTextBox(), IntTextBox.ValueProperty,
                                                                 path, row, valueColumn);
                            }
                            break;
                        }
                    case (PassportValueType.GradLevel):
                        {
                            // The selector is created first so its size can be bound to
                            // "GraduationLevelSize"; the return value of AddEditor is not needed
                            // because control is already set.
                            control = new GraduationLevelSelector();
                            BindingOperations.SetBinding(control, GraduationLevelSelector.GraduationLevelSizeProperty, FieldsHelper.CreateBinding("GraduationLevelSize"));  
 
                            FieldsHelper.AddEditor(items, control, GraduationLevelSelector.GraduationLevelNumberProperty,
                                                                 path, row, valueColumn);                           
                            break;
                        }

                    case (PassportValueType.String):
                        {
                            if (field.IsReadOnly)
                            {
                                control = FieldsHelper.AddEditor(items, new TextBlock(), TextBlock.TextProperty, path, row,
                                                                 valueColumn);
                            }
                            else
                            {
                                control = FieldsHelper.AddEditor(items, new SpecialTextBox(), TextBox.TextProperty, path, row,
                                                                 valueColumn);
                            }
                            break;
                        }
                    case (PassportValueType.StoredString):
                        {
                            // An editable ComboBox bound on Text; its controller gets the values
                            // collection stored under the field's StoredStringStoragePath and is
                            // kept for disposal and for UpdateComboboxWithStoredValues.
                            var combobox = (ComboBox)FieldsHelper.AddEditor(items, new ComboBox { IsEditable = true }, ComboBox.TextProperty, path,
                                             row, valueColumn);
                            comboboxControllers.Add(new ComboBoxControlerEx(combobox, CommonClasses.Storage.ProjectSettings.GetValuesCollection(field.StoredStringStoragePath)));
                            control = combobox;
                            break;
                        }

                    case (PassportValueType.Comment):
                        {
                            // A multiline comment editor: wraps text, accepts Return and Tab, and
                            // its height is capped at 120.
                            var textBox = (SpecialTextBox) FieldsHelper.AddEditor(items, new SpecialTextBox(), TextBox.TextProperty,
                                                         path, row, valueColumn);
                            textBox.SetMaxHeight(120);
                            textBox.VerticalAlignment = VerticalAlignment.Top;
                            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                            textBox.TextWrapping = TextWrapping.Wrap;
                            textBox.AcceptsReturn = true;
                            textBox.AcceptsTab = true;
                            control = textBox;
                            break;
                        }
                    case (PassportValueType.DeltaValue):
                        {
                            // Binds two sub-paths of the field path: for path "X" the value binds
                            // to "X.Value" and the delta to "X.Delta".
                            control = FieldsHelper.AddEditor(items, new DeltaValueTextBox(), DoubleTextBox.ValueProperty,
                                                              DeltaValueTextBox.DeltaProperty, path + ".Value", path + ".Delta", row, valueColumn);
                            break;
                        }
                    case PassportValueType.DateTime:
                    {
                        if (field.IsReadOnly)
                        {
                            control = FieldsHelper.AddEditor(items, new DateTimeTextBlock(), DateTimeTextBlock.DateTimeProperty, path,
                                                             row, valueColumn);
                        }
                        else
                        {
                            control = FieldsHelper.AddEditor(items, new DateTimePicker(), DateTimePicker.DateTimeProperty,
                                                             path, row, valueColumn);
                        }
                        break;
                    }
                }

                // Only created editors are tracked, so _elements may hold fewer items than there
                // are rows.
                if (control != null)
                {
                    _elements.Add(control);
                    FieldsHelper.SetupGLPElements(control, path);
                }

                FieldsHelper.SetupReadOnly(control, field);

                row++;
            }

            // Replaces the controller array; the previous one was already disposed by Update
            // before this build.
            _controllers = comboboxControllers.ToArray();
        }

        /// <summary>
        /// Disposes each controller and clears the field, so a second call, e.g. Update followed by
        /// Dispose, finds null and returns.
        /// </summary>
        private void DisposeControlers()
        {
            var controllers = _controllers;

            if (controllers == null)
                return;


            foreach (var item in controllers)
            {
                item.Dispose();
            }
            _controllers = null;
        }

        /// <summary>
        /// Controllers are disposed before the rebuild because BuildPassport creates new ones for
        /// the new combo boxes.
        /// </summary>
        public void Update()
        {
            DisposeControlers();
            BuildPassport(DataContext as Welnovel.Chromatogram.Model.Chromatogram);
        }

        /// <summary>
        /// Rebuilds the grid and then flashes every new label whose Tag is this same field
        /// instance; a hidden field gets no label, so nothing flashes.
        /// </summary>
        private void Update(PassportField passportField)
        {
            Update();
            if (!passportField.IsVisible)
                return;

            foreach (var textblock in TextBlocks)
            {
                if (textblock.Tag == passportField)
                {
                    _asyncFlash.AsyncExecute(textblock);
                }
            }
        }

        /// <summary>
        /// Turns the label red, scrolls it into view and animates its brush color from red to
        /// yellow over 0.1 s with auto-reverse. The storyboard repeats this 3 times, about 0.6 s in
        /// total. On completion the foreground is set to black, whatever color it had before.
        /// </summary>
        private void Flash(object value)
        {
            var tb = value as TextBlock;

            if (tb == null)
                return;

            tb.Foreground = Brushes.Red;
            tb.BringIntoView();

            var animation = new ColorAnimation(Colors.Red, Colors.Yellow, new System.Windows.Duration(TimeSpan.FromSeconds(0.1)))
                            {
                                AutoReverse = true
                            };
            var storyboard = new Storyboard();
            storyboard.RepeatBehavior = new RepeatBehavior(3);
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(animation, tb);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));

            storyboard.Completed += (sender, args) =>
            {
                tb.Foreground = Brushes.Black;
            };

            storyboard.Begin();
        }

        /// <summary>
        /// Finds the first editor with keyboard focus inside it and calls View2Value when it is a
        /// DoubleTextBox, IntTextBox or DateTimePicker. The loop stops at that first focused editor
        /// even when it is none of these types.
        /// </summary>
        public void UpdateValues()
        {
            foreach (var item in _elements)
            {
                if (item.IsKeyboardFocusWithin)
                {
                    var box = item as DoubleTextBox;
                    if (box != null)
                    {
                        box.View2Value();
                    }
                    else
                    {
                        var intBox = item as IntTextBox;
                        if (intBox != null)
                        {
                            intBox.View2Value();
                        }
                        else
                        {
                            var datePicker = item as DateTimePicker;
                            if (datePicker != null)
                            {
                                datePicker.View2Value();
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only on unhandled right-button events raised by the label itself, not by an element
        /// inside it.
        /// </summary>
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled || e.OriginalSource != sender)
                return;

            if (e.ChangedButton != MouseButton.Right)
                return;
            var control = UserControlClasses.CreateContextMenu();

            // The "show" submenu lists hidden fields and the "hide" submenu lists visible ones;
            // each is added only when its list is non-empty.
            var hideMenu = ProjectSettings.PassportFields.Fields.Where(a => !a.IsVisible).ToList();
            if (hideMenu.Any())
            {
                MenuItem item = new MenuItem() { Header = Welnovel.Analytic31.UserControls.Properties.Resources.PassportBaseNew_OnPreviewMouseUp_Показать };
                CreateVisibilityMenu(item.Items, hideMenu, a => a.IsVisible = true);
                control.Items.Add(item);
            }

            var visibilityMenu = ProjectSettings.PassportFields.Fields.Where(a => a.IsVisible).ToList();
            if (visibilityMenu.Any())
            {
                MenuItem item = new MenuItem() { Header = Welnovel.Analytic31.UserControls.Properties.Resources.PassportBaseNew_OnPreviewMouseUp_Скрыть };
                CreateVisibilityMenu(item.Items, visibilityMenu, a => a.IsVisible = false);
                control.Items.Add(item);
            }

            // Adds a direct "hide" item for the clicked label's own field.
            var textBlock = sender as TextBlock;
            if(textBlock != null)
            {
                var field = textBlock.Tag as PassportField;
                if (field != null)
                {
                    control.Items.Add(new Separator());

                    MenuItem item = new MenuItem() { Header = Welnovel.Analytic31.UserControls.Properties.Resources.PassportBaseNew_OnPreviewMouseUp_Скрыть + ": " + field.Name };
                    item.Click += (o, args) =>
                    {
                        field.IsVisible = false;
                        Update(field);
                    };
                    control.Items.Add(item);
                }
            }

            // The passport settings entry is added only when the ChangeSettings command is
            // available.
            var command = Analytic31Commands.GetCommand(Analytic31CommandType.ChangeSettings);
            if(command != null)
            {
                control.Items.Add(new Separator());
                control.CreateContextMenu(new CommandWithParam(command, SettingsIds.Passport, Welnovel.Analytic31.UserControls.Properties.Resources.PassportBaseNew_OnPreviewMouseUp_Настройка_паспорта));
            }

            control.IsOpen = true;
            // Marking the event handled stops other handlers from acting on the same right click.
            e.Handled = true;
        }

        /// <summary>
        /// The "all" item applies the action to every field in the list captured when the menu was
        /// built, then rebuilds once. The per-field items are sorted by name, and each one rebuilds
        /// through Update(field), which flashes the label only when the field is now visible.
        /// </summary>
        private void CreateVisibilityMenu(ItemCollection items, IEnumerable<PassportField> fields, Action<PassportField> action )
        {
            var menuAll = new MenuItem { Header = Welnovel.Analytic31.UserControls.Properties.Resources.PassportBaseNew_CreateVisibilityMenu_Всё };
            menuAll.Click += (sender, args) =>
                             {
                                 foreach (var item in fields)
                                 {
                                     action(item);
                                 }
                                Update();
                             };
            items.Add(menuAll);
            items.Add(new Separator());
            foreach (var item in fields.OrderBy(a => a.Name))
            {
                var field = item;
                var menu = new MenuItem { Header = field.Name };
                menu.Click += (sender, args) =>
                              {
                                  action(field);
                                  Update(field);
                              };
                items.Add(menu);
            }
        }

        /// <summary>
        /// Releases the flash runner and the stored-value combo controllers.
        /// </summary>
        public void Dispose()
        {
            _asyncFlash.Dispose();
            DisposeControlers();
        }
    }
}
