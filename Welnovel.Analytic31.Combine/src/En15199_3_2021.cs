/*
 * Registers the En15199_3_2021 calculation on top of the Astm7169_18 logic. Its default parameters
 * come from Astm7169_18Config, and its report section is composed by
 * Astm7169_18.ComposeReportSection with this class's Id passed in.
 */
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class En15199_3_2021
    {
        #region Fields

        public const string Id = "En15199_3_2021";
        public const int Version = 12;
        
        #endregion

        #region Methods

        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
                   {
                       Id         = Id,
                       Version    = Version,
                       IsActive   = true,
                       IsEnabled  = true,
                       Parameters = new ObservableCollection<Parameter>(Astm7169_18Config.DefaultParameters())
                   };
        }

        
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The calcName picks which settings entry is read, and Id is passed alongside it.
            return Astm7169_18.ComposeReportSection(data, settings, Id, calcName);
        }

        

        #endregion
    }
}
