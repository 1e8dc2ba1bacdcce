/*
 * Averages results across several chromatograms. PlannerCalc loads the chromatograms chosen in the
 * settings and lets Prepare align channel names between them. It then gathers the chromatograms
 * into one ChromatogramPackage and passes that package, with the averaging options, to MiddleCalc.
 * Prepare relies on CheckRename, Rename and IsSameName: channel names that differ only after their
 * first dash are cut back to the part before it, so matching channels from different runs end up
 * with one name. Calculate runs the same path with the instance's own Settings and keeps the
 * result, the report result and the package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CalculationMiddle.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CalculationMiddle
{
    public class CalcMiddle : DefaultCalculation,
                                          ICalculationMiddle
    {
        public CalcMiddle()
        {
            Settings = new CalculationMiddleSettings();
        }

        public override string Id { get { return "Welnovel.Analytic31.Calculation.CalculationMiddle"; } }
        public override bool IsPlannerCalc
        {
            get { return true; }
        }
        public override string Name { get { return Resources.CalcMiddle_Name_Расчёт_средних; } }
        public override string Icon { get { return Resources.Extension_Icon; } }
        public ChromatogramPackage Package { get; private set; }
        public CalculationMiddleSettings Settings { get; private set; }

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override BaseSettings CreateSettings()
        {
            return new CalculationMiddleSettings();
        }

        public override PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param)
        {
            if (settings == null || param == null)
            {
                return null;
            }
            // The settings are cast to SelectionInfo here and to CalculationMiddleSettings below,
            // so the object passed in must be both.
            var result = LoadChromatograms(param, ((SelectionInfo)settings).GroupsInfo, LoadOptions.Full);
            State = Resources.CalcMiddle_Calculate_Загрузка_завершена;
            if (param.NeedAbort)
                return null;
            var newChromatogramPackage = new ChromatogramPackage();
            var first = true;

            if (param.NeedAbort)
                return null;
            // Prepare renames channels in place, so the package built below holds the renamed
            // channels.
            Prepare(result.Chromatograms);

            // The first chromatogram becomes the package's main Chromatogram; each later one is
            // added to it.
            foreach (var chromatogram in result.Chromatograms)
            {
                if (first)
                {
                    newChromatogramPackage.Chromatogram = chromatogram;
                    first = false;
                }
                else
                {
                    newChromatogramPackage.AddChromatogram(chromatogram);
                }
            }
            State = Resources.CalcMiddle_Name_Расчёт_средних;
            Utils.FillComponents(newChromatogramPackage);



            var r = MiddleCalc.CalcMiddleResult<MiddleResult>(newChromatogramPackage, ((CalculationMiddleSettings)settings).CalcMiddleSettings);
            return new PlanerResult
                       {
                           Result = r,
                           ReportResult = r,
                       };
        }

        /// <summary>
        /// Подготавливает chromatograms таким образом, чтобы были одинаковые компоненты
        /// </summary>
        /// <param name="chromatograms"></param>
        void Prepare(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms)
        {
            // names keeps each channel name once; channels keeps every qualifying channel for the
            // final rename.
            var names = new List<string>();
            var channels = new List<Channel>();

            if (chromatograms == null)
                return;

            // first stays true only while CheckRename finds unique prefixes; after a false result
            // the loop ends on the next pass and no channel is renamed.
            var first = true;
            foreach (var chromatogram in chromatograms)
            {
                var listLocal = chromatogram.Channels.Where(a => a.IsIntegrable && !a.IsMsdChannel() && !a.IsPDAChannel());
                var list = new List<Channel>();
                foreach (var channel in listLocal)
                {
                    list.Add(channel);
                    channels.Add(channel);
                    if (!names.Contains(channel.Name))
                        names.Add(channel.Name);
                }
                if(!first)
                    break;
                first = CheckRename(list);
            }
            // Pairs of names that agree up to a shared dash are renamed to their Tag, so "FID-1"
            // and "FID-2" both become "FID".
            if (first)
            {
                var list = new List<string>();
                for (var i = 0; i < names.Count - 1; i++)
                {
                    var channelName = names[i];
                    for (var j = i + 1; j < names.Count; j++)
                    {
                        var channelName2 = names[j];
                        if (IsSameName(channelName, channelName2))
                        {
                            list.Add(channelName);
                            list.Add(channelName2);
                        }
                    }
                }
                foreach (var channelName in list)
                {
                    foreach (var channel in channels)
                    {
                        // Every chromatogram passed CheckRename by this point, so each collected
                        // channel has its Tag set.
                        if (channel.Name == channelName)
                            channel.Name = channel.Tag as string;
                    }
                }
            }
        }

        /// <summary>
        /// Stores each channel's Rename prefix in its Tag and returns false if two channels of one
        /// chromatogram share a prefix, as "UV-1" and "UV-2" do.
        /// </summary>
        bool CheckRename(List<Channel> channels)
        {
            var names = new string[channels.Count];
            var i = 0;
            foreach (var channel in channels)
            {
                var lname = Rename(channel.Name);
                names[i] = lname;
                channel.Tag = lname;
                i++;
            }
            i = 0;
            for (; i < names.Length - 1; i++)
            {
                var s = names[i];
                for (var j = i + 1; j < names.Length; j++)
                {
                    if(s == names[j])
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True at the first shared dash or when either name runs out, false at the first mismatch;
        /// "FID" against "FID-B" and "FID-A" against "FID-B" are both true.
        /// </summary>
        bool IsSameName(string channelName1, string channelName2)
        {
            for (var i = 0; i < channelName1.Length; i++)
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
        /// Text before the first dash; with no dash or a leading one the name is returned as is, so
        /// "A-B-C" gives "A".
        /// </summary>
        string Rename(string channelName)
        {
            var pos = channelName.IndexOf('-');
            if (pos <= 0)
                return channelName;
            return channelName.Substring(0, pos);
        }

        /// <summary>
        /// Results are cleared first so a null or aborted run leaves none behind; Package is
        /// replaced only on success.
        /// </summary>
        public override void Calculate(CalculationObject param)
        {
            ReportResult = null;
            Result = null;

            var r = PlannerCalc(Settings, param);
            if (r == null)
                return;
            Result = r.Result;
            ReportResult = r.ReportResult;
            // The result is a MiddleResult that carries the built package.
            Package = ((MiddleResult)Result).Package;
            State = Resources.CalcMiddle_Calculate_Расчёт_выполнен;
        }

        public Icon IconForDesctop
        {
            get { return Resources.Welnovel_Analytic31_CalculationMiddle; }
        }

    }
}
