namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Калибровки
    /// </summary>
    public enum AsCalibration
    {
        /// <summary>
        /// 1 - передний автосамплер высота шприца
        /// </summary>
        FrontAutosamplerInjectionHeightCalibration = 0x00,
        /// <summary>
        /// 2 - Передний автопробоотборник высота бутылки для образца
        /// </summary>
        FrontAutosamplerSampleBottleHeightCalibration = 0x01,
        /// <summary>
        /// 3 - Задний автосамплер высота шприца
        /// </summary>
        BackAutosamplerInjectionHeightCalibration = 0x02,
        /// <summary>
        /// 4 - Задний автосамплер высота бутылки для образца
        /// </summary>
        BackAutosamplerSampleBottleHeightCalibration = 0x03,
        /// <summary>
        /// 5 - лоток для образца калибровки шаг 1
        /// </summary>
        A150SampleTrayCalibrationStep1 = 0x04,
        /// <summary>
        /// 6 - лоток для образца калибровки шаг 2
        /// </summary>
        A150SampleTrayCalibrationStep2 = 0x05,
        /// <summary>
        /// 7 - лоток для образца калибровки шаг 3
        /// </summary>
        A150SampleTrayCalibrationStep3 = 0x06,
        /// <summary>
        /// 8 - лоток для образца калибровки шаг 4
        /// </summary>
        A150SampleTrayCalibrationStep4 = 0x07,
        /// <summary>
        /// 9 - Передний автосамплер калибровки
        /// </summary>
        FrontAutosamplerSampleCalibration = 0x08,
        /// <summary>
        /// 10 - Задний автосамплер калибровки
        /// </summary>
        BackAutosamplerSampleCalibration = 0x09,
        /// <summary>
        /// 11 - Считывание штриход этикетки калибровки
        /// </summary>
        BarcodeReadingCalibration = 0x0A,
        /// <summary>
        /// 12 - Готовьтесь для калибровки (включает Z-очки управления точечной калибровки)
        /// </summary>
        PrepareForCalibration = 0x0B,
        /// <summary>
        /// 13 – калибровка установки
        /// </summary>
        CalibrationReset = 0x0C
    }

}
