using Welnovel.Panel.Common.Helpers;
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Хранилище значений.
    /// </summary>
    public interface IPeripheralStorage
    {
        /// <summary>
        /// Значение по имени.
        /// При обращении к несуществующему значению (как при get, так и при set) - оно создается
        /// get возвращает строку.Empty
        /// 
        /// Обаботать значения, при которых у него нет того, что требует данный плагин, обработать корректно.
        /// Ошибка считывания параметров: записать это в лог, провести корректную очистку, анализ все равно считается состоявшимся.
        /// </summary>
        /// <param name="id">Имя значения</param>
        /// <returns>Значение</returns>
        string this[string id] { get; set; }

        /// <summary>
        /// Событие, которое производится при сигнализации.
        /// </summary>
        event Action<IPeripheralStorage> Saving;

        /// <summary>
        /// Все элементы хранилища.
        /// Никогда не бывает нулевым значением.
        /// </summary>
        List<SerializableKeyValuePair<string, string>> Items { get; }
    }
}
