/*
 * Plans a calibration-control check. It loads the chromatograms chosen by the settings, runs
 * quantitation on them, and tests each permanent peak's calibration against one normative: RSD, R2
 * or accuracy. PlannerCalc does the work and returns a PlanerResult whose PlanResult holds either
 * an error code from the constants below or the ConsoleResult of the check. Calculate runs
 * PlannerCalc with this instance's Settings and copies the outcome into Result, ReportResult and
 * Package. Before the result is built, the verdict and a localized message are written into the
 * main chromatogram's Doubles.Value0 and Strings.Value0. A failed check is also reported to
 * PlannerMessage together with the providers of all loaded chromatograms.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CalibrationControl.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;

namespace Welnovel.Analytic31.CalibrationControl
{
    /// <summary>
    /// Расширение для настройки градуировочных зависимостей
    /// </summary>
    [ExtensionAttr(ExtensionType.Grad)]
    public class CalibrationControlExtension : DefaultCalculation, IExtendedExtension
    {
        /// <summary>
        /// Идентификатор расширения
        /// </summary>
        public const string CalibrationControlExtensionId = "Welnovel.Analytic31.CalibrationControl";

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public CalibrationControlExtension()
        {
            // Settings start with the defaults of CalibrationControlSettings (normative 1);
            // GetSettings returns this same instance, while CreateSettings makes a new one on each
            // call.
            Settings = new CalibrationControlSettings();

            // Registers this assembly's resources with the shared enum helper, so enum values such
            // as ControlType can be shown with localized names.
            Welnovel.Controls.Common.Enums.AddResourceManager(Resources.ResourceManager);
        }

        #endregion

        #region Constant and fields

        /// <summary>
        /// Индикатор, что контроль градуировки прошел нормально
        /// </summary>
        private const int ResultPass = 0;

        /// <summary>
        /// Индикатор, что контроль градуировки на пределе
        /// </summary>
        private const int ResultFail = ResultPass + 1;

        /// <summary>
        /// Error codes continue after ResultFail in sequence: NotSetNormative is 2, R2EqualOrMore1
        /// is 3, NoSettings 4, NoChromatogram 5 and CalcNeedAbort 6.
        /// </summary>
        private const int ResultErrorNotSetNormative = ResultFail + 1;

        private const int ResultErrorR2EqualOrMore1 = ResultErrorNotSetNormative + 1;

        private const int ResultErrorNoSettings = ResultErrorR2EqualOrMore1 + 1;
        private const int ResultErrorNoChromatogram = ResultErrorNoSettings + 1;
        private const int ResultErrorCalcNeedAbort = ResultErrorNoChromatogram + 1;

        #endregion


        #region Property
        /// <summary>
        /// Настройки расширения
        /// </summary>
        public CalibrationControlSettings Settings { get; private set; }

        /// <summary>
        /// Получить настройки
        /// </summary>
        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        /// <summary>
        /// Создать настройки
        /// </summary>
        public override BaseSettings CreateSettings()
        {
            return new CalibrationControlSettings();
        }

        /// <summary>
        /// ID расширения
        /// </summary>
        public override string Id
        {
            get { return CalibrationControlExtensionId; }
        }

        /// <summary>
        /// Имя расширения
        /// </summary>
        public override string Name
        {
            get { return Resources.CalibrationControlExtension_Name_Контроль_градуировки; }
        }

        /// <summary>
        /// Иконка расширения
        /// </summary>
        public override string Icon
        {
            get { return Resources.ExtensionIcon; }
        }

        /// <summary>
        /// Set by Calculate from the last planner result; it is null whenever that result is not a
        /// ChromatogramPackage.
        /// </summary>
        public ChromatogramPackage Package { get; private set; }

        /// <summary>
        /// Always true; Calculate itself delegates its work to PlannerCalc.
        /// </summary>
        public override bool IsPlannerCalc
        {
            get
            {
                return true;
            }
        }

        public override void Calculate(CalculationObject param)
        {
            // Outputs are cleared first, so if PlannerCalc returns null they stay null instead of
            // keeping a previous run's values.
            ReportResult = null;
            Result = null;

            var result = PlannerCalc(Settings, param);
            if (result == null)
                return;

            Result = result.Result;
            ReportResult = result.ReportResult;
            Package = result.Result as ChromatogramPackage;
        }

        public override PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param)
        {
            var result = new PlanerResult();

            // A settings object of any other type yields the NoSettings code (4), with no result
            // or report.
            var settingsCalibrationControl = settings as CalibrationControlSettings;
            if (settingsCalibrationControl == null)
            {
                result.PlanResult = ResultErrorNoSettings;
                return result;
            }

            ReportResult = null;
            var controlType = settingsCalibrationControl.ControlTypeEnum;
            double ControlNormative = settingsCalibrationControl.ControlNormative;

            // Loads the chromatograms of the configured groups with LoadOptions.Full; loading can
            // be interrupted, which is checked right after.
            LoadedResult loadedResult = LoadChromatograms(param, settings.GroupsInfo, LoadOptions.Full);
            // An abort requested during loading ends the calculation with code 6 and no result.
            if (param.NeedAbort)
            {
                result.PlanResult = ResultErrorCalcNeedAbort;
                return result;
            }

            if (param.NeedAbort)
            {
                result.PlanResult = ResultErrorCalcNeedAbort;
                return result;
            }
            // With no loaded package there is nothing to check, so code 5 is returned.
            if (loadedResult.PackagesEx.FirstOrDefault() == null)
            {
                result.PlanResult = ResultErrorNoChromatogram;
                return result;
            }

            // The first loaded chromatogram becomes the package's main chromatogram, and the
            // verdict is computed and stored on that one only.
            ChromatogramPackage quantitationPackage = AddChromatogramToPackage(loadedResult.Chromatograms);

            // Quantitation runs over the whole package before the check, which then reads each
            // peak's CalibrationFunc and Calculation.
            var process = new QuantitationProcess();
            var args = new PluginData { Package = quantitationPackage };
            var extras = new Extras();
            var log = new Log();
            var parallelOptions = new ParallelOptions();
            ((IProcessPlugin)process).Run(args, extras, log, parallelOptions);

            Chromatogram.Model.Chromatogram chromatogram = quantitationPackage.Chromatogram;
            var consoleResult = GetResult(chromatogram, controlType, ControlNormative);
            var message = GetMessage(consoleResult, controlType, ControlNormative);
            // The verdict is stored as a number (the ConsoleResult cast to double) and the message
            // as text on the main chromatogram, before Utils.GetResult builds the output array
            // from it.
            chromatogram.Doubles.Value0 = (double)consoleResult;
            chromatogram.Strings.Value0 = message;
            quantitationPackage.Chromatogram = chromatogram;

            result.Result = Utils.GetResult(quantitationPackage.Chromatogram, false, true).ToArray();
            result.ReportResult = quantitationPackage;
            result.PlanResult = consoleResult;
            // Only a failed check goes on to notify the planner; a passing one returns here.
            if (consoleResult != ConsoleResult.BadChroms)
                return result;

            // Marks the provider of every loaded chromatogram as bad, not just the main one, then
            // writes the verdict message.
            PlannerMessage.BadChroms(loadedResult.Chromatograms.Select(x => x.Provider).ToArray());
            PlannerMessage.WriteLine(message);

            return result;
        }

        private static ChromatogramPackage AddChromatogramToPackage(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms)
        {
            // An empty sequence gives a package whose main chromatogram is never set.
            var package = new ChromatogramPackage();

            bool first = true;
            foreach (var chrom in chromatograms)
            {
                if (first)
                {
                    package.Chromatogram = chrom;
                    first = false;
                }
                else
                    package.AddChromatogram(chrom);
            }
            return package;
        }

        /// <summary>
        /// Checks each permanent peak that has points, in each integrable channel, and returns
        /// BadChroms at the first peak that fails; a value exactly equal to the normative passes
        /// for all three check types.
        /// </summary>
        private static ConsoleResult GetResult(Chromatogram.Model.Chromatogram chromatogram, ControlType controlType, double controlNormative)
        {
            // Starts as BadChroms, so when no peak is checked (no such peaks, or for Rsd and R2
            // none with a PolynomialCalibrationFunction) the result is a failure.
            var consoleResult = ConsoleResult.BadChroms;

            foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (var peak in channel.Peaks.Where(p => p.IsPermanent && p.Points != null))
                {
                    var func = peak.CalibrationFunc as PolynomialCalibrationFunction;
                    switch (controlType)
                    {
                        case ControlType.Rsd:
                            // Here continue moves on to the next peak, so for Rsd and R2 a peak
                            // without a polynomial calibration is skipped rather than failed.
                            if (func == null)
                                continue;
                            // Fails when RSD exceeds the normative: with the default normative 1,
                            // an RSD of 0.8 passes and 1.2 fails.
                            consoleResult = func.Statistics.RelativeStandardDeviation > controlNormative ? ConsoleResult.BadChroms : ConsoleResult.Ok;
                            break;
                        case ControlType.R2:
                            if (func == null)
                                continue;
                            // Fails when the determination is below the normative: with the
                            // default normative 1 only a perfect fit passes, so 0.995 fails.
                            consoleResult = func.Statistics.Determination < controlNormative ? ConsoleResult.BadChroms : ConsoleResult.Ok;
                            break;
                        case ControlType.Accuracy:
                            // Accuracy reads CalibrationAccuracyPercent for each peak, whether or
                            // not it has a polynomial function; with normative 5, a value of 4.9
                            // passes and 5.1 fails.
                            consoleResult = peak.Calculation.CalibrationAccuracyPercent > controlNormative ? ConsoleResult.BadChroms : ConsoleResult.Ok;
                            break;
                    }
                    // After the first failure, no further peaks or channels are examined.
                    if (consoleResult != ConsoleResult.Ok)
                        return consoleResult;
                }
            }
            return consoleResult;
        }

        private static string GetMessage(ConsoleResult result, ControlType controlType, double controlNormative)
        {
            // The verdict text depends only on Ok versus any other result.
            var verdict = result == ConsoleResult.Ok ? Resources.CalibrationControlExtension_Calculate_Градуировка_приемлема : Resources.CalibrationControlExtension_Calculate_Градуировка_неприемлема;
            var controlTypeName = string.Empty;
            switch (controlType)
            {
                case ControlType.Rsd:
                    controlTypeName = Resources.ControlType_Rsd;
                    break;
                case ControlType.R2:
                    controlTypeName = Resources.ControlType_R2;
                    break;
                case ControlType.Accuracy:
                    controlTypeName = Resources.ControlType_Accuracy;
                    break;
            }
            // The resource format receives the verdict, the localized check name and the normative
            // as arguments 0, 1 and 2; a ControlType outside the three cases leaves the name
            // empty.
            return string.Format(Resources.CalibrationControlExtension_Result, verdict, controlTypeName, controlNormative);
        }

        /// <summary>
        /// Desktop icon, kept apart from the Icon property, which returns a resource string.
        /// </summary>
        public  Icon IconForDesctop
        {
            get { return Resources.Welnovel_Analytic31_Calibration; }
        }
        #endregion
    }
}
