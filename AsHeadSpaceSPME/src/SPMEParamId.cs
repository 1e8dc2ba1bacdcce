namespace AsHeadSpaceSPME
{
    /// <summary>
    /// Идентификаторы параметров
    /// </summary>
    public enum SPMEParamId
    {   
        /// <summary>
        /// Температура очистки. Установка
        /// </summary> 
        CleanTempSet = 1,

        /// <summary>
        /// Температура очистки. Текущее значение
        /// </summary> 
        CleanTemp,        

        /// <summary>
        /// Температура термостата. Установка
        /// </summary> 
        ThermoTempSet,

        /// <summary>
        /// Температура термостата. Текущее значение
        /// </summary> 
        ThermoTemp,

        /// <summary>
        /// Скорость шейкера. Установка
        /// </summary> 
        ShakerSpeedSet,

        /// <summary>
        /// Скорость шейкера. Текущее значение
        /// </summary> 
        ShakerSpeed
    }
}
