/*
 * Builds the instrument-method report section from the selected chromatogram's Instrument text.
 * The text is cut at the first NUL character, "℃" becomes "°C", and it is split into lines. The
 * lines are laid out column by column in a two-column table without a header. When no chromatogram
 * is selected (number 0), an empty section with a message is returned instead.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class InstrumentMethod
	{
        public const string Id = "InstrumentMethod";
        public const int Version = 1;
		private static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = false,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter{Name = "CommonNewPdfPage", Value = false},
                }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
		{
			_calcName = calcName;
			var reportSection = new ReportSection
			{
				Name = CombineHelper.GetName(_calcName),
				IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName)
			};

			if (data.Package.Chromatogram.Number == 0)
			{
				return reportSection.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
			}

			var instrumentInfo = data.Package.Chromatogram.Instrument.Split('\0')[0].Replace("℃", "°C");
			var instrumentInfos = instrumentInfo.Split('\n').ToList();
			if (instrumentInfos.Count%2 != 0)
			{
				instrumentInfos.Add("");
			}
			var len = instrumentInfos.Count/2;
			var reportTable = new ReportTable();
			for (int i = 0; i < len; i++)
			{
				var row = new Cells();
				for (int j = 0; j < 2; j++)
				{
					row.AddCell(instrumentInfos[i + j * len], "R");
				}
				reportTable.Add(row);
			}
			reportSection.SubSections = new List<ReportSubSection>
			{
				new ReportSubSection {Style = TableStyle.NoHeader, Table = reportTable}
			};

			return reportSection;
		}
	}
}
