using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Flat holder of per-component results for the report: for each gas a measured volume, its
    /// norm, a result text and an expanded uncertainty. Oxygen and argon have no own volume
    /// property, only the combined oxygen-plus-argon one, and the nitrogen and carbon dioxide
    /// volumes include carbon monoxide.
    /// </summary>
    public class AllCalcVariables
    {
        /// <summary>
        /// Объем Гелия на сухое вещество
        /// </summary>
        public double HeliumVolumeDrySubstance { get; set; }
        /// <summary>
        /// Норма Гелия
        /// </summary>
        public double NormHelium { get; set; }
        /// <summary>
        /// Результат Гелия
        /// </summary>
        public string ResultHelium { get; set; }
        /// <summary>
        /// Расширенная неопределенность Гелия
        /// </summary>
        public DeltaValueRounded ConcUncHelium { get; set; }
        /// <summary>
        /// Объем Водорода
        /// </summary>
        public double HydrogenVolume { get; set; }
        /// <summary>
        /// Норма Водорода
        /// </summary>
        public double NormHydrogen { get; set; }
        /// <summary>
        /// Результат Водорода
        /// </summary>
        public string ResultHydrogen { get; set; }
        /// <summary>
        /// Расширенная неопределенность Водорода
        /// </summary>
        public DeltaValueRounded ConcUncHydrogen { get; set; }
        /// <summary>
        /// Объем Азота + CO
        /// </summary>
        public double NitrogenVolume { get; set; }
        /// <summary>
        /// Норма Азота + CO
        /// </summary>
        public double NormNitrogen { get; set; }
        /// <summary>
        /// Результат Азота + CO
        /// </summary>
        public string ResultNitrogen { get; set; }
        /// <summary>
        /// Расширенная неопределенность Азота
        /// </summary>
        public DeltaValueRounded ConcUncNitrogen { get; set; }
        /// <summary>
        /// Норма Кислорода
        /// </summary>
        public double NormOxygen { get; set; }
        /// <summary>
        /// Результат Кислорода
        /// </summary>
        public string ResultOxygen { get; set; }
        /// <summary>
        /// Расширенная неопределенность Кислорода
        /// </summary>
        public DeltaValueRounded ConcUncOxygen { get; set; }
        /// <summary>
        /// Объем Кислорода + Аргона
        /// </summary>
        public double OxygenPlusArgonVolume { get; set; }
        /// <summary>
        /// Норма Кислорода + Аргона
        /// </summary>
        public double NormOxygenPlusArgon { get; set; }
        /// <summary>
        /// Результат Кислорода + Аргона
        /// </summary>
        public string ResultOxygenPlusArgon { get; set; }
        /// <summary>
        /// Расширенная неопределенность Кислорода + Аргона
        /// </summary>
        public DeltaValueRounded ConcUncOxygenPlusArgon { get; set; }
        /// <summary>
        /// Норма Аргона
        /// </summary>
        public double NormArgon { get; set; }
        /// <summary>
        /// Результат Аргона
        /// </summary>
        public string ResultArgon { get; set; }
        /// <summary>
        /// Расширенная неопределенность Аргона
        /// </summary>
        public DeltaValueRounded ConcUncArgon { get; set; }
        /// <summary>
        /// Объем Углекислого газа + СО
        /// </summary>
        public double Co2PlusCoVolume { get; set; }
        /// <summary>
        /// Норма Углекислого газа + СО
        /// </summary>
        public double NormCo2PlusCo { get; set; }
        /// <summary>
        /// Результат Углекислого газа + СО
        /// </summary>
        public string ResultCo2PlusCo { get; set; }
        /// <summary>
        /// Расширенная неопределенность Углекислого газа
        /// </summary>
        public DeltaValueRounded ConcUncCo2PlusCo { get; set; }
        /// <summary>
        /// Объем Углеводородов
        /// </summary>
        public double HydrocarbonVolume { get; set; }
        /// <summary>
        /// Норма Углеводородов
        /// </summary>
        public double NormHydrocarbon { get; set; }
        /// <summary>
        /// Результат Углеводородов
        /// </summary>
        public string ResultHydrocarbon { get; set; }
        /// <summary>
        /// Расширенная неопределенность Углеводородов
        /// </summary>
        public DeltaValueRounded ConcUncHydrocarbon { get; set; }
        /// <summary>
        /// Объем Паров воды
        /// </summary>
        public double WaterVapourVolume { get; set; }
        /// <summary>
        /// Норма Паров воды
        /// </summary>
        public double NormWater { get; set; }
        /// <summary>
        /// Результат Паров воды
        /// </summary>
        public string ResultWater { get; set; }
        /// <summary>
        /// Расширенная неопределенность Паров воды
        /// </summary>
        public DeltaValueRounded ConcUncWater { get; set; }
        /// <summary>
        /// Объем Неона
        /// </summary>
        public double NeonVolume { get; set; }
        /// <summary>
        /// Норма Неона
        /// </summary>
        public double NormNeon { get; set; }
        /// <summary>
        /// Результат Неона
        /// </summary>
        public string ResultNeon { get; set; }
        /// <summary>
        /// Расширенная неопределенность Неона
        /// </summary>
        public DeltaValueRounded ConcUncNeon { get; set; }

    }
}
