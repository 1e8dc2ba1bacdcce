/*
 * Renders an ICompositionResult as a report table. Each displayed fraction gets a row with name,
 * molar mass, mole percent and mass percent, optionally shown with ± errors. A totals row and a
 * molar-mass row follow. When C+ grouping is on, the fractions that belong to the group are
 * replaced by the result's CPlusFraction before sorting.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public struct CompositionReportConfig : ICompositionReportConfig
    {
        public DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; set; }
        public bool NeedCPlusGroup { get; set; }
        public int GroupIntoCPlusStartFrom { get; set; }
        public bool ShowAbsoluteErrors { get; set; }
        public string RoundFormat { get; set; }
    }

    public static class CompositionReportHelper
    {
        public static ReportTable ToReportTable(this ICompositionResult result, ICompositionReportConfig config)
        {
            // "R" is the round-trip format, used when ReportExt.IsNotRound is set.
            string roundFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;

            // With a format of F2, the values 12.3456 and 0.1 appear as "12.35 ± 0.10".
            string errorValueFormat = "{0:" + roundFormat + "} ± {1:" + roundFormat + "}";

            ReportTable resultTable = new ReportTable();

            DeltaValue fractionsXmolSum = new DeltaValue();
            DeltaValue fractionsWmassSum = new DeltaValue();


            var sortingStrategy = new SortCTFComparer(config.ComponentFractionSortingMode);
            IEnumerable<IFraction> toDisplay = result.Fractions;

            if (config.NeedCPlusGroup)
            {
                // GroupIntoCPlusStartFrom must match the start used to build CPlusFraction.
                // Otherwise the group's members would be counted twice in the totals, or dropped
                // from them.
                toDisplay = toDisplay
                    .Where(f => !f.IsEnterToCPlusFraction(config.GroupIntoCPlusStartFrom))
                    .Concat(new IFraction[] {result.CPlusFraction});
            }
            

            // OrderBy is stable, so fractions that the comparer ranks equal keep their input
            // order.
            toDisplay = toDisplay.OrderBy(f => f.SortData, sortingStrategy);

            foreach (IFraction fraction in toDisplay)
            {
                fractionsXmolSum
                    += new DeltaValue {Value = fraction.Xmol, Delta = fraction.XMolAbsoluteError};
                fractionsWmassSum
                    += new DeltaValue {Value = fraction.Wmass, Delta = fraction.XMassAbsoluteError};

                Cell xmolCell, wmassCell;

                if (config.ShowAbsoluteErrors)
                {
                    string xmolFormatted = string.Format(errorValueFormat, fraction.Xmol, 
                        fraction.XMolAbsoluteError);
                    // Spaces become &nbsp; so the value and its error are not split across lines
                    // in HTML output.
                    xmolCell = new Cell(xmolFormatted, CellStyle.MiddleChar, "R")
                        {ValueString = xmolFormatted.Replace(" ", "&nbsp;")};

                    string wmassFormatted = string.Format(errorValueFormat, 
                        fraction.Wmass, fraction.XMassAbsoluteError);
                    wmassCell = new Cell(wmassFormatted, CellStyle.MiddleChar, "R")
                        {ValueString = wmassFormatted.Replace(" ", "&nbsp;")};
                }
                else
                {
                    xmolCell = new Cell(fraction.Xmol.ToString(roundFormat), CellStyle.MiddleChar, "R");
                    wmassCell = new Cell(fraction.Wmass.ToString(roundFormat), CellStyle.MiddleChar, "R");
                }

                // An empty name gets no prefix. A fraction gets the fraction label, a name that
                // parses as a carbon number gets the group label, and any other name gets none.
                string fractionName = string.IsNullOrEmpty(fraction.Name) ? null
                    : fraction.SortData.IsFraction ? Resources.CommonFraction
                    : DistillationCommonFunctions.TryParseCnName(fraction.Name, out _, out _)
                    ? Resources.CommonGroup
                    : null;

                fractionName = string.IsNullOrEmpty(fractionName) ? (fraction.Name ?? "") : fractionName + " " + fraction.Name;

                resultTable.Add(new Cells(new[]
                {
                    new Cell(fractionName, "R")
                        {ValueString = fractionName.Replace(" ", "&nbsp;")},
                    new Cell((double.IsNaN(fraction.MolarMass) ? 0 : fraction.MolarMass).ToString(roundFormat),
                        CellStyle.MiddleChar, "R"),
                    xmolCell,
                    wmassCell
                }));
            }

            // The totals add up only the displayed rows, so with grouping on the C+ row stands in
            // for its members.
            resultTable.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.Bold, "R"),
                string.Empty,
                new Cell(fractionsXmolSum.Value,
                    CellStyle.MiddleChar, roundFormat),
                new Cell(fractionsWmassSum.Value,
                    CellStyle.MiddleChar, roundFormat)
            }));

            resultTable.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MolarMass_gmol,
                new Cell(result.MolarMass,
                    CellStyle.MiddleChar, roundFormat),
                string.Empty,
                string.Empty
            }));

            return resultTable;
        }
    }
}
