using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ИТК по АСТМ 7213/23/3710.
    /// </summary>
    public class Astm7213_23
    {
        /// <summary>
        /// Идентификатор расчета.
        /// </summary>
        public const string Id = "Astm7213_23";

        /// <summary>
        /// Версия расчета для сервера.
        /// </summary>
        public const int Version = 12;

        /// <summary>
        /// Получение кофнтруктора расчета с параметрами расчета по умолчанию.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // Settings are active and enabled by default and take the parameter list from
            // Astm7213Config, while Id and Version identify this calculation to the server.
            return new CalculationSettings
                       {
                           Id = Id,
                           Version = Version,
                           IsActive = true,
                           IsEnabled = true,
                           Parameters = new ObservableCollection<Parameter>(Astm7213Config.DefaultParameters())
                       };
        }

        /// <summary>
        /// Создает и возвращает раздел отчета по данному расчета.
        /// </summary>
        /// <param name="data">Совокупность всех загруженных хроматограмм и результатов их обработки.</param>
        /// <param name="settings">Настройки расчетов.</param>
        /// <param name="calcName">Название расчета.</param>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // No report logic of its own: the work is delegated to Astm7213_15 with this class's
            // Id, so the section carries this Id while the shared routine does the calculation.
            return Astm7213_15.ComposeReportSection(data, settings, Id, calcName);
        }
    }
}
