using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
	/// <summary>
	/// Перегонка
	/// </summary>
	/// <remarks>
	/// В расчетах используются данные от пользователя без каких-либо изменений!
	/// Если только придется как-либо их менять, или корректировать,
	/// то посл такой операции (коррекции), ССЫЛКУ НА ОБЪЕКТ МЕНЯТЬ НЕЛЬЗЯ!!!
	/// </remarks>
	public static class Distillation
	{
		public const string Id = "Distillation";
        public const int Version = 10;
		private static string _calcName;

		/// <summary>
		/// Параметры расчета перегонки
		/// </summary>
        public static Base.CalculationSettings DefaultSettings()
        {
            return new Base.CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Base.Parameter>(DistillationDefaultParameters.GetDefaultParameters()),
            };
        }

		/// <summary>
		/// Концентрация, средняя температура кипения
		/// </summary>
		public static ReportHelper.ReportSection GetReportSection(Base.CombineData data, CombineSettings settings, string calcName)
		{
			// Stored in a static field, so report sections built at the same time overwrite each
			// other's calculation name.
			_calcName = calcName;
			var resultSection = new ReportHelper.ReportSection
			{
				Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = Base.CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new System.Collections.Generic.List<ReportHelper.ReportSubSection>(),
            };

			// With no chromatogram selected, only an empty section with a message is returned.
			if (data.Package.Chromatogram.Number == 0)
			{
				return resultSection.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
			}

			var distComponents = DistillationCommonFunctions.GetDistillationComponents
                (settings, Id, _calcName, 20.0, 25.0);
			// For this report a component is corrected only when its extras include the AbsoluteDC
			// flag.
			distComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
			var config = new DistillationConfig(settings, Id, _calcName);
			var baseCalculator = new DistillationBaseCalculator(distComponents, config);
			var distResults = new System.Collections.Generic.List<DistillationPackageResult>();
			// Поскольку данные считаются по разным патчам, и каждый раз выдает двойную 
			// ошибку, то эту ошибку записываем в пакет, но выводим ее в форму только при 
			// окончательном исходе - если патч не пустой и можно считать результат
			var packagesErrors = new System.Collections.Generic.List<string>();
             DistillationCommonFunctions.DistillationHandleError(resultSection, () =>
            {
                var package = DistillationCommonFunctions.MakePackage
                    (data.Package.AllChromatograms.ToArray(), config.NormDetectorId, out var errno);
                packagesErrors.AddRange(errno);
                // Distillation runs only when the package was built and no errors were reported.
                if (package != null && packagesErrors.Count() < 1)
                {
                        // Выбор варианта фракционного состава или концентрации (в %)
                        var packageDist = baseCalculator.CalculateDistillation(package
                            , config.CustomTemperatureFractions.Count() > 0, config.NormPercent, true
                            , out var errors1);
                    if (packageDist != null)
                    {
                        distResults.Add(packageDist);
                    }
                }
            });

			// -- Print --
            var baseReportBuilder = new DistillationBaseReportBuilder(config);
			resultSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null));
			resultSection.AddSubSection(baseReportBuilder.GetChromatogramInfo(data, packagesErrors));
                                                                               
			// Settings and chromatogram info are added before this check, so the report still
			// shows them when errors stop the calculation.
			if (packagesErrors.Count() > 0)
			{
				return resultSection;
			}
			if (distResults.Count() < 1)
			{
				// Without results the note is added and no result is stored in data.
				data.AddNote(Base.NoteType.Info, _calcName + "HasNotAnalysisData", Properties.Resources.DistillationErrorDataEmpty);
				return resultSection;
			}
			var distCommonResult = new DistillationCommonResult(distResults);
			var reportSubSections = baseReportBuilder.MakeReportSubSections(distCommonResult, config, null);
			foreach (var rs in reportSubSections) resultSection.AddSubSection(rs);
			foreach (var peaks in baseReportBuilder.PeaksInfo(distCommonResult, config))
			{
				resultSection.AddSubSection(peaks);
			}
			// The combined result is stored only after all subsections have been added.
			data.AddResult(_calcName, distCommonResult);

			return resultSection;
		}
	}
}
