/*
 * Runs a configured list of calculations over a set of chromatograms and builds a report from
 * their output. Calculate hands off to PlannerCalc, which picks the calculation settings, builds a
 * chromatogram package and a CombineData object, then finds each active calculation's class in the
 * Calculations namespace by its Id and calls its GetReportSection through reflection. The
 * collected sections are masked by ConvertReport when CheckLicense fails; history is then saved,
 * the report is built and sent to LIMS. The static IsStream and PdfPageWidth are set during a run
 * and stay on the class afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.ReportHelper;
using ConsoleResult = Welnovel.Analytic31.CommonClasses.ConsoleResult;
using Process = System.Diagnostics.Process;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.Combine
{
    public class CombineExtension : DefaultCalculation
    {
        public const string CombineExtensionId = "Welnovel.Analytic31.Combine";
        /// <summary>
        /// Prefix joined with a calculation Id to form the type name passed to Type.GetType; for an
        /// Id of Foo the type sought is Welnovel.Analytic31.Combine.Calculations.Foo.
        /// </summary>
        public const string NamespaceCalculations = "Welnovel.Analytic31.Combine.Calculations";

        public CombineExtension()
        {
            Settings = new CombineSettings();
            Enums.AddResourceManager(Properties.Resources.ResourceManager);
        }

        public CombineSettings Settings { get; private set; }

        public override string Id
        {
            get { return CombineExtensionId; }
        }

        public override string Name
        {
            get { return Properties.Resources.ExtensionName; }
        }

        public override string Icon
        {
            get { return Properties.Resources.ExtensionIcon; }
        }

        public System.Drawing.Icon IconForDesctop
        {
            get { return Properties.Resources.Welnovel_Analytic31_Combine; }
        }

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override bool IsPlannerCalc
        {
            get { return true; }
        }

        /// <summary>
        /// Assigned from CombineHelper.GetPdfWidth over the calculation list at the start of each
        /// PlannerCalc try block.
        /// </summary>
        public static double PdfPageWidth { get; set; }

        /// <summary>
        /// Only PlannerCalc assigns it here, setting it to true when the settings path contains
        /// Stream.xml; being static, it stays set for later runs.
        /// </summary>
        public static bool IsStream { get; set; }

        public override BaseSettings CreateSettings()
        {
            return new CombineSettings();
        }

        public override void Calculate(CalculationObject param)
        {
            // Clearing first means a null result from PlannerCalc leaves both Result and
            // ReportResult null.
            ReportResult = null;
            Result = null;
            // Passes the extension's own Settings, though PlannerCalc may take the calculation
            // list from a file named in them instead.
            var plannerResult = PlannerCalc(Settings, param);
            if (plannerResult == null) return;
            Result = plannerResult.Result;
            ReportResult = plannerResult.ReportResult;
        }

        public override PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param)
        {
            // Starts as Exception, so any early return reports failure.
            PlanerResult plannerResult = new PlanerResult {PlanResult = ConsoleResult.Exception};

            var path = (Common.GetValue(settings, "SettingsPath") as string) ?? string.Empty;
            if (path.Contains("Stream.xml")) IsStream = true;
            // An empty path uses the passed settings as CombineSettings; any other path builds a
            // fresh CombineSettings whose calculation list is loaded from that file.
            var calculationSettings = string.IsNullOrEmpty(path) ? settings as CombineSettings : LoadCombineSettingsFromFile(path);
            // Reached when the passed settings are not a CombineSettings, so the result stays
            // Exception.
            if (calculationSettings == null) return plannerResult;

            ReportExt.IsNotRound = calculationSettings.IsNotRound;
            ReportResult = null;
            var count = calculationSettings.Calculations.Count;
            // Integer step for one preparation stage plus one stage per calculation; with 6
            // calculations it is 100 / 7 = 14, the stages add up to 98, and Progress is set to 100
            // after the loop.
            var progressStep = 100 / (count + 1);
            Progress = 0;

            //Prepare ChromatogramPackage
            var package = Common.GetValue(settings, "Package") as ChromatogramPackage;
            // Without a package, chromatograms are loaded from the first group of the settings
            // argument (the extension's own Settings when the program runs it).
            if (package == null)//При расчёте в бэкграунде передаётся пакет
            {
                // Requires settings to be a SelectionInfo with at least one group; this runs
                // before the try block, so a failure here reaches the caller.
                var info = ((SelectionInfo) settings).GroupsInfo[0];
                var group = info.Chromatograms.FirstOrDefault();
                var store = Common.CreateStore(group);
                package = AddChromatogramToPackage(LoadChromatograms(param, store, info, LoadOptions.Full).Chromatograms);
            }
            // Components are filled and every chromatogram is marked as an analysis chromatogram
            // before CombineData is built from the package.
            Utils.FillComponents(package);
            foreach (var chromatogram in package.AllChromatograms)
                chromatogram.Purpose = ChromatogramPurpose.Analysis;
            var options = Common.GetValue(settings, "Project") as string;
            // Without a Project value, the first group's project is used after Utils.UnPrefix.
            if (string.IsNullOrEmpty(options)) options = Utils.UnPrefix(((SelectionInfo) settings).GroupsInfo[0].Project);
            var data = new CombineData(package, options);
            var isHistoryFromDataStore = data.IsChromatogramsFromDataStore(); //Загружались ли хроматограммы из истории из хранилища
            data.SaveMaxChromatogramDate(package.AllChromatograms);
            Progress = progressStep;
            try
            {
                PdfPageWidth = CombineHelper.GetPdfWidth(calculationSettings.Calculations);
                // Preparation runs once before the loop, so every GetReportSection works on
                // prepared data.
                Calculations.DataPreparation.PreparationProcess(data, calculationSettings);
                // Sections are added in settings order. A calculation is skipped, without adding
                // progress, when it is inactive, when isHistoryFromDataStore is false, when
                // Type.GetType finds no class for its Id, or when that class has no public
                // GetReportSection.
                foreach (var calculation in calculationSettings.Calculations)
                {
                    if (!calculation.IsActive) continue;
                    if (!isHistoryFromDataStore) continue;
                    State = CombineHelper.GetName(calculationSettings, calculation.Id);
                    var type = Type.GetType(NamespaceCalculations + "." + calculation.Id);
                    if (type == null) continue;
                    var method = type.GetMethod("GetReportSection");
                    if (method == null) continue;
                    // The calculation settings object is the invocation target; the call passes
                    // data, the settings and the display name, and a null section adds nothing.
                    ReportSection section = (ReportSection) method.Invoke(calculation, new object[] {data, calculationSettings, calculation.Name});
                    if (section != null) data.ReportSections.Add(section);
                    Progress += progressStep; 
                }
                // Checked once after all sections exist; an unlicensed run gets masked sections
                // and no history save, but its report is still created and sent to LIMS.
                bool isLicensed = CheckLicense(calculationSettings);
                ConvertReport(data.ReportSections, isLicensed);
                Progress = 100;
                if (CombineHelper.IsNeedSaveHistory(calculationSettings.Calculations))
                    if(isLicensed) Calculations.Export2NatGasHistory.Save(data);
                
                // An empty message produces a normal report; the catch path passes the error text
                // instead.
                data.ReportPath = ReportEngine.CreateReport(data, calculationSettings, "");
                Calculations.Lims.SendToLims(calculationSettings, calculationSettings.Calculations, data.ReportPath);
                if (calculationSettings.IsPreviewInBrowser) Process.Start(ReportEngine.TempFileHtml);
                plannerResult.PlanResult = ConsoleResult.Ok;
            }
            catch (Exception e)
            {
                // The inner exception is preferred because reflection wraps an error thrown inside
                // GetReportSection in a TargetInvocationException.
                var message = e.InnerException != null ? e.InnerException.Message + "\n" + e.InnerException.StackTrace : e.Message + "\n" + e.StackTrace;
                // The text returned by SaveChromatograms becomes the error shown in a report built
                // from the sections collected so far.
                message = CombineHelper.SaveChromatograms(data, calculationSettings, true, message);
                data.ReportPath = ReportEngine.CreateReport(data, calculationSettings, message);
            }

            // Set after a failure as well, so the caller gets partial data alongside the Exception
            // state.
            Result = data;
            plannerResult.Result = Result;
            plannerResult.ReportResult = data.ReportSections;
            // A failed run stays Exception; otherwise it ends as BadChroms only when the
            // Gost31371_7_2020 result reports an unacceptable calibration, and as Ok otherwise.
            if (plannerResult.PlanResult is ConsoleResult.Ok) plannerResult.PlanResult = GetResult(data);

            return plannerResult;
        }

        private static CombineSettings LoadCombineSettingsFromFile(string file)
        {
            CombineSettings settings = new CombineSettings();
            // Only the calculation list comes from the file; every other property is that of a new
            // CombineSettings.
            var calculations = CombineHelper.LoadCalculations(settings, file);
            settings.Calculations = calculations;
            return settings;
        }

        /// <summary>
        /// The lowest Number becomes the package's main Chromatogram and the rest are added after
        /// it in ascending order; with no chromatograms the package gets none.
        /// </summary>
        public static ChromatogramPackage AddChromatogramToPackage(IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms)
        {
            ChromatogramPackage package = new ChromatogramPackage();
            bool isFirst = true;
            foreach (Welnovel.Chromatogram.Model.Chromatogram chrom in chromatograms.OrderBy(c => c.Number))
            {
                if (isFirst)
                {
                    package.Chromatogram = chrom;
                    isFirst = false;
                }
                else package.AddChromatogram(chrom);
            }

            return package;
        }        

        /// <summary>
        /// Masks an unlicensed run in place: in sub-sections with no table, each digit in a message
        /// becomes X, so 12.5 shows as XX.X, and links become grey spans that keep their text. In
        /// tables styled FirstColumnAsHeader, each cell is rounded with its Round setting and then
        /// masked. Other tables are left unchanged.
        /// </summary>
        private static void ConvertReport(List<ReportSection> reportSections, bool isLicensed)
        {
            if (isLicensed) return;
            foreach (var section in reportSections)
            {
                if (section.SubSections == null) continue;
                foreach (var subSection in section.SubSections)
                {
                    if (subSection.Table == null)
                    {
                        if (subSection.Messages == null) continue;
                        for (int i = 0; i < subSection.Messages.Count; i++)
                        {
                            subSection.Messages[i].Value =
                                Regex.Replace(subSection.Messages[i].GetValue(), @"[0-9]", "X");
                            // The non-greedy pattern matches each anchor separately, so every link
                            // becomes its own span around its inner text.
                            subSection.Messages[i].Value = Regex.Replace(subSection.Messages[i].GetValue(),
                                "<a .*?>(.*?)</a>",
                                "<span style=\"color:#bbbbbb;\">$1</span>");
                        }
                    }
                    else if (subSection.Style == TableStyle.FirstColumnAsHeader)
                        foreach (var row in subSection.Table)
                        foreach (var cell in row)
                        {
                            // Rounding first means the mask follows the rounded value rather than
                            // the raw one.
                            var replaceValue = ReportExt.Round(cell.Value, cell.Round);
                            cell.Value = Regex.Replace(replaceValue, @"[0-9]", "X");
                        }
                }
            }
        }

        private static ConsoleResult GetResult(CombineData data)
        {
            // A missing key yields a default pair whose null Value fails the type test, so the run
            // counts as Ok.
            var result = data.Results.FirstOrDefault(r => r.Key == "Gost31371_7_2020");
            if (!(result.Value is Gost31371Result gostResult)) return ConsoleResult.Ok;

            return gostResult.IsCalibrationAcceptable ? ConsoleResult.Ok : ConsoleResult.BadChroms;
        }

        private static bool CheckLicense(CombineSettings settings)
        {
            // Only active calculations that CombineHelper.IsPaid accepts need a license; sorting
            // by Id keeps the license key the same whatever the settings order.
            var calcs = settings.Calculations.Where(c => CombineHelper.IsPaid(c.Id) && c.IsActive).OrderBy(c => c.Id).ToArray();
            if (calcs.Length < 1) return true;

            var pathNet = @"\\fileserver.example\share\license\";
            // If that directory exists, the run counts as licensed and the key check is skipped.
            if (Directory.Exists(pathNet)) return true;

            // The key is the Ids with underscores removed, joined by underscores; Ids B_1 and A_2
            // give A2_B1.
            var sections = string.Join("_", calcs.Select(c => c.Id.Replace("_", "")));
            var reportSections = string.Join("\n", calcs.Select(c => CombineHelper.GetName(settings, c.Id)));
            var message = string.Format(Properties.Resources.ExtensionLicense, reportSections);
            return CommonClasses.Utils.CheckLicense(sections, message);
        }


        /// <summary>
        /// Calls the class's GetAlternateParams for the style and appends only the parameters whose
        /// names are not already present, so existing values are kept; an Id with no such class or
        /// method changes nothing.
        /// </summary>
        public static void SelectReportStyle(CalculationSettings calculation, string reportStyle)
        {
            if (calculation == null) return;
            Type type = Type.GetType(NamespaceCalculations + "." + calculation.Id);
            if (type == null) return;
            MethodInfo method = type.GetMethod("GetAlternateParams");
            if (method == null) return;
            var parameters = (List<Parameter>) method.Invoke(calculation, new object[] { reportStyle });
            foreach (var parameter in parameters)
                if (!calculation.Parameters.Any(p => p.Name == parameter.Name))
                    calculation.Parameters.Add(parameter);
        }

        //Сброс выбранных столбцов, по умолчанию
        public static void ResetCalculationSettings(CalculationSettings calculation)
        {
            // Replaces the whole parameter list with the one from the class's DefaultSettings, so
            // added or edited parameters are dropped; an unknown Id or a missing method leaves it
            // unchanged.
            if (calculation == null) return;
            Type type = Type.GetType(NamespaceCalculations + "." + calculation.Id);
            if (type == null) return;
            MethodInfo method = type.GetMethod("DefaultSettings");
            if (method == null) return;
            CalculationSettings newCalculation = (CalculationSettings)method.Invoke(calculation, new object[0]);
            calculation.Parameters = newCalculation.Parameters;
        }
        
    }
}
