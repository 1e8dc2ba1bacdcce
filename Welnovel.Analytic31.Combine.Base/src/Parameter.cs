namespace Welnovel.Analytic31.Combine.Base
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Параметр расчета (как копия класса в CombineStream, 157). Значение не простого типа хранится
    /// при сохранении строкой EnumString ("Тип_Значение").
    /// </summary>
    [Serializable]
    public class Parameter : INotifyPropertyChanged
    {
        private string _name;
        private object _value;
        private List<string> _values;
        private bool _isNotDirectEdit;
        private bool _isLock;
        private ActionId _action;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [XmlIgnore]
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Значение для XML: простые типы и строки; прочие хранятся в EnumString.
        /// </summary>
        [XmlElement("Value")]
        [Browsable(false)]
        public object XmlValue
        {
            get { return Value == null || Value is string || Value.GetType().IsPrimitive ? Value : null; }
            set { Value = value; }
        }

        /// <summary>
        /// Дополнительное значение (например, список файлов через "|").
        /// </summary>
        public string ValueEx { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public string EnumString { get; set; }

        /// <summary>
        /// Варианты значения для выбора.
        /// </summary>
        public List<string> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
            }
        }

        public bool IsNotDirectEdit
        {
            get { return _isNotDirectEdit; }
            set
            {
                _isNotDirectEdit = value;
                OnPropertyChanged("IsNotDirectEdit");
            }
        }

        /// <summary>
        /// Параметр не редактируется пользователем.
        /// </summary>
        public bool IsLock
        {
            get { return _isLock; }
            set
            {
                _isLock = value;
                OnPropertyChanged("IsLock");
            }
        }

        /// <summary>
        /// Действие редактора настроек для параметра.
        /// </summary>
        public ActionId Action
        {
            get { return _action; }
            set
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }

        /// <summary>
        /// Значение параметра как T; def, если значение другого типа.
        /// </summary>
        public T ValueAs<T>(T def)
        {
            return Value is T ? (T)Value : def;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
