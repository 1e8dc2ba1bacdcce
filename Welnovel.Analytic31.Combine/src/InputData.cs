/*
 * Builds the input-data report section: the calibration chromatogram files found inside each
 * chromatogram's package, the calculation chromatograms (or a configured xlsx file), and a
 * concentration table with one column per chromatogram number. GetReportSection stores calcName in
 * a static field that TableHomogeneity reads for its settings lookups, so it must be set before
 * the subsections are built; every call overwrites it. The table step also records an
 * InputDataResult on the data. The set counts as homogeneous unless some component has a positive
 * concentration in some chromatograms but not in all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class InputData
	{
        public const string Id = "InputData";
        public const string InputDataCheckHomogeneity = "InputDataCheckHomogeneity";
        public const string InputDataDisplayParams = "ConvergenceShowParams";
		private static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 3,
                IsActive = false,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter{Name = "CommonRounding", Value = "F4", Action = ActionId.Double, IsLock = true},
                    new Parameter{Name = InputDataCheckHomogeneity, Value = true},
                    new Parameter{Name = "CommonNewPdfPage", Value = false},
                }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
		{
			_calcName = calcName;
			var reportSection = new ReportSection
			{
                Id = Id,
			    Name = CombineHelper.GetName(_calcName),
			    IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
			    SubSections = new List<ReportSubSection>()
			};
			if(data.Package.Chromatogram.Number == 0)
			{
				return reportSection.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
			}
		    reportSection.AddSubSection(GetCalibrationChromatogramNames(data, settings));
		    reportSection.AddSubSection(GetCalculationChromatogramNames(data, settings));
            reportSection.AddSubSection(TableHomogeneity(data, settings));
			CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, false);
			return reportSection;
		}

	    /// <summary>
	    /// Deserializes the package behind each chromatogram's provider and collects its
	    /// calibration chromatograms as file names built from analysis date and number. It removes
	    /// duplicates, sorts them, and lays them out column by column in three columns. It returns
	    /// null when none are found.
	    /// </summary>
	    private static ReportSubSection GetCalibrationChromatogramNames(CombineData data, CombineSettings settings)
	    {
            var section = new ReportSubSection
            {
                Name = Properties.Resources.CommonCalibrationChromatograms,
                Style = TableStyle.NoBorder,
                Widths = new List<int> { 200, 200, 200 },
                Table = new ReportTable()
            };

	        var computedFiles = new List<string>();
            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                var package = ChromatogramPackageSerializer.Deserialize(Utils.UnPrefix(chromatogram.Provider));

                var calibrationChromatograms =
                    package.Chromatograms.Where(c => c.Purpose == ChromatogramPurpose.Calibration);
                foreach (var calibrationChromatogram in calibrationChromatograms)
                {
                    var file = string.Format("{0:yyyy-MM-dd HH-mm-ss} {1:D4}.chrx", calibrationChromatogram.AnalyseDate,
                        calibrationChromatogram.Number);
                    if (!computedFiles.Contains(file))
                    {
                        computedFiles.Add(file);
                    }
                }
            }
            if (computedFiles.Count < 1)
                return null;

            computedFiles = computedFiles.OrderBy(a => a).ToList();
            // Pads the list to a multiple of three so that index i + j * len stays in range. For
            // example, 7 names become 9 and len is 3, so row 0 shows names 0, 3 and 6.
            while (computedFiles.Count % 3 != 0)
            {
                computedFiles.Add("");
            }
            var len = computedFiles.Count/3;
            for (int i = 0; i < len; i++)
            {
                var row = new Cells();
                for (int j = 0; j < 3; j++)
                {
                    row.AddCell(computedFiles[i + j * len], "R");
                }
                section.Table.Add(row);
            }
            return section;
	    }

        private static ReportSubSection GetCalculationChromatogramNames(CombineData data, CombineSettings settings)
        {
            var section = new ReportSubSection
            {
                Name = Properties.Resources.CommonCalculationChromatograms,
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            // A non-empty DataPreparation xlsx setting replaces the chromatogram list with that
            // single entry.
            var xlsx = CombineBase.GetValue(settings.Calculations, "DataPreparation", "DataPreparationXlsxFile",string.Empty);
            if (xlsx != string.Empty)
            {
                section.Messages.AddCell(xlsx, "R");
                return section;
            }
            var names = data.Package.AllChromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider)));
            if (!names.Any())
                return null;
            foreach (var name in names)
            {
                section.Messages.AddCell(name, "R");
            }

            return section;
        }

		/// <summary>
		/// Rows are components, or groups when IsSumByGroups is set. Columns are chromatogram
		/// numbers in ascending order, followed by Average and Count. It passes true as the default
		/// for the homogeneity-check setting.
		/// </summary>
		private static ReportSubSection TableHomogeneity(CombineData data, CombineSettings settings)
		{
			var section = new ReportSubSection
			{
			    Id = Id,
                Name = Properties.Resources.CommonConcentrations,
				Style = TableStyle.BorderBottom,
				Table = new ReportTable()
			};

			var isCheckHomogeneity = CombineBase.GetValue(settings.Calculations, _calcName, InputDataCheckHomogeneity,true);

            var isOutputNullComponents = DataPreparation.IsOutputNullComponents;

			var peaks = data.AllPeaks;

			// chromsCount only covers chromatogram numbers that have at least one peak.
			var groupsByNumber = peaks.GroupBy(p => p.ChromNumber).OrderBy(g => g.Key).ToArray();
			var chromsCount = groupsByNumber.Length;
			section.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
			foreach (var group in groupsByNumber)
			{
				section.AddKeyAndSimpleHeader(string.Format("#{0}", group.Key), string.Format("#{0}", group.Key));
			}
			section.AddKeyAndSimpleHeader("Average", Properties.Resources.CommonAverage);
            section.AddKeyAndSimpleHeader("Count", Properties.Resources.CommonCount);

			var isSumByGroups = DataPreparation.IsSumByGroups;

            var groupsByName = peaks.GroupBy(p => isSumByGroups ? p.Group : p.Name);
			var isHomogeneity = true;
            var round = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            var total = 0.0;
			var absents = new List<KeyValuePair<int,string>>();
			foreach (var group in groupsByName)
			{
                var homogeneity = 0;
				var currentPeaks = peaks.Where(p => isSumByGroups ? p.Group == group.Key : p.Name == group.Key);
				if (!currentPeaks.Any())
					continue;

				// Sums concentrations per chromatogram, so several peaks of one component in the
				// same chromatogram add up to one cell.
				var splitByChromNumber = currentPeaks.GroupBy(p => p.ChromNumber).Select(g => Tuple.Create(g.Key, g.Sum(p => p.Conc.Value))).ToArray();
				var nonZeroChromatograms = splitByChromNumber.Count(c => c.Item2 > 0.0);
				// Components with no positive concentration anywhere are dropped unless
				// IsOutputNullComponents is set.
				if (!isOutputNullComponents && nonZeroChromatograms == 0)
					continue;
  
				var style = CellStyle.Default;

				// For example, with 3 chromatograms and positive values in only 2, the row turns
				// yellow and the whole table is marked non-homogeneous. A component that is zero
				// everywhere is never flagged.
				if (nonZeroChromatograms > 0 && nonZeroChromatograms != chromsCount)
				{
					isHomogeneity = false;
					style = CellStyle.Yellow;
				}
				var row = new Cells();
				row.AddCell(group.Key, style, "R");
				for (var i = 0; i < chromsCount; i++)
				{
					var item = splitByChromNumber.FirstOrDefault(c => c.Item1 == groupsByNumber[i].Key);
					// A missing entry means the component has no peak in that chromatogram. It is
					// logged for the absence messages, and its cell gets NaN.
					if (item == null)
					{
						absents.Add(new KeyValuePair<int, string>(groupsByNumber[i].Key, group.Key));
					}
					var value = item == null ? double.NaN : item.Item2;
					if (!double.IsNaN(value))
					{
						// Count counts chromatograms where the component has a peak, even one with
						// zero concentration.
						homogeneity++;
					}
					row.AddCell(value, style, round);
				}
                // For values 2, 0 and 4 over 3 chromatograms, IsAverageWithoutZero gives 6/2 = 3,
                // and otherwise 6/3 = 2. Checking for zero first avoids dividing by a zero count.
                var averageValue = nonZeroChromatograms == 0 ? 0.0 : splitByChromNumber.Sum(c => c.Item2) / (DataPreparation.IsAverageWithoutZero ?  nonZeroChromatograms : chromsCount);
			    // The total of the row averages fills the Average column of the Sum row.
			    total += averageValue;

				row.AddCell(averageValue, style, round);
				row.AddCell(homogeneity, style, "R");

				section.Table.Add(row);
			}
            
            var sums = new Cells(new Cell(Properties.Resources.CommonSum, CellStyle.BorderTop, "R"));
            for (var i = 0; i < chromsCount; i++)
            {
                // Column sums use every positive peak of that chromatogram, including peaks in
                // rows that were skipped, so they can differ from the sum of the visible cells.
                var sumByGroups = peaks
                    .Where(p => p.ChromNumber == groupsByNumber[i].Key && p.Conc.Value > 0.0)
                    .ToArray().Sum(p => p.Conc.Value);
                sums.AddCell(sumByGroups, CellStyle.BorderTop, round);
            }
            sums.AddCell(total, CellStyle.BorderTop, round);
            // Leaves the Count column empty in the Sum row.
            sums.AddCell(string.Empty, "R");
            section.Table.Add(sums);

			if(isCheckHomogeneity)
			{
				// Leaves every chromatogram column and Average blank, so the verdict lands in the
				// Count column.
				var cells = new Cells(new Cell(Properties.Resources.InputDataHomogeneity, CellStyle.BorderTop, "R"));
				foreach (var group in groupsByNumber)
				{
					cells.AddCell(string.Empty, "R");
				}
				cells.AddCell(string.Empty, "R");
				cells.AddCell(isHomogeneity ? Properties.Resources.InputDataHomogeneityTrue : Properties.Resources.InputDataHomogeneityFalse, isHomogeneity ? CellStyle.BgGreen : CellStyle.BgRed,
					"R");
				section.Table.Add(cells);
			}

			// The result carries the homogeneity outcome and whether the check setting is enabled.
			data.AddResult(_calcName, new InputDataResult(isHomogeneity, isCheckHomogeneity));

			if (absents.Count > 0)
			{
				// Writes one message per chromatogram number, listing the components that had no
				// peak in it.
				foreach (var gr in absents.GroupBy(g => g.Key))
				{
					if (section.Messages == null) section.Messages = new Cells();
					var components = absents.Where(g => g.Key == gr.Key).Select(g => g.Value);
					section.Messages.AddCell(string.Format(Properties.Resources.InputDataLostPeaks, gr.Key, string.Join(", ", components)), "R");
				}
			}

			return section;
		}
	}

	public class InputDataResult
	{
		public bool IsCheckHomogeneity { get; set; }
		public bool IsHomogeneity { get; set; }

		public InputDataResult(bool isHomogeneity, bool isCheckHomogeneity = false)
		{
			IsCheckHomogeneity = isCheckHomogeneity;
			IsHomogeneity = isHomogeneity;
		}
	}
}
