using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Display text comes from resources named "AsAlarmStatus_&lt;name&gt;" through
    /// ResourceEnumConverter.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum AsAlarmStatus
    {
        /// <summary>
        /// Ошибок нет
        /// </summary>
        Normal = 0,
        /// <summary>
        /// RUN команда пришла при выполнении
        /// </summary>
        SystemBusy,
        /// <summary>
        /// Прочие ошибки
        /// </summary>
        UnknownError,
        /// <summary>
        /// Системная ошибка прибора
        /// </summary>
        SystemError,
        /// <summary>
        /// Непонятная команда при вставке, неизвестная ошибка команды
        /// </summary>
        CommandError,
        /// <summary>
        /// Ошибка настройки данных при вставке
        /// </summary>
        DataSetupError,
        /// <summary>
        /// Состояние последовательности(в многократной вставке), состояние(кроме вставки игл) до 9
        /// </summary>
        Sequence,
        /// <summary>
        /// Ошибка буфера A
        /// </summary>
        SolventAError,
        /// <summary>
        /// Ошибка буфера B
        /// </summary>
        SolventBError,
        /// <summary>
        /// Ошибка мусорной воды
        /// </summary>
        WasteError,
        /// <summary>
        /// Ошибка включения
        /// </summary>
        InjectionMechanismError,
        /// <summary>
        /// Ошибка двигателя иглы
        /// </summary>
        InjectionMotorError,
        /// <summary>
        /// Ошибка двигателя поддона с образцом
        /// </summary>
        TrayMotorError,
        /// <summary>
        /// нет флакона для образцов
        /// </summary>
        NoSampleBottle,
        /// <summary>
        /// Нет флакона для буфера
        /// </summary>
        NoSolventBottle,
        /// <summary>
        /// Нет флакона для мусорного бака
        /// </summary>
        NoWasteBottle,
        /// <summary>
        /// В состоянии запуска после открытия (термометр переведется в это время)
        /// </summary>
        OpenTheDoorInRunning = 19,
        /// <summary>
        /// переведен в установку, когда не монтируется
        /// </summary>
        InstalledError,
        /// <summary>
        /// This value follows InstalledError and has the value 21.
        /// </summary>
        DataStoreError,
    }
}
