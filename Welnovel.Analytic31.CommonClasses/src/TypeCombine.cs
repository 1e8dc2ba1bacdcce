namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// ProcessBySample is the default value; each member groups calculations by a different source.
    /// </summary>
    public enum TypeCombine
    {
        /// <summary>
        /// Комбинация расчётов по пробам
        /// </summary>
        ProcessBySample,
        /// <summary>
        /// Комбинация расчётов по ПХ
        /// </summary>
        Prev,
        /// <summary>
        /// Комбинация расчётов по эталонным серям
        /// </summary>
        Standart,
        /// <summary>
        /// Комбинация расчётов по общим серям при Загрузке+Запуск
        /// </summary>
        Planner, 
        /// <summary>
        /// Комбинация расчетов по паспортам
        /// </summary>
        Passport
    }
}
