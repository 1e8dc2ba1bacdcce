namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Tells which limit-calculation property a bound property depends on.
    /// </summary>
    public enum CalcLimitsDependencyType
    {
        /// <summary>
        /// Никакого зависимости мужду свойствами расчета пределов и объектом свойства нет
        /// </summary>
        None,
        /// <summary>
        /// Свойство расчета пределов IsEnabled показывает наличие измерительного модуля, содержащего микроячейку
        /// и наличия записанных хроматограмм
        /// </summary>
        IsEnabled,
        /// <summary>
        /// Свойство расчета пределов Visibility показывает наличие измерительного модуля, содержащего микроячейку
        /// и наличия записанных хроматограмм
        /// </summary>
        Visibility
    }
}
