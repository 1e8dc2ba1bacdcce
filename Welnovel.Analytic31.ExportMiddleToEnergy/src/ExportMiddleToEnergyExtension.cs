/*
 * Builds averaged peak results from groups of chromatograms and exports them to the «Энергетик»
 * format. PlannerCalc loads the chromatograms and normalises channel names in Prepare. It then
 * merges the chromatograms into one package, runs quantitation post-processing and packs peak
 * results and report lines into a MiddleResult. Calculate calls PlannerCalc with the module's own
 * Settings and reloads the chromatograms. When station, place and transformer are filled in, it
 * optionally computes the observational error and then hands the result to ExportToEnergy for
 * export and launch. MiddleResult, GroupPeak and ClassicPeak are plain data carriers for the
 * report.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ExportMiddleToEnergy.Properties;

namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    /// <summary>
    /// Экспорт средних в формат «Энергетик»
    /// </summary>
    public class ExportMiddleToEnergyExtension : Calculation.Classes.DefaultCalculation, ICalculationMiddle
    {
        #region Свойства интерфейса

        /// <summary>
        /// Хроматография после расчёта
        /// </summary>
        public Chromatogram.Model.ChromatogramPackage Package { get; private set; }
        #endregion
        /// <summary>
        /// Настройки экспорта средних
        /// </summary>
        public ExportMiddleToEnergySettings Settings { get; private set; }

        /// <summary>
        /// Creates the live settings instance returned by GetSettings. It also registers this
        /// module's resource manager with Controls.Common.Enums, the same helper whose
        /// ConvertToString the settings constructor passes to Init.
        /// </summary>
        public ExportMiddleToEnergyExtension()
        {
            Settings = new ExportMiddleToEnergySettings();

            Controls.Common.Enums.AddResourceManager(ExportMiddleToEnergy.Properties.Resources.ResourceManager);

        }

        /// <summary>
        /// Идентификатор расчётного модуля
        /// </summary>
        public override string Id
        {
            // Same literal as IdCalculation in ExportMiddleToEnergySettings.
            get { return "Welnovel.Analytic31.ExportMiddleToEnergy"; }
        }

        /// <summary>
        /// Имя расчётного модуля
        /// </summary>
        public override string Name
        {
            get { return Resources.ExportMiddleToEnergyExtension_Name_Экспорт_средних_в_Энергетик; }
        }

        /// <summary>
        /// Иконка расчётного модуля
        /// </summary>
        public override string Icon
        {
            get { return Resources.ExtensionIcon; }
        }
     

        /// <summary>
        /// Получить настройки
        /// </summary>
        public override Calculation.BaseSettings GetSettings()
        {
            // Returns the live instance that Calculate reads, not a copy; CreateSettings is the
            // one that yields a fresh object.
            return Settings;
        }

        /// <summary>
        /// Создать новый объект настроек
        /// </summary>
        public override Calculation.BaseSettings CreateSettings()
        {
            // A new instance with every field at its default, independent of Settings.
            return new ExportMiddleToEnergySettings();
        }

        

        /// <summary>
        /// Sort key for CalcGroup: a peak without points gets double.MinValue, so it sorts ahead of
        /// every peak that has a top time.
        /// </summary>
        private static double GetTime(Chromatogram.Model.PeakPoints points)
        {
            if (points == null)
                return double.MinValue;
            return points.Top.Time;
        }




        /// <summary>
        /// Расчёт планировщика
        /// </summary>
        public override Calculation.Classes.PlanerResult PlannerCalc(Calculation.BaseSettings settings, DataProcess.CalculationObject param)
        {
            // A missing settings object or calculation object yields null, which Calculate treats
            // as "nothing to do".
            if (settings == null || param == null)
                return null;

            // The chromatograms of the groups are loaded here; Calculate later reloads
            // the same groups with LoadOptions.Full for export.
            var load = base.LoadChromatograms(param, ((ExportMiddleToEnergySettings)settings).GroupsInfo, CommonClasses.LoadOptions.Full);
            base.State = Resources.ExportMiddleToEnergyExtension_PlannerCalc_Загрузка_завершена;
            
            // Abort is checked after the potentially long load and again before processing; an
            // aborted run returns null like invalid input.
            if (param.NeedAbort)
                return null;
            Chromatogram.Model.ChromatogramPackage cpg = new Chromatogram.Model.ChromatogramPackage();
            var first = true;
            if (param.NeedAbort)
                return null;

            // Channel renaming must happen before the chromatograms are packaged and results are
            // read, so peaks are grouped under the adjusted names.
            Prepare(load.Chromatograms);

            foreach (var chromatogram in load.Chromatograms)
            {
                // The first chromatogram becomes the package's main chromatogram and every later
                // one is attached to it; all results below are read through cpg.Chromatogram.
                if (first)
                {

                    cpg.Chromatogram = chromatogram;
                    first = false;
                }
                else
                {
                    cpg.AddChromatogram(chromatogram);
                }
            }
            base.State = Resources.ExportMiddleToEnergyExtension_Name_Экспорт_средних_в_Энергетик;
            CommonClasses.Utils.FillComponents(cpg);
            // Runs quantitation post-processing with a null log and a no-op callback, so progress
            // and messages are discarded.
            Chromatogram.Quantitation.Process.Calculation.PostRun(cpg, Chromatogram.Model.Log.Null, new Action(() => { }));

            var res = new Calculation.Classes.PlanerResult();
            var ress = new MiddleResult();
            ress.Package = cpg;
            // Per-peak results of the main chromatogram, in the order GetResult returns them.
            ress.CalcMidle = CommonClasses.Utils.GetResult(cpg.Chromatogram, false, true).ToArray();
            // Group results ordered by peak top time, then by name; e.g. tops at 2.1 and 1.4 with
            // a pointless peak yield pointless, 1.4, 2.1.
            ress.CalcGroup = CommonClasses.Utils.GetResult(cpg.Chromatogram, true, true).OrderBy(a => GetTime(a.Peak.Points)).ThenBy(a=> a.Peak.Name).ToArray();
            // Both report lines are lazy iterators: GetParallelPeaks and GetGroupPeaks run each
            // time a consumer enumerates them, not here.
            ress.ReportLine = ToReportLineClassic(ress.CalcMidle, cpg);
            ress.ReportLineGroups = ToReportLineGroup(ress.CalcGroup, cpg);
            // Result and ReportResult point to the same MiddleResult object.
            res.ReportResult = res.Result = ress;
            return res;
        }

        /// <summary>
        /// Shortens channel names to their part before the first '-', but only when every
        /// chromatogram checked has unique short names. Even then, only names that collide with
        /// another channel name under IsSameName are changed. Null input returns at once.
        /// </summary>
        private void Prepare(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms)
        {
            var channelName = new List<string>();
            var list = new List<Chromatogram.Model.Channel>();
            if (chromatograms == null)
                return;
            bool first = true;
            foreach (var cromatogram in chromatograms)
            {
                // Every chromatogram is marked Analysis so that GetParallelPeaks with Analysis in
                // ToReportLineClassic finds them all.
                cromatogram.Purpose = Chromatogram.Model.ChromatogramPurpose.Analysis;
                // Only integrable channels that are neither MSD nor PDA take part in renaming.
                var chennels =
                    cromatogram.Channels.Where(
                        a => a.IsIntegrable && !a.IsMsdChannel() && !a.IsPDAChannel());
                var chennelsSapParty = new List<Chromatogram.Model.Channel>();
                foreach (var channel in chennels)
                {
                    chennelsSapParty.Add(channel);
                    list.Add(channel);
                    if (!channelName.Contains(channel.Name))
                        channelName.Add(channel.Name);
                }
                // CheckRename runs on each chromatogram in turn until one has a clash; after that
                // first stays false for the rest of the loop.
                if (first)
                    first = CheckRename(chennelsSapParty);
            }

            // Any clash of short names inside one chromatogram cancels all renaming.
            if (!first)
                return;
            var eq = new List<string>();
            // Compares every pair of distinct names once; both names of a matching pair go into
            // eq, so a name may appear there more than once.
            for (int i = 0; i < channelName.Count - 1; i++)
            {
                var end = channelName[i];
                for (int j = i + 1; j < channelName.Count; j++)
                {
                    var end2 = channelName[j];
                    if (IsSameName(end, end2))
                    {
                        eq.Add(end);
                        eq.Add(end2);
                    }
                }
            }

            // Each channel whose name is in eq gets the short name that CheckRename stored in its
            // Tag.
            foreach (var l in eq)
            {
                foreach (var i in list)
                {
                    if (i.Name == l)
                        i.Name = i.Tag as string;
                }
            }
        }

        /// <summary>
        /// Stores each channel's short name in its Tag, then returns false if two short names are
        /// equal. An empty list or a single channel returns true.
        /// </summary>
        private bool CheckRename(List<Chromatogram.Model.Channel> channels)
        {
            var shortNames = new string[channels.Count];
            int k = 0;
            foreach (var channel in channels)
            {
                var tmpName = Rename(channel.Name);
                shortNames[k] = tmpName;
                channel.Tag = tmpName;
                k++;
            }

            k = 0;
            while (k < shortNames.Length - 1)
            {
                var shortName = shortNames[k];
                for (int i = k + 1; i < shortNames.Length; i++)
                {
                    if (shortName == shortNames[i])
                        return false;
                }

                k++;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the names agree up to a shared '-' or until one of them ends.
        /// Examples: "FID-A" and "FID-B" match at the dash → true; "TCD" and "TCD-2" → true;
        /// "FID-A" and "TCD-A" differ at index 0 → false.
        /// </summary>
        private bool IsSameName(string channelName1, string channelName2)
        {
            for (int i = 0; i < channelName1.Length; i++)
            {
                if (i >= channelName2.Length)
                    return true;
                if (channelName1[i] != channelName2[i])
                    return false;
                if (channelName1[i] == '-' && channelName2[i] == '-')
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Keeps the text before the first '-': "FID-A" → "FID". A name without a dash, or one
        /// starting with '-', comes back unchanged.
        /// </summary>
        private string Rename(string channelName)
        {
            int ind = channelName.IndexOf('-');
            if (ind <= 0)
                return channelName;
            return channelName.Substring(0, ind);
        }

        /// <summary>
        /// Pairs each group result with the matching peaks that GetGroupPeaks finds in the main
        /// chromatogram.
        /// </summary>
        private IEnumerable<GroupPeak> ToReportLineGroup(CommonClasses.ResultPeak[] peaks, Chromatogram.Model.ChromatogramPackage package)
        {
            foreach (var resultPeak in peaks)
            {
                yield return new GroupPeak()
                    {
                        Peak = resultPeak,
                        PeaksTuple = CommonClasses.Utils.GetGroupPeaks(package.Chromatogram, resultPeak),
                    };
            }
        }

        
        /// <summary>
        /// Pairs each averaged peak with its parallel peaks of Analysis purpose on the same channel
        /// across the package.
        /// </summary>
        private IEnumerable<ClassicPeak> ToReportLineClassic(CommonClasses.ResultPeak[] peaks, Chromatogram.Model.ChromatogramPackage package)
        {
            foreach (var resultPeak in peaks)
            {
                yield return new ClassicPeak()
                    {
                        Peak = resultPeak,
                        PeaksTuple = resultPeak.Peak.GetParallelPeaks(Chromatogram.Model.ChromatogramPurpose.Analysis, resultPeak.Channel, package),
                    };
            }
        }

        /// <summary>
        /// Проверка всех полей необходимых для экспорта средних в формат «Энергетик»
        /// </summary>
        private bool IsAllSettingsCompleted(ExportMiddleToEnergySettings settings)
        {
            // The catch also turns a null settings object into false, because reading its first
            // property throws.
            try
            {
                
                if (string.IsNullOrEmpty(settings.Station))
                {
                    return false;
                }


                if (string.IsNullOrEmpty(settings.Place))
                {
                    return false;
                }

                if (string.IsNullOrEmpty(settings.Transformer))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Collects concentration and response pairs of calibration peaks for H2, CH4, C2H2, C2H4,
        /// C2H6, CO and CO2. It then computes the error statistics from the CH4 series alone and
        /// writes them to the console.
        /// </summary>
        private void CalculateObservationalError(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms)
        {
            CalibrationCharacteristic calibr = new CalibrationCharacteristic();
            List<Chromatogram.Model.PeakTuple> pt = new List<Chromatogram.Model.PeakTuple>();

            foreach (Chromatogram.Model.Channel chan in chromatograms.FirstOrDefault().Channels)
            {
                foreach (Chromatogram.Model.Peak p in chan.Peaks)
                {
                    // Calibration-purpose parallel peaks of every peak on every channel of the
                    // first chromatogram.
                    pt.AddRange(p.GetParallelPeaks(Chromatogram.Model.ChromatogramPurpose.Calibration).ToList());
                }
            }

            foreach (Chromatogram.Model.PeakTuple p in pt)
            {
                // Each Element* setting holds peak names separated by ';'; a peak is added to a
                // component's series when its name equals one of them exactly.
                foreach (string str in ExportToEnergy.ElementH2.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        // The response matches the quantitation mode: area when the peak is
                        // quantified by area, height otherwise.
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.H2.Concentrations.Add(conc);
                        calibr.H2.Responses.Add(resp);

                    }
                }

                foreach (string str in ExportToEnergy.ElementCH4.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.CH4.Concentrations.Add(conc);
                        calibr.CH4.Responses.Add(resp);
                    }
                }

                foreach (string str in ExportToEnergy.ElementC2H2.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.C2H2.Concentrations.Add(conc);
                        calibr.C2H2.Responses.Add(resp);
                    }
                }

                foreach (string str in ExportToEnergy.ElementC2H4.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.C2H4.Concentrations.Add(conc);
                        calibr.C2H4.Responses.Add(resp);
                    }
                }

                foreach (string str in ExportToEnergy.ElementC2H6.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.C2H6.Concentrations.Add(conc);
                        calibr.C2H6.Responses.Add(resp);
                    }
                }

                foreach (string str in ExportToEnergy.ElementCO.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.CO.Concentrations.Add(conc);
                        calibr.CO.Responses.Add(resp);
                    }
                }

                foreach (string str in ExportToEnergy.ElementCO2.Split(';'))
                {
                    if (p.Peak.Name.Equals(str))
                    {
                        var conc = p.Peak.Calculation.Concentration.Value;
                        var resp = p.Peak.Response == Chromatogram.Model.PeakResponse.Area ? p.Peak.Calculation.Area : p.Peak.Calculation.Height;
                        calibr.CO2.Concentrations.Add(conc);
                        calibr.CO2.Responses.Add(resp);
                    }
                }
            }
            // Only the CH4 series feeds the calculation; the other component series are filled but
            // not read here.
            ObservationalErrorCalculation oaeCalc = new ObservationalErrorCalculation(calibr.CH4.Concentrations, calibr.CH4.Responses);
            Console.WriteLine("СКОа={0}, СКОб={1}", oaeCalc.SkoA, oaeCalc.SkoB);
        }

        /// <summary>
        /// Расчёт
        /// </summary>
        public override void Calculate(DataProcess.CalculationObject param)
        {
            // Results are cleared first, so an early return leaves no stale result from a previous
            // run.
            ReportResult = null;
            Result = null;
           
            // Opens the configuration file at the path read from the registry and stores it where
            // ExportToEnergy reads it.
            ExportToEnergy._config = ConfigurationManager.OpenExeConfiguration(Helpers.Registr.GetRegistrValue("\\Welnovel\\Energetic3", "Path"));

            // On a null result the method returns before the final State update.
            var middleResult = PlannerCalc(Settings, param);
            if (middleResult == null)
                return;

            Result = middleResult.Result;
            ReportResult = middleResult.ReportResult;
            // The result is a MiddleResult that carries the built package.
            Package = ((MiddleResult)middleResult.Result).Package;

            // The chromatograms are loaded again instead of being taken from the package, and this
            // list is what the error calculation and export receive.
            List<Chromatogram.Model.Chromatogram> chromatograms = base.LoadChromatograms(param, ((ExportMiddleToEnergySettings)Settings).GroupsInfo, CommonClasses.LoadOptions.Full).Chromatograms.ToList();

            var item = (MiddleResult)middleResult.Result;

            //данные из настроек сводной таблицы
            if (IsAllSettingsCompleted(Settings))
            {
                //расчёты дополнительных полей
                
                if (Settings.ObservationalError)
                    CalculateObservationalError(chromatograms);

                // The last chromatogram of the reloaded list is passed along with the averaged
                // results and the settings.
                ExportToEnergy.AnalyseExport(item, Settings, chromatograms.LastOrDefault());

               
                    // Runs only after AnalyseExport, and only when the required settings are
                    // filled in.
                    ExportToEnergy.RunEnergy(Settings);
            }
            base.State = Resources.ExportMiddleToEnergyExtension_Calculate_Расчёт_выполнен;
        }

       
        public Icon IconForDesctop { get; private set; }
    }

    /// <summary>
    /// Result object of PlannerCalc, stored in both Result and ReportResult.
    /// </summary>
    public class MiddleResult : Calculation.Classes.IPackage
    {
        /// <summary>
        /// Averaged per-peak results from GetResult with the group flag off.
        /// </summary>
        public CommonClasses.ResultPeak[] CalcMidle { get; set; }
        /// <summary>
        /// Group results, sorted by peak top time and then by name.
        /// </summary>
        public CommonClasses.ResultPeak[] CalcGroup { get; set; }
       
        public Chromatogram.Model.ChromatogramPackage Package { get; set; }
        
        public IEnumerable<GroupPeak> ReportLineGroups { get; set; }
        /// <summary>
        /// Built lazily by ToReportLineClassic; each enumeration queries the package again.
        /// </summary>
        public IEnumerable<ClassicPeak> ReportLine { get; set; }
    }

    public class GroupPeak
    {
        public CommonClasses.ResultPeak Peak { get; set; }

        public IEnumerable<CommonClasses.ResultPeak> PeaksTuple { get; set; }
    }

    public class ClassicPeak
    {
        public CommonClasses.ResultPeak Peak { get; set; }

        public IEnumerable<Chromatogram.Model.PeakTuple> PeaksTuple { get; set; }
    }
}
