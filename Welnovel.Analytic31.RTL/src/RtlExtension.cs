/*
 * Loads the chromatograms chosen by the configured groups and bundles them into one package, which
 * becomes both the calculation result and the report result. The constructor creates the settings
 * object and registers this assembly's resources with the shared Enums helper. Calculate reads
 * Settings.GroupsInfo, loads with default options, then packs the loaded chromatograms.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.RTL {
    public class RtlExtension : DefaultCalculation {
        public const string RtlExtensionId = "Welnovel.Analytic31.RTL";
        
        public RtlExtension() {
            Settings = new RtlSettings();
            // RtlSettings converts enum values to strings through this same Enums helper.
            Welnovel.Controls.Common.Enums.AddResourceManager(Properties.Resources.ResourceManager);
        }
        
        public RtlSettings Settings { get; private set; }

        public override string Id {
            get {
                return RtlExtensionId;
            }
        }

        public override string Name {
            get {
                return Properties.Resources.RtlExtensionName;
            }
        }

        public override string Icon {
            get {
                return Properties.Resources.ExtensionIcon;
            }
        }

        public override BaseSettings GetSettings() {
            return Settings;
        }

        public override void Calculate(CalculationObject param) {
            // Cleared first, so if loading throws, ReportResult stays null rather than holding the
            // previous run's package.
            ReportResult = null;
            var package = AddChromatogramToPackage(LoadChromatograms(param, Settings.GroupsInfo, default(LoadOptions)).Chromatograms);
            Result = package;
            ReportResult = package;
        }

        /// <summary>
        /// The first chromatogram becomes the package's main Chromatogram, and each later one is
        /// appended. For example, A, B, C gives Chromatogram = A, then B and C added. Empty input
        /// returns a package with no chromatogram set.
        /// </summary>
        private static ChromatogramPackage AddChromatogramToPackage(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms) {
            var package = new ChromatogramPackage();
            var first = true;
            foreach (var ch in chromatograms) {
                if (first) {
                    package.Chromatogram = ch;
                    first = false;
                } else {
                    package.AddChromatogram(ch);
                }
            }
            return package;
        }
    }
}
