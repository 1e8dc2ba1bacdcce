/*
 * Builds the convergence report section for combined chromatogram results. For each component it
 * shows the spread of concentrations over the runs against a normative value, an uncertainty band,
 * and the accuracy of the measured concentration against a standard concentration.
 * GetReportSection is the entry point. It stores the calculation name in a static field, reads up
 * to three range documents from the calculation parameters as XML, and adds the settings,
 * chromatogram, document, result and accuracy sub-sections in that order. GetNormative also writes
 * the shared static out-of-range text, and its callers read that text right after each call, so
 * the order of calls matters.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Resources = Welnovel.Analytic31.Combine.Properties.Resources;

#endregion

namespace Welnovel.Analytic31.Combine.Calculations
{
	/// <summary>
	/// Every member is static. Two static fields carry state between calls, so concurrent report
	/// builds would share them.
	/// </summary>
	public class Convergence
	{
		#region Members

		/// <summary>
		/// Used as the section and sub-section Id and as the key for looking up custom columns in
		/// GetUncertaintyRepeatability.
		/// </summary>
		public const string Id = "Convergence";
		public const int Version = 2;

		/// <summary>
		/// Used both as subfolder names under CombineHelper.SettingsDir and as ConvergenceRangeType
		/// values matched by GetSettingsSectionName.
		/// </summary>
		public const string FolderRepeatability = "Repeatability";
		public const string FolderUncertainty = "Uncertainty";
		public const string FolderAccuracy = "Accuracy";
		public const string FolderAccuracyRel = "AccuracyRel";
		public const string FolderRsd = "Rsd";

		/// <summary>
		/// Values compared with ConvergenceDocument.Round. None and Sign2 change how values are
		/// formatted and compared in this class.
		/// </summary>
		public const string RoundNone = "None";
		public const string RoundSign2 = "Sign2";
		public const string RoundRule123 = "Rule123";

		/// <summary>
		/// Range types. Absolute gives the spread in concentration units, Relative gives it in
		/// percent of the mean, and Uncert means the document defines an uncertainty, so CalcRange
		/// returns NaN.
		/// </summary>
		public const string ControlParameterAbsolute = "Absolute";
		public const string ControlParameterRelative = "Relative";
		public const string ControlParameterUncert = "Uncert";

		/// <summary>
		/// Names of the parameters whose values hold the serialized ConvergenceDocument XML that
		/// GetConvergenceSettings reads.
		/// </summary>
		public const string RepeatabilitySettingsFile = "ConvergenceRepeatabilitySettingsFile";
		public const string UncertaintySettingsFile = "ConvergenceUncertaintySettingsFile";
		public const string AccuracySettingsFile = "ConvergenceAccuracySettingsFile";
		const string ConvergenceShowSettings = "ConvergenceShowSettings";
		const string ConvergenceShowIndividualConc = "ConvergenceShowIndividualConc";
		const string ConvergenceShowChromatograms = "ConvergenceShowChromatograms";
		const string ConvergenceShowMessages = "ConvergenceShowMessages";
		public const string ConvergenceShowParams = "ConvergenceShowParams";

		/// <summary>
		/// Set by GetReportSection, then used by every later parameter lookup. The lookups read the
		/// wrong calculation's options if it has not been set first.
		/// </summary>
		static string _calcName;
		/// <summary>
		/// Empty when the last GetNormative found a matching range or the document shows actual
		/// values. Otherwise it holds text such as "&lt;0.5" that replaces the concentration cell.
		/// </summary>
		static string _currentConcOutOfRange = "";

		#endregion

		#region Methods

		/// <summary>
		/// New calculations start inactive. Each line of the column parameter is tab-separated as
		/// key, number format and caption, so Conc uses F3 and Unit has no format. Only the
		/// messages option defaults to true.
		/// </summary>
		public static CalculationSettings DefaultSettings()
		{
			return new CalculationSettings
			{
				Id = Id,
				Version = 8,
				IsActive = false,
				IsEnabled = true,
				Parameters = new ObservableCollection<Parameter>
					{
						new Parameter
						{
							Name = ConvergenceShowParams,
							Value = "Conc\tF3\t" + Resources.PeakParamConc + "\n" +
									"Unit\t\t" + Resources.PeakParamUnit,
							Action = ActionId.TableColumns,
							IsLock = true
						},
						new Parameter
						{
							Name = UncertaintySettingsFile, Value = Resources.ConvergenceSettingsDefault, Action = ActionId.TableColumns,
							IsLock = true
						},
						new Parameter
						{
							Name = RepeatabilitySettingsFile, Value = Resources.ConvergenceSettingsDefault, Action = ActionId.TableColumns,
							IsLock = true
						},
						new Parameter
						{
							Name = AccuracySettingsFile, Value = Resources.ConvergenceSettingsDefault, Action = ActionId.TableColumns,
							IsLock = true
						},
						new Parameter {Name = ConvergenceShowSettings, Value = false},
						new Parameter {Name = ConvergenceShowIndividualConc, Value = false},
						new Parameter {Name = ConvergenceShowChromatograms, Value = false},
						new Parameter {Name = ConvergenceShowMessages, Value = true},
						new Parameter {Name = "CommonNewPdfPage", Value = false}
					}
			};
		}

		/// <summary>
		/// Creates the three settings subfolders, then writes each bundled default document as its
		/// own XML file. Any failure, including bad bundled XML or an unwritable folder, is
		/// silently ignored.
		/// </summary>
		public static void SaveDefaultSettings()
		{
			try
			{	// Для совместимости версий, создаем папку Uncertainty, т.к. существующие сборки не будут работать.
				var uncert = Path.Combine(CombineHelper.SettingsDir, FolderUncertainty);
				if (!Directory.Exists(uncert))
					Directory.CreateDirectory(uncert);
				var repeatability = Path.Combine(CombineHelper.SettingsDir, FolderRepeatability);
				if (!Directory.Exists(repeatability))
					Directory.CreateDirectory(repeatability);
				var accuracy = Path.Combine(CombineHelper.SettingsDir, FolderAccuracy);
				if (!Directory.Exists(accuracy))
					Directory.CreateDirectory(accuracy);

				var list = Serializer.DeserializeFromXml<List<ConvergenceDocument>>(GetStreamFromString(Resources.ConvergenceDefault), false);
				foreach (var doc in list)
				{
					// ':' is not allowed in Windows file names, so a document called "A:1" is
					// saved as "A-1.xml".
					var filename = doc.Document.Replace(":", "-");
					// Documents of type Uncert go to the Uncertainty folder. Every other type goes
					// to Repeatability.
					var folder =   doc.ConvergenceRangeType == ControlParameterUncert ? FolderUncertainty : FolderRepeatability; 
					Serializer.SerializeToXml(doc, Path.Combine(CombineHelper.SettingsDir, folder, filename + ".xml"));
				}
			}
			catch
			{
			}
		}

		static MemoryStream GetStreamFromString(string value)
		{
			// A null string gives an empty stream instead of throwing.
			return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value ?? ""));
		}

		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
		{
			// This must come first, because GetConvergenceSettings and every GetValue call below
			// read _calcName.
			_calcName = calcName;
			var section = new ReportSection
			{
				Id = Id,
				Name = Resources.Convergence,
				IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
				SubSections = new List<ReportSubSection>(),
				Messages = new Cells()
			};

			// A main chromatogram number of 0 is treated as "nothing selected", and the section
			// comes back with only that message.
			if (data.Package.Chromatogram.Number == 0)
				return section.ReturnEmptySection(Resources.NotSelectedChromatograms);

			try
			{
				// Each result is null when its parameter is empty or its XML does not deserialize.
				// Later steps skip or adapt to a null document.
				var repeatability = GetConvergenceSettings(settings, RepeatabilitySettingsFile);
				var uncertainty = GetConvergenceSettings(settings, UncertaintySettingsFile);

				// The settings tables are shown when the option is absent (default true).
				// SettingsToReport returns null for a missing document.
				if (CombineBase.GetValue<bool>(settings.Calculations, _calcName, ConvergenceShowSettings, true))
				{
					var fileRepeatability = CombineBase.GetValue<string>(settings.Calculations, _calcName, RepeatabilitySettingsFile, "");
					var fileUncert = CombineBase.GetValue<string>(settings.Calculations, _calcName, UncertaintySettingsFile, "");
					section.AddSubSection(SettingsToReport(repeatability, fileRepeatability));
					section.AddSubSection(SettingsToReport(uncertainty, fileUncert));
				}
				if (CombineBase.GetValue<bool>(settings.Calculations, _calcName, ConvergenceShowChromatograms))
				{
					section.AddSubSection(GetCalculationChromatogramNames(data, settings));
				}

				if (repeatability != null || uncertainty != null)
					section.AddSubSection(GetDocumentInfo(repeatability, uncertainty));

				// Besides building the result table, this rewrites concentrations on some peaks
				// and registers them in data as this calculation's results.
				section.AddSubSection(GetUncertaintyRepeatability(data, settings, repeatability, uncertainty));
				section.AddSubSection(GetAccuracy(data, settings));

			}
			catch (Exception exc)
			{
				// Any exception becomes an error message. Sub-sections already added stay in the
				// section.
				section.Messages.AddCellError(exc.Message);
			}

			return section;
		}

		/// <summary>
		/// Builds one table row per range. A bound that is included gets the
		/// ConvergenceLimitInclude text after its number. The function name comes from the resource
		/// "ConvergenceFunction_" plus the enum name.
		/// </summary>
		public static ReportSubSection SettingsToReport(ConvergenceDocument document, string file)
		{
			if (document == null)
				return null;

			var section = new ReportSubSection
			{
				Name = GetSettingsSectionName(document),
				Style = TableStyle.Combine,
				SimpleHeaders = new List<string>
					{
						Resources.ConvergenceRangeMin,
						Resources.ConvergenceRangeMax,
						"A",
						"B",
						Resources.ConvergenceNormativeFunction,
						Resources.ConvergenceRangeComponents
					},
				Messages = new Cells(),
				IsNumerableMessages = false
			};

			var table = new ReportTable();
			foreach (var range in document.ConvergenceRanges)
			{
				var min = range.IsMinInclude ? string.Format("{0} {1}", range.Min, Resources.ConvergenceLimitInclude) : string.Format("{0}", range.Min);
				var max = range.IsMaxInclude ? string.Format("{0} {1}", range.Max, Resources.ConvergenceLimitInclude) : string.Format("{0}", range.Max);
				table.Add(new Cells(new Cell(min, "R"), new Cell(max, "R"), new Cell(range.A, "R"), new Cell(range.B, "R"),
				                    new Cell(Resources.ResourceManager.GetString("ConvergenceFunction_" + range.Function), "R"),
				                    new Cell(range.Component, "R")));
			}
			section.Table = table;

			// An unknown range type gives no resource and therefore an empty string, so the
			// control-parameter line is skipped.
			var rangeType = Resources.ResourceManager.GetString("ConvergenceRangeType_" + document.ConvergenceRangeType) ?? "";

			section.Messages.AddCell(Resources.ConvergenceRangeDescription, "R");
			section.Messages.AddCell(string.Format(Resources.CommonSettingsFile, file), "R");
			if (!string.IsNullOrEmpty(rangeType))
				section.Messages.AddCell(Resources.ConvergenceControlParameter + ": " + rangeType, "R");
			if (document.Round != null)
				section.Messages.AddCell(Resources.ConvergenceRound + ": " + Resources.ResourceManager.GetString("ConvergenceRound_" + document.Round), "R");

			return section;
		}

		/// <summary>
		/// Only range types equal to the folder names get a title. Any other type, including
		/// Absolute, Relative and Uncert, gets an empty name.
		/// </summary>
		static string GetSettingsSectionName(ConvergenceDocument document)
		{
			switch (document.ConvergenceRangeType)
			{
				case FolderRepeatability:
					return Resources.ConvergenceRepeatabilitySettingsFile;

				case FolderUncertainty:
					return Resources.ConvergenceUncertaintySettingsFile;

				case FolderAccuracy:
					return Resources.ConvergenceAccuracySettingsFile;

				case FolderAccuracyRel:
					return Resources.MainCalibrationControlAccuracy;

				case FolderRsd:
					return Resources.MainCalibrationRsdByLevelsSettingsFile;

				default:
					return "";
			}
		}

		/// <summary>
		/// Lists the number, file name and sample name of every chromatogram in the package.
		/// </summary>
		static ReportSubSection GetCalculationChromatogramNames(CombineData data, CombineSettings settings)
		{
			var section = new ReportSubSection
			{
				Name = Resources.CommonCalculationChromatograms,
				Style = TableStyle.Combine,
				Table = new ReportTable()
			};

			// When the data-preparation step names an xlsx file, that text is shown instead of the
			// list and no headers are added.
			var prepareXlsMessage = CombineBase.GetValue<string>(settings.Calculations,
				"DataPreparation", "DataPreparationXlsxFile", "");
			if (prepareXlsMessage != "")
			{
				section.Messages.AddCell(prepareXlsMessage, "R");
				return section;
			}

			section.AddKeyAndSimpleHeader("Number", "#");
			section.AddKeyAndSimpleHeader("File", Resources.CommonFile);
			section.AddKeyAndSimpleHeader("SampleName", Resources.CommonSample);

			// Provider strings are unprefixed to file paths. With no chromatograms the sub-section
			// is dropped by returning null.
			var files = data.Package.AllChromatograms.Select(c => Utils.UnPrefix(c.Provider));
			if (!files.Any()){
				return null;
                            }
			foreach (var file in files)
			{
				var fileName = Path.GetFileName(file);
				// Each file is read from disk again at main-chromatogram depth just to get its
				// number and sample name.
				var package = ChromatogramPackageSerializer.Deserialize(file, ChromatogramPackageDepth.MainChromatogram);
				var number = package.Chromatogram.Number;
				var name = package.Chromatogram.Sample.Name;
				var cells = new Cells(number, fileName, name);
				section.Table.Add(cells);
			}

			return section;
		}

		/// <summary>
		/// Lists the uncertainty document first and the repeatability document second. Table stays
		/// unset when both are null.
		/// </summary>
		static ReportSubSection GetDocumentInfo(ConvergenceDocument repeatability, ConvergenceDocument uncertainty)
		{
			var section = new ReportSubSection
			{
				Style = TableStyle.Default,
			};
			var table = new ReportTable();
			if (uncertainty != null)
			{
				var c = new Cells();
				c.AddCell(Resources.ConvergenceUncertaintyBy, "R");
				c.AddCell(uncertainty.Document, "R");
				table.Add(c);
			}
			if (repeatability != null)
			{
				var c = new Cells();
				c.AddCell(Resources.ConvergenceRepeatabilityBy, "R");
				c.AddCell(repeatability.Document, "R");
				table.Add(c);
			}
			if (table.Count > 0)
				section.Table = table;

			return section;
		}

		/// <summary>
		/// Builds one row per component name. The cells are laid out as: name, then one cell per
		/// chromatogram if individual concentrations are shown, then the custom columns, then the
		/// repeatability range, normative and verdict.
		/// </summary>
		static ReportSubSection GetUncertaintyRepeatability(CombineData data, CombineSettings settings,
		                                                    ConvergenceDocument repeatability, ConvergenceDocument uncertainty)
		{
			var section = new ReportSubSection
			{
				Id = Id,
				Name = Resources.ConvergenceResult,
				Style = TableStyle.Combine,
				Messages = new Cells()
			};
			var table = new ReportTable();

			var customColumns = CombineHelper.GetCustomColumns(settings, Id, ConvergenceShowParams);

			// Distinct chromatogram numbers in ascending order. They give the
			// individual-concentration columns a fixed order that every row follows.
			var chromatograms = data.AllPeaks.GroupBy(p => p.ChromNumber).OrderBy(g => g.Key).ToArray();

			var isViewIndividualConc = CombineBase.GetValue<bool>(settings.Calculations, _calcName, ConvergenceShowIndividualConc);
			var isViewMessages = CombineBase.GetValue<bool>(settings.Calculations, _calcName, ConvergenceShowMessages, true);

			section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);

			if (isViewIndividualConc)
				foreach (var chrom in chromatograms)
					section.AddKeyAndSimpleHeader(String.Format("#{0}", chrom.Key), String.Format("#{0}", chrom.Key));

			const string accepted = "+";
			var groups = data.AllPeaks.GroupBy(p => p.Name);
			var accHeader = "";
			// Warns only when an Uncert column is configured but no uncertainty document could be
			// read.
			if (isViewMessages && uncertainty == null)
			{
				if (customColumns.FirstOrDefault(c => c.Key == ControlParameterUncert) != null)
					section.Messages.AddCellError(Resources.ConvergenceNotSelectedUncertainty);
			}
			var controlParValue = false;
			foreach (var group in groups)
			{
				var row = new Cells(group.Key);
				// NaN concentrations are dropped, so a component whose concentrations are all NaN
				// produces no row.
				var rows = data.AllPeaks.Where(p => p.Name == group.Key && !double.IsNaN(p.Conc.Value)).ToArray();
				var two = rows.FirstOrDefault();
				if (two != null)
				{
					// Averages every remaining value, zeros included, as long as one is positive.
					// For concentrations 0, 2 and 4 this gives 2, while the Conc column, which
					// averages positives only, shows 3.
					var conc = rows.Any(p => p.Conc.Value > 0) ? rows.Average(p => double.IsNaN(p.Conc.Value) ? 0 : p.Conc.Value) : Double.NaN;

					// This runs GetNormative, which sets _currentConcOutOfRange for the
					// uncertainty document. The Conc column below reads that value.
					var uncertaintyValueRounded = uncertainty != null ? CalcConcUncert(rows, uncertainty, group.Key) : null;

					if (isViewIndividualConc)
					{
						// The Conc column's format is reused for the individual cells, with G2 as
						// the fallback. A chromatogram with no peak for this component gets a NaN
						// cell.
						var concRound = customColumns.FirstOrDefault(c => c.Key == "Conc")?.Round ?? "G2";
						foreach (var chrom in chromatograms)
						{
							var currentPeak2 = rows.FirstOrDefault(p => p.ChromNumber == chrom.Key);

							double conc2 = currentPeak2?.Conc.Value ?? Double.NaN;
							row.AddCell(conc2, concRound);
						}
					}

					foreach (var column in customColumns)
					{
						// Headers are added inside the row loop, so with no component rows only
						// the Component and chromatogram headers exist.
						section.AddKeyAndSimpleHeader(column.Key, column.Name);
						var cellStyle = CellStyle.Default;
						object value = GetColumnValue(rows, column);

						// With an uncertainty document, the Conc cell shows the out-of-range text
						// (flagged NotNormed) when there is one. Otherwise it shows the
						// uncertainty-rounded value if the delta is a number, or else the mean
						// formatted with the column's format.
						if (uncertainty != null && column.Key == "Conc")
							if (_currentConcOutOfRange != "")
							{
								value = _currentConcOutOfRange;
								cellStyle |= CellStyle.NotNormed;
							}
							else
						{
								value = !Double.IsNaN(uncertaintyValueRounded.Delta) ? uncertaintyValueRounded.ValueString : conc.ToString(column.Round);
						}

						// An empty delta string leaves the cell blank and sets a flag, so one
						// error message is added after the loop.
						if (uncertainty != null && column.Key == ControlParameterUncert)
						{ 
							if (String.IsNullOrEmpty(uncertaintyValueRounded?.DeltaString))
                            {
								value = "";
								controlParValue = true;
                            }else
								value = "± " + uncertaintyValueRounded.DeltaString;
						}

						row.AddCell(value, cellStyle, column.Round);
					}

					if (repeatability != null)
					{
						var rangeName = string.IsNullOrEmpty(repeatability.ControlParameterHeader)
							                ? Resources.ResourceManager.GetString("ConvergenceRangeType_" + repeatability.ConvergenceRangeType)
							                : repeatability.ControlParameterHeader;
						section.AddKeyAndSimpleHeader("RepeatabilityRangeType", rangeName);

						var normHeader = string.IsNullOrEmpty(repeatability.NormHeader) ? Resources.CommonNormative : repeatability.NormHeader;
						section.AddKeyAndSimpleHeader("RepeatabilityNormative", normHeader);
						section.AddKeyAndSimpleHeader("RepeatabilityResult", Resources.CommonAcceptability);

						//Record - Пишем диапазон
						var range = CalcRange(rows, repeatability.ConvergenceRangeType);
						//Пишем норматив
						var normative = GetNormative(repeatability, conc, group.Key);
						if (_currentConcOutOfRange != "")
						{
							var colConc = customColumns.FirstOrDefault(c => c.Key == "Conc")?.Name ?? "";
							// The Conc cell is found by its header caption. This assumes header
							// positions match cell positions in the row, which the Component-first
							// layout keeps.
							var colConcIndex = section.SimpleHeaders.IndexOf(colConc);
							if (colConcIndex != -1)
							{
								var cell = row[colConcIndex];
								cell.Value = _currentConcOutOfRange;
								cell.Style = cell.Style | CellStyle.NotNormed;
							}
						}

						//Пишем результат соотнесения с критерием соответствия
						var value = Double.NaN;
						var norm = Double.NaN;
						var vs = range.ToString("R");
						var ns = normative.ToString("R");
						// With Sign2, the normative is rounded to two significant digits and the
						// range is rounded to the same number of decimals before comparing. If
						// 0.01234 yields sd 3, the normative becomes 0.012 and a range of 0.0124
						// becomes "0.012", which is acceptable.
						if (repeatability.Round == RoundSign2)
						{
							int sd = 0;
							norm = normative.RoundToSignificantDigits(2, out sd);
							ns = normative.Round(string.Format("F{0}", sd));
							vs = range.Round(string.Format("F{0}", sd));
							value = vs.ToDouble();
						}
						else
						{
							value = range;
							norm = normative;
						}
						// A NaN normative is reported as unnormed with an asterisk. Otherwise the
						// rounded range must not exceed the norm.
						var acceptability = double.IsNaN(normative) ? Resources.CommonUnnormed + "*" : value <= norm ? Resources.CommonAcceptable : Resources.CommonUnacceptable;
						// accHeader works only as a flag: once any component fails, the
						// uncontrolled message is added.
						if (acceptability == Resources.CommonUnacceptable)
							accHeader = accepted;
						var cellStyle2 = acceptability == Resources.CommonUnacceptable ? CellStyle.Unaccepted : CellStyle.Default;
						row.AddCell(vs, cellStyle2, "R");
						row.AddCell(ns, "R");
						row.AddCell(acceptability, cellStyle2, "R");
					}

					table.Add(row);
				}
			}


			if (isViewMessages)
			{
				if (accHeader == accepted)
					section.Messages.AddCell(Resources.ConvergenceUncontrolled, "R");
				if (controlParValue)
					section.Messages.AddCell(Resources.ConvergenceCalcUncertError, "R");
			}



			section.Table = table;


			// Keeps only the first peak seen for each name. Those peak objects in data.AllPeaks
			// are modified in place so that their Conc fields take the second-concentration values
			// before they are registered under _calcName.
			var actualPeaks = new List<PeakWrapper>();
			foreach (var peak in data.AllPeaks)
				if (actualPeaks.FirstOrDefault(p => p.Name == peak.Name) == null)
				{
					peak.Conc = peak.Conc2;
					peak.ConcMass = peak.ConcMass2;
					peak.ConcMolar = peak.ConcMolar2;
					peak.ConcVolume = peak.ConcVolume2;
					actualPeaks.Add(peak);
				}
			data.AddAllPeaksResult(_calcName, actualPeaks);

			return section;
		}

		/// <summary>
		/// Compares the measured concentration with the standard concentration for each component
		/// of the current main chromatogram. With no accuracy document, it returns null and no
		/// sub-section is added.
		/// </summary>
		private static ReportSubSection GetAccuracy(CombineData data, CombineSettings settings)
		{
			var convergenceDocument = GetConvergenceSettings(settings, AccuracySettingsFile);

			if (convergenceDocument == null) return null;

			// With None, numbers are shown unrounded; any other mode rounds the delta to two
			// significant digits.
			var round = convergenceDocument.Round == RoundNone ? "R" : "G2";
			var isAbsolute = convergenceDocument.ConvergenceRangeType == ControlParameterAbsolute;

			var section = new ReportSubSection
			{
				Id = Id,
				Name = Resources.ConvergenceAccuracyControl,
				Style = TableStyle.Combine,
				Table = new ReportTable(),
				SimpleHeaders = new List<string>(),
				Messages = new Cells()
			};

			section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
			section.AddKeyAndSimpleHeader("Conc", Resources.ConvergenceConcMeasured);
			section.AddKeyAndSimpleHeader("ConcStandard", Resources.ConvergenceConcStandard);
			var headerDelta = string.IsNullOrEmpty(convergenceDocument.ControlParameterHeader)
				                  ? Resources.ResourceManager.GetString("ConvergenceDelta_" + convergenceDocument.ConvergenceRangeType)
				                  : convergenceDocument.ControlParameterHeader;
			var headerNorm = string.IsNullOrEmpty(convergenceDocument.NormHeader) ? Resources.CommonNormative : convergenceDocument.NormHeader;
			section.AddKeyAndSimpleHeader("Delta", headerDelta);
			section.AddKeyAndSimpleHeader("Normative", headerNorm);
			section.AddKeyAndSimpleHeader("Acceptable", Resources.CommonAcceptability);

			// Only peaks from the package's main chromatogram that have a positive standard
			// concentration are used.
			var peaks = data.AllPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id && p.ConcStandard.Value > 0);
			foreach (var group in peaks.GroupBy(p => p.Name))
			{
				var filtered = peaks.Where(p => p.Name == group.Key);
				var peak = filtered.FirstOrDefault();
				var conc = filtered.AverageBySettings(settings, p => p.Conc.Value);
				var concStandard = peak.ConcStandard.Value.RoundedDouble("G15"); //важна точность в 15 'G' цифр.

				// The normative is evaluated at the standard concentration. This also sets the
				// out-of-range text that is shown in place of the measured concentration.
				var normative = GetNormative(convergenceDocument, concStandard, group.Key);

				// For a measured 10.4 and a standard 10, the absolute delta is 0.4 and the
				// relative delta is |1.04 - 1| * 100 = 4.
				var delta = isAbsolute ? Math.Abs(conc - concStandard) : Math.Abs((conc / concStandard) - 1)*100;

				var deltaString = round == "R" ? delta.Round(round) : delta.RoundToSignificantDigits(2);
				delta = delta.RoundedDouble(round);

				// The number of decimals in the rounded delta string sets the format for the
				// measured concentration and the delta cell. For example, "0.41" gives F2.
				var splitted = deltaString.Split('.');
				var decimals = splitted.Length > 1 ? splitted[1].Length : 0;
				var deltaRnd = String.Format("F{0}", decimals);

				var acceptability = double.IsNaN(normative) ? Resources.CommonUnnormed : CombineHelper.GetAcceptability(delta <= normative);
				var cellStyle = acceptability == Resources.CommonUnacceptable ? CellStyle.Unaccepted : CellStyle.Default;

				var row = new Cells();

			    string rndConc = _currentConcOutOfRange != "" ? _currentConcOutOfRange : conc.Round(deltaRnd);
				row.AddCell(group.Key, "R");
				// The measured concentration cell is always styled NotNormed, whether or not it is
				// out of range.
				row.AddCell(rndConc, CellStyle.NotNormed, "R");
				row.AddCell(concStandard, "R");
				row.AddCell(delta, deltaRnd);
				row.AddCell(normative, "R");
				row.AddCell(acceptability, cellStyle, "R");

				section.Table.Add(row);
			}

			return section;
		}

		/// <summary>
		/// Reads the document XML stored under the given parameter for the current calculation. An
		/// empty or malformed value gives null.
		/// </summary>
		static ConvergenceDocument GetConvergenceSettings(CombineSettings settings, string key)
		{
			var xml = CombineBase.GetValue<string>(settings.Calculations, _calcName, key, "");
			try
			{
				return Serializer.DeserializeFromXml<ConvergenceDocument>(xml);
			}
			catch
			{
				return null;
			}
		}



		/// <summary>
		/// Computes one custom column value for a component. Most numeric keys average only the
		/// strictly positive values and return NaN when there are none. Unknown keys return null.
		/// </summary>
		static object GetColumnValue(IEnumerable<PeakWrapper> peaks, CustomTableColumn column)
		{
			var name = column.Key;
			var peak = peaks.FirstOrDefault();
			var max = double.NaN;
			var min = double.NaN;
			var average = double.NaN;
            // Max and min cover all concentrations, including non-positive ones, but only when at
            // least one is positive. Otherwise Range and Range% become NaN.
            if (peaks.Any(p => p.Conc.Value > 0))
			{
				max = peaks.Max(p => p.Conc.Value);
				min = peaks.Min(p => p.Conc.Value);
				average = peaks.Where(p => p.Conc.Value > 0).Average(p => p.Conc.Value);
			}
			switch (name)
			{
				case "Time":
					return peaks.Any(p => p.Time > 0) ? peaks.Where(p => p.Time > 0).Average(p => p.Time) : Double.NaN;
				case "Index":
					return peaks.Any(p => p.Index > 0) ? peaks.Where(p => p.Index > 0).Average(p => p.Index) : Double.NaN;
                case "Height":
                    return peaks.Any(p => p.Height > 0) ? peaks.Where(p => p.Height > 0).Average(p => p.Height) : Double.NaN;
                case "Area":
                    return peaks.Any(p => p.Area > 0) ? peaks.Where(p => p.Area > 0).Average(p => p.Area) : Double.NaN;
				case "Standard":
					return peak?.Standard ?? "";
				case "Function":
					var fPeak = peaks.FirstOrDefault(p => p.Function != null);
					if (fPeak == null) return null;
					return fPeak.Function.FuncToString(column.Round);
				case "Conc":
                    return peaks.Any(p => p.Conc.Value > 0) ? peaks.Where(p => p.Conc.Value > 0).Average(p => p.Conc.Value) : Double.NaN;
				// A placeholder. GetUncertaintyRepeatability fills this cell with the uncertainty
				// band.
				case ControlParameterUncert:
					return "";
				case "Unit":
					return peak?.Unit ?? "";
				case "Plates":
					return peaks.Any(p => p.Plates > 0) ? peaks.Where(p => p.Plates > 0).Average(p => p.Plates) : Double.NaN;
				case "Plates/m":
					return peaks.Any(p => p.PlatesPerMeter > 0)
						       ? peaks.Where(p => p.PlatesPerMeter > 0).Average(p => p.PlatesPerMeter)
						       : Double.NaN;
				case "Width h/2":
					return peaks.Any(p => p.Width > 0) ? peaks.Where(p => p.Width > 0).Average(p => p.Width) : Double.NaN;
				case "Asymmetry":
					return peaks.Any(p => p.Asymmetry > 0) ? peaks.Where(p => p.Asymmetry > 0).Average(p => p.Asymmetry) : Double.NaN;
				case "Resolution":
					return peaks.Any(p => p.Resolution > 0) ? peaks.Where(p => p.Resolution > 0).Average(p => p.Resolution) : Double.NaN;
				case "SignalNoise":
					return peaks.Any(p => p.SignalNoise > 0) ? peaks.Where(p => p.SignalNoise > 0).Average(p => p.SignalNoise) : Double.NaN;
				case "Range":
					return Math.Abs(max - min);
				// For concentrations 9, 10 and 11, the range is 2 and the positive average is 10,
				// giving 20.
				case "Range%":
					var range = Math.Abs(max - min);
					return 100*range/average;
				case "RsdTime":
					var times = peaks.Select(p => p.Time);
					return times.CalcRsd();
				case "RsdArea":
					var areas = peaks.Select(p => p.Area);
					return areas.CalcRsd();
				case "RsdHeight":
					var heights = peaks.Select(p => p.Height);
					return heights.CalcRsd();
				case "RsdConc":
					var concs = peaks.Select(p => p.Conc.Value);
					return concs.CalcRsd();
				case "Num0":
				case "Num1":
				case "Num2":
				case "Num3":
				case "Num4":
				case "Num5":
				case "Num6":
				case "Num7":
				case "Num8":
				case "Num9":
					// "Num3" becomes index 3 in p.Results, and only positive results are averaged.
					// The Res keys below work the same way.
					var num = Convert.ToInt32(name.ToLower().Replace("num", ""));
					var numbers = peaks.Select(p => p.Results[num]).Where(r => r > 0);
					return numbers.Any() ? numbers.Average() : Double.NaN;
				case "Res0":
				case "Res1":
				case "Res2":
				case "Res3":
				case "Res4":
				case "Res5":
				case "Res6":
				case "Res7":
				case "Res8":
				case "Res9":
					var res = Convert.ToInt32(name.ToLower().Replace("res", ""));
					var numbers2 = peaks.Select(p => p.Results[res]).Where(r => r > 0);
					return numbers2.Any() ? numbers2.Average() : Double.NaN;
				case "Detector":
					return peak?.Detector ?? "";
				default:
					return null;
			}
		}

		/// <summary>
		/// The uncertainty is the normative evaluated at the mean of the positive concentrations.
		/// With none positive the value is NaN, and so is the band.
		/// </summary>
		static DeltaValueRounded CalcConcUncert(IEnumerable<PeakWrapper> peaks, ConvergenceDocument uncertainty, string name)
		{
			if (uncertainty == null) return null;
            double value = peaks.Any(p => p.Conc.Value > 0) ? peaks.Where(p => p.Conc.Value > 0).Average(p => p.Conc.Value) : Double.NaN;

			var normative = GetNormative(uncertainty, value, name);
			return GetDeltaValueRounded(value, normative, uncertainty.Round);
		}

		/// <summary>
		/// For concentrations 9, 10 and 11, Absolute gives 2 and Relative gives 100 * 2 / 10 = 20.
		/// Unlike GetColumnValue, min, max and mean here include every value.
		/// </summary>
		static double CalcRange(IEnumerable<PeakWrapper> peaks, string rangeType)
		{
			if (rangeType == ControlParameterUncert)
				return Double.NaN;

			double c1 = peaks.Min(p => p.Conc.Value);
			var c2 = Math.Abs(peaks.Max(p => p.Conc.Value) - c1);
			if (rangeType == ControlParameterAbsolute)
				return c2;
			var c = peaks.Average(p => p.Conc.Value);
			return 100*c2/c;
		}

		/// <summary>
		/// Finds the ranges for a component and evaluates their functions at the given value,
		/// returning the smallest result. An empty name returns NaN before the out-of-range text is
		/// reset.
		/// </summary>
		public static double GetNormative(ConvergenceDocument convergenceDocument, double value, string name)
		{
			if (convergenceDocument == null) return Double.NaN;
			var ranges = convergenceDocument.ConvergenceRanges;
			var normative = Double.NaN;
			var normativeMax = Double.NaN;
			if (String.IsNullOrEmpty(name))
				return normative;

			//Делаем сначала поиск для компонента
			var rangesList = ranges.Where(r => (r.Component??"").ToLower().Contains(name.ToLower()));

			//Делаем поиск для всех, если по компонентному не нашли ничего
			if (!rangesList.Any())
				rangesList = ranges.Where((r => string.IsNullOrEmpty(r.Component)));

			// Reset before the loop, so the text describes only this call. Any range that contains
			// the value clears it again after the loop.
			_currentConcOutOfRange = "";
            
			foreach (var range in rangesList)
			{
				var plusMin = range.IsMinInclude ? 0 : double.Epsilon;
				var plusMax = range.IsMaxInclude ? 0 : double.Epsilon;

				// A value below one range and above another leaves the text from the last range
				// that missed.
				if (value < range.Min + plusMin)
					SetCurrentConcOutOfRange(convergenceDocument, "<", range.Min, value);
				else if (value > range.Max - plusMax)
					SetCurrentConcOutOfRange(convergenceDocument, ">", range.Max, value);
				else
				{
					switch (range.Function)
					{
						case ConvergenceFunction.Linear:
							// For example, with A = 0.1 and B = 0.05 at value 10, Linear gives 0.1
							// + 0.05 * 10 = 0.6.
							normative = range.A + range.B*value;
							break;
						case ConvergenceFunction.Degree:
							normative = range.A*Math.Pow(value, range.B);
							break;
						case ConvergenceFunction.DegreeEx:
							normative = range.A*Math.Pow(value + range.D, range.B);
							break;
						case ConvergenceFunction.Ln:
							normative = range.A + Math.Log(value)*range.B;
							break;
					}
					// Может быть несколько норм для одной концентрации, выбираем минимальную из них
                    if (Double.IsNaN(normativeMax) || normative < normativeMax)
						normativeMax = normative;
				}
			}
			// Если норма найдена, то нужно переустановить ограничение для вывода в отчет
            if (!Double.IsNaN(normativeMax) && _currentConcOutOfRange != "")
		        _currentConcOutOfRange = "";

			return normativeMax;
		}

		/// <summary>
		/// For a limit of 0.5 and a value of 0.312, Limit gives "&lt;0.5". LimitAndActual adds a
		/// second line with the value in G2 (for Sign2) or E3 format. Actual and unknown modes
		/// clear the text.
		/// </summary>
		private static void SetCurrentConcOutOfRange(ConvergenceDocument convergenceDocument, string prefix, double limit, double value)
		{
			switch (convergenceDocument.ShowConcOutOfRange)
			{
				case ConvergenceConcOutOfRange.Actual:
			        _currentConcOutOfRange = ""; 
                    break;
				case ConvergenceConcOutOfRange.Limit:
			        _currentConcOutOfRange = $"{prefix}{limit}";
					break;
				case ConvergenceConcOutOfRange.LimitAndActual:
                    var nf = convergenceDocument.Round == RoundSign2 ? "G2" : "E3";
			        _currentConcOutOfRange = $"{prefix}{limit}\n({value.Round(nf)})";
					break;
				default:
			        _currentConcOutOfRange = "";
			        break;
			}
		}

		/// <summary>
		/// With None, both numbers are formatted with "R". Sign2, or a NaN in either number,
		/// switches both strings to G2, overriding None. For any other round mode with two finite
		/// numbers, the strings stay as the DeltaValueRounded constructor set them.
		/// </summary>
		static DeltaValueRounded GetDeltaValueRounded(double value, double delta, string round)
		{
			var valueRounded = new DeltaValueRounded(value, delta, 0);
			if (round == RoundNone)
			{
				valueRounded.Value = value;
				valueRounded.Delta = delta;
				valueRounded.ValueString = value.Round("R");
				valueRounded.DeltaString = delta.Round("R");
			}
			if (round == RoundSign2 || double.IsNaN(value) || double.IsNaN(delta))
			{
				valueRounded.Value = value;
				valueRounded.Delta = delta;
				valueRounded.ValueString = value.Round("G2");
				valueRounded.DeltaString = delta.Round("G2");
			}

			return valueRounded;
		}

		#endregion
	}
}
