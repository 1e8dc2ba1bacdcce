/*
 * Calculation extension that runs MSD noise analysis for the host. Calculate runs ISQCalc either
 * on the view's loaded MSD data or, when the attached object is true, on every chromatogram of the
 * first settings group, collecting all results and choosing one as main. ApplyRenders then adds
 * channel and spectrum renders for a successful main result, and the outcome becomes both Result
 * and ReportResult.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using System.Linq;
    using Calculation.Classes;
    using UserControls.Classes;
    using DataProcess;
    using MSDNoise.Properties;
    using A4MSD.Data;
    using StoreUtils = A4MSD.Data.StoreUtils;
    using Chromatogram.Model;
    using Chromatogram.Model.Helpers;
    using CommonClasses;
    using Calculation;
    using CommonClasses.UI;

    /// <summary>
    ///     Анализ МСД-шума и МСД-сигнала
    /// </summary>
    public class MSDNoiseExtension : DefaultCalculation, ICalulationInView
    {
        public const string ExtensionID = "Welnovel.Analytic31.MSDNoise";

        public MSDNoiseExtension()
        {
            Settings = new MSDNoiseSettings();
        }

        #region Свойства и поля

        public MSDNoiseSettings Settings { get; private set; }

        public override string Id { get { return ExtensionID; } }

        public override string Icon { get { return Resources.Extension_Icon; } }

        public override string Name { get { return Resources.MSDNoiseExtension_Name_МСД__Шум; } }

        public override string Group { get { return Resources.MSDNoiseExtension_Group_МСД; } }

        #endregion

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override void Calculate(CalculationObject param)
        {
            // Cleared first, so a calculation that returns early leaves no old report behind.
            ReportResult = null;

            var view = View;
            var analResult = new MSDNoiseCalculationResult();

            if (view == null)
            {
                return;
            }

            // Batch mode is requested only by a boxed true in AttachedObject; without it, missing
            // MSD data ends the calculation.
            var needAnalyseAll = param.AttachedObject is bool && ((bool)param.AttachedObject);
            var msData = view.MSDData as IMSData;

            if (msData == null && !needAnalyseAll)
            {
                return;
            }
            
            var package = view.ChromatogramPackage;
            var name = view.ChromatogramName;

            if (needAnalyseAll)
            {
                int count = Settings.GroupsInfo[0].Chromatograms.Count;
                var i = 1;
                Progress = 100.0 * i / count;
                // A placeholder provider is compared against the files when no data is in memory.
                var provider = msData == null ? "***" : msData.Provider;

                foreach (var fileName in Settings.GroupsInfo[0].Chromatograms)
                {
                    i++;
                        // увеличиваем кол-во обработанных файликов (пригодится для рассчёта процента выполнения)
                    Progress = 100.0 * i / count;

                    // Files matching the view's provider reuse the loaded data. Others are read
                    // from the unprefixed path and skipped when loading yields null.
                    var hasMemData = Utils.IsSameProviderInfo(provider, fileName);
                    var data = hasMemData
                        ? msData
                        : StoreUtils.MSDataUtils.LoadFromFile(Utils.UnPrefix(fileName));
                    if (data == null)
                    {
                        continue;
                    }
                    analResult.Results.Add(
                        MSDNoiseCalculation.ISQCalc(data, Settings, param, a => State = a));

                    // The result for the in-memory data becomes the main one; when there is none,
                    // the first result is used below.
                    if (hasMemData)
                    {
                        analResult.MainResult = analResult.Results.LastOrDefault();
                    }
                }

                if (analResult.MainResult == null)
                {
                    analResult.MainResult = analResult.Results.FirstOrDefault();
                }

                var r = analResult.MainResult;

                // The package comes from the open view when the main result belongs to it,
                // otherwise from a full load of that provider's chromatogram.
                if (r != null)
                {
                    if (Utils.IsSameProviderInfo(r.Provider, name))
                    {
                        analResult.Package = package;
                    }
                    else
                    {
                        var cx = LoadChromatogram(r.Provider, LoadOptions.Full);

                        if (cx != null)
                        {
                            analResult.Package = cx.Package;
                        }
                    }
                }
            }
            else
            {
                SetInfinityProgress();
                analResult.Results.Add(
                    MSDNoiseCalculation.ISQCalc(msData, Settings, param, a => State = a));
                analResult.MainResult = analResult.Results.LastOrDefault();
            }

            Result = ReportResult = ApplyRenders(analResult);
        }

        /// <summary>
        /// A failed main result gets no renders. Any exception while building them is logged, and
        /// the result is returned as it stands.
        /// </summary>
        private object ApplyRenders(MSDNoiseCalculationResult result)
        {
            try
            {
                if (!result.MainResult.IsSuccesfull)
                {
                    return result;
                }

                result.Channel = new RenderChannel(result.MainResult);

                result.Spectr = new RenderSpectr(result.MainResult.Spectr.ToSpectrResult(result.MainResult.IsCentroid));
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, true);
            }

            return result;
        }
    }
}
