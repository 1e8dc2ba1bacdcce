using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Данные компонента для расчета
    /// </summary>
    public class R59PeakObject
    {
        /// <summary>
        /// Одна из пар, по которым считается разрешение
        /// </summary>
        public string Name1 { get; set; }
        /// <summary>
        /// Одна из пар, по которым считается разрешение
        /// </summary>
        public string Name2 { get; set; }
        /// <summary>
        /// Концентрация во всех КГС
        /// </summary>
        public List<double> ConcStandardCol { get; set; }
        /// <summary>
        /// Данные по пробе
        /// </summary>
        public Samples SamplesData { get; set; }
        /// <summary>
        /// Разрешение
        /// </summary>
        public double Resolution { get; set; }
        /// <summary>
        /// Пики компонента
        /// </summary>
        public List<List<PeakWrapper>> PeaksWrappers { get; set; }
        /// <summary>
        /// Пики компонента
        /// </summary>
        public List<PeakWrapper> PeaksWrappers2 { get; set; }
        /// <summary>
        /// НЗ есть или нет
        /// </summary>
        public bool InHandBook { get; set; }
        /// <summary>
        /// Концетрация в пробе
        /// </summary>
        public double Conc { get; set; }
        /// <summary>
        /// Диапазоны концентраций
        /// </summary>
        public List<List<double>> ConcRanges { get; set; }
        /// <summary>
        /// Диапазоны концентраций, минимум
        /// </summary>
        public List<List<double>> ConcRangesMin { get; set; }
        /// <summary>
        /// Диапазоны концентраций, максимум
        /// </summary>
        public List<List<double>> ConcRangesMax { get; set; }
        /// <summary>
        /// Диапазоны концентраций S
        /// </summary>
        public List<List<double>> ConcRangesS { get; set; }
        /// <summary>
        /// Диапазон концентраций S, минимум
        /// </summary>
        public double ConcRangesSMin { get; set; }
        /// <summary>
        /// Диапазон концентраций S, максимум
        /// </summary>
        public double ConcRangesSMax { get; set; }
        /// <summary>
        /// Метрологические характеристики
        /// </summary>
        public List<List<double>> MetrologicalCharacteristics { get; set; }

        /// <summary>
        /// Метрологические характеристики S
        /// </summary>
        public List<List<double>> MetrologicalSCharacteristics { get; set; }
        /// <summary>
        /// Unlike its neighbours, this value has no description; use it as the name stands. It is a
        /// plain settable double with no range check, so it stays 0 until a calculation assigns it.
        /// A 0 here cannot be told apart from a computed zero.
        /// </summary>
        public double Kmid { get; set; }
        /// <summary>
        /// Относительное СКО результатов измерений
        /// </summary>
        public double Rk { get; set; }
        /// <summary>
        /// Неопределенность
        /// </summary>
        public double Uncertainty { get; set; }
        /// <summary>
        /// Нормированное СКО
        /// </summary>
        public double RkNorm { get; set; }
        /// <summary>
        /// Диапазон валидации минимум
        /// </summary>
        public double MolarConcRangeMin { get; set; }
        /// <summary>
        /// Диапазон валидации максимум
        /// </summary>
        public double MolarConcRangeMax { get; set; }
        /// <summary>
        /// Влезает в диапазон или нет
        /// </summary>
        public bool ConcInRange { get; set; }
        /// <summary>
        /// Если больше диапазона
        /// </summary>
        public string ConcMoreThanRange { get; set; }
        /// <summary>
        /// Если меньше диапазона
        /// </summary>
        public string ConcLessThanRange { get; set; }
        /// <summary>
        /// Кол-во точек градуировки
        /// </summary>
        public int CallibrationPointsCount { get; set; }
        /// <summary>
        /// Разные ли ГСО или нет
        /// </summary>
        public bool DifferentGSO { get; set; }
        /// <summary>
        /// Номера примечаний
        /// </summary>
        public List<string> NotesNumbers { get; set; }
        /// <summary>
        /// Детектор ПИД неисправен или нет
        /// </summary>
        public bool DetectorPIDError { get; set; }
        /// <summary>
        /// Детектор ПФД неисправен или нет
        /// </summary>
        public bool DetectorPFDError { get; set; }
        /// <summary>
        /// Сера или нет
        /// </summary>
        public bool IsSera { get; set; }
    }
}
