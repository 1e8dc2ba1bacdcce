namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Параметры для режимов и программ
    /// </summary>
    public struct ParameterInfoStruct
    {
        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name;
        /// <summary>
        /// Мин. значение
        /// </summary>
        public object Min;
        /// <summary>
        /// Макс. значение
        /// </summary>
        public object Max;
        /// <summary>
        /// Значение с форматом
        /// </summary>
        public string ValueFormat;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя парамета</param>
        /// <param name="min">Мин. значение</param>
        /// <param name="max">Макс. значение</param>
        /// <param name="valueFormat">Значение с форматом</param>
        public ParameterInfoStruct(string name, object min, object max, string valueFormat)
        {
            // Min and Max are boxed and may hold int or float, so callers must compare them with a
            // matching type.
            Name = name;
            Min = min;
            Max = max;
            ValueFormat = valueFormat;
        }
    }
}
