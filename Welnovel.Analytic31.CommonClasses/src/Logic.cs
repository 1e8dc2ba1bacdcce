/*
 * Copies processing results, settings and passport data from a sample chromatogram package into a
 * destination package, driven by a ProcessBySampleParams flag set. CreateDefault derives the flags
 * from a TypeCombine and passes them through CheckFixProperties. The package overload of
 * ProcessBySample copies the cache, may add a deep clone for graduation accumulation and may drop
 * links. It then hands off to the chromatogram overload, which copies peaks, markers, process
 * settings and passport fields in that order. Two static settings are shared by every caller: the
 * AllowCopyUser flag, read by CopyPassportTo, and a report-template delegate that CreatePluginData
 * applies. Cancellation is polled between stages, so a cancelled run leaves the destination partly
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    public static class Logic
    {
        /// <summary>
        /// Every flag depends only on typeCombine except CopyComponents and UseClone, which are
        /// always true. For Passport every flag comes out true. For Standart only CopyComponents,
        /// GraduationAccumulation, CopyOnlyConcentration and UseClone are true, so a standard
        /// merges concentrations into existing peaks without touching processes, cache or links.
        /// </summary>
        public static ProcessBySampleParams CreateDefault(TypeCombine typeCombine)
        {
            var par = new ProcessBySampleParams
                          {
                              CopyUserFields = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Passport, 
                              CopyUserFieldsValues = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Passport,
                              CopyPassport = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Passport,
                              CopyVolumeWithDilution = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Passport,
                              CopyComponents = true, 
                              CopyPurpose = typeCombine == TypeCombine.Planner || typeCombine == TypeCombine.Prev || typeCombine == TypeCombine.Passport, 
                              GraduationAccumulation = typeCombine == TypeCombine.Prev || typeCombine == TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              CopyProcess = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              CopyCache = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              CopyOnlyConcentration = typeCombine == TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              ZeroConcentration = typeCombine == TypeCombine.ProcessBySample || typeCombine == TypeCombine.Passport || typeCombine == TypeCombine.Planner, 
                              StoreUserCorrectedPeakMark = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              SaveStandartConcentration = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              ClearChannelSamples = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              SaveLink = typeCombine != TypeCombine.Standart || typeCombine == TypeCombine.Passport, 
                              UseClone = true, 
                          };
            // IsStandart and IsPlanner are not set in the initializer above; they come only from
            // CheckFixProperties, which ProcessBySample relies on when deciding what to skip.
            return CheckFixProperties(par, typeCombine);
        }

        /// <summary>
        /// Both flags are overwritten on each call, so the same instance can be re-stamped for
        /// another TypeCombine; the instance passed in is returned, not a copy.
        /// </summary>
        public static ProcessBySampleParams CheckFixProperties(ProcessBySampleParams par, TypeCombine typeCombine)
        {
            par.IsStandart = typeCombine == TypeCombine.Standart;
            par.IsPlanner = typeCombine == TypeCombine.Planner;
            return par;
        }

        /// <summary>
        /// Static, so one value is shared by every caller; it starts as true and is consulted only
        /// by CopyPassportTo when CopyPassport is set.
        /// </summary>
        private static bool _allowCopyUser = true;
        /// <summary>
        /// <para> Разрешение копирования пользователя. </para>
        /// <para>Свойство</para>
        /// </summary>
        public static bool AllowCopyUser
        {
            get { return _allowCopyUser; }
        }
        /// <summary>
        /// <para> Установить признак, разрешающий копирование пользователя. </para>
        /// <para>Функция</para>
        /// </summary>
        /// <param name="value"> Признак, разрешающий копирование пользователя. </param>
        public static void SetAllowCopyUser(bool value)
        {
            _allowCopyUser = value;
        }

        /// <summary>
        /// Clears the link of every chromatogram in the package cache; used when SaveLink is false.
        /// </summary>
        public static void ForgetLink(ChromatogramPackage package)
        {
            foreach (var chrom in package.Chromatograms)
            {
                chrom.ForgetLink();
            }
        }

        public static bool RestoreLink(ChromatogramPackage package)
        {
            bool result = false;
            foreach (var chrom in package.Chromatograms)
            {
                // The non-short-circuit |= makes RestoreLink run on every chromatogram and yields
                // true if any of them returned true; an empty package gives false.
                result |= chrom.RestoreLink();
            }
            return result;
        }

        public static void ProcessBySample(ChromatogramPackage sample, ChromatogramPackage dest, ProcessBySampleParams e, Func<bool> cancel = null)
        {
            var sampleChrom = sample.Chromatogram;
            var destChrom = dest.Chromatogram;
            // A missing cancel callback becomes one that never cancels, so the checks below need
            // no null tests.
            if(cancel == null)
            {
                cancel = () => false;
            }
            // Копирование Кэширования
            if (e.CopyCache)
            {
                // The destination cache is replaced by a new collection filled with the sample's
                // cached chromatograms.
                dest.Chromatograms = new Chromatograms();
                foreach (var chrom in sample.Chromatograms)
                {
                    dest.Chromatograms.Add(chrom);
                }
                // Entries sharing the destination's main chromatogram id are then removed, so the
                // main chromatogram does not also sit in its own cache.
                dest.RemoveFromCacheMainChrom();
            }

            if (cancel())
            {
                return;
            }

            // Only analysis samples are accumulated, and a deep clone is added so later changes to
            // the sample do not reach the destination collection.
            if (e.GraduationAccumulation && sampleChrom.Purpose == ChromatogramPurpose.Analysis)
            {
                var chrom = Serializer.DeepClone(sampleChrom);
                if(e.ClearChannelSamples)
                {
                    chrom.CleanChannels();
                }
                dest.AddToCollection(chrom, true);
            }
            if (cancel())
            {
                return;
            }
            // Runs after the cache copy so that links taken over from the sample are cleared too.
            if (!e.SaveLink)
            {
                ForgetLink(dest);
            }
            if (cancel())
            {
                return;
            }
            // The chromatogram-level copy runs last, using the same flags and cancel callback.
            ProcessBySample(sampleChrom, destChrom, e, cancel);
        }

        public static void ProcessBySample(Chromatogram sample, Chromatogram dest, ProcessBySampleParams e,
            Func<bool> cancel = null)
        {
            if (cancel == null)
            {
                cancel = () => false;
            }
            // Copied unconditionally, before the first cancellation check.
            dest.MSDIdentificationCount = sample.MSDIdentificationCount;

            // Decides how concentrations are zeroed below: if false, every peak of each fully
            // copied channel is zeroed; if true, zeroing waits until all channels are copied so
            // standard peaks keep their values.
            bool isStandartCalibration = e.SaveStandartConcentration &&
                                         (sample.ProcessCalibration.Type == CalibrationType.ExternalStandard
                                          || sample.ProcessCalibration.Type == CalibrationType.InternalStandard);
            // Копирование информации о Компонентах
            if (e.CopyComponents || e.CopyProcess)
            {
                // Only integrable channels take part on either side; other destination channels
                // are left alone.
                var integrableChannels =
                    sample.Channels.Where(a => a.IsIntegrable).ToList();
                // With UseClone the peaks and markers handed to the destination are clones, so
                // later edits on either side stay separate.
                if (e.UseClone)
                {
                    integrableChannels = Serializer.DeepClone(integrableChannels);
                }

                var islandChannels =
                    dest.Channels.Where(a => a.IsIntegrable).ToList();
                // MSD and PDA sample channels are collected here as candidates to append when the
                // destination has no channel of that name.
                var missingChannels = new List<Channel>();
                foreach (var channel in integrableChannels)
                {
                    if(cancel())
                    {
                        return;
                    }
                    if (e.CopyComponents && !e.IsStandart)
                    {
                        if (channel.IsMsdChannel() || channel.IsPDAChannel())
                        {
                            missingChannels.Add(channel);
                        }
                    }
                    // Channels are matched by name, and the break at the end means only the first
                    // destination channel with that name is updated.
                    foreach (var islandChannel in islandChannels)
                    {
                        if (islandChannel.Name != channel.Name)
                        {
                            continue;
                        }
                        if(e.CopyComponents)
                        {
                            var peaks = channel.Peaks.Where(a => a.IsPermanent);
                            // Concentration-only mode: each permanent sample peak updates Value
                            // and Delta of every destination peak with the same name, leaving
                            // their other data untouched.
                            if (e.CopyOnlyConcentration)
                            {
                                foreach (var samplePeak in peaks)
                                {
                                    bool copied = false;
                                    foreach (var destPeak in islandChannel.Peaks.Where(a => a.Name == samplePeak.Name))
                                    {
                                        copied = true;
                                        destPeak.Concentration.Value = samplePeak.Concentration.Value;
                                        destPeak.Concentration.Delta = samplePeak.Concentration.Delta;
                                    }
                                    // An unmatched peak is added without its Points; with UseClone
                                    // the cleared peak is a clone, otherwise it is the sample's
                                    // own peak.
                                    if (!copied)
                                    {
                                        //пик отсутствует в канале получателя
                                        samplePeak.Points = null;
                                        islandChannel.Peaks.Add(samplePeak);
                                    }
                                }
                            }
                            else
                            {
                                // A matched MSD or PDA channel has just been fully copied, so it
                                // is dropped from the append list.
                                if(missingChannels.Contains(channel))
                                {
                                    missingChannels.Remove(channel);
                                }
                                // The old destination peaks are kept only when the user edited
                                // peak points and the flag asks to keep them; otherwise an empty
                                // collection makes CleanPeaks drop all Points.
                                var storedPeaks = e.StoreUserCorrectedPeakMark && islandChannel.IsPeakPointsEdited
                                    ? islandChannel.Peaks
                                    : new Peaks();
                                // The destination takes the sample's peak collection and
                                // CleanPeaks then filters it in place.
                                islandChannel.Peaks = channel.Peaks;
                                CleanPeaks(islandChannel.Peaks, storedPeaks, e);
                                // If no peak kept its Points, including when the list is empty,
                                // the edited mark is reset.
                                if (islandChannel.Peaks.All(a => a.Points == null))
                                {
                                    islandChannel.IsPeakPointsEdited = false;
                                }
                                if (e.ZeroConcentration && !isStandartCalibration)
                                {
                                    // An empty keep-list means every peak of this channel gets a
                                    // zero concentration.
                                    ZeroConcentration(islandChannel.Peaks, new Peak[0]);
                                }
                            }
                        }
                        if (e.CopyProcess)
                        {
                            // Markers are assigned per matched channel, whether or not components
                            // are copied.
                            islandChannel.Markers = channel.Markers;
                        }
                        break;
                    }
                }
                if (cancel())
                {
                    return;
                }
                // Example: destination peaks A and B with Standard "S" and a peak named S give the
                // standard names {S}; S keeps its concentration while A and B are zeroed.
                // islandChannels was captured before the loop, so it sees the peak collections
                // assigned above.
                if (e.ZeroConcentration && isStandartCalibration)
                {
                    //взять все пики в каналах
                    var allPeaks = islandChannels.SelectMany(a => a.Peaks).ToArray();
                    //взять все стандарты
                    var standartListNames = allPeaks.Where(a => !string.IsNullOrEmpty(a.Standard)).Select(a => a.Standard).Distinct().ToArray();
                    //взять пики-стандарты, их концентрации сохраняются
                    var standartListPeaks = allPeaks.Where(a => standartListNames.Contains(a.Name)).ToArray();
                    ZeroConcentration(allPeaks, standartListPeaks);
                }
                if (e.CopyComponents && !e.IsStandart)
                {
                    // Set whenever components are copied for a non-standard run, even if no
                    // channel ends up appended.
                    dest.SetIsNeedMsdClear(true);
                    foreach (var appendChannel in missingChannels)
                    {
                        // Clipboard channels and channels whose name already exists in the
                        // destination, integrable or not, are never appended.
                        if (appendChannel.GetIsClipboard())
                        {
                            continue;
                        }
                        if (dest.Channels.Any(a => a.Name == appendChannel.Name))
                        {
                            continue;
                        }
                        // Добавление нового канала
                        appendChannel.IsPeakPointsEdited = false;
                        // A new channel enters without its raw samples or edit mark; CleanPeaks
                        // with an empty store removes temporary peaks and the Points of permanent
                        // ones.
                        appendChannel.Samples.Data = null;
                        CleanPeaks(appendChannel.Peaks, new Peaks(), e);
                        dest.Channels.Add(appendChannel);
                    }
                }
            }

            if (cancel())
            {
                return;
            }
            // Копирование правил обработки
            if (e.CopyProcess)
            {
                // Replaces the destination's processes and process settings with the sample's.
                CopyProcessInfo(sample, dest);
            }
            if (cancel())
            {
                return;
            }
            // Passport, graduation and parent data are skipped for standards.
            if (!e.IsStandart)
            {
                CopyPassportTo(sample, dest, e);
                dest.GraduationLevelSize = sample.GraduationLevelSize;
                if (e.IsPlanner)
                {
                    // For the planner an existing Parent on the sample is carried over; only when
                    // it is empty does the sample's provider string become the parent.
                    dest.Parent = Utils.UnPrefix(String.IsNullOrEmpty(sample.Parent) ? sample.GetProviderString() : sample.Parent);
                }
                else
                {
                    // Outside the planner the graduation level restarts at 0 and the parent always
                    // points at the sample itself.
                    dest.GraduationLevelNumber =  0;
                    dest.Parent = Utils.UnPrefix(sample.GetProviderString());
                }
                // Копирование информации о списке наименований критериев градуировки
                dest.GraduationNames = sample.GraduationNames;
            }
        }

        /// <summary>
        /// Permanent peaks take Points from the stored peak of the same name, or lose them;
        /// temporary peaks are removed after the loop, not while it enumerates. Example: peaks {X
        /// permanent, T temporary}, stored {X, Y} gives X with the stored X points and a new
        /// nameless peak carrying only Y's points.
        /// </summary>
        private static void CleanPeaks(Peaks peaks, Peaks storedPeaks, ProcessBySampleParams e)
        {
            var rem = new List<Peak>();
            foreach (var peak in peaks)
            {
                if (peak.IsPermanent)
                {
                    if (e.StoreUserCorrectedPeakMark)
                    {
                        var storedPeak = storedPeaks.FirstOrDefault(a => a.Name == peak.Name);
                        if (storedPeak == null)
                        {
                            peak.Points = null;
                        }
                        else
                        {
                            peak.Points = storedPeak.Points;
                            // Each stored peak is used at most once, so a second peak with the
                            // same name gets null; this empties the caller's collection, which can
                            // be the destination's old peak list.
                            storedPeaks.Remove(storedPeak);
                        }
                    }
                    else
                    {
                        peak.Points = null;
                    }
                }
                else
                {
                    rem.Add(peak);
                }
            }
            foreach (var peak in rem)
            {
                peaks.Remove(peak);
            }
            if (e.StoreUserCorrectedPeakMark)
            {
                // Stored peaks left without a permanent peak of the same name are added back as
                // new peaks that carry only the Points.
                foreach (var peak in storedPeaks)
                {
                    peaks.Add(new Peak {Points = peak.Points});
                }
            }
        }


        /// <summary>
        /// <para> Копирование информации о методике обработки. </para>
        /// <para>Функция</para>
        /// </summary>
        /// <param name="sourceChrom"> Хроматограмма источника данных. </param>
        /// <param name="destChrom"> Хроматограмма получателя данных. </param>
        public static void CopyProcessInfo(Chromatogram sourceChrom, Chromatogram destChrom)
        {
            // The destination list is emptied and refilled from the source, then
            // EnsureDefaultProcess runs on the finished list.
            destChrom.Processes.Clear();
            foreach (var process in sourceChrom.Processes)
            {
                destChrom.Processes.Add(process);
            }
            ProcessesUtils.EnsureDefaultProcess(destChrom.Processes);
            destChrom.ProcessCalibration = sourceChrom.ProcessCalibration;
            destChrom.ProcessIdentification = sourceChrom.ProcessIdentification;
            destChrom.ProcessIntegration = sourceChrom.ProcessIntegration;
            destChrom.ProcessQuantitation = sourceChrom.ProcessQuantitation;
            // The MSD channel builder stream is handed across along with the process settings.
            destChrom.SetMSDChannelBuilderStream(sourceChrom.GetMSDChannelBuilderStream());
        }

        /// <summary>
        /// <para> Копирование паспортной части данных. </para>
        /// <para>Функция</para>
        /// </summary>
        /// <param name="sample"> Хроматограмма источник данных. </param>
        /// <param name="dest"> Хроматограмма получатель данных. </param>
        /// <param name="e"></param>
        public static void CopyPassportTo(Chromatogram sample, Chromatogram dest, ProcessBySampleParams e)
        {
            // Any exception ends the copy silently, and fields already assigned stay on the
            // destination.
            try
            {
                if (e.CopyPurpose)
                {
                    dest.Purpose = sample.Purpose;
                }
                if (e.CopyVolumeWithDilution)
                {
                    dest.Sample.Dilution = sample.Sample.Dilution;
                    dest.Sample.Volume = sample.Sample.Volume;
                }
                if (e.CopyPassport)
                {
                    // Even with CopyPassport the user is copied only while the static
                    // AllowCopyUser flag is true.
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
                // Laboratory name and manual ambient pressure and temperature are copied even when
                // CopyPassport is false.
                dest.UserInfo.LaboratoryName = sample.UserInfo.LaboratoryName;
                dest.UserInfo.ManualAmbientPressure = sample.UserInfo.ManualAmbientPressure;
                dest.UserInfo.ManualAmbientTemperature = sample.UserInfo.ManualAmbientTemperature;
                if (e.CopyUserFields)
                {
                    // Only user fields and special fields are copied; other extras stay as they
                    // are on the destination.
                    var extras = sample.Extras.Where(a => a.IsUserField(false) || a.IsSpecialField()).ToList();
                    if (e.UseClone)
                    {
                        extras = Serializer.DeepClone(extras);
                    }
                    foreach (var extra in extras)
                    {
                        // Extras match by Key. An existing one is replaced only for special fields
                        // or when values are copied; otherwise the destination keeps its own
                        // value.
                        var oldExtra = dest.Extras.FirstOrDefault(a => a.Key == extra.Key);
                        if (oldExtra != null)
                        {
                            if (extra.IsSpecialField() || e.CopyUserFieldsValues)
                            {
                                dest.Extras.Remove(oldExtra);
                                dest.Extras.Add(extra);
                            }
                        }
                        else
                        {
                            if (!e.CopyUserFieldsValues && !extra.IsSpecialField())
                            {
                                // A new user field without copied values enters with its default
                                // value, so the field exists but the sample's value does not leak.
                                extra.Default();
                            }
                            dest.Extras.Add(extra);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// <para> Удаление основной хроматограммы из кэша пакета.</para>
        /// </summary>
        /// <param name="package"> Пакет, из кэша которого удаляется основная хроматограмма. </param>
        public static void RemoveFromCacheMainChrom(this ChromatogramPackage package)
        {
            try
            {
                // A null package is ignored, and any exception thrown by the removal is swallowed.
                if (package == null)
                {
                    return;
                }
                // ToList takes a snapshot so removing entries does not disturb the enumeration,
                // and every cached entry with the main chromatogram's id is removed.
                foreach (var chrom in package.Chromatograms.Where(a => a.GetId() == package.Chromatogram.GetId()).ToList())
                {
                    package.Chromatograms.Remove(chrom);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Only Concentration.Value is set to 0; Delta is left as is. Peaks in saveList, found with
        /// Contains, keep their value.
        /// </summary>
        private static void ZeroConcentration(IEnumerable<Peak> peaks, IList<Peak> saveList)
        {
            foreach (var destPeak in peaks)
            {
                if (!saveList.Contains(destPeak))
                {
                    destPeak.Concentration.Value = 0;
                }
            }
        }

        /// <summary>
        /// A fresh PluginData goes through the report-template delegate if one is set; otherwise
        /// the same instance comes back unchanged.
        /// </summary>
        public static PluginData CreatePluginData()
        {
            return SetupPluginData(new PluginData());
        }

        private static Func<PluginData, PluginData> _setupReportsTemplateDelegate;

        public static Func<PluginData, PluginData> SetupReportsTemplateDelegate
        {
            get { return _setupReportsTemplateDelegate; }
            set
            {
                // Once the property holds a delegate, any further assignment throws
                // Analytic31Exception.
                if (_setupReportsTemplateDelegate != null)
                {
                    throw new Analytic31Exception("SetupReportsTemplateDelegate");
                }
                _setupReportsTemplateDelegate = value;
            }
        }

        public static PluginData SetupReportTemplates(PluginData pluginData)
        {
            // The delegate is read once into a local, so the null test and the call use the same
            // value.
            var func = SetupReportsTemplateDelegate;
            if (func != null)
            {
                return func(pluginData);
            }
            return pluginData;
        }

        /// <summary>
        /// Поле паспорта проекта по полю процесса (запросы процессов AddUserField, AddData, AddExtra к программе)
        /// </summary>
        public static object AddUserField(this PassportFields fields, Extra extra)
        {
            // Without an extra the answer is null, else true.
            if (extra == null)
                return null;

            // The passport field is found by Path equal to the extra's Key; if none exists, a new
            // one is created with that path.
            var field = fields.Fields.FirstOrDefault(a => a.Path == extra.Key);
            
            if (field == null)
            {
                field = fields.CreateNew();
                field.Path = extra.Key;
            }

            // Name and OriginalName both take the extra's name, so any earlier renaming is lost.
            field.Name = field.OriginalName = extra.Name;

            var valueObject = extra.Value;

            // Enum is tested first, then int, double and DateTime; any other value, null included,
            // makes the field a String.
            if (valueObject is Enum)
            {
                field.SetValueType(PassportValueType.Enum);
            }
            else if (valueObject is int)
            {
                field.SetValueType(PassportValueType.Int);
            }
            else if (valueObject is double)
            {
                field.SetValueType(PassportValueType.Double);
            }
            else if (valueObject is DateTime)
            {
                field.SetValueType(PassportValueType.DateTime);
            }
            else
            {
                field.SetValueType(PassportValueType.String);
            }

            // For String fields DefaultValue is the value cast as string, so a non-string value
            // such as a bool becomes null; for the other types the value itself is stored.
            field.DefaultValue = field.ValueType == PassportValueType.String ? valueObject as string : valueObject;

            return true;
        }

        public static PluginData SetupPluginData(this PluginData pluginData)
        {
            return SetupReportTemplates(pluginData);
        }

        private static object GetItems(string value)
        {
            // Each line of value becomes one g<string>, produced lazily; a value without '\n'
            // yields a single item.
            return value.Split(new[] {'\n'}).Select(a => new g<string>(a));
        }
    }
}
