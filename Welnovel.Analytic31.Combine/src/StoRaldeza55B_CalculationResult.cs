using System.Collections.Generic;

using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Результат расчета одного показателя для "ГОСТ Р 55998-2014 Газоконденсат нестабильный. Разгонка | ГОСТ Р ISO 3405-2011 Топлива. Разгонка"
    /// </summary>
    public class StoRaldeza55B_CalculationResult
    {
        /// <summary>
        /// Полное имя дистиллируемого продукта
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Короткое имя дистиллируемого продукта
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Результаты расчета Сходимости | Воспроизводимости
        /// </summary>
        public RepeatabilityResult Repeatability { get; set; }

        /// <summary>
        /// Результат такта расчета состава
        /// </summary>
        public CompositionResult Composition { get; set; }

        /// <summary>
        /// Содержание сероводорода в УГК
        /// </summary>
        public DeltaValue Sulfur { get; set; }

        /// <summary>
        /// Плотность УГК 20 град.г/мл
        /// </summary>
        public double Density { get; set; } = double.NaN;

        /// <summary>
        /// Коллекция сообщений
        /// </summary>
        public List<string> WarningMessages { get; set; }
    }
}
