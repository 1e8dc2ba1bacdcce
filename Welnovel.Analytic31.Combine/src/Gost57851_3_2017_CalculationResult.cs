namespace Welnovel.Analytic31.Combine.Calculations
{
    using System.Collections.Generic;

    using Welnovel.Chromatogram.Model;


    /// <summary>
    /// Результаты хроматографического анализа ГОСТ 57851.3-2017:
    /// Показатели испаряемости по температурам перегонки
    /// (температурам кипения) при нормальном атмосферном давлении
    /// и свойства керосиновых фракций нестабильного газового конденсата
    /// 
    /// Часть 3. Определение состава бензиновых и керосиновых фракций
    /// нестабильного газового конденсата методом газовой хроматографии
    /// </summary>
    public class Gost57851_3_2017_CalculationResult
    {
        /// <summary>
        /// Наименование группового УГС
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Условное наименование группового УГС
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Плотность анализируемого нестабильного газового конденсата
        /// </summary>
        public double Density { get; set; } = double.NaN;

        /// <summary>
        /// Holds the repeatability results for the sample.
        /// </summary>
        public RepeatabilityResult Repeatability { get; set; }

        /// <summary>
        /// Группы компонентов по температурам кипения или состав нестабильного газового конденсата (мас.доля)
        /// </summary>
        public CompositionResult Composition { get; set; }

        /// <summary>
        /// Holds the sulfur value as a DeltaValue for the sample.
        /// </summary>
        public DeltaValue Sulfur { get; set; }

        /// <summary>
        /// Collects the warnings raised while calculating this sample.
        /// </summary>
        public List<string> WarningMessages { get; set; }
    }
}
