using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ИТК, по НТД: АСТМ 7500-24
    /// </summary>
	public class Astm7500_24
	{
        /// <summary>
        /// Идентификатор расчета.
        /// </summary>
        public const string Id = "Astm7500_24";

        /// <summary>
        /// Версия расчета для сервера.
        /// </summary>
        public const int Version = 13;

        /// <summary>
        /// Получение кофнтруктора расчета с параметрами расчета по умолчанию.
        /// </summary>
        public static CalculationSettings DefaultSettings()
		{
			// Uses Astm7500Config defaults, the same parameter set as Astm7500_15.
			return new CalculationSettings
				{
					Id = Id,
					Version = Version,
					IsActive = true,
					IsEnabled = true,
					Parameters = new ObservableCollection<Parameter>(Astm7500Config.DefaultParameters())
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
			// Reuses the Astm7500_15 routine in full; only the Id differs, so the section and its
			// reference lookup are keyed by this Id.
			return Astm7500_15.ComposeReportSection(data, settings, Id, calcName);
		}
	}
}
