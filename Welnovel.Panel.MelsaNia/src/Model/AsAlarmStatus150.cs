using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Values are explicit device codes with gaps between 3 and 10. Display text comes from
    /// resources named "AsAlarmStatus150_&lt;name&gt;".
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum AsAlarmStatus150
    {
        /// <summary>
        /// ошибок нет
        /// </summary>
        Normal = 0,
        /// <summary>
        ///  Нераспознанная команда (хост далеко)
        /// </summary>
        UnknownCommand = 1,
        /// <summary>
        /// Анализ процесса, прибор в канале (AS занят, чтобы воздержаться от зонда)
        /// </summary>
        SystemBusy = 2,
        /// <summary>
        /// Образец диска не установлен
        /// </summary>
        NoSampleTray = 3,
        /// <summary>
        /// сбой двигателя X
        /// </summary>
        XMotorError = 10,
        /// <summary>
        /// Ошибка двигателя Y
        /// </summary>
        YMotorError = 11,
        /// <summary>
        /// Ошибка двигателя Z
        /// </summary>
        ZMotorError = 12,
        /// <summary>
        /// Сбой двигателя захвата
        /// </summary>
        GripperMotorError = 13,
        /// <summary>
        /// При перезагрузке образца флакона, чтобы двигаться в исходное положение получить ошибку, игла управления не удалась
        /// </summary>
        InitializeError = 14,
        /// <summary>
        /// нет флакона для образцов
        /// </summary>
        NoSampleBottle = 15,
        /// <summary>
        /// Ошибка накопителя
        /// </summary>
        DataStoreError = 16,
        /// <summary>
        /// Не считывать штрихкод, ошибка
        /// </summary>
        BarcodeReadingError = 17,
        /// <summary>
        /// Сбой мешалки
        /// </summary>
        MixingMotorError = 18,
        /// <summary>
        /// Двигатели считывающего штрихкод, сбой освобождающе состояние
        /// </summary>
        BarcodeReadingMotorError = 19,
        /// <summary>
        /// Поворотная мотор считывающего штамко, сбой освобождающе состояние
        /// </summary>
        BarcodeTurningMotorError = 20,
        /// <summary>
        /// Регулирование температуры нагрева; состояние нужно перезапустить
        /// </summary>
        HeatingControlError = 21,
        /// <summary>
        /// Сбой диска образца температуры выше 100
        /// </summary>
        SampleTrayTemperatureOver100 = 22,
        /// <summary>
        /// Другие неисправное оборудование связи; состояние освобождения
        /// </summary>
        OptionsCommunicationError = 23,
        /// <summary>
        /// Ошибка при запуске калибровки положения (статус ошибки, он не в состоянии чтения калибровочный файл?)
        /// </summary>
        CalibrationError = 24,
        /// <summary>
        /// При установке метки считывания бар-кода, вставка не-एचa растрового типа номер 20, 25 код
        /// </summary>
        BarcodeTypeError = 25,
    }
}
