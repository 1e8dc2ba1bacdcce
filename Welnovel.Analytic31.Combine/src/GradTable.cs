using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Градуировочная таблица
    /// </summary>
    public class GradTable
    {
        /// <summary>
        /// Показываемое название компонента
        /// </summary>
        public string PeakName { get; set; }
        /// <summary>
        /// Градуировочная таблица с концентрациями
        /// </summary>
        public List<GradTableChildConc> PeakDataConc { get; set; }
    }

    /// <summary>
    /// Градуировочная таблица. Таблица по пикам
    /// </summary>
    public class GradTableChildConc
    {
        /// <summary>
        /// Концентрация
        /// </summary>
        public double Concentration { get; set; }
        /// <summary>
        /// Расчетная концентрация
        /// </summary>
        public double ConcentrationCalc { get; set; }
        /// <summary>
        /// ОСКО
        /// </summary>
        public double Osko { get; set; }
        /// <summary>
        /// Коэффициент Стьюдента (F)
        /// </summary>
        public double OskoFact { get; set; }
        /// <summary>
        /// Результат
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Средняя площадь
        /// </summary>
        public double AverageArea { get; set; }
        /// <summary>
        /// Массив данных
        /// </summary>
        public List<GradTableChild> PeakData { get; set; }
        /// <summary>
        /// Скорректированная концентрация
        /// </summary>
        public double ResultReportConcentration { get; set; }
    }

    /// <summary>
    /// Градуировочная таблица. Данные
    /// </summary>
    public class GradTableChild
    {
        /// <summary>
        /// Номер хроматограммы
        /// </summary>
        public string ChromNumber { get; set; }
        /// <summary>
        /// Дата и время
        /// </summary>
        public string DateTime { get; set; }
        /// <summary>
        /// Площадь пика
        /// </summary>
        public double Area { get; set; }
        /// <summary>
        /// К = S / C
        /// </summary>
        public double K { get; set; }
    }
}
