namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Тип параметра.
    /// </summary>
    public enum ParameterType {
        /// <summary>
        /// Перечисляемый.
        /// </summary>
        Enum = 51,
        /// <summary>
        /// Логический.
        /// </summary>
        Bool = 85,
        /// <summary>
        /// Целочисленный.
        /// </summary>
        Int = 170,
        /// <summary>
        /// Вещественный.
        /// </summary>
        Double = 255
    }
}
