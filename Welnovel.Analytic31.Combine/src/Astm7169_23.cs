/*
 * Registers the Astm7169_23 calculation under its Id and version 12, with default settings built
 * from Astm7169_18Config's parameter list. Report composition is delegated to
 * Astm7169_18.ComposeReportSection, passing this class's Id.
 */
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm7169_23
    {
        public const string Id = "Astm7169_23";
        public const int Version = 12;

        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm7169_18Config.DefaultParameters())
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Passing Id labels the section as Astm7169_23 while the calculation logic stays
            // shared.
            return Astm7169_18.ComposeReportSection(data, settings, Id, calcName);
        }
    }
}
