namespace Welnovel.Panel.MelsaNia.Helpers
{
    /// <summary>
    /// Интерфейс оборачивает свойство из объекта Device (например пароль администратора) в ParamPropertyWrapper, который интегрирует данное свойство в базовый класс шкафа
    /// Полезен когда свойство пароля описано через атрибут или статическое свойство и не может быть привязано с помощью интерфейса INotifyPropertyChanged, как, например, свойство AdminPassword
    /// </summary>
    public interface IPropertyMap
    {
        /// <summary>
        /// Свойство заплатки синхронизирует данные от устройства
        /// </summary>
        void ToMember();
        /// <summary>
        /// Свойство заплатки синхронизирует данные от базового класса
        /// </summary>
        void ToOwner();
    }
}
