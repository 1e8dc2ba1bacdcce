/*
 * Builds one report subsection that lays out molar and mass composition side by side for each
 * OstObject in the list, with ideal-gas, real-gas and Ost columns under each group. The round code
 * picks how every numeric cell is passed to Cell. An empty list produces no section at all.
 */
using System.Collections.Generic;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class RRaldeza59_2010
    {
        #region OST для сводного
        private static ReportSubSection OstReport(List<OstObject> ostCollection, string round)
        {
            // Any value other than "R", including null or an empty string, becomes "F1", so cells
            // only ever receive one of these two codes.
            if (round != "R") { round = "F1"; }//округление по умолчанию.
            // An empty list returns null instead of a table with headers and no rows, so callers
            // must handle null. A null list throws here, since Count is read.
            if (ostCollection.Count != 0)
            {
                // визуализация всех не нормированных компонентов в норме и после округленния
                var ostSection = new ReportSubSection
                                     {
                                         Id = "AddCalcOst",
                                         Name = "",
                                         Style = TableStyle.Style3,
                                         SimpleHeaders = new List<string>(),
                                         AdditionalHeaders = new List<string>(),
                                         Table = new ReportTable()
                                     };
                // сложные заголовки-ячейки
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MolComposition);
                // One molar entry for the Empty column and three for the molar columns, then three
                // mass entries, give seven grouped headers that line up with the seven simple
                // headers below.
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MolComposition);
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MolComposition);
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MolComposition);
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MassComposition);
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MassComposition);
                ostSection.AdditionalHeaders.Add(Resources.RRaldeza59MassComposition);
                //术语
                ostSection.AddKeyAndSimpleHeader("Empty", "");
                // Column order here must match the cell order in each row: molar ideal, real, Ost,
                // then mass ideal, real, Ost.
                ostSection.AddKeyAndSimpleHeader("IdealGas1", Resources.CommonIdealGas);
                ostSection.AddKeyAndSimpleHeader("RealGas1", Resources.CommonRealGas);
                ostSection.AddKeyAndSimpleHeader("Ost1", Resources.RRaldeza59Ost);
                ostSection.AddKeyAndSimpleHeader("IdealGas2", Resources.CommonIdealGas);
                ostSection.AddKeyAndSimpleHeader("RealGas2", Resources.CommonRealGas);
                ostSection.AddKeyAndSimpleHeader("Ost2", Resources.RRaldeza59Ost);
                // строки и ячейки
                foreach (OstObject ost in ostCollection)
                {
                    // The name cell always gets "R", whatever round holds; only the six
                    // composition values use round.
                    ostSection.Table.Add(new Cells(new Cell(ost.Name, "R"),
                                                                new Cell(ost.CIdealGasMolar, round),
                                                                new Cell(ost.CRealGasMolar, round),
                                                                new Cell(ost.COstGasMolar, round),
                                                                new Cell(ost.CIdealGasMass, round),
                                                                new Cell(ost.CRealGasMass, round),
                                                                new Cell(ost.COstGasMass, round)));
                }
                return ostSection;
            }
            return null;
        }
        #endregion
    }
}
