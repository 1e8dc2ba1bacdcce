using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common.UserControls
{
    #region Attributes

    /// <summary>Атрибут для редактирования свойства.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InfoProperty : Attribute
    {
        /// <summary>Тип хоста менеджера ресурсов.</summary>
        private readonly Type _resourceManagerType;

        /// <summary>Создает экземпляр атрибута.</summary>
        /// <param name="resourceManagerType">Тип хоста менеджера ресурсов.</param>
        /// <param name="groupKey">Ключ поиска названия группы.</param>
        public InfoProperty(Type resourceManagerType, string groupKey)
        {
            _resourceManagerType = resourceManagerType;
            // The group display name is looked up once, when the attribute is built, using the
            // group key as the resource key.
            Group = groupKey == null ? null : GetStringResource(groupKey);
            GroupKey = groupKey;
        }


        /// <summary>Возвращает строку локализации.</summary>
        /// <param name="key">Ключ для поиска.</param>
        /// <returns>Найденная строка, ил null, если не найден.</returns>
        public string GetStringResource(string key)
        {
            return Utils.LookupResource(_resourceManagerType, key);
        }

        /// <summary>Группа свойств.</summary>
        public string Group { get; set; }

        /// <summary>Ключ для поиска группы.</summary>
        public string GroupKey { get; private set; }

        /// <summary>Имя редактируемого свойства.</summary>
        public string Name { get; set; }

        /// <summary>Порядок в группе.</summary>
        public int InGroupNumber { get; set; }
    }

    /// <summary>Атрибут класса для группы свойств.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InfoGroup : Attribute
    {
        /// <summary>Порядок вывода группы.</summary>
        private int _groupNumber;

        /// <summary>Конструктор атрибута группы.</summary>
        /// <param name="groupKey">Ключ поиска локализации.</param>
        public InfoGroup(string groupKey)
        {
            GroupKey = groupKey;
            IsNumberInit = false;
        }

        /// <summary>Конструктор атрибута группы.</summary>
        /// <param name="groupKey">Ключ поиска локализации.</param>
        /// <param name="groupNumber">Порядок вывода группы.</param>
        public InfoGroup(string groupKey, int groupNumber)
        {
            GroupKey = groupKey;
            GroupNumber = groupNumber;
            IsNumberInit = true;
        }

        /// <summary>Признак инициализации порядка группы при конструировании.</summary>
        public bool IsNumberInit { get; private set; }

        /// <summary>Порядок вывода группы. При записи устанавливает IsNumberInit в true.</summary>
        public int GroupNumber
        {
            get { return _groupNumber; }
            set
            {
                _groupNumber = value;
                // Any write to the number, including from the two-argument constructor, marks it
                // as explicitly set.
                IsNumberInit = true;
            }
        }

        /// <summary>Ключ для поиска локализации.</summary>
        public string GroupKey { get; private set; }

        /// <summary>Состояние раскрытия.</summary>
        public bool IsExpanded { get; set; }
    }

    /// <summary>Тип источника для отчета.</summary>
    public enum SourceType
    {
        /// <summary>Родитель.</summary>
        Parent,

        /// <summary>Дочерний.</summary>
        Child
    }

    /// <summary>Содержит свойство ссылки на объект с отчетами.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ReportTemplate : Attribute
    {
        /// <summary>Конструктор.</summary>
        /// <param name="source">Где хранится свойство с отчетом.</param>
        /// <param name="path">Путь к объекту свойства с отчетом.</param>
        public ReportTemplate(SourceType source, string path)
        {
            Source = source;
            Path = path;
        }

        /// <summary>Источник свойства отчета.</summary>
        public SourceType Source { get; set; }

        /// <summary>Путь к свойству отчету.</summary>
        public string Path { get; set; }
    }
    #endregion Attributes

    #region EditElements

    /// <summary>Элемент для редактирования свойства.</summary>
    public class EditElement : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>Признак видимости в редакторе.</summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(EditElement), new PropertyMetadata(true));
        #region Constant and static fields

        /// <summary>Геттер для свойства.</summary>
        private readonly Func<object> _getter;

        /// <summary>Сеттер для свойства .</summary>
        private readonly Action<object> _setter;

        #endregion Constant and static fields

        #region Constructors

        public EditElement(object source, Type propertyType, string propertyName, string name, string group, Func<object> getter,
                           Action<object> setter)
        {
            Source = source;
            PropertyName = propertyName;
            Name = name;
            Group = group;
            _getter = getter;
            _setter = setter;
            // The type is checked in a fixed order, and a property of any other type throws, which
            // stops the parse of the whole object.
            if (propertyType == typeof(string))
            {
                ValueType = ValueType.etString;
                return;
            }
            if (propertyType == typeof(bool))
            {
                ValueType = ValueType.etBool;
                return;
            }
            if (propertyType == typeof(int))
            {
                ValueType = ValueType.etInt;
                return;
            }
            if (propertyType == typeof(double))
            {
                ValueType = ValueType.etDouble;
                return;
            }
            // Only types deriving directly from Enum match, so a nullable enum is rejected.
            if (propertyType.BaseType == typeof(Enum))
            {
                ValueType = ValueType.etEnum;
                return;
            }
            throw new NotSupportedException(string.Format("Тип значения {0} не поддерживается редактором", propertyType));
        }
        #endregion Constructors

        #region Properties

        /// <summary>Видимость элемента для пользователя.</summary>
        public bool IsVisible
        {
            get { return (bool) GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>Тип редактируемого значения.</summary>
        public ValueType ValueType { get; private set; }

        /// <summary>Источник для редактирования.</summary>
        public object Source { get; private set; }

        /// <summary>Имя свойства источника.</summary>
        public string PropertyName { get; private set; }

        /// <summary>Имя свойства для редактирования.</summary>
        public string Name { get; private set; }

        /// <summary>Группа.</summary>
        public string Group { get; set; }

        /// <summary>Ключ группы.</summary>
        public string GroupKey { get; set; }

        /// <summary>Порядок вывода в группе.</summary>
        public int InGroupNumber { get; set; }

        /// <summary>Значение для редактирования.</summary>
        public object Value
        {
            // Reads the source property on every access, so the value is never cached.
            get { return _getter.Invoke(); }
            set { _setter.Invoke(value); }
        }
        #endregion Properties

        #region Methods

        /// <summary>Возвращает строку описания объекта.</summary>
        /// <returns>Строка описания объекта.</returns>
        public override string ToString()
        {
            return string.Format("{0}({1}) Тип={2}", Name, Group, ValueType);
        }

        /// <summary>Сообщает об изменении значения свойства.</summary>
        public void RaisePropertyChange()
        {
            // Raised from ParsedProperties when the source object reports a change, so bindings on
            // Value refresh.
            OnPropertyChanged("Value");
        }
        #endregion Methods

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Implementation of INotifyPropertyChanged

        /// <summary>Идентификатор отчета.</summary>
        public string CalculationId { get; private set; }

        /// <summary>Устанавливае тип ссылка на отчет.</summary>
        /// <param name="id">Идентификатор отчета.</param>
        public void SetReportType(string id)
        {
            // Overrides the type set in the constructor; the report editor is then chosen
            // regardless of the CLR type.
            ValueType = ValueType.etReport;
            CalculationId = id;
        }
    }

    public class GroupElements : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public GroupElements(string name, string groupKey)
        {
            Elements = new List<EditElement>();
            GroupKey = groupKey;
            Name = name;
        }

        /// <summary>Флаг раскрытия группы.</summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>Ключ группы.</summary>
        public string GroupKey { get; private set; }

        /// <summary>Имя группы.</summary>
        public string Name { get; set; }

        /// <summary>Порядок вывода группы.</summary>
        public int GroupNumber { get; set; }

        /// <summary>Свойства.</summary>
        public List<EditElement> Elements { get; private set; }

        /// <summary>Добавляет свойство вывода в группу.</summary>
        /// <param name="editElement">Свойство.</param>
        public void Add(EditElement editElement)
        {
            // Kept sorted by InGroupNumber, which fixes the order rows are built in.
            Elements.AddToOrderedCollection(editElement, a => a.InGroupNumber);
            // Each element's visibility follows the group's expanded state, so groups that start
            // collapsed show no fields.
            BindingOperations.SetBinding(editElement, EditElement.IsVisibleProperty,
                    new Binding("IsExpanded")
                    {
                        Source = this
                    });
        }

        /// <summary>Возвращает строку описания объекта.</summary>
        /// <returns>Строки описания объекта</returns>
        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Elements.Count);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    #endregion EditElements

    public class ParsedProperties
    {
        private readonly Dictionary<string, InfoGroup> _groupDic = new Dictionary<string, InfoGroup>();

        public ParsedProperties()
        {
            Groups = new List<GroupElements>();
        }

        /// <summary>Разбор группы атрибутов редактирования и их добавление к родительскому списку.</summary>
        /// <param name="source">Класс-источник..</param>
        public void ParseInfoGroup(object source)
        {
            if (source == null)
            {
                return;
            }

            var iNotify = source as INotifyPropertyChanged;
            if (iNotify != null)
            {
                // Removing first keeps a single handler per source when the same object is parsed
                // again.
                iNotify.PropertyChanged -= propChanged_PropertyChanged;
                iNotify.PropertyChanged += propChanged_PropertyChanged;
            }

            object[] attrs = source.GetType().GetCustomAttributes(typeof (InfoGroup), true);
            // Implicit numbers count only attributes of this type that have no explicit number,
            // starting from 0 for each object, so numbers from different nested types can
            // coincide.
            int order = 0;
            foreach (InfoGroup infoGroup in attrs)
            {
                // First registration wins; a later type using the same key cannot change its order
                // or expansion.
                if (!_groupDic.ContainsKey(infoGroup.GroupKey))
                {
                    if (!infoGroup.IsNumberInit)
                    {
                        infoGroup.GroupNumber = order++;
                    }
                    _groupDic.Add(infoGroup.GroupKey, infoGroup);
                }
            }
        }

        /// <summary>Возвращает набор новых групп.</summary>
        public List<GroupElements> Groups { get; private set; }

        /// <summary>Источник свойств для анализа атрибутов.</summary>
        public object Source { get; private set; }

        /// <summary>Добавляет свойство в группу.</summary>
        /// <param name="editElement">Свойство.</param>
        public void Add(EditElement editElement)
        {
            string key = editElement.GroupKey;
            // Groups are matched by key, and elements without a key share one group whose key is
            // null.
            var group = Groups.FirstOrDefault(a => a.GroupKey == key);
            if (group == null)
            {
                // An unregistered key falls back to number 0, collapsed.
                InfoGroup infoGroup = GetGroupInfo(key);
                group = new GroupElements(editElement.Group, key)
                {
                    GroupNumber = infoGroup.GroupNumber,
                    IsExpanded = infoGroup.IsExpanded
                };
                // Sorted by GroupNumber, which decides the order of group headers in the editor.
                Groups.AddToOrderedCollection(group, a => a.GroupNumber);
            }
            group.Add(editElement);
        }

        /// <summary>Возвращает информацию о группе, найденной по ключу.</summary>
        /// <param name="groupKey">Ключ группы,</param>
        /// <returns>Информация группы или значение по умолчанию.</returns>
        private InfoGroup GetGroupInfo(string groupKey)
        {
            if (groupKey == null)
            {
                return new InfoGroup(null, 0);
            }
            if (!_groupDic.ContainsKey(groupKey))
            {
                return new InfoGroup(null, 0);
            }
            return _groupDic[groupKey];
        }

        /// <summary>Возвращает строку описания объекта.</summary>
        /// <returns>Строка описания объекта.</returns>
        public override string ToString()
        {
            return string.Format("{0} Групп={1}", Source, Groups.Count);
        }

        /// <summary>Обработчик PropertyChanged.</summary>
        /// <param name="sender">Источник.</param>
        /// <param name="e">Параметры.</param>
        private void propChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propName = e.PropertyName;

            foreach (var group in Groups)
            {
                foreach (var element in group.Elements)
                {
                    // Matches on both the owning object and the property name, since nested
                    // objects can have properties with the same name.
                    if (element.Source == sender && element.PropertyName == propName)
                    {
                        element.RaisePropertyChange();
                    }
                }
            }
        }
    }
}
