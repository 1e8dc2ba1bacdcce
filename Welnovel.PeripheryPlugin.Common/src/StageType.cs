using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Типы стадий.
    /// </summary>
    [Flags]
    public enum StageType
    {
        /// <summary>
        /// Общие параметры
        /// </summary>
        Common = 0x01,

        /// <summary>
        /// Подготовка
        /// </summary>
        Prepare = 0x02,

        /// <summary>
        /// Анализ
        /// </summary>
        Analysis = 0x04,

        /// <summary>
        /// Отбор части раствора для последующего анализа
        /// </summary>
        Sampling = 0x08,

        /// <summary>
        /// Способ пробоподготовки.
        /// </summary>
        SamplePreparation = 0x10,

        /// <summary>
        /// Промывка (air, sample, solvent and top washing stages).
        /// </summary>
        Host = 0x20,

        /// <summary>
        /// Общие параметры метода (CommonParameters).
        /// </summary>
        Dynamic = 0x40,

        /// <summary>
        /// Ввод пробы.
        /// </summary>
        Injection = 0x80,

        /// <summary>
        /// Стадия с номером виалы.
        /// </summary>
        VialNumber = 0x100,

        /// <summary>
        /// Продувка шприца.
        /// </summary>
        Blowdown = 0x200,

        /// <summary>
        /// Внутренние настройки метода (общие параметры AS3DU2ThermoAux).
        /// </summary>
        InnerSettings = 0x400,

        /// <summary>
        /// Подготовительная проверка (термообработка иглы AS3DU2ThermoAux).
        /// </summary>
        Validation = 0x800
    }
}
