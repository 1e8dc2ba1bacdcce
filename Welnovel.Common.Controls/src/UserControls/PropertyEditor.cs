/*
 * Builds an editing form inside a scroll viewer from an object whose properties carry attributes.
 * Whenever DataContext changes, Update clears the grid and asks AttributesUtils.ParseClass for
 * groups of EditElement items. Each group is laid out as a clickable header row followed, per
 * element, by a label and editor row, a hidden placeholder label and a horizontal delimiter row.
 * _row holds the last grid row in use and each AddRow advances it, so the creation methods depend
 * on their call order. Editors bind to the element's Value. Labels, editors and delimiters follow
 * the element's IsVisible, which is bound to the group's IsExpanded, so clicking a header shows or
 * hides its rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>Контрол-редактор свойств, размечающихся атрибутами.</summary>
    public class PropertyEditor : ScrollViewer
    {
        #region Constant and static fields

        /// <summary>Конвертер свойства Visibility для привязка к видимости.</summary>
        private readonly IValueConverter _converterBoolToVisibility;

        /// <summary>Конвертер для меток в элементе свойства типа Report.</summary>
        private readonly IValueConverter _converterName;

        /// <summary>Контрола-контейнера для всех контролов или групп.</summary>
        private readonly Grid _grid;

        #endregion Constant and static fields

        #region Fields

        /// <summary>Текущий ряд в контейнере _grid.</summary>
        private int _row;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Sets up a three-column grid: labels, a narrow delimiter column, and an editor column.
        /// The converters are created once here and reused by every rebuild.
        /// </summary>
        public PropertyEditor()
        {
            // Every DataContext change rebuilds the whole form through Update.
            DataContextChanged += PropertyEditorDataContextChanged;
            Groups = new List<GroupElements>();
            _grid = new Grid();

            Content = _grid;
            const ScrollBarVisibility scrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = scrollBarVisibility;
            VerticalScrollBarVisibility = scrollBarVisibility;

            var colDef = _grid.ColumnDefinitions;
            colDef.Clear();
            // Columns 0 and 1 size to their content. The Star width given to the editor column
            // below is replaced by the binding to GuiClasses.Gui.Mult, converted by GuiConverter
            // with the parameter 110.
            colDef.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            colDef.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            var colDefEditor = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            BindingOperations.SetBinding(colDefEditor, ColumnDefinition.WidthProperty, new Binding("Mult") { Source = GuiClasses.Gui, Converter = GuiConverter.Instance, ConverterParameter = 110d });
            colDef.Add(colDefEditor);

            _converterBoolToVisibility = new BooleanToVisibilityConverter();
            _converterName = new NameConverter();
        }
        #endregion Constructors

        #region Delegates and Events

        /// <summary>Событие об инициализации набора элементов для редактирования свойств.</summary>
        public event EventHandler SettingsBuilded;

        /// <summary>Вызывает событие о инициализации набора элементов для редактирования свойств.</summary>
        protected void OnSettingsBuilded()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = SettingsBuilded;
            if (handler != null) { handler(this, new EventArgs()); }
        }
        #endregion Delegates and Events

        #region Properties

        /// <summary>Набор групп.</summary>
        public List<GroupElements> Groups { get; private set; }
        #endregion Properties

        #region Methods

        /// <summary>Добавление ряда редактора.</summary>
        private void AddRow()
        {
            // Rows take auto height. Update sets _row to -1, so the first call creates row 0 and
            // leaves _row at 0.
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _row++;
        }

        /// <summary>Отрисовывает разделитель, в зависимости от видимости блока.</summary>
        /// <param name="editElement">Элемент, для которого создается разделитель.</param>
        private void CreateHorizontalDelimiter(EditElement editElement)
        {
            // The delimiter gets its own row under the element's controls, spans all three
            // columns, and collapses together with the element.
            AddRow();

            var delimiter = new Border
                                {
                                    BorderThickness = new Thickness(0, 1, 0, 0),
                                    BorderBrush = Brushes.LightGray,
                                    Margin = new Thickness(0, 2, 0, 0)
                                };
            delimiter.SetValue(Grid.ColumnSpanProperty, 3);
            delimiter.SetValue(Grid.RowProperty, _row);

            SetupVisibility(delimiter, editElement);

            _grid.Children.Add(delimiter);
        }

        /// <summary>Добавляет к текущей группе вертикальный разделитель.</summary>
        /// <param name="row">Строка, с которой начинает действовать разделитель.</param>
        /// <param name="rowSpan">Количесвто строк, к которым относится разделитель.</param>
        private void CreateVerticalDelimiter(int row, int rowSpan)
        {
            // With zero thickness and no background it draws nothing itself. Its 4-unit side
            // margins give the auto-sized column 1 a width of 8 across the group's rows.
            var delimiter = new Border
                                {
                                    BorderThickness = new Thickness(0),
                                    BorderBrush = Brushes.LightBlue,
                                    Margin = new Thickness(4, 0, 4, 0)
                                };
            delimiter.SetValue(Grid.RowProperty, row);
            delimiter.SetValue(Grid.RowSpanProperty, rowSpan);
            delimiter.SetValue(Grid.ColumnProperty, 1);
            _grid.Children.Add(delimiter);
        }

        /// <summary>Отображает управляющий блок группы.</summary>
        /// <param name="group">Описание группы, для которой отлалживается заголовок.</param>
        private void CreateHeaderGroup(GroupElements group)
        {
            // The header takes a new row across all three columns. Its transparent 5-unit bottom
            // border only adds spacing below the text.
            AddRow();

            var headerBorder =
                new Border
                    {
                        Background = Brushes.LightBlue,
                        Cursor = Cursors.Hand,
                        BorderThickness = new Thickness(0, 0, 0, 5),
                        BorderBrush = Brushes.Transparent
                    };
            // Clicking toggles IsExpanded. Each element in the group has IsVisible bound to it, so
            // its rows collapse or reappear without rebuilding the grid.
            headerBorder.MouseDown += (sender, e) => group.IsExpanded = !group.IsExpanded;

            var text = new TextBlock
                           {
                               Text = group.Name,
                               FontWeight = FontWeights.Bold,
                               Margin = new Thickness(5, 7, 0, 7)
                           };
            headerBorder.Child = text;
            headerBorder.SetValue(Grid.RowProperty, _row);
            headerBorder.SetValue(Grid.ColumnSpanProperty, 3);
            _grid.Children.Add(headerBorder);
        }

        /// <summary>Создает структуру. отображающую возможность редактирования данных.</summary>
        /// <param name="editElement">Элемент свойств, для которого создаются контроллы.</param>
        private void CreateControls(EditElement editElement)
        {
            // The label stays in the default column 0, and CreateEditControl places the editor in
            // column 2 of the same _row. A null editor, from an unhandled value type or a report
            // with no templates, leaves only the label.
            AddRow();
            FrameworkElement textBlock = CreateTextBlock(editElement.Name);
            textBlock.SetValue(Grid.RowProperty, _row);
            SetupVisibility(textBlock, editElement);
            _grid.Children.Add(textBlock);
            FrameworkElement editBlock = CreateEditControl(editElement);
            if (editBlock != null)
            {
                SetupVisibility(editBlock, editElement);
                _grid.Children.Add(editBlock);
            }
        }

        /// <summary>Создает элемент заполнитель, который занимает необходимое место для отображения свернутого контроля.</summary>
        /// <param name="editElement">Элемент свойств, для которого создаются контроллы.</param>
        private void CreateHiddenControls(EditElement editElement)
        {
            // No AddRow and no Grid.Row are set, so the placeholder sits in row 0, column 0, under
            // the first header. Because it is Hidden rather than Collapsed it still takes layout
            // space, which keeps column 0 wide enough for this label even while its group is
            // collapsed.
            FrameworkElement textBlock = CreateTextBlock(editElement.Name);
            textBlock.Visibility = Visibility.Hidden;
            _grid.Children.Add(textBlock);
        }

        /// <summary>Создает метку для редактирования.</summary>
        /// <param name="text">Отображаемый текст.</param>
        /// <returns></returns>
        private FrameworkElement CreateTextBlock(string text)
        {
            return new TextBlock { Text = text, 
                                   VerticalAlignment = VerticalAlignment.Center,
                                   Margin = new Thickness(4, 0, 0, 0) 
            };
        }

        /// <summary>Создание контрола для отображения значения свойства.</summary>
        /// <param name="editElement">Атрибут свойства.</param>
        /// <returns>Контрол для редактирования.</returns>
        private FrameworkElement CreateEditControl(EditElement editElement)
        {
            FrameworkElement valueControl = null;
            // ValueType chooses the editor control and the dependency property bound to Value; any
            // other value leaves the result null. Every editor is placed in _row, the row just
            // added by CreateControls.
            switch (editElement.ValueType)
            {
                case ValueType.etString:
                    valueControl = Create(new TextBox(), editElement, _row, TextBox.TextProperty);
                    break;

                case ValueType.etBool:
                    valueControl = Create(new CheckBox(), editElement, _row, ToggleButton.IsCheckedProperty);
                    break;

                case ValueType.etInt:
                    valueControl = Create(new IntTextBox(), editElement, _row, DigitTextBox<int>.ValueProperty);
                    break;

                case ValueType.etDouble:
                    valueControl = Create(new DoubleTextBox(), editElement, _row, DigitTextBox<double>.ValueProperty);
                    break;

                case ValueType.etEnum:
                    valueControl = Create(new EnumComboBox(), editElement, _row, Selector.SelectedValueProperty);
                    break;

                case ValueType.etReport:
                    valueControl = CreateReportTemplate(editElement, _row);
                    break;
            }
            return valueControl;
        }

        /// <summary>Создает контроллер, отображающий шаблоны данных.</summary>
        /// <param name="editElement">Элемент свойств, для которого создаются контроллы.</param>
        /// <param name="row">Строка, в которой используется контрол.</param>
        /// <returns>Элемент UI для связи с шаблонами данных.</returns>
        private FrameworkElement CreateReportTemplate(EditElement editElement, int row)
        {
            // Templates come from PropertyEditorProxy. When no source has been configured it
            // returns an empty list, and then no combo box is made.
            IList<string> templates = PropertyEditorProxy.GetTemplates(editElement.CalculationId);

            if (!templates.Any())
            {
                return null;
            }

            var comboBox = new ComboBox { ItemsSource = templates };
            // An empty or non-string value is replaced by the first template before binding. This
            // writes through the element's setter into the source object and gives the combo box
            // an initial selection.
            if (string.IsNullOrEmpty(editElement.Value as string))
            {
                editElement.Value = templates[0];
            }
            // SelectedItem binds two-way by default, and the PropertyChanged trigger pushes each
            // pick into Value immediately.
            BindingOperations.SetBinding(comboBox, Selector.SelectedItemProperty, new Binding("Value") { Source = editElement, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            comboBox.ItemTemplate = GetTemplate(editElement.CalculationId);
            SetPosition(comboBox, row);
            return comboBox;
        }

        /// <summary>Создает шаблон для отображения имени.</summary>
        /// <param name="calculationId">Идентификатор расчета.</param>
        /// <returns></returns>
        private DataTemplate GetTemplate(string calculationId)
        {
            // Each item is a template identifier. It is displayed through NameConverter with the
            // calculation id as parameter, so the text shown is
            // PropertyEditorProxy.GetTemplateName(calculationId, templateId).
            var frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
            frameworkElementFactory.SetValue(TextBlock.TextProperty, new Binding("."){ Converter = _converterName, ConverterParameter = calculationId});
            return new DataTemplate { VisualTree = frameworkElementFactory };
        }

        /// <summary>Устанавливает позицию контрола в редакторе.</summary>
        /// <param name="frameworkElement">Контрол: комбобокс или текст бокс.</param>
        /// <param name="row">Ряд в редакторе.</param>
        private void SetPosition(FrameworkElement frameworkElement, int row)
        {
            // Column 2 is the editor column; labels use column 0.
            frameworkElement.SetValue(Grid.ColumnProperty, 2);
            frameworkElement.SetValue(Grid.RowProperty, row);
        }

        /// <summary>Связывает контроллер с элементом.</summary>
        /// <param name="frameworkElement">Элемент, представляющий контрол.</param>
        /// <param name="element">Свойство для связи контроллера.</param>
        /// <param name="row">Строка.</param>
        /// <param name="property">Свойство для связи.</param>
        /// <returns>Контроллер.</returns>
        private FrameworkElement Create(FrameworkElement frameworkElement, EditElement element, int row, DependencyProperty property)
        {
            SetPosition(frameworkElement, row);
            frameworkElement.Margin = new Thickness(0, 2, 0, 1);
            frameworkElement.VerticalAlignment = VerticalAlignment.Center;
            // Value reads and writes the source property through the element's getter and setter.
            // Whether edits flow back depends on the target property's default binding mode.
            BindingOperations.SetBinding(frameworkElement, property, new Binding("Value") { Source = element });
            return frameworkElement;
        }

        /// <summary>Настраивает зависимость элемента от видимости свойства.</summary>
        /// <param name="frameworkElement">Элемент.</param>
        /// <param name="editElement">Свойство.</param>
        private void SetupVisibility(FrameworkElement frameworkElement, EditElement editElement)
        {
            // BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so a
            // hidden element's auto-height row shrinks to zero.
            BindingOperations.SetBinding(frameworkElement, UIElement.VisibilityProperty, new Binding("IsVisible") { Source = editElement, Converter = _converterBoolToVisibility });
        }

        #endregion Methods

        #region Event Handling

        /// <summary>Обработка события обновления контекста данных.</summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Параметры.</param>
        private void PropertyEditorDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update(DataContext);
        }

        /// <summary>Обновление свойств для редактирования.</summary>
        /// <param name="settings">Объект, свойства которого надо редактировать.</param>
        public void Update(object settings)
        {
            // Everything is rebuilt from scratch on each call. Setting _row to -1 makes the first
            // AddRow produce row 0.
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            _row = -1;

            // A null object leaves an empty grid. Groups keeps its previous list, and
            // SettingsBuilded is not raised.
            if (settings == null)
            {
                return;
            }

            ParsedProperties groups = AttributesUtils.ParseClass(settings);
            // The parsed groups are stored in Groups and iterated in the same step.
            foreach (GroupElements group in Groups = groups.Groups)
            {
                CreateHeaderGroup(group);

                var editElements = group.Elements;
                // beginRow is the first row after the header. Each element adds two rows, controls
                // and delimiter; the placeholder adds none. For three elements after a header at
                // row 0, the vertical delimiter spans rows 1 to 6.
                int rowSpan = 0, beginRow = _row+1;
                foreach (EditElement editElement in editElements)
                {
                    CreateControls(editElement);
                    CreateHiddenControls(editElement);
                    CreateHorizontalDelimiter(editElement);
                    rowSpan += 2;
                }
                CreateVerticalDelimiter(beginRow, rowSpan);
            }
            // Raised only after every group has been laid out.
            OnSettingsBuilded();
        }
        #endregion Event Handling
    }
}
