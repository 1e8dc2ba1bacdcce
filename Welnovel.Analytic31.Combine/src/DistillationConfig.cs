using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class DistillationConfig : DistillationConfigBase
	{
		/// <summary>
		/// Создать запись с параметрами для перегонки
		/// </summary>
		/// <param name="combineSettings">Общий словарь параметров</param>
		/// <param name="id">Для какой цели формируется запись</param>
		public DistillationConfig(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id, calcName)
		{
			// Always reads the Distillation settings entry, whatever id is passed; First throws
			// when that entry is absent.
			var settings = combineSettings.Calculations.First(cs => cs.Id == Distillation.Id);
			NormDetectorId = settings.Parameters.GetValueOrDefault<string>(
				"DistillationNormDetector",
				Properties.Resources.DistillationNormDetectorDefault);
		}

        /// <summary>
		/// Расчет норм выхода на детектор по этой идентификации
		/// </summary>
		public string NormDetectorId { get; }
    }
}
