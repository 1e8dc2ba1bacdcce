using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;
using Converters = Welnovel.Analytic31.UserControls.Classes.Converters;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
    /// <summary>
    /// Аттач-атрибуты для кнопок и меню.
    /// </summary>
    [Localizable(false)]
    public static class MenuAttr
    {
        #region Назначение идентификатора

        /// <summary>
        /// Аттач-свойство Id. 
        /// Идентификатор, ассоциированный с кнопкой, элементом меню. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.RegisterAttached("Id", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string)));

        /// <summary>
        /// Задать идентификатор для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается идентификатор</param>
        /// <param name="value">Устанавливаемое значение идентификатора.</param>
        public static void SetId(UIElement element, string value)
        {
            element.SetValue(IdProperty, value);
        }

        /// <summary>
        /// Получить идентификатор, установленный для элемента.
        /// </summary>
        public static string GetId(UIElement element)
        {
            return (string)element.GetValue(IdProperty);
        }

        #endregion Назначение идентификатора

        #region Область, к которой попадает кнопка

        /// <summary>
        /// Аттач-свойство Name. 
        /// Имя, ассоциированное с кнопкой, элементом меню. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string)));

        /// <summary>
        /// Задать имя для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается имя</param>
        /// <param name="value">Устанавливаемое значение имени.</param>
        public static void SetName(UIElement element, string value)
        {
            element.SetValue(NameProperty, value);
        }

        /// <summary>
        /// Получить имя, установленное для элемента.
        /// </summary>
        public static string GetName(UIElement element)
        {
            return (string)element.GetValue(NameProperty);
        }

        #endregion Область, к которой попадает кнопка

        #region Группа, к которой относится кнопка

        /// <summary>
        /// Аттач-свойство Group. 
        /// Группа, ассоциированная с кнопкой, элементом меню. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.RegisterAttached("Group", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string)));

        /// <summary>
        /// Задать группу для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается группа</param>
        /// <param name="value">Устанавливаемое значение группы.</param>
        public static void SetGroup(UIElement element, string value)
        {
            element.SetValue(GroupProperty, value);
        }

        /// <summary>
        /// Получить группы, установленной для элемента.
        /// </summary>
        public static string GetGroup(UIElement element)
        {
            return (string)element.GetValue(GroupProperty);
        }


        #endregion Группа, к которой относится кнопка

        #region Фон

        /// <summary>
        /// Аттач-свойство Brush. 
        /// Фон кнопки, элемента меню. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.RegisterAttached("Brush", typeof(Brush), typeof(MenuAttr), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Задать цвет фона для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается цвет фона</param>
        /// <param name="value">Устанавливаемое значение фона.</param>
        public static void SetBrush(UIElement element, Brush value)
        {
            // A Button whose command is an Analytic31Command2 never takes a brush through this
            // setter; the call is silently ignored and any brush already set stays.
            var button = element as Button;
            // Only Button is checked, so other elements, and buttons with any other command type,
            // always receive the brush.
            if (button != null && button.Command is Analytic31Command2)
                return;
            // A null value is stored as given and is not distinguished from the unset default.
            element.SetValue(BrushProperty, value);
        }

        /// <summary>
        /// Получить фон, установленный для элемента.
        /// </summary>
        public static Brush GetBrush(this UIElement element)
        {
            return (Brush)element.GetValue(BrushProperty);
        }

        #endregion Фон

        #region Иконка

        /// <summary>
        /// Аттач-свойство IconKey. 
        /// Иконка, ассоциированная с кнопкой, элементом меню. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty IconKeyProperty =
            DependencyProperty.RegisterAttached("IconKey", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string), IconKeyChanged));

        /// <summary>
        /// Событие на изменение иконки кнопки (ButtonStyle).
        /// </summary>
        /// <param name="d">Кнопка</param>
        /// <param name="e">События нового содержимого</param>
        private static void IconKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not ContentControl accept the key but get no content, so the key
            // has no visible effect on them.
            var contentControl = d as ContentControl;
            if (contentControl == null) return;

            // The whole Content is replaced on every change, including a change to null, so
            // anything placed in Content earlier is lost.
            contentControl.Content = GetContent(e.NewValue as string, ControlType.Button);
        }
        private static object GetContent(string iconKey, ControlType type)
        {
            // Both icon properties share this builder and differ only in the ControlType passed.
            return UserControlClasses.CreateRectangle(iconKey, type);
        }

        /// <summary>
        /// Задать иконку для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается иконка</param>
        /// <param name="value">Устанавливаемое значение иконки.</param>
        public static void SetIconKey(UIElement element, string value)
        {
            element.SetValue(IconKeyProperty, value);
        }

        /// <summary>
        /// Получить иконку, установленную для элемента.
        /// </summary>
        public static string GetIconKey(UIElement element)
        {
            return (string)element.GetValue(IconKeyProperty);
        }

        /// <summary>
        /// Аттач-свойство IconLeftKey. 
        /// Иконка, ассоциированная с кнопкой, элементом меню, левой частью кнопки. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// Возможности передачи своего стиля нет. 
        /// Синхронизурется размер и прочие параметры с IconKeyProperty
        /// </summary>
        public static readonly DependencyProperty IconLeftKeyProperty =
            DependencyProperty.RegisterAttached("IconLeftKey", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string), IconKeyLeftChanged));

        /// <summary>
        /// Событие на изменение иконки кнопки (ButtonStyle).
        /// </summary>
        /// <param name="d">Кнопка</param>
        /// <param name="e">События нового содержимого</param>
        private static void IconKeyLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same rule as IconKeyChanged: only ContentControl elements get content built from the
            // key.
            var contentControl = d as ContentControl;
            if (contentControl == null) return;

            // IconKey and IconLeftKey both write Content, so on one element the one changed last
            // wins.
            contentControl.Content = GetContent(e.NewValue as string, ControlType.ButtonLeft);
        }

        /// <summary>
        /// Задать иконку для элемента.
        /// Возможности передачи своего стиля нет. 
        /// Синхронизурется размер и прочие параметры с IconKeyProperty
        /// </summary>
        /// <param name="element">Элемент, у которого задается иконка</param>
        /// <param name="value">Устанавливаемое значение иконки.</param>
        public static void SetIconLeftKey(UIElement element, string value)
        {
            element.SetValue(IconLeftKeyProperty, value);
        }

        /// <summary>
        /// Получить иконку, установленную для элемента.
        /// </summary>
        public static string GetIconLeftKey(UIElement element)
        {
            return (string)element.GetValue(IconLeftKeyProperty);
        }

        #endregion Иконка

        #region Игнорирование Иконки

        /// <summary>
        /// Аттач-свойство IgnoreIconKey. 
        /// Задание что для данного элемента не нужно устанавливать иконки. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty IgnoreIconKeyProperty =
            DependencyProperty.RegisterAttached("IgnoreIconKey", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false));

        /// <summary>
        /// Задать игнорирование иконки для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается игнорирование иконки</param>
        /// <param name="value">Устанавливаемое значение игнорирования иконки.</param>
        public static void SetIgnoreIconKey(UIElement element, bool value)
        {
            element.SetValue(IgnoreIconKeyProperty, value);
        }

        /// <summary>
        /// Получить игнорирование иконки, установленное для элемента.
        /// </summary>
        public static bool GetIgnoreIconKey(UIElement element)
        {
            return (bool)element.GetValue(IgnoreIconKeyProperty);
        }

        #endregion Игнорирование Иконки

        #region Сохранение стиля кнопки

        /// <summary>
        /// Аттач-свойство KeepStyle. 
        /// Задание что для данного элемента не нужно устанавливать свойства из атрибутов. 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty KeepStyleProperty =
            DependencyProperty.RegisterAttached("KeepStyle", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false));

        /// <summary>
        /// Задать сохранение стиля для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается сохранение стиля</param>
        /// <param name="value">Устанавливаемое значение сохранения стиля.</param>
        public static void SetKeepStyle(Button element, bool value)
        {
            element.SetValue(KeepStyleProperty, value);
        }

        /// <summary>
        /// Получить сохранение стиля, установленное для элемента.
        /// </summary>
        public static bool GetKeepStyle(Button element)
        {
            return (bool)element.GetValue(KeepStyleProperty);
        }

        #endregion Сохранение стиля кнопки

        #region Постоянный элемент
        /// <summary>
        /// Аттач-свойство IsPermanent. 
        /// Задание что в элемент меню будет перманентой (нельзя будет удалить). 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty IsPermanentProperty =
            DependencyProperty.RegisterAttached("IsPermanent", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false));

        /// <summary>
        /// Задать перманентность для элемента.
        /// </summary>
        /// <param name="element">Элемент, у которого задается перманентность</param>
        /// <param name="value">Устанавливаемое значение перманентности.</param>
        public static void SetIsPermanent(UIElement element, bool value)
        {
            element.SetValue(IsPermanentProperty, value);
        }

        /// <summary>
        /// Получить перманентность, установленное для элемента.
        /// </summary>
        public static bool GetIsPermanent(UIElement element)
        {
            return (bool)element.GetValue(IsPermanentProperty);
        }
        #endregion Постоянный элемент

        /// <summary>
        /// Аттач-свойство IsMainMenu. 
        /// Задание что элемент относится к главному меню (панели инструментов/меню/Меню) 
        /// Задается как в XAML-коде, так и в коде на C#.
        /// </summary>
        public static readonly DependencyProperty IsMainMenuProperty =
            DependencyProperty.RegisterAttached("IsMainMenu", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false));

        /// <summary>
        /// Задать элемент главного меню. 
        /// </summary>
        /// <param name="element">Элемент главного меню</param>
        /// <param name="value">Устанавливаемое значение главного меню.</param>
        public static void SetIsMainMenu(CustomListBox element, bool value)
        {
            element.SetValue(IsMainMenuProperty, value);
        }

        /// <summary>
        /// Получить признак главного меню, установленный для элемента.
        /// </summary>
        public static bool GetIsMainMenu(CustomListBox element)
        {
            return (bool)element.GetValue(IsMainMenuProperty);
        }

        /// <summary>
        /// Аттач-свойство MenuId. 
        /// Изменение идентификатора Меню (CustomListBox) 
        /// </summary>
        public static readonly DependencyProperty MenuIdProperty =
            DependencyProperty.RegisterAttached("MenuId", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string)));

        /// <summary>
        /// Задать идентификатор для меню.
        /// </summary>
        /// <param name="element">Меню, у которого задается идентификатор</param>
        /// <param name="value">Устанавливаемое значение идентификатора.</param>
        public static void SetMenuId(CustomListBox element, string value)
        {
            element.SetValue(MenuIdProperty, value);
        }

        /// <summary>
        /// Получить идентификатор, установленный для меню.
        /// </summary>
        public static string GetMenuId(CustomListBox element)
        {
            return (string)element.GetValue(MenuIdProperty);
        }

        /// <summary>
        /// Аттач-свойство MenuName. 
        /// Задание имени Меню (CustomListBox) 
        /// </summary>
        public static readonly DependencyProperty MenuNameProperty =
            DependencyProperty.RegisterAttached("MenuName", typeof(string), typeof(MenuAttr), new PropertyMetadata(default(string), MenuNameChanged));

        /// <summary>
        /// Событие изменения имени меню. Добавление в список меню.
        /// </summary>
        /// <param name="d">Меню, у которого изменилось имя.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void MenuNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every name change adds the menu again, so renaming a menu leaves it in the list
            // twice; nothing here ever removes a menu.
            RegisteredMenus.Add((CustomListBox)d);
        }

        /// <summary>
        /// The collection is created here, before any MenuName change can add to it.
        /// </summary>
        static MenuAttr()
        {
            RegisteredMenus = new ObservableCollection<CustomListBox>();
        }

        /// <summary>
        /// The setter is private, so callers share one collection for the whole process and can
        /// only change its contents.
        /// </summary>
        public static ObservableCollection<CustomListBox> RegisteredMenus { get; private set; }

        /// <summary>
        /// Задать имя для меню.
        /// </summary>
        /// <param name="element">Меню, у которого задается имя</param>
        /// <param name="value">Устанавливаемое значение имени.</param>
        public static void SetMenuName(CustomListBox element, string value)
        {
            element.SetValue(MenuNameProperty, value);
        }

        /// <summary>
        /// Получить имя, установленный для меню.
        /// </summary>
        public static string GetMenuName(CustomListBox element)
        {
            return (string)element.GetValue(MenuNameProperty);
        }

        /// <summary>
        /// Аттач-свойство FixedElements.
        /// Количество жестко (постоянных) элементов меню
        /// </summary>
        public static readonly DependencyProperty FixedElementsProperty =
            DependencyProperty.RegisterAttached("FixedElements", typeof(int), typeof(MenuAttr), new PropertyMetadata(0));

        /// <summary>
        /// Задать жестко (постоянные) элементы меню для меню.
        /// </summary>
        /// <param name="element">Меню, у которого задаются постоянные элементы</param>
        /// <param name="value">Устанавливаемое значение постоянных элементов меню.</param>
        public static void SetFixedElements(CustomListBox element, int value)
        {
            element.SetValue(FixedElementsProperty, value);
        }

        /// <summary>
        /// Получить постоянные элементы, установленные для меню.
        /// </summary>
        public static int GetFixedElements(CustomListBox element)
        {
            // Defaults to 0, which lets every item of the menu be dragged and dropped.
            return (int)element.GetValue(FixedElementsProperty);
        }

        /// <summary>
        /// Static and strongly referenced, so elements added here stay reachable for the life of
        /// the process.
        /// </summary>
        private static readonly ObservableCollection<UIElement> _specialMenuItems = new ObservableCollection<UIElement>();
        /// <summary>
        /// Список элементов, для которых задана специальность элемента меню.
        /// </summary>
        public static ObservableCollection<UIElement> SpecialMenuItems
        {
            get { return _specialMenuItems; }
        }

        #region SpecialItem
        /// <summary>
        /// Аттач-свойств в котором определяется степень идентификации элемента как спецэлемента, такого как 
        /// кнопки ускоренного доступа, меню и пр.
        /// </summary>
        public static readonly DependencyProperty SpecialMenuItemProperty =
            DependencyProperty.RegisterAttached("SpecialMenuItem", typeof(SpecialMenuItem), typeof(MenuAttr), new PropertyMetadata(SpecialMenuItem.None, Changed));

        /// <summary>
        /// Событие при заполнении. 
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Content elements and other non-UIElement objects are skipped without error.
            var d2 = d as UIElement;
            if (d2 == null) return;

            // Added on every value change, including a reset to None, so one element can appear
            // here several times and is never removed.
            _specialMenuItems.Add(d2);
        }

        /// <summary>
        /// Задать специальность на элемент меню
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetSpecialMenuItem(this UIElement element, SpecialMenuItem value)
        {
            element.SetValue(SpecialMenuItemProperty, value);
        }

        /// <summary>
        /// Получить специальность с элемента меню
        /// </summary>
        public static SpecialMenuItem GetSpecialMenuItem(UIElement element)
        {
            return (SpecialMenuItem)element.GetValue(SpecialMenuItemProperty);
        }
        #endregion SpecialItem

        #region SpecialButtons
        private static readonly ObservableCollection<UIElement> _specialButtonItems = new ObservableCollection<UIElement>();
        /// <summary>
        /// Список элементов, для которых задана специальность кнопки.
        /// </summary>
        public static ObservableCollection<UIElement> SpecialButtonItems
        {
            get { return _specialButtonItems; }
        }

        /// <summary>
        /// Аттач-свойств в котором определяется степень идентификации элемента как спецэлемента, такого как кнопки ускоренного доступа, меню и пр.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty SpecialButtonItemProperty =
            DependencyProperty.RegisterAttached("SpecialButtonItem", typeof(SpecialButtonItem), typeof(MenuAttr), new PropertyMetadata(SpecialButtonItem.None, SpecialButtonChanged));

        /// <summary>
        /// Событие при заполнении.
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void SpecialButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as UIElement;
            if (item != null)
            {
                // Same rule as SpecialMenuItem: added on every change, duplicates possible, never
                // removed.
                _specialButtonItems.Add(item);
            }
        }

        /// <summary>
        /// Задать специальность на элемент меню
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetSpecialButtonItem(UIElement element, SpecialButtonItem value)
        {
            element.SetValue(SpecialButtonItemProperty, value);
        }

        /// <summary>
        /// Получить специальность с элемента меню
        /// </summary>
        public static SpecialButtonItem GetSpecialButtonItem(UIElement element)
        {
            return (SpecialButtonItem)element.GetValue(SpecialButtonItemProperty);
        }

        #endregion SpecialButtons

        #region MSD Work

        /// <summary>
        /// Аттач-свойств в котором определяется доступность данной команды при работе в разделе результатов MSD
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty IsMSDWorkProperty =
            DependencyProperty.RegisterAttached("IsMSDWork", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false, IsMSDWorkChanged));

        /// <summary>
        /// Событие при заполнении.
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void IsMSDWorkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The bindings have no Source, so they resolve against the element's DataContext,
            // which must expose HaveMsdData and IsGraduationMode.
            if ((bool)e.NewValue)
            {
                // Visible only when there is MSD data and graduation mode is off; the converter
                // combines the two values.
                var binding = new MultiBinding { Converter = Converters.BoolToVisibility };
                var bind2 = new Binding("HaveMsdData");
                // Negated so that graduation mode hides the command.
                var bind3 = new Binding("IsGraduationMode") { Converter = Converters.BoolToNot };
                binding.Bindings.Add(bind2);
                binding.Bindings.Add(bind3);
                // Replaces any Visibility binding already set, including one from IsPDAWork or
                // IsMsdOld on the same element; the last one set wins.
                BindingOperations.SetBinding(d, UIElement.VisibilityProperty, binding);
            }
            else
            {
                // Clearing returns Visibility to its local or default value and also removes a
                // Visibility binding set by IsPDAWork or IsMsdOld.
                BindingOperations.ClearBinding(d, UIElement.VisibilityProperty);
            }
        }

        /// <summary>
        /// Задать специальность для MSD Work
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetIsMSDWork(UIElement element, bool value)
        {
            element.SetValue(IsMSDWorkProperty, value);
        }

        /// <summary>
        /// Получить MSD Work
        /// </summary>
        public static bool GetIsMSDWork(UIElement element)
        {
            return (bool)element.GetValue(IsMSDWorkProperty);
        }

        #endregion MSD Work

        #region Outlined To old MSD
        /// <summary>
        /// Аттач-свойств в котором определяется обводка для данной команды при работе в разделе результатов MSD c устаревшим форматом данных
        /// </summary>
        public static readonly DependencyProperty IsMsdOldBorderProperty =
            DependencyProperty.RegisterAttached("IsMsdOldBorder", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false, IsMsdOldBorderChanged));
        /// <summary>
        /// Событие при заполнении.
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void IsMsdOldBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // true.Equals also treats a null or non-bool value as false instead of throwing.
            if (true.Equals(e.NewValue))
            {
                // Thickness is 1 when the data is in the old format, otherwise 0; the path
                // resolves through the DataContext.
                var binding = new Binding("MsdData.OldVersion") { Converter = BoolToThickness.Instance };
                BindingOperations.SetBinding(d, Border.BorderThicknessProperty, binding);
            }
            else
            {
                // Removes the binding, so thickness falls back to its local or default value.
                BindingOperations.ClearBinding(d, Border.BorderThicknessProperty);
            }
        }

        /// <summary>
        /// Задать обводку для устаревших данных MSD
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetIsMsdOldBorder(Border element, bool value)
        {
            element.SetValue(IsMsdOldBorderProperty, value);
        }

        /// <summary>
        /// Получить обводку для устаревших данных MSD
        /// </summary>
        public static bool GetIsMsdOldBorder(Border element)
        {
            return (bool)element.GetValue(IsMsdOldBorderProperty);
        }
        #endregion Outlined To old MSD

        #region Is MSD Old Data
        /// <summary>
        /// Аттач-свойств в котором определяется видимость элемента при работе в разделе результатов MSD c устаревшим форматом данных
        /// </summary>
        public static readonly DependencyProperty IsMsdOldProperty =
            DependencyProperty.RegisterAttached("IsMsdOld", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false, IsMsdOldChanged));
        /// <summary>
        /// Событие при заполнении.
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void IsMsdOldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shares the Visibility property with IsMSDWork and IsPDAWork, so these three must not
            // be combined on one element.
            if (true.Equals(e.NewValue))
            {
                // Visible only when MsdData.OldVersion is true; a null MsdData leaves the binding
                // without a value.
                var binding = new Binding("MsdData.OldVersion") { Converter = Converters.BoolToVisibility };
                BindingOperations.SetBinding(d, UIElement.VisibilityProperty, binding);
            }
            else
            {
                BindingOperations.ClearBinding(d, UIElement.VisibilityProperty);
            }
        }

        /// <summary>
        /// Задать видимость для устаревших данных MSD
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetIsMsdOld(UIElement element, bool value)
        {
            element.SetValue(IsMsdOldProperty, value);
        }

        /// <summary>
        /// Получить видимость для устаревших данных MSD
        /// </summary>
        public static bool GetIsMsdOld(UIElement element)
        {
            return (bool)element.GetValue(IsMsdOldProperty);
        }

        #endregion Is MSD Old Data

        #region PDA Work
        /// <summary>
        /// Аттач-свойств в котором определяется доступность данной команды при работе в разделе результатов PDA (данные 3D)
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty IsPDAWorkProperty =
            DependencyProperty.RegisterAttached("IsPDAWork", typeof(bool), typeof(MenuAttr), new PropertyMetadata(false, IsPDAWorkChanged));

        /// <summary>
        /// Событие при заполнении.
        /// </summary>
        /// <param name="d">Элемент, где заполняется.</param>
        /// <param name="e">Событие Изменения значения.</param>
        private static void IsPDAWorkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same rule as IsMSDWork, but checks 3D channels instead of MSD data.
            if ((bool)e.NewValue)
            {
                var binding = new MultiBinding { Converter = Converters.BoolToVisibility };
                // Channels3D is turned into a bool by ObjToBool before the two values are
                // combined.
                var bind2 = new Binding("Channels3D") { Converter = Converters.ObjToBool };
                var bind3 = new Binding("IsGraduationMode") { Converter = Converters.BoolToNot };
                binding.Bindings.Add(bind2);
                binding.Bindings.Add(bind3);
                // Replaces any Visibility binding set by IsMSDWork or IsMsdOld.
                BindingOperations.SetBinding(d, UIElement.VisibilityProperty, binding);
            }
            else
            {
                BindingOperations.ClearBinding(d, UIElement.VisibilityProperty);
            }
        }
        /// <summary>
        /// Задать специальность для PDA Work
        /// </summary>
        /// <param name="element">Элемент заполнения</param>
        /// <param name="value">Значение специальности</param>
        public static void SetIsPDAWork(UIElement element, bool value)
        {
            element.SetValue(IsPDAWorkProperty, value);
        }

        /// <summary>
        /// Получить PDA Work
        /// </summary>
        public static bool GetIsPDAWork(UIElement element)
        {
            return (bool)element.GetValue(IsPDAWorkProperty);
        }

        #endregion PDA Work
    }

    /// <summary>
    /// Converts in one direction only: true gives 1, anything else, including null, gives 0.
    /// </summary>
    class BoolToThickness : ValueConverter
    {
        private static BoolToThickness _instance;

        public static BoolToThickness Instance
        {
            // Lazy creation without a lock; two threads could each create an instance, which is
            // harmless for this stateless converter.
            get { return _instance ?? (_instance = new BoolToThickness()); }
        }

        private Thickness None = new Thickness(0);
        private Thickness One = new Thickness(1);
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true.Equals(value) ? One : None;
        }

    }
}
