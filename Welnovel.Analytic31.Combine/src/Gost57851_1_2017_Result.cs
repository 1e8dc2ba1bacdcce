using System.Collections.Generic;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_1_2017_Result
    {
        /// <summary>
        ///     Предварительная дегазация
        /// </summary>
        public Gost57851_1_2017_CalculationResult DegassingGas { get; set; }

        /// <summary>
        ///     Физико-химические характеристики для идеального состояния
        /// </summary>
        public Gost31369Parameters21 PhysicalCharacteristicsIdeal { get; set; }

        /// <summary>
        ///     Физико-химические характеристики для реального состояния
        /// </summary>
        public Gost31369Parameters21 PhysicalCharacteristicsReal { get; set; }

        /// <summary>
        ///     Список сообщений об ошибках
        /// </summary>
        public List<string> WarningMessages { get; set; }
    }
}
