/*
 * Merges one chromatogram package (the sample) into another (the destination). Peaks, markers,
 * processing settings, passport fields and user extras are copied between channels matched by
 * name. CombineWith takes a TypeCombine mode and runs CopyInfoFromSameChrom, then CopyProcessInfo
 * and OptimizeCache. ProcessBySample reads a ProcessBySampleParams, which CreateDefault fills from
 * the same TypeCombine, and trims peaks through CleanPeaks. Both paths use ZeroConcentration and
 * the static AllowCopyUser flag, which decides whether the user is copied. The file also turns one
 * channel into text and back, and checks file extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using System.Globalization;
using System.Text;


namespace Welnovel.Analytic3
{
   
    /// <summary>
    /// Every member is static and there are no instances, so AllowCopyUser and
    /// ProcessBySampleCompleted are shared by every caller in the process.
    /// </summary>
    public static class Logic
    {
        /// <summary>
        /// Written as the first line of ChannelToText output. IsTextChannel looks for it as a
        /// prefix, while TextToChannel skips that line without checking it.
        /// </summary>
        private const string CopyChannelExId = "Mulder's channel";
        /// <summary>
        /// Backing flag for AllowCopyUser. It starts true, so both CopyPassportTo overloads copy
        /// the user until SetAllowCopyUser(false) is called.
        /// </summary>
        private static bool _allowCopyUser = true;

        /// <summary>
        /// A null package gives a PluginData with nothing set instead of throwing.
        /// </summary>
        public static PluginData GetPluginData(this ChromatogramPackage package, IList<Process> processes = null)
        {
            var result = new PluginData();

            if (package == null)
            {
                return result;
            }

            result.Package = package;

            // A null processes argument falls back to the main chromatogram's own Processes
            // collection.
            result.Processes = processes ?? package.Chromatogram.Processes;
            return result;
        }

        /// <summary>
        /// Drops every non-integrable channel from each chromatogram in the package's cache, which
        /// shrinks what is kept after a non-Standart combine.
        /// </summary>
        public static void OptimizeCache(this ChromatogramPackage sourcePackage)
        {
            if (sourcePackage == null)
            {
                return;
            }
            foreach (Chromatogram.Model.Chromatogram chrom in sourcePackage.Chromatograms)
            {
                // The channels are collected with ToList first so that Remove does not change
                // Channels while it is being enumerated.
                var allData = chrom.Channels.Where(a => !a.IsIntegrable).ToList();
                foreach (var channel in allData)
                {
                    chrom.Channels.Remove(channel);
                }
            }
        }

        /// <summary>
        /// Applies samplePackage's processing onto sourcePackage. Every mode except Standart first
        /// replaces the cached chromatograms and records the sample's file as Parent. Prev and
        /// ProcessBySample also accumulate graduation runs.
        /// </summary>
        public static void CombineWith(this ChromatogramPackage sourcePackage, ChromatogramPackage samplePackage, TypeCombine typeCombine, bool isNeedClearSamples = true,bool useClone = true)
        {
            if (typeCombine != TypeCombine.Standart)
            {
                sourcePackage.Chromatograms = samplePackage.Chromatograms;
                // The cache has just been replaced with the sample's chromatograms, so the
                // destination's main chromatogram is taken out of it.
                Core.RemoveFromCacheMainChrom(sourcePackage);
                sourcePackage.Chromatogram.Parent = Core.GetFileName(samplePackage.Chromatogram);
            }

            if (typeCombine == TypeCombine.Prev || typeCombine == TypeCombine.ProcessBySample)
            {
                Chromatogram.Model.Chromatogram currentChrom = samplePackage.Chromatogram;
                if (currentChrom.Purpose == ChromatogramPurpose.Calibration)
                {
                    // The sample is deep-cloned so that cleaning its channels and storing it does
                    // not touch the live sample chromatogram.
                    Chromatogram.Model.Chromatogram graduation = currentChrom.DeepClone();
                    if (isNeedClearSamples)
                    {
                        graduation.CleanChannels();
                    }

                    sourcePackage.AddToCollection(graduation);
                }
                if (typeCombine == TypeCombine.Prev)
                {
                    sourcePackage.Chromatogram.Purpose = currentChrom.Purpose;
                }
            }
            // Runs for every mode. In Standart mode it only merges peak concentrations, and the
            // method returns right after it.
            CopyInfoFromSameChrom(samplePackage.Chromatogram, sourcePackage.Chromatogram,typeCombine,useClone);
            if (typeCombine == TypeCombine.Standart)
            {
                return;

            }
            //не standart метод процессинга
            CopyProcessInfo(samplePackage.Chromatogram, sourcePackage.Chromatogram);
            // Runs after CopyProcessInfo, so any non-integrable channels that came in with the
            // replaced cache are stripped last.
            OptimizeCache(sourcePackage);
        
        }

        /// <summary>
        /// Channels are matched by exact Name. In Standart mode, permanent peaks from the sample
        /// either update the concentrations of same-named destination peaks or are appended. In
        /// every other mode, a matched destination channel takes the sample's peaks, markers and
        /// colour. MSD and PDA channels that have no destination match are then appended without
        /// their sample data. Passport and graduation data are copied last.
        /// </summary>
        public static void CopyInfoFromSameChrom(Chromatogram.Model.Chromatogram sourceChrom, Chromatogram.Model.Chromatogram destChrom, TypeCombine typeCombine, bool useClone = true)
        {
            // When useClone is true, the sample channels are deep-cloned so that the peaks and
            // channels moved into destChrom are not shared with sourceChrom. With false, the same
            // objects end up in both.
            var sourceChannels = sourceChrom.Channels.Where(a => a.IsIntegrable).ToList();
            if (useClone)
            {
                sourceChannels = sourceChannels.DeepClone();
            }
            var destChannels = destChrom.Channels.Where(a => a.IsIntegrable).ToList();

            var msdChannels = new List<Channel>();
            var pdaChannels = new List<Channel>();
            CalibrationType calibrationType = sourceChrom.ProcessCalibration.Type;
            // Standard peaks keep their concentration only for internal standard calibration.
            // Other calibration types zero every peak when the mode is ProcessBySample.
            bool isSaveStandard = calibrationType == CalibrationType.InternalStandard || calibrationType == CalibrationType.InternalStandardWithEffectiveVolume;
                       
            // MSD and PDA channels are first collected as candidates to add. They are crossed off
            // when a same-named destination channel is found.
            foreach (Channel channel in sourceChannels)
            {
                if (channel.IsMsdChannel())
                {
                    msdChannels.Add(channel);
                }
                if (channel.IsPDAChannel())
                {
                    pdaChannels.Add(channel);
                }
                foreach (Channel destChannel in destChannels)
                {
                    
                    // Only the first destination channel with the same name is handled, except in
                    // Standart mode, where the continue at the end keeps scanning for more
                    // same-named channels.
                    if (channel.Name != destChannel.Name)
                    {
                        continue;
                    }
                    if (typeCombine == TypeCombine.Standart)
                    {
                        //не перерассчитывается
                        //задача - перенести новые компоненты без мусора, причем в существующий хром стандарта коцентрации присоединить к существующим, 
                        // добавить те что не совпали по имени
                        foreach (Peak peak in channel.Peaks.Where(a => a.IsPermanent))
                        {
                            var isFound = false;
                            // Every destination peak with that name gets the concentration value
                            // and delta. If no peak has the name, the sample peak object itself is
                            // added.
                            foreach (Peak newPeak in destChannel.Peaks.Where(newPeak => peak.Name == newPeak.Name))
                            {
                                isFound = true;
                                newPeak.Concentration.Value = peak.Concentration.Value;
                                newPeak.Concentration.Delta = peak.Concentration.Delta;
                            }
                            if (!isFound)
                            {
                                destChannel.Peaks.Add(peak);
                            }
                        }
                        continue;
                    }
                    else
                    {
                        // A matched MSD or PDA channel is merged in place here, so it must not be
                        // appended again after the loop.
                        if (msdChannels.Contains(channel))
                        {
                            msdChannels.Remove(channel);
                        }
                        if (pdaChannels.Contains(channel))
                        {
                            pdaChannels.Remove(channel);
                        }
                        // The old peak collection is kept only when the user edited peak points.
                        // Otherwise RestoreMark gets null and does nothing.
                        Peaks savedPeaks = destChannel.IsPeakPointsEdited ? destChannel.Peaks : null;
     
                        // The sample's peaks and markers are assigned by reference, so they are
                        // the cloned objects only when useClone was true.
                        destChannel.Peaks = channel.Peaks;
                        destChannel.Markers = channel.Markers;
                        destChannel.SetColor(channel);
                        if (typeCombine != TypeCombine.Standart)
                        {
                            FilterPeaks(destChannel.Peaks);
                        }
                        // Must run after FilterPeaks: FilterPeaks clears Points on the sample
                        // peaks, and RestoreMark then puts the user-edited boundaries back on.
                        RestoreMark(savedPeaks, destChannel);
                        // Example: an internal-standard calibration with peak A whose Standard is
                        // "IS" keeps the concentration of peak IS and zeroes A. Any other
                        // calibration type zeroes both.
                        if (typeCombine == TypeCombine.ProcessBySample)
                        {
                            ZeroConcentration(destChannel.Peaks, isSaveStandard);
                        }
                    }
                    break;
                }
            }
            if (typeCombine == TypeCombine.Standart)
            {
                return;
            }
            // The MSD clear flag is set only when at least one unmatched MSD channel is about to
            // be added.
            if (msdChannels.Count > 0)
            {
                destChrom.SetIsNeedMsdClear(true);
                foreach (Channel msdChannel in msdChannels)
                {
                    // Raw sample data is dropped, and after FilterPeaks only the permanent peaks
                    // remain, with Points cleared.
                    msdChannel.Samples.Data = null;
                    FilterPeaks(msdChannel.Peaks);
                    destChrom.Channels.Add(msdChannel);
                }
            }
            foreach (Channel pdaChannel in pdaChannels)
            {
                pdaChannel.Samples.Data = null;
                FilterPeaks(pdaChannel.Peaks);
                destChrom.Channels.Add(pdaChannel);
            }
            //не standart метод процессинга
            CopyPassportTo(sourceChrom, destChrom, typeCombine == TypeCombine.Planner,useClone);
            // The graduation level size and names are assigned as references, not copies.
            destChrom.GraduationLevelSize = sourceChrom.GraduationLevelSize;
            destChrom.GraduationNames = sourceChrom.GraduationNames;
            // Parent is set to the sample's file name. This is the same value CombineWith already
            // wrote for non-Standart modes.
            destChrom.Parent = Core.GetFileName(sourceChrom);
           
        }

        /// <summary>
        /// Re-applies user-edited peak boundaries from the old peak collection onto the channel's
        /// new peaks.
        /// </summary>
        private static void RestoreMark(IEnumerable<Peak> storedPeaks, Channel channel)
        {
            if (storedPeaks == null)
            {
                return;
            }
            foreach (Peak storedPeak in storedPeaks)
            {
                if (storedPeak.IsPermanent)
                {
                    // A permanent stored peak gives its Points to the first new peak with the same
                    // name. If there is none, a nameless peak that carries only those Points is
                    // appended.
                    var perm = channel.Peaks.FirstOrDefault(a => a.Name == storedPeak.Name);
                    if (perm == null)
                    {
                        channel.Peaks.Add(new Peak { Points = storedPeak.Points });
                    }
                    else
                    {
                        perm.Points = storedPeak.Points;
                    }
                }
                else
                {
                    // A non-permanent stored peak is kept only as a nameless boundary-only peak,
                    // so its old identity and concentration are not carried over.
                    channel.Peaks.Add(new Peak { Points = storedPeak.Points });
                }
            }
        }

        /// <summary>
        /// Sets Concentration.Value to 0 on every peak, except that when saveStandard is true, each
        /// peak named as some other peak's Standard keeps its value. Delta is never touched.
        /// </summary>
        private static void ZeroConcentration(IEnumerable<Peak> peaks, bool saveStandard)
        {
            var savedPeaks = new List<Peak>();
            if (saveStandard)
            {
                // A Standard name with no matching peak protects nothing. A standard referenced by
                // several peaks is added to savedPeaks more than once, which does not change the
                // result.
                foreach (Peak peak in peaks.Where(a => !string.IsNullOrEmpty(a.Standard)))
                {
                    Peak stand = peaks.FirstOrDefault(a => a.Name == peak.Standard);
                    if (stand != null)
                    {
                        savedPeaks.Add(stand);
                    }
                }
            }
            foreach (Peak peak in peaks)
            {
                if (!savedPeaks.Contains(peak))
                {
                    peak.Concentration.Value = 0;
                }
            }
        }

        /// <summary>
        /// Read by both CopyPassportTo overloads before the User field is copied.
        /// </summary>
        public static bool AllowCopyUser
        {
            get { return _allowCopyUser; }
        }

        /// <summary>
        /// Changes the flag for the whole process, since it is a static field.
        /// </summary>
        public static void SetAllowCopyUser(bool value)
        {
            _allowCopyUser = value;
        }

        /// <summary>
        /// fullReplace decides whether the passport fields are overwritten. Laboratory name,
        /// ambient pressure and ambient temperature are copied in every case. Any exception is
        /// caught and ignored, so destChrom can be left with only the fields copied before the
        /// failure.
        /// </summary>
        public static void CopyPassportTo(this Chromatogram.Model.Chromatogram sourceChrom, Chromatogram.Model.Chromatogram destChrom, bool fullReplace,bool useClone = true)
        {
            try
            {
                if (fullReplace)
                {
                    if (AllowCopyUser)
                    {
                        destChrom.User = sourceChrom.User;
                    }
                    destChrom.Purpose = sourceChrom.Purpose;
                    destChrom.Sample.Name = sourceChrom.Sample.Name;
                    destChrom.Sample.Dilution = sourceChrom.Sample.Dilution;
                    destChrom.Sample.Volume = sourceChrom.Sample.Volume;
                    destChrom.Comment = sourceChrom.Comment;
                    destChrom.Name = sourceChrom.Name;

                    destChrom.Sample.SamplingDate = sourceChrom.Sample.SamplingDate;
                    destChrom.Sample.SamplingPlace = sourceChrom.Sample.SamplingPlace;
                    destChrom.UserInfo.Column = sourceChrom.UserInfo.Column;
                    destChrom.UserInfo.Barcode = sourceChrom.UserInfo.Barcode;
                    destChrom.UserInfo.ProtocolNumber = sourceChrom.UserInfo.ProtocolNumber;
                }
                destChrom.UserInfo.LaboratoryName = sourceChrom.UserInfo.LaboratoryName;
                destChrom.UserInfo.ManualAmbientPressure = sourceChrom.UserInfo.ManualAmbientPressure;
                destChrom.UserInfo.ManualAmbientTemperature = sourceChrom.UserInfo.ManualAmbientTemperature;

                // Only extras that are user fields or special fields are copied. useClone keeps
                // the copied Extra objects separate from the source.
                var extras = sourceChrom.Extras.Where(a => Core.IsUserField(a, false) || Core.IsSpecialField(a)).ToList();
                if (useClone)
                {
                    extras = extras.DeepClone();
                }
                foreach (Extra extra in extras)
                {
                    Extra subStance = destChrom.Extras.FirstOrDefault(a => a.Key == extra.Key);
                    if (subStance != null)
                    {
                        // A key that already exists is replaced only for special fields or a full
                        // replace. A user field that already exists otherwise keeps its
                        // destination value.
                        if (Core.IsSpecialField(extra) | fullReplace)
                        {
                            
                            destChrom.Extras.Remove(subStance);
                            destChrom.Extras.Add(extra);
                        }
                    }
                    else
                    {
                        // A new user-field key is added without its value unless fullReplace is
                        // set. For example, a double becomes NaN, while special fields keep their
                        // value.
                        if (!fullReplace && !Core.IsSpecialField(extra))
                        {
                            extra.Default();
                        }
                        destChrom.Extras.Add(extra);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Resets an extra's value to an empty form of its own type and leaves the key alone. A
        /// null extra or a null value is left unchanged.
        /// </summary>
        public static void Default(this Extra extra)
        {
            try
            {
                if (extra == null)
                {
                    return;
                }
                if (extra.Value == null)
                {
                    return;
                }
                if (extra.Value is double)
                {
                    extra.Value = Double.NaN;
                }
                else if (extra.Value is string)
                {
                    extra.Value = string.Empty;
                }
                else
                {
                    // Other types get a fresh instance made with Activator, for example 0 for an
                    // int or false for a bool. If the type has no parameterless constructor, the
                    // exception is swallowed and the old value stays.
                    extra.Value = Activator.CreateInstance(extra.Value.GetType());
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps only permanent peaks and clears Points on every peak, including the ones kept.
        /// This way boundaries are not carried over, while names and concentrations stay.
        /// </summary>
        public static void FilterPeaks(Peaks peaks)
        {
            if (peaks == null)
            {
                return;
            }

            // Removal is deferred to a second loop because Peaks cannot be changed while foreach
            // is walking over it.
            var temp = new List<Peak>();
            foreach (Peak peak in peaks)
            {
                if (!peak.IsPermanent)
                {
                    temp.Add(peak);
                }
                peak.Points = null;
            }
            foreach (Peak peak in temp)
            {
                peaks.Remove(peak);
            }
        }

        /// <summary>
        /// Replaces the destination's processing settings with the sample's. The Process objects
        /// and the calibration, identification, integration and quantitation settings are shared by
        /// reference, not cloned.
        /// </summary>
        public static void CopyProcessInfo(Chromatogram.Model.Chromatogram sourceChrom,
                                                   Chromatogram.Model.Chromatogram destChrom)
        {
            // The collection is cleared and refilled rather than reassigned, so any code that
            // holds destChrom.Processes sees the new list.
            destChrom.Processes.Clear();
            foreach (Process process in sourceChrom.Processes)
            {
                destChrom.Processes.Add(process);
            }

            destChrom.ProcessCalibration = sourceChrom.ProcessCalibration;
            destChrom.ProcessIdentification = sourceChrom.ProcessIdentification;
            destChrom.ProcessIntegration = sourceChrom.ProcessIntegration;
            destChrom.ProcessQuantitation = sourceChrom.ProcessQuantitation;
            destChrom.SetMSDChannelBuilderStream(sourceChrom.GetMSDChannelBuilderStream());
        }
       
        /// <summary>
        /// Returns true only for a path whose extension lowercases to ".mthx". A null or empty
        /// path, or any exception from Path.GetExtension, gives false.
        /// </summary>
        public static bool IsMethod(this string source)
        {
            try
            {
                if (string.IsNullOrEmpty(source))
                {
                    return false;
                }
                // Path.GetExtension keeps the leading dot, so the comparison includes it.
                string format = Path.GetExtension(source);
                //хак для русской локали
                return Core.ToLowerEx(format) == ".mthx";
                
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Same check as IsMethod, but for the ".chrx" extension.
        /// </summary>
        public static bool IsChromatogram(this string source)
        {
            try
            {
                if (string.IsNullOrEmpty(source))
                {
                    return false;
                }
                string format = Path.GetExtension(source);
                //хак для русской локали
                return Core.ToLowerEx(format) == ".chrx";

            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Text layout: the marker, name, frequency and start time, a dashed separator, then one
        /// sample value per line. All numbers are formatted with the installed UI culture, so the
        /// decimal separator depends on the machine.
        /// </summary>
        public static string ChannelToText(Channel channel)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(CopyChannelExId);
            sb.AppendLine(channel.Name);
            sb.AppendLine(channel.Samples.Frequency.ToString(CultureInfo.InstalledUICulture));
            sb.AppendLine(channel.Samples.StartTime.ToString(CultureInfo.InstalledUICulture));
            sb.AppendLine("----------------");

            // Throws if Samples.Data is null, for example on channels whose data was cleared
            // during a combine.
            IList<double> values = channel.Samples.Data;
            for (int i = 0; i < values.Count; i++)
            {
                sb.AppendLine(values[i].ToString(CultureInfo.InstalledUICulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// With no converter, the text is parsed with the current culture. Any parse failure,
        /// including a converter that throws, gives 0 instead of an error.
        /// </summary>
        private static double GetValue(string value, Func<string, double> converter)
        {
            try
            {
                if (converter == null)
                {
                    return double.Parse(value);
                }
                return converter(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Parses ChannelToText output back into an integrable, non-permanent channel. It returns
        /// null for empty or too short text and for any exception. A value line that cannot be
        /// parsed becomes 0 rather than failing.
        /// </summary>
        public static Channel TextToChannel(string text, Func<string, double> converter)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                // Only "\r\n" is accepted as a line break, so text with bare "\n" breaks comes out
                // as one line and fails the length check.
                string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                // Six elements is the minimum that can be produced. A channel with no samples
                // gives five header lines plus the empty string after the final line break.
                if (lines.Count() < 6)
                {
                    return null;
                }
                // State steps from 0 to 5, one step per header line. The first line and the
                // separator are skipped without checking their content, and state 5 reads every
                // remaining line as a sample value.
                int state = 0;
                var result = new Channel();
                var values = new List<double>();
                foreach (string line in lines)
                {
                    switch (state)
                    {
                        case 0: //заголовок
                            state = 1;
                            break;
                        case 1://name
                            result.Name = line;
                            state = 2;
                            break;
                        case 2://freq
                            result.Samples.Frequency = GetValue(line, converter);
                            state = 3;
                            break;
                        case 3://startTime
                            result.Samples.StartTime = GetValue(line, converter);
                            state = 4;
                            break;
                        case 4:
                            state = 5;
                            break;
                        case 5:
                            // Empty lines are skipped, which takes care of the trailing empty
                            // element left by the final AppendLine.
                            if (!string.IsNullOrEmpty(line))
                            {
                                values.Add(GetValue(line, converter));
                            }
                            break;
                    }

                }
                // Frequency and StartTime are set on result.Samples before this line, so the
                // Channel constructor is expected to create Samples.
                result.Samples.Data = values;
                result.IsIntegrable = true;
                result.IsPermanent = false;
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool IsTextChannel(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            // A length over 30 together with the marker prefix is the whole check. The rest of the
            // text is not looked at, so TextToChannel can still return null.
            return text.Length > 30 && text.StartsWith(CopyChannelExId);

        }

        /// <summary>
        /// Maps a TypeCombine to the flag set ProcessBySample uses. Planner copies the passport,
        /// user fields, values, purpose and volume and drops links. Prev also copies the purpose
        /// and accumulates graduations. ProcessBySample zeroes concentrations. Standart copies only
        /// concentrations, with no process or cache.
        /// </summary>
        public static ProcessBySampleParams CreateDefault(TypeCombine typeCombine)
        {
            ProcessBySampleParams result =new ProcessBySampleParams
                                                {
                CopyUserFields = typeCombine == TypeCombine.Planner,
                CopyUserFieldsValues = typeCombine == TypeCombine.Planner,
                CopyPassport = typeCombine == TypeCombine.Planner,
                CopyVolumeWithDilution  = typeCombine == TypeCombine.Planner,

                CopyComponents = true,
                CopyPurpose = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Prev, 
                GraduationAccumulation = typeCombine == TypeCombine.Prev || typeCombine == TypeCombine.ProcessBySample,

                CopyProcess = typeCombine != TypeCombine.Standart,
                CopyCache = typeCombine != TypeCombine.Standart,
                CopyOnlyConcentration = typeCombine == TypeCombine.Standart,

                ZeroConcentration = typeCombine == TypeCombine.ProcessBySample,
                StoreUserCorrectedPeakMark = typeCombine != TypeCombine.Standart,
                SaveStandartConcentration = typeCombine != TypeCombine.Standart,
                ClearChannelSamples = typeCombine != TypeCombine.Standart,
                SaveLink = typeCombine  != TypeCombine.Planner,
                IsStandart = typeCombine == TypeCombine.Standart,
                UseClone = true
                                            };
            return result;
        }

        /// <summary>
        /// A public static delegate field, so any code can replace or clear all subscribers. It is
        /// raised at the end of the package-level ProcessBySample.
        /// </summary>
        public static Action<ChromatogramPackage> ProcessBySampleCompleted;

        private static void OnProcessBySampleCompleted(ChromatogramPackage package)
        {
            // The delegate is read into a local first so that an unsubscribe made between the null
            // check and the call cannot leave it null.
            Action<ChromatogramPackage> handler = ProcessBySampleCompleted;
            if (handler != null)
                handler(package);
        }

        /// <summary>
        /// Calls Core.ForgetLink on every chromatogram in the package's cache.
        /// </summary>
        public static void ForgetLink(ChromatogramPackage package)
        {
            foreach (Chromatogram.Model.Chromatogram chromatogram in package.Chromatograms)
            {
               Core.ForgetLink(chromatogram);
            }
        }

        public static bool RestoreLink(ChromatogramPackage package)
        {
            var result = false;
            foreach (Chromatogram.Model.Chromatogram chromatogram in package.Chromatograms)
            {
                // Uses |= rather than || so that every chromatogram is still visited after one
                // succeeds. The result is true if any restore returned true.
                result |= Core.RestoreLink(chromatogram);
            }
            return result;
        }

        /// <summary>
        /// Order matters: the cache is replaced first, then calibration graduations are added, then
        /// links are dropped from the new cache, then the main chromatograms are merged and finally
        /// the completion handler is called.
        /// </summary>
        public static void ProcessBySample(ChromatogramPackage sample, ChromatogramPackage dest, ProcessBySampleParams e)
        {
            Chromatogram.Model.Chromatogram samplech = sample.Chromatogram;
            Chromatogram.Model.Chromatogram destch = dest.Chromatogram;
            
            // After this, dest shares the sample's chromatogram collection, minus the main
            // chromatogram that Core.RemoveFromCacheMainChrom takes out.
            if (e.CopyCache)
            {
                dest.Chromatograms = sample.Chromatograms;
                Core.RemoveFromCacheMainChrom(dest);
            }

            // Only a calibration sample is accumulated. It is deep-cloned so that clearing its
            // samples leaves the live sample untouched.
            if (e.GraduationAccumulation)
            {
                if (samplech.Purpose == ChromatogramPurpose.Calibration)
                {
                    Chromatogram.Model.Chromatogram graduation = samplech.DeepClone();
                    if (e.ClearChannelSamples)
                    {
                        graduation.CleanChannels();
                    }
                    dest.AddToCollection(graduation);
                }
            }

            // Runs after the cache copy, so the links dropped are those of the collection dest now
            // holds.
            if (!e.SaveLink)
            {
                Logic.ForgetLink(dest);
            }
            Logic.ProcessBySample(samplech, destch, e);
            Logic.OnProcessBySampleCompleted(dest);
        }
       
        /// <summary>
        /// Channel-level merge driven by flags. Same-named integrable channels get either
        /// concentration-only updates or a full peak replacement through CleanPeaks, and optionally
        /// the sample's markers. Unmatched MSD and PDA channels are appended, and processing,
        /// passport and graduation data follow. UseClone decides whether the sample's channel
        /// objects are moved or copies of them.
        /// </summary>
        public static void ProcessBySample(Chromatogram.Model.Chromatogram sample, Chromatogram.Model.Chromatogram dest, ProcessBySampleParams e)
        {
            if (e.CopyComponents || e.CopyProcess)
            {
                var sourceChannels = sample.Channels.Where(a => a.IsIntegrable).ToList();
                if (e.UseClone)
                {
                    sourceChannels = sourceChannels.DeepClone();
                }
                var destChannels = dest.Channels.Where(a => a.IsIntegrable).ToList();

                var newChannels = new List<Channel>();
                foreach (Channel sampleChannel in sourceChannels)
                {
                    if (e.CopyComponents)
                    {
                        // MSD and PDA sample channels are candidates to add. They leave the list
                        // only when the full-copy branch below matches them.
                        if (sampleChannel.IsMsdChannel() || sampleChannel.IsPDAChannel())
                        {
                            newChannels.Add(sampleChannel);
                        }
                    }
                    foreach (Channel destChannel in destChannels)
                    {
                        
                        if (sampleChannel.Name != destChannel.Name)
                        {
                            continue;
                        }
                        
                        if (e.CopyComponents)
                        {
                            var addPeaks = sampleChannel.Peaks.Where(a => a.IsPermanent);
                            
                            // Standart-style merge: nothing is recalculated. Existing same-named
                            // peaks take the concentration value and delta, and new permanent
                            // peaks are appended with Points cleared.
                            if (e.CopyOnlyConcentration)
                            {
                                foreach (Peak samplePeak in addPeaks)
                                {
                                    //не перерассчитывается
                                    //задача - перенести новые компоненты без мусора, причем в существующий хром стандарта коцентрации присоединить к существующим, 
                                    // добавить те что не совпали по имени
                                    bool match = false;
                                    foreach (Peak destPeak in destChannel.Peaks.Where(a => a.Name == samplePeak.Name))
                                    {
                                        match = true;

                                        destPeak.Concentration.Value = samplePeak.Concentration.Value; 
                                        destPeak.Concentration.Delta = samplePeak.Concentration.Delta;
                                    }
                                    if (!match)
                                    {

                                        samplePeak.Points = null;
                                        destChannel.Peaks.Add(samplePeak);
                                    }
                                }
                            }
                            else
                            {
                                if (newChannels.Contains(sampleChannel))
                                {
                                    newChannels.Remove(sampleChannel);
                                }

                                // When edited boundaries are not kept, an empty Peaks is passed so
                                // that CleanPeaks has nothing to restore.
                                Peaks savedPeaks = e.StoreUserCorrectedPeakMark && destChannel.IsPeakPointsEdited ?
                                                    destChannel.Peaks : new Peaks();

                                // The destination takes the sample's peak collection, which is the
                                // clone when UseClone is set. The old collection is now referenced
                                // only by savedPeaks.
                                destChannel.Peaks = sampleChannel.Peaks;
                                CleanPeaks(destChannel.Peaks, savedPeaks, e);

                                // Follows CleanPeaks, so only the peaks that survived, plus the
                                // nameless boundary peaks, are zeroed.
                                if (e.ZeroConcentration)
                                {
                                    ZeroConcentration(destChannel.Peaks, e.SaveStandartConcentration);
                                }
                            }
                        }
                        // Markers are copied only with CopyProcess. Either way, the break stops at
                        // the first destination channel with this name.
                        if (!e.CopyProcess)
                        {
                            break;
                        }
                        
                        destChannel.Markers = sampleChannel.Markers;
                        break;

                    }
                }
                // The MSD clear flag is set whenever CopyComponents is on, even if no channel gets
                // added.
                if (e.CopyComponents)
                {
                    dest.SetIsNeedMsdClear(true);
                    foreach (Channel channel in newChannels)
                    { 
                        channel.Samples.Data = null;
                        // An empty stored set means the new channel keeps only permanent peaks,
                        // all with Points cleared.
                        CleanPeaks(channel.Peaks, new Peaks(), e);

                        dest.Channels.Add(channel);
                    }
                }
            }

            // The processing settings are copied after the peaks, so the settings from the sample
            // go with the sample's peak list.
            if (e.CopyProcess)
            {
                CopyProcessInfo(sample, dest);
            }
            // Called after the channel work. Because it swallows its own exceptions, a passport
            // failure does not undo the peak changes.
            CopyPassportTo(sample, dest,e);
            dest.GraduationLevelSize = sample.GraduationLevelSize;
            dest.GraduationNames = sample.GraduationNames; ;
            // Standart processing leaves Parent unchanged.
            if (!e.IsStandart)
            {
                dest.Parent = Core.GetFileName(sample);

            }
           
        }

        /// <summary>
        /// Trims a sample peak list in place. Non-permanent peaks are removed. Permanent peaks take
        /// the Points of a same-named stored peak when edits are kept, and otherwise lose their
        /// Points. Stored peaks left unmatched come back as nameless boundary-only peaks.
        /// </summary>
        private static void CleanPeaks(Peaks peaks, Peaks storedPeaks, ProcessBySampleParams e)
        {
            var restoredPeaks = new List<Peak>();
            foreach (Peak peak in peaks)
            {
                if (peak.IsPermanent)//есть пик из sample
                {
                    // Example: stored {A with edited points, x}, sample {A, B permanent, y}. The
                    // result is A with the stored points, B with null points, and one new peak
                    // with x's points, while y is removed.
                    if (e.StoreUserCorrectedPeakMark)//если сохраняем коррекцию, то пик из sample приобретает границы dest
                    {
                        var permanentPeak =
                            storedPeaks.FirstOrDefault(a => a.Name == peak.Name);
                        if (permanentPeak == null)
                        {
                            //при этом если его не было на dest, то его границы не менялись, а сами убираем
                            peak.Points = null;
                        }
                        else
                        {
                            //если же был, то присоединяем к sample
                            peak.Points = permanentPeak.Points;
                            // Removing the matched stored peak makes sure it is not appended again
                            // below. This changes the caller's storedPeaks collection.
                            storedPeaks.Remove(permanentPeak);
                        }
                    }
                    else//иначе границы из sample
                    {
                        peak.Points = null;
                    }
                }
                else//отфильтровываем системные пики, которые будут пересчитаны
                {
                    restoredPeaks.Add(peak);
                }
            }
            // Removal is deferred so that peaks is not changed while the first loop is enumerating
            // it.
            foreach (Peak peak in restoredPeaks)
            {
                peaks.Remove(peak);
            }
            // Adds back every stored peak not claimed by a permanent peak, keeping only its
            // Points.
            if (e.StoreUserCorrectedPeakMark)
            {
                foreach (Peak peak in storedPeaks)
                {
                    peaks.Add(new Peak { Points = peak.Points });
                }
            }
        }

        /// <summary>
        /// Each copy is controlled by its own flag. Laboratory name, ambient pressure and ambient
        /// temperature are copied in every case. Any exception is caught and ignored, so dest can
        /// be left with only part of the fields.
        /// </summary>
        public static void CopyPassportTo(Chromatogram.Model.Chromatogram sample, Chromatogram.Model.Chromatogram dest, ProcessBySampleParams e)
        {
            try
            {
                if (e.CopyPurpose)
                {
                    dest.Purpose = sample.Purpose;
                }

                // Dilution and volume are copied together and apart from the rest of the passport,
                // so a caller can set CopyVolumeWithDilution without setting CopyPassport.
                if (e.CopyVolumeWithDilution)
                {
                    dest.Sample.Dilution = sample.Sample.Dilution;
                    dest.Sample.Volume = sample.Sample.Volume;
                }
                
                if (e.CopyPassport)
                {
                    if (AllowCopyUser)
                    {
                        dest.User = sample.User;
                    }
                    dest.Sample.Name = sample.Sample.Name;
                    dest.Comment = sample.Comment;
                    dest.Name = sample.Name;

                    dest.Sample.SamplingDate = sample.Sample.SamplingDate;
                    dest.Sample.SamplingPlace = sample.Sample.SamplingPlace;
                    dest.UserInfo.Column = sample.UserInfo.Column;
                    dest.UserInfo.Barcode = sample.UserInfo.Barcode;
                    dest.UserInfo.ProtocolNumber = sample.UserInfo.ProtocolNumber;
                }
                // Runs whatever the flags are, as long as nothing before it threw.
                dest.UserInfo.LaboratoryName = sample.UserInfo.LaboratoryName;
                dest.UserInfo.ManualAmbientPressure = sample.UserInfo.ManualAmbientPressure;
                dest.UserInfo.ManualAmbientTemperature = sample.UserInfo.ManualAmbientTemperature;
                // When this is off, no extras are added or replaced at all, special fields
                // included.
                if (e.CopyUserFields)
                {
                    var extras = sample.Extras.Where(a => Core.IsUserField(a, false) || Core.IsSpecialField(a)).ToList();
                    if (e.UseClone)
                    {
                        extras = extras.DeepClone();
                    }
                    foreach (Extra extra in extras)
                    {
                        Extra subStance = dest.Extras.FirstOrDefault(a => a.Key == extra.Key);
                        if (subStance != null)
                        {
                            // Special fields always overwrite an existing key. User fields
                            // overwrite only when CopyUserFieldsValues is set.
                            if (Core.IsSpecialField(extra) || e.CopyUserFieldsValues)
                            {

                                dest.Extras.Remove(subStance);
                                dest.Extras.Add(extra);
                            }
                        }
                        else
                        {
                            // A new user-field key is added with its value reset by Default unless
                            // values are being copied. Special fields keep their value.
                            if (!e.CopyUserFieldsValues && !Core.IsSpecialField(extra))
                            {
                                extra.Default();
                            }
                            dest.Extras.Add(extra);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }


}
