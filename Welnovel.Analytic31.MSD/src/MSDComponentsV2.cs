/*
 * Finds support peaks, meaning peaks at extra masses that accompany a permanent component peak,
 * and refinds main peaks before a run. The public GetSupportPeaks overloads collect the masses,
 * either from the peak's identifications or from the rule named like the peak. The core overload
 * then extracts one channel per mass over a retention window around the peak. Each channel goes to
 * FindSupportPeak, which prefers a user-set peak, then the recognition process, then the
 * MSDComponentsV1 finder. ProcessAdds carries MS data and project settings into the recognition
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Recognition.Process;

namespace Welnovel.Analytic31.MSD {
    public static class MSDComponentsV2 {
        /// <summary>
        /// The component is deep-cloned so the recognition run edits the copy, not the caller's
        /// peak; samples and markers are shared with the source channel.
        /// </summary>
        private static Channel ToChannel(Channel channel, Peak component) {
            var result = new Channel {
                Samples = channel.Samples
            };
            result.Peaks.Add(Serializer.DeepClone(component));
            result.Markers = channel.Markers;
            return result;
        }

        /// <summary>
        /// The untyped arguments are cast; a failed cast, a null peak or a peak without
        /// identifications gives an empty array.
        /// </summary>
        public static SupportPeakInfo[] GetSupportPeaks(Peak peak, object msData, object projectSettings) {
            var data = msData as IMSData;
            var settings = projectSettings as ProjectSettings;
            if (peak == null || data == null || settings == null) return new SupportPeakInfo[0];
            if (peak.MsdIdentifications.Count == 0) return new SupportPeakInfo[0];
            // The first identification is skipped; the rest with a positive mass become the search
            // masses.
            var supportPeaksAll = peak.MsdIdentifications.Skip(1).Where(mId => mId.Mass > 0).Select(a => a.Mass).ToArray();
            var supportPeakAllFind = GetSupportPeaks(peak, data, supportPeaksAll, settings.OnlinePeakFindSettings);
            return supportPeakAllFind.Where(d => d != null).Select(b => new SupportPeakInfo(b)).ToArray();
        }


        /// <summary>
        /// Returns empty unless the data is in Classic mode, the peak is permanent and a rule's
        /// component name equals the peak name; that component's own mass is removed from its
        /// support masses.
        /// </summary>
        public static Peak[] GetSupportPeaks(Peak peak, IMSData msData, RulesDefinition rulesDefinition, OnlinePeakFindSettings onlinePeakFindSettings) {
            var resultEmpty = new Peak[0];
            if (peak == null || msData == null || msData.Settings.ModeType != Welnovel.A4MSD.Model.Classes.ModeType.Classic || !peak.IsPermanent ||
                onlinePeakFindSettings == null || rulesDefinition == null) {
                return resultEmpty;
            }
            var chinaRules = rulesDefinition.ChinaRules;
            if (chinaRules == null) {
                return resultEmpty;
            }
            var chinaRule = chinaRules.FirstOrDefault(a => a.Component.Name == peak.Name);
            if (chinaRule == null) {
                return resultEmpty;
            }
            var supportMasses = chinaRule.Component.SupportMass.Where(a => a != chinaRule.Component.Mass).ToArray();
            return GetSupportPeaks(peak, msData, supportMasses, onlinePeakFindSettings);
        }

        public static Peak[] GetSupportPeaks(Peak peak, IMSData msData, double[] masses, OnlinePeakFindSettings onlinePeakFindSettings) {
            if (!masses.Any()) return new Peak[0];
            var retentionTime = peak.Retention.Time.Value;
            // A retention value is enough on its own; points are only needed as a fallback when it
            // is missing.
            if (!retentionTime.HasValue && peak.Points == null) return new Peak[0];
            var time = (double) (peak.Retention.Time.Value ?? peak.Points.Top.Time);
            // The window width is Percent of the retention time, e.g. time 10 and Percent 4 give
            // width 0.4, a window from 9.8 to 10.2, and scan times 588 to 612 after the ×60 below.
            var windowWith = (peak.Retention.Time.Percent*time)/100;

            var chinaRules = new List<ChinaRule>();
            foreach (var sm in masses) {
                var maskType = msData.Settings.TSimChinaMode.UseTik ? (short) 2 : (short) 1;
                // Each mass becomes its own throwaway rule with no support masses, so the builder
                // yields one channel per mass.
                chinaRules.Add(new ChinaRule(new ChinaComponent(sm) {Name = "Fake", RetentionTime = time, WindowWidth = windowWith, SupportMass = new double[0]}, sm, new double[0], maskType));
            }
            var chanelBuilderForAdditional = new MSDChannelBuilder();
            chanelBuilderForAdditional.Init(chinaRules.ToArray());
            var startTime = (time - (windowWith/2))*60;
            var endTime = (time + (windowWith/2))*60;
            chanelBuilderForAdditional.ProcessAll(msData.EnumerateScansByTime((float) startTime, (float) endTime));

            // The builder's channels come back with the extracted mass stored in Tag of their
            // first peak, which is read back below.
            var channels = chanelBuilderForAdditional.GetChannels(true).Select(MsdWork.ToChannel).ToArray();
            var result = new List<Peak>();
            foreach (var channel in channels) {
                var savedMass = (double) channel.Peaks[0].Tag;
                var findPeak = FindSupportPeak(onlinePeakFindSettings, peak.FindOwner<Chromatogram.Model.Chromatogram>(), channel, peak, savedMass, time);
                if (findPeak != null) 
                    result.Add(findPeak );
            }
            return result.ToArray();
        }


        /// <summary>
        /// Lookup order: a user-defined support peak for this mass wins; otherwise Process mode
        /// runs recognition; any other mode uses the V1 finder on the raw samples with an
        /// index-to-time converter.
        /// </summary>
        public static Peak FindSupportPeak(OnlinePeakFindSettings settings, Chromatogram.Model.Chromatogram chromatogram, Channel channel, Peak component, double mass, double time, ProcessAdds adds = null) {
            var userPeak = MSDComponentsCommon.GetUserSupportPeak(component, mass);
            if (userPeak != null)
                return userPeak;
            if (settings.PeakFindType == OnlinePeakFindType.Process) {
                return FindSupportPeak(chromatogram, channel, component, mass, adds);
            }
            return MSDComponentsV1.FindSupportPeak(mass, time, channel.Samples.Data, i => channel.Samples.IndexToTime(i, false), channel.Samples.Frequency, settings);
        }

        private static Peak FindSupportPeak(Chromatogram.Model.Chromatogram chromatogram, Channel channel, Peak component, double mass, ProcessAdds adds) {
            var findDataChannel = ToChannel(channel, component);
            ((IOwned2)findDataChannel).SetOwner(chromatogram);
            var processIntegrationMsd = chromatogram.ProcessIntegrationMsd;
            var processIdentificationMsd = chromatogram.ProcessIdentificationMsd;
            // The MSD integration follows the main integration's DisableEvents setting.
            processIntegrationMsd.DisableEvents = chromatogram.ProcessIntegration.DisableEvents;
            var integrationProcess = chromatogram.Processes.FirstOrDefault(a => a.Id == "Rennodex.Chromatogram.Recognition.Process");
            // Extras come from the process with this id, or are empty when no such process exists.
            var extras = integrationProcess == null ? new Extras() : integrationProcess.Extras;
            var fakeLog = new FakeLog();
            var parallelOptions = new ParallelOptions();
            IMSData msdData = null;
            object projectSettings = null;
            // Without adds, recognition runs with null MS data and null project settings.
            if (adds != null) {
                msdData = adds.Data;
                projectSettings = adds.ProjectSettings;
            }
            RecognitionProcess.RunCustom(chromatogram, new[] {findDataChannel}, processIntegrationMsd, processIdentificationMsd, extras, msdData, projectSettings, fakeLog, parallelOptions);
            // The result is matched by the component's name and tagged with the mass, which
            // GetSupportPeaks callers read back.
            var result = findDataChannel.Peaks.FirstOrDefault(a => a.Name == component.Name);
            if (result != null)
                result.Tag = mass;
            return result;
        }

        public static Channel[] GetAddChannels(Peak peak, IMSData msData) {
            return MSDComponentsCommon.GetAddChannels(peak, msData);
        }

        /// <summary>
        /// For channels with custom peak find and unedited points, every permanent peak loses its
        /// points. The first permanent peak that has a retention value is refound with mass 0 and
        /// gets the found points.
        /// </summary>
        public static void PreRun(PluginData data, ProjectSettings projectSettings) {
            foreach (var channel in data.Package.Chromatogram.Channels.Where(a=>a.IsCustomPeakFind && !a.IsPeakPointsEdited)) {
                Peak mainPeak = null;
                var peaks = new Peaks();
                foreach (var peak in channel.Peaks.Where(a=>a.IsPermanent)) {
                    if ( mainPeak == null  ) {
                        if(peak.Retention.Time.Value.HasValue)
                            mainPeak = peak;
                    }
                    peak.Points = null;
                    peaks.Add(peak);
                }
                if (mainPeak != null) {
                    var point = FindSupportPeak(projectSettings.OnlinePeakFindSettings, data.Package.Chromatogram, channel, mainPeak, 0, mainPeak.Retention.Time.Value.Value, new ProcessAdds(data.MSDData as IMSData, projectSettings));
                    if (point != null) {
                        mainPeak.Points = point.Points;
                    }
                }
                // Replacing the collection drops every non-permanent peak from the channel.
                channel.Peaks = peaks;
            }
        }
    }

    /// <summary>
    /// Optional inputs for the recognition run in FindSupportPeak; PreRun fills them from the
    /// plugin data.
    /// </summary>
    public class ProcessAdds {
        public ProcessAdds(IMSData data, object projectSettings) {
            Data = data;
            ProjectSettings = projectSettings;
        }

        public IMSData Data {
            get;
            set;
        }

        public object ProjectSettings {
            get;
            set;
        }
    }
}
