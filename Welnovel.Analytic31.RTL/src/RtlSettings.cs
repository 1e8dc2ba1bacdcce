/*
 * Settings for the RTL calculation. The constructor passes the base class an enum-to-text
 * converter and every RtlChromatogramType value, which is Calc alone. IdCalculation returns the
 * extension's Id, linking these settings to RtlExtension.
 */
using System;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.RTL {
    public enum RtlChromatogramType {
        Calc
    }

    public class RtlSettings : BaseSettings {
        public RtlSettings() {
            Init(a => Welnovel.Controls.Common.Enums.ConvertToString((Enum)a),
                 ((RtlChromatogramType[])Enum.GetValues(typeof(RtlChromatogramType))));
        }
        
        public override SettingsType SettingsType {
            get {
                return default(SettingsType);
            }
        }

        public override string IdCalculation {
            get {
                return RtlExtension.RtlExtensionId;
            }
        }
    }
}
