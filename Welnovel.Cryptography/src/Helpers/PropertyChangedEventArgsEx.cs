using System.ComponentModel;

namespace Welnovel.Cryptography.Helpers
{
    /// <summary>
    /// Расширенный класс аргументов события <see cref="INotifyPropertyChanged.PropertyChanged">PropertyChanged</see>.
    /// Все свойства класса создаются чтением.
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        /// <summary>
        /// Старое значение свойства.
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// Новое значение свойства.
        /// </summary>
        public object NewValue { get; private set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PropertyChangedEventArgsEx"/>,
        /// которые отображают имя свойства, предыдущее и текущее значения свойства.
        /// </summary>
        /// <param name="property">Имя свойства.</param>
        /// <param name="oldValue">Предыдущее значение свойства.</param>
        /// <param name="newValue">Новое значение свойства.</param>
        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue)
            : base(property)
        {
            // Values are stored as given, and value types are boxed, so handlers must cast them
            // back. Either value may be null, so a null OldValue does not by itself mean there was
            // no earlier value.
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
