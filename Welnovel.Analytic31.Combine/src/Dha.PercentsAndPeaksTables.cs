/*
 * Builds the report subsections for a DHA experiment from a ReportObjectDha: a short
 * mass/volume/molar summary, a full percent table with extra group columns, a per-peak table, and
 * single rows that compare one peak across chromatograms. The tables all read the same result
 * object. GetPercentsTable and GetPeaksTable also change its PeaksForReport entries in place, so
 * later readers see a null Group as Not identified and null text fields as empty strings. In the
 * full percent table, each row's extra values are read by position, so the header and the rows
 * must list the extra groups in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model.Helpers;
using System.Windows.Forms;
using Welnovel.Controls.Common;
using NumericExtension = Welnovel.Chromatogram.Model.Helpers.NumericExtension;

namespace Welnovel.Analytic31.Combine.Calculations
{
	/// <summary>
	/// Класс с константами, методами для обработки экспериментов типа "DHA".
	/// </summary>
	public static partial class Dha
	{
		/// <summary>
		/// Заполняет процентную таблицу требуемой длины
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		private static ReportSubSection GetPercentsTableShort(ReportObjectDha result)
		{
			//создание Процентной таблицы
			ReportSubSection percentsTable = new ReportSubSection
			{
				Name = "",
				Style = TableStyle.Short,
				SimpleHeaders = new List<string>
				{
					Resources.CommonGroup,//"Paraffins", "Isoparaffins", "Aromatics", "Naphtenes", "Olefins", "Oxygenates"
					Resources.DhaParaffins,
					Resources.DhaIsoparaffins,
					Resources.DhaAromatics,
					Resources.DhaNaphtenes,
					Resources.DhaOlefins,
					Resources.DhaOxygenates,
					Resources.DhaNotIdentified,
					Resources.DhaTotal_Result
				},
				Table = new ReportTable()
			};
			// Index 0 holds mass, 1 volume and 2 molar percent tables. Each summary row takes only
			// the Last() entry of its list, so an empty list makes Last() throw
			// InvalidOperationException.
			List<PercTable> massPercTables = result.ReportAllPercTables[0];
			List<PercTable> volumePercTables = result.ReportAllPercTables[1];
			List<PercTable> molarPercTables = result.ReportAllPercTables[2];
			percentsTable.Table.Add(new Cells(Resources.DhaMassPerc, massPercTables.Last().OutputParafins, massPercTables.Last().OutputIsoparafins,
				massPercTables.Last().OutputAromatic, massPercTables.Last().OutputNaftenes, massPercTables.Last().OutputOlefins,
				massPercTables.Last().OutputOxygenates, massPercTables.Last().OutputNotIden, massPercTables.Last().OutputTotal));
			percentsTable.Table.Add(new Cells(Resources.DhaVolumePerc, volumePercTables.Last().OutputParafins, volumePercTables.Last().OutputIsoparafins,
				volumePercTables.Last().OutputAromatic, volumePercTables.Last().OutputNaftenes, volumePercTables.Last().OutputOlefins,
				volumePercTables.Last().OutputOxygenates, volumePercTables.Last().OutputNotIden, volumePercTables.Last().OutputTotal));
			percentsTable.Table.Add(new Cells(Resources.DhaMolarPerc, molarPercTables.Last().OutputParafins, molarPercTables.Last().OutputIsoparafins,
				molarPercTables.Last().OutputAromatic, molarPercTables.Last().OutputNaftenes, molarPercTables.Last().OutputOlefins,
				molarPercTables.Last().OutputOxygenates, molarPercTables.Last().OutputNotIden, molarPercTables.Last().OutputTotal));
			return percentsTable;
		}

		/// <summary>
		/// Отфильтровывает и сортирует группы, исключая основные, которые будут добавлены всегда.
		/// </summary>
		/// <param name="groups"></param>
		/// <returns></returns>
		private static List<string> GetUsersGroups(List<string> groups)
		{
			// These fixed columns are always written by GetPercentsTable, so they are removed here
			// to keep them from appearing twice.
			List<string> exclusions = new List<string>{
				Resources.DhaParaffins,
				Resources.DhaIsoparaffins,
				Resources.DhaNaphtenes,
				Resources.DhaAromatics,
				Resources.DhaOlefins,
				Resources.DhaOxygenates,
				Resources.DhaTotal_Result,
				Resources.DhaNotIdentified
			};
			// Except also drops duplicates, and the result is sorted with the default string
			// comparer. For example, {"Paraffins", "B", "A", "A"} becomes {"A", "B"}.
			return groups.Except(exclusions).Distinct().ToList().OrderBy(r => r).ToList();
		}

		/// <summary>
		/// Заполняет процентную таблицу требуемой длины
		/// </summary>
		/// <param name="result"></param>
		/// <param name="name"></param>
		/// <param name="id"></param>
		/// <param name="tableNumber">0 - mass, 1 - volume,  2 - mole (molar)</param>
		/// <param name="round"></param>
		/// <returns></returns>
		private static ReportSubSection GetPercentsTable(ReportObjectDha result, string name, string id, int tableNumber, string round)
		{
			// When rounding is on, any value within 1E-15 of zero, or NaN, is shown as a formatted
			// zero. For example, with round "F3" a value of 1E-17 prints as "0.000".
			bool IsRoundPipeline = ReportExt.IsNotRound == false;
			// With no peaks there is no table, and null is returned, so callers must check for it.
			if (Utils.IsNull(result.PeaksForReport))
			{
				return null;
			}
			// Groupless peaks are relabelled in place as Not identified before the groups are
			// collected, which keeps a null from becoming a user group column.
			foreach (var item in result.PeaksForReport)
			{
				if (Utils.IsNull(item.Group))
					item.Group = Resources.DhaNotIdentified;
			}
			// Not identified is in the exclusion list, so the relabelled peaks land in the fixed
			// Not identified column and not in a user column.
			List<string> usersGroups = GetUsersGroups(result.PeaksForReport.Select(g => g.Group).Distinct().ToList());
			ReportSubSection percentsTable = new ReportSubSection
			{
				Id = id,
				Name = name,
				Style = TableStyle.Short,
				SimpleHeaders = new List<string>
				{
					Resources.CommonGroup,
					Resources.DhaParaffins,
					Resources.DhaIsoparaffins,
					Resources.DhaNaphtenes,
					Resources.DhaAromatics,
					Resources.DhaOlefins,
					Resources.DhaOxygenates
				},
				Table = new ReportTable()
			};
			// The header is Group, six fixed groups, the sorted user groups, then Not identified
			// and Total. Two user groups give 11 headers.
			if (usersGroups.Count > 0)
			{
				percentsTable.SimpleHeaders.AddRange(usersGroups);//заполнение заголовка пользовательскими группами
			}
			percentsTable.SimpleHeaders.Add(Resources.DhaNotIdentified);
			percentsTable.SimpleHeaders.Add(Resources.DhaTotal_Result);
			// Rows are sorted by label length and then alphabetically, so "C5" comes before "C10",
			// which plain alphabetical order would reverse.
			foreach (PercTable percTable in result.ReportAllPercTables[tableNumber].OrderBy(r => r.Group.Length)
				.ThenBy(r => r.Group))
			{
				// Cells are appended in the same order as the headers. Any change to one order
				// must be made to the other.
				Cells row = new Cells();
				Cell cellGroup = new Cell(percTable.Group, "R");
				row.Add(cellGroup);

				Cell cellParafins = new Cell(percTable.Parafins, round);
				if (NumericExtension.IsZeroOrNan(percTable.Parafins, 1E-15) && IsRoundPipeline) cellParafins.ValueString = (0).ToString(round);
				row.Add(cellParafins);

				Cell cellIsoparafins = new Cell(percTable.Isoparafins, round);
				if (NumericExtension.IsZeroOrNan(percTable.Isoparafins, 1E-15) && IsRoundPipeline) cellIsoparafins.ValueString = (0).ToString(round);
				row.Add(cellIsoparafins);

				Cell cellNaftenes = new Cell(percTable.Naftenes, round);
				if (NumericExtension.IsZeroOrNan(percTable.Naftenes, 1E-15) && IsRoundPipeline) cellNaftenes.ValueString = (0).ToString(round);
				row.Add(cellNaftenes);

				Cell cellAromatic = new Cell(percTable.Aromatic, round);
				if (NumericExtension.IsZeroOrNan(percTable.Aromatic, 1E-15) && IsRoundPipeline) cellAromatic.ValueString = (0).ToString(round);
				row.Add(cellAromatic);

				Cell cellOlefins = new Cell(percTable.Olefins, round);
				if (NumericExtension.IsZeroOrNan(percTable.Olefins, 1E-15) && IsRoundPipeline) cellOlefins.ValueString = (0).ToString(round);
				row.Add(cellOlefins);

				Cell cellOxygenates = new Cell(percTable.Oxygenates, round);
				if (NumericExtension.IsZeroOrNan(percTable.Oxygenates, 1E-15) && IsRoundPipeline) cellOxygenates.ValueString = (0).ToString(round);
				row.Add(cellOxygenates);

				// OtherGroups[i] is matched to usersGroups[i] by position only. Each PercTable
				// must hold at least usersGroups.Count values, in the same alphabetical order, or
				// the indexer throws or shifts values into the wrong columns.
				if (usersGroups.Count > 0)
				{
					for (int i = 0; i < usersGroups.Count; i++)
					{
						Cell cellGroupK = new Cell(percTable.OtherGroups[i].Value, round);
						if (NumericExtension.IsZeroOrNan(percTable.OtherGroups[i].Value, 1E-15) && IsRoundPipeline) cellGroupK.ValueString = (0).ToString(round);
						row.Add(cellGroupK);
					}
				}

				// Not identified and Total come after the user groups, matching the two headers
				// added last.
				Cell cellNotIden = new Cell(percTable.NotIden, round);
				if (NumericExtension.IsZeroOrNan(percTable.NotIden, 1E-15) && IsRoundPipeline) cellNotIden.ValueString = (0).ToString(round);
				row.Add(cellNotIden);

				Cell cellTotal = new Cell(percTable.Total, round);
				if (NumericExtension.IsZeroOrNan(percTable.Total, 1E-15) && IsRoundPipeline) cellTotal.ValueString = (0).ToString(round);
				row.Add(cellTotal);

				percentsTable.Table.Add(row);
			}
			return percentsTable;
		}

		/// <summary>
		/// Заполняет таблицу "Результаты подбора пиков"
		/// </summary>
		/// <param name="result"></param>
		/// <param name="round"></param>
		private static ReportSubSection GetPeaksTable(ReportObjectDha result, string round)
		{
			ReportSubSection peaksTable = new ReportSubSection
			{
				Id = "IndComp", Name = Resources.DistillationPeaks,
				Style = TableStyle.Short,
				SimpleHeaders = new List<string>
				{
					"№",
					Resources.CommonTime,
					Resources.CommonComponent,
					Resources.CommonGroup,
					Resources.DhaMassPerc,
					Resources.DhaVolumePerc,
					Resources.DhaMolarPerc
				},
				Table = new ReportTable(),
				IsNumerableMessages = false
			};
			// Each peak becomes one row. Its group code is swapped for the localized name of the
			// six known groups, and any other group text is passed through unchanged.
			foreach (PeaksForReport peakForReport in result.PeaksForReport)
			{
				string nameGroup;
				switch (peakForReport.Group)
				{
					case GroupParaffins:
						nameGroup = Resources.DhaParaffins;
						break;
					case GroupIsoparaffins:
						nameGroup = Resources.DhaIsoparaffins;
						break;
					case GroupOlefins:
						nameGroup = Resources.DhaOlefins;
						break;
					case GroupAromatics:
						nameGroup = Resources.DhaAromatics;
						break;
					case GroupOxygenates:
						nameGroup = Resources.DhaOxygenates;
						break;
					case GroupNaphtenes:
						nameGroup = Resources.DhaNaphtenes;
						break;
					default:
						nameGroup = peakForReport.Group;
						break;
				}
				// The total row gets a blank group cell.
				if (peakForReport.Number == Resources.DhaTotal_Result)
					nameGroup = "";
				// Nulls are replaced on the peak objects themselves, so the change persists in
				// result.PeaksForReport.
				if (peakForReport.Number == null) peakForReport.Number = "";
				if (peakForReport.Time == null) peakForReport.Time = "";
				if (peakForReport.Name == null) peakForReport.Name = "";
				if (nameGroup == null) nameGroup = "";
				if (peakForReport.MassOutput == null) peakForReport.MassOutput = "";
				if (peakForReport.VolumeOutput == null) peakForReport.VolumeOutput = "";
				if (peakForReport.MolarOutput == null) peakForReport.MolarOutput = "";
				// The component name is styled Unique when the peak is not attached, and Numeric
				// otherwise.
				peaksTable.Table.Add(new Cells (
					new Cell(peakForReport.Number, "R"),
					new Cell(peakForReport.Time, CellStyle.Numeric, "R"),
					peakForReport.IsAttached == false
						? new Cell(peakForReport.Name, CellStyle.Unique, "R")
						: new Cell(peakForReport.Name, CellStyle.Numeric, "R"),
					new Cell(nameGroup, CellStyle.Numeric, "R"),
					new Cell(peakForReport.Mass, CellStyle.Numeric, round),
					new Cell(peakForReport.Volume, CellStyle.Numeric, round),
					new Cell(peakForReport.Molar, CellStyle.Numeric,round)));
			}

			// NoPeaksHandbookMessage is split on '|'. Pieces that are empty or only whitespace are
			// skipped, and the others are added untrimmed as separate messages.
			char[] separator = new char[] { '|' };
			string[] memberDhaIndentifinedMessage = result.NoPeaksHandbookMessage.Split(separator);
			for (int i = 0; i < memberDhaIndentifinedMessage.Length; i++)
			{
				if (memberDhaIndentifinedMessage[i].Trim() != "")
				{
					peaksTable.Messages.AddCell(memberDhaIndentifinedMessage[i], "R");
				}
			}
			return peaksTable;
		}

		/// <summary>
		/// Adds one row for a single peak key across all chromatograms in result.ReportChroms. The
		/// row holds group, time and component, then one mass, one volume and one molar column per
		/// chromatogram.
		/// </summary>
		private static void HelpingPeaksByGroupsTable(ReportObjectDha result, ReportSubSection reportSubSection, List<PeaksForReport> peaksReport, string groupp, string time, string component, string tKey, bool isNotIdentified)
		{
			// A not-identified peak is matched by its Time, since it has no component name. An
			// identified peak is matched by its Name. Both lists are ordered by ChromNum, so the
			// first peak kept per chromatogram is the earliest one in that order.
			List<PeaksForReport> tmpCountChromsPeak = isNotIdentified == true ? peaksReport.Where(n => n.Group.Contains(Resources.DhaNotIdentified)).Where(n => n.Time == tKey).OrderBy(n => n.ChromNum).ToList() : peaksReport.Where(n => n.Group.Contains(Resources.DhaNotIdentified) == false).ToList().Where(n => n.Name == tKey).OrderBy(n => n.ChromNum).ToList();

			// No row is added when no peak matches the key.
			if (tmpCountChromsPeak.Count == 0) return;


			// Keeps only the first peak per chromatogram number, so duplicates in one chromatogram
			// never add extra columns.
			List<PeaksForReport> peaksByGroups = tmpCountChromsPeak.GroupBy(x => x.ChromNum).Select(x => x.First()).ToList();

			List<string> ms = new List<string>();
			List<string> vs = new List<string>();
			List<string> ns = new List<string>();
			// One entry per chromatogram in ReportChroms, in the header's order, so every row has
			// the same number of cells; a chromatogram without the peak gets "0.000" in its own
			// column.
			foreach (var c in result.ReportChroms)
			{
				var p = peaksByGroups.FirstOrDefault(x => x.ChromNum == c.ChromatogramNumber);
				// Values are the preformatted output strings, with "F3" zero used for a missing
				// peak. Each of the three lists ends with exactly ReportChroms.Count entries.
				ms.Add(p == null ? 0.ToString("F3") : p.MassOutput); vs.Add(p == null ? 0.ToString("F3") : p.VolumeOutput); ns.Add(p == null ? 0.ToString("F3") : p.MolarOutput);
			}

			// Group, time and component come from the peak with the lowest ChromNum, replacing
			// whatever was passed in.
			groupp = peaksByGroups[0].Group; time = peaksByGroups[0].Time; component = peaksByGroups[0].Name;
			var cells = new Cells();
			cells.AddCell(new Cell(groupp, "R"));
			cells.AddCell(new Cell(time, "R"));
			
			// The same rule as the peaks table applies: the Unique style marks a component that is
			// not unique.
			if (peaksByGroups[0].IsUnique == false)
			{
				cells.AddCell(new Cell(component, CellStyle.Unique, "R"));
			}
			else
			{
				cells.AddCell(new Cell(component, "R"));
			}
			
			// All mass values come first, then all volume values, then all molar values. With 3
			// chromatograms the row has 3 + 9 = 12 cells.
			foreach (string mis in ms) { cells.AddCell(mis, "R"); }
			foreach (string nos in vs) { cells.AddCell(nos, "R"); }
			foreach (string tin in ns) { cells.AddCell(tin, "R"); }
			reportSubSection.Table.Add(cells);
		}
	}
}
