/*
 * Builds one combined chromatogram from the mass-spectrometry data of several loaded
 * chromatograms. Calculate checks the settings, loads the chromatograms of the configured groups
 * and passes each loaded package to CreateChannels. CreateChannels either reuses the MSD channels
 * already on a chromatogram, when its stored builder rules match the current rules byte for byte,
 * or runs every scan through an MSDChannelBuilder. Finish prefixes each built channel with its
 * source chromatogram number and tags it with the MSD data. Calculate then appends all channels to
 * one new chromatogram, which it sets as both Result and ReportResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.MSD;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.Analytic31.CommonClasses.Types;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using System.Drawing;
using Welnovel.Analytic31.MSDCompare.Properties;
using Welnovel.Controls.Common;
using System.IO;


namespace Welnovel.Analytic31.MSDCompare
{
    using Welnovel.Chromatogram.Model;

    public class MSDCompareExtension : DefaultCalculation, IExtendedExtension
    {
        public const string MSDCompareExtensionId = "Welnovel.Analytic31.MSDCompare";

        public MSDCompareExtension()
        {
            Settings = new MSDCompareSettings();
            // Registers this assembly's resource manager with Enums.
            Enums.AddResourceManager(Properties.Resources.ResourceManager);
        }

        public MSDCompareSettings Settings { get; private set; }

        public override string Id {get { return MSDCompareExtensionId; }}
        public override string Name { get { return Resources.MSDCompareExtension_Name_МСД__Сравнение; } }
        public override string Group { get { return Resources.MSDCompareExtension_Group_МСД; } }
        public override string Icon { get { return Resources.ExtensionIcon; } }

        public override BaseSettings GetSettings() { return Settings; }

        /// <summary>
        /// Appends the built channels to result and returns that same list. If msdChannels is null,
        /// one placeholder channel with the "no data" name is added instead. For chromatogram
        /// number 3 and channel "TIC", the name becomes "#3: TIC".
        /// </summary>
        List<Channel> Finish(List<Channel> result,
            Chromatogram chromatogram, 
            IEnumerable<MSDChannel> msdChannels,
            IMSData msdData)
        {
            if (msdChannels == null)
            {
                msdChannels = new[] {new MSDChannel {Name = Resources.MSDCompareExtension_Finish_Нет_данных}};
            }

            foreach (MSDChannel msdChannel in msdChannels)
            {
                Channel channel = MsdWork.ToChannel(msdChannel);
                channel.Name = string.Format("#{0}: {1}", chromatogram.Number, channel.Name);
                // The tag links each output channel to the MSD data it was built from.
                channel.Tag = msdData;
                result.Add(channel);
            }
            
            return result;
        }
        
        /// <summary>
        /// ar holds the serialized current rules and is compared only when reCreate is false. A
        /// match returns the chromatogram's existing MSD channels, minus clipboard ones, without
        /// rebuilding. Otherwise the method returns null when the package has no IMSData.
        /// </summary>
        List<Channel> CreateChannels(ChromatogramPackageEx packageEx, RulesDefinition rules, bool reCreate, byte[] ar)
        {
            var msdData = packageEx.MSDData as IMSData;
            var chromatogram = packageEx.Package.Chromatogram;
            
            if (!reCreate && CommonClasses.Utils.IsSame(ModelExtension.GetMSDChannelBuilderArray(chromatogram), ar))
            {
                return chromatogram.Channels.Where(a => a.IsMsdChannel() && !a.GetIsClipboard()).ToList();
            }
            
            var result = new List<Channel>();
            // This check runs after the reuse shortcut, so existing channels can still be returned
            // without MSD data.
            if (msdData == null) return null;

            var builder = new MSDChannelBuilder();
            
            // In WholeWave mode the supplied rules are ignored and default rule definitions are
            // derived from the data's own settings.
            if (msdData.Settings.ModeType == ModeTypes.WholeWave)
            {
                builder.Init(RuleDefsUtils.Default(msdData.Settings, null), msdData.Settings);
            }
            else
            {
                builder.Init(rules, msdData.Settings);
            }

            // Просчёт каналов
            foreach (var scan in msdData.EnumerateAllScans())
            {
                builder.Process(scan);
            }
            
            return Finish(result, chromatogram, builder.GetChannels(true), msdData);
        }        
        
        /// <summary>
        /// Any missing setting, empty group list, missing load result or null package stops the
        /// calculation with an Analytic31Exception.
        /// </summary>
        public override void Calculate(CalculationObject param)
        {
            if (Settings == null)
            {
                throw new Analytic31Exception("Settings missing");
            }

            if (Settings.Rules == null)
            {
                throw new Analytic31Exception("Settings.Rules missing");
            }

            var chromatogram = new Chromatogram();
            
            Result = chromatogram;
            ReportResult = chromatogram;

            var reCreate = Settings.ReCreate;
            // The rules are serialized only when reuse is possible. Otherwise ar stays null, which
            // CreateChannels never reads because reCreate short-circuits the comparison.
            byte[] ar = null;
            if (!reCreate)
            {
                using (var ms = new MemoryStream())
                {
                    RulesUtils.SaveToStream(ms, Settings.Rules);
                    ms.Position = 0;
                    ar = ms.ToArray();
                }
            }
            
            var groupsInfo = Settings.GroupsInfo;
            if (groupsInfo == null)
            {
                throw new Analytic31Exception("Settings.GroupsInfo missing");
            }
            if (!groupsInfo.Any())
            {
                throw new Analytic31Exception("Settings.GroupsInfo is empty");
            }

            LoadedResult loadedResult;
            if (reCreate)
            {
                loadedResult = LoadChromatograms(param, groupsInfo, LoadOptions.Full);
            }
            else
            {
                loadedResult = LoadChromatograms(param, groupsInfo, LoadOptions.Full);
            }

            if (loadedResult == null)
            {
                throw new Analytic31Exception("loadedResult missing");
            }
            // Progress is scaled by the first group's chromatogram count, while the loop walks
            // every loaded package.
            var chromatograms = groupsInfo.First().Chromatograms;
            if (chromatograms == null)
            {
                throw new Analytic31Exception("Chromatograms missing");
            }
            double cnt = chromatograms.Count;
                
            int processed = 0;
            foreach (var packageEx in loadedResult.PackagesEx)
            {
                processed ++;
                // cnt is a double, so the division is fractional. With 4 chromatograms, the second
                // package gives 100 * 2 / 4 = 50.
                Progress = 100 * processed / cnt;
                
                if (packageEx == null) throw new Analytic31Exception("packageEx missing");
                State = String.Format(Resources.MSDCompareExtension_Calculate_Обработка___0_, packageEx.ProviderString);
                
                var channels = CreateChannels(packageEx, Settings.Rules, reCreate, ar);
                
                // Packages without MSD data yield null and add nothing.
                if (channels != null)
                {
                    foreach (var channel in channels)
                    {
                        chromatogram.Channels.Add(channel);
                    }
                }
            }
        }

        public Icon IconForDesctop { get { return Resources.Welnovel_Analytic31_MSDCompare; } }
    }
}
