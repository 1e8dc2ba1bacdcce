/*
 * Connects mass-spectrometer scan data to chromatogram channels and to peak analysis. Channel
 * rules are read from a stream stored with the chromatogram, and every scan is pushed through an
 * MSDChannelBuilder. The built channels are then merged into the chromatogram by their generated
 * names. A second path sums scan intensities into per-mass or per-range ionograms and detects
 * their peaks in parallel. It then groups co-eluting peaks of one scan type into triangles,
 * tallest first. Each triangle gets a spectrum from one scan, from time windows averaged over
 * scans, or with averaged side windows subtracted. Progress callbacks are throttled by the shared
 * TimeProgress interval.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Properties;
using Welnovel.Chromatogram.Recognition.Process;
using Channel = Welnovel.Chromatogram.Model.Channel;
using Peak = Welnovel.Chromatogram.Model.Peak;
using Samples = Welnovel.Chromatogram.Model.Samples;
using Triangle = Welnovel.A4MSD.SearchResult.Common.Triangle;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.MSD
{
    public static class MsdWork
    {
        #region private const

        /// <summary>
        /// Characters allowed in the id part of a generated channel name. IsNewName accepts a name
        /// only if every character between the first '-' and the following " :" is in this set.
        /// </summary>
        private const string avalibleSymbols = "1234567890";
        /// <summary>
        /// Infinity sign that GetNewNameFromInfinityName replaces in a channel name.
        /// </summary>
        private const string Infinity = "∞";
        /// <summary>
        /// Suffix that marks a name as an infinity tick name. The match is on the end of the string
        /// only, so "A: ∞ B" does not qualify.
        /// </summary>
        private const string InfinityNameEnds = ": ∞";

        /// <summary>
        /// Пороговое значение дивергенции. Если у канала больше, то считается, что канал расходится с остальными при переходе
        /// к временному пространству и требуется ублюдочная интерполяция
        /// </summary>
        public const double CriticalDivergence = 0.08333333333333333;

        #endregion private const

        #region работа с правилами выделения

        /// <summary>
        /// Tries the current rule format first. If that loader throws MSDMarkException or
        /// InvalidDataException, the same stream is rewound and given to the old-format loader. A
        /// null from the old loader, a failure of either fallback, or any other exception all end
        /// in RuleDefsUtils.Default(data), so loader errors never reach the caller.
        /// </summary>
        public static RulesDefinition GetRulesDefinition(this Chromatogram.Model.Chromatogram chromatogram, IMSData data)
        {
            A4MSDSettings settings = null;
            DeviceMethod deviceMethod = null;
            // Without MS data, settings and deviceMethod stay null and are passed as null to the
            // old-format loader.
            if (data != null)
            {
                settings = data.Settings;
                deviceMethod = data.DeviceMethod;
            }
            // The stream is fetched outside the try, so an exception from
            // GetMSDChannelBuilderStream itself is not caught here.
            var s = chromatogram.GetMSDChannelBuilderStream();
            try
            {
                // загрузка нового формата
                return RulesUtils.LoadFromStream(s);
            }
            catch (MSDMarkException)
            {
                try
                {
                    // загрузка старого формата
                    s.Position = 0;
                    return RulesUtilsOld.LoadFromStream(s, settings, deviceMethod, 0) ?? RuleDefsUtils.Default(data);
                }
                catch (Exception)
                {
                }
            }
            catch (InvalidDataException)
            {
                try
                {
                    // загрузка старого формата
                    s.Position = 0;
                    return RulesUtilsOld.LoadFromStream(s, settings, deviceMethod, 0) ?? RuleDefsUtils.Default(data);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            // Reached when an old-format retry threw, or when the first load failed with an
            // exception type that gets no retry.
            return RuleDefsUtils.Default(data);
        }

        /// <summary>
        /// Builds a channel builder that is initialised but has no data yet; callers feed scans to
        /// Process and then call MergeChannels. msdData.Settings is read directly, so msdData must
        /// be non-null here, even though GetRulesDefinition itself accepts null.
        /// </summary>
        public static MSDChannelBuilder CreateChannelBuilder(this Chromatogram.Model.Chromatogram chromatogram, IMSData msdData)
        {
            var builder = new MSDChannelBuilder();
            builder.Init(chromatogram.GetRulesDefinition(msdData), msdData.Settings);
            return builder;
        }

        /// <summary>
        /// Проверяет хроматограммы на равенства потока ChannelBuilder правил.
        /// При реализации повторяет GetMSDChannelBuilderStream, поэтому нет вызова данного отедльного метода.
        /// </summary>
        /// <param name="chromatogram1">хроматограмма 1</param>
        /// <param name="chromatogram2">хроматогараммс 2</param>
        /// <returns>если поток равен true, иначе false</returns>
        public static Boolean IsSameChannelBuilderStream(Chromatogram.Model.Chromatogram chromatogram1, Chromatogram.Model.Chromatogram chromatogram2)
        {
            // A null on either side gives false, including when both are null.
            if (chromatogram1 == null || chromatogram2 == null)
            {
                return false;
            }
            // The same instance is equal to itself without reading either stream.
            if (chromatogram1 == chromatogram2)
            {
                return true;
            }
            var stream1 = chromatogram1.GetMSDChannelBuilderStream();
            var stream2 = chromatogram2.GetMSDChannelBuilderStream();

            // Streams of different length cannot match, so no bytes are read in that case.
            if (stream1.Length != stream2.Length)
            {
                return false;
            }
            // Compares byte by byte from the current positions of both streams, advancing them in
            // lockstep. The first differing byte returns false, and both streams are left where
            // the reading stopped.
            while (stream1.Position < stream1.Length)
            {
                if (stream1.ReadByte() != stream2.ReadByte())
                {
                    return false;
                }
            }
            return true;
        }

        #endregion работа с правилами выделения

        /// <summary>
        /// Runs every scan through a new builder and merges the result into the chromatogram. It
        /// returns without changes when the package has no chromatogram or there is no MS data.
        /// </summary>
        public static void BuildMSDChannels(ChromatogramPackage chromatogramPackage, IMSData msdData, Func<Boolean> cancel = null)
        {
            if (chromatogramPackage.Chromatogram == null || msdData == null)
            {
                return;
            }
            var chromatogram = chromatogramPackage.Chromatogram;

            var builder = CreateChannelBuilder(chromatogram, msdData);
            try
            {
                // With a cancel callback, cancellation is polled only on every twentieth scan to
                // keep the per-scan cost low.
                if (cancel != null)
                {
                    int i = 0;
                    foreach (var scan in msdData.EnumerateAllScans())
                    {
                        // i++ % 20 tests the value before the increment. cancel() therefore runs
                        // before the 1st, 21st, 41st and later scans. A cancel returns before
                        // MergeChannels, so the chromatogram keeps its previous channels.
                        if (i++%20 == 0 && cancel())
                        {
                            return;
                        }
                        builder.Process(scan);
                    }
                }
                else
                {
                    foreach (var scan in msdData.EnumerateAllScans())
                    {
                        builder.Process(scan);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while processing scans is logged and not rethrown. Execution then
                // continues, and whatever channels the builder has so far are still merged.
                StaticLog.Log(e, false);
            }
            builder.MergeChannels(chromatogram);
        }

        public static String GetName(MSDChannel channel)
        {
            return GetName(channel.Id, channel.Name);
        }

        /// <summary>
        /// Produces "&lt;localized prefix&gt;-&lt;id&gt; : &lt;name&gt;". MergeChannels matches
        /// existing channels by exactly this string, and IsNewName recognises this shape.
        /// </summary>
        public static String GetName(int channelId, String name)
        {
            return String.Format("{0}-{1} : {2}", Resources.MsdWork_GetName_МСД, channelId, name);
        }

        [Localizable(false)]
        public static Boolean IsNewName(String name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            int startId = name.IndexOf("-", StringComparison.InvariantCultureIgnoreCase);
            if (startId < 0)
            {
                return false;
            }
            // The search for " :" starts at the dash, so only the first dash in the name and the
            // first " :" after it count.
            int endId = name.IndexOf(" :", startId, StringComparison.InvariantCultureIgnoreCase);
            if (endId < 0)
            {
                return false;
            }
            if (endId - startId < 1)
            {
                return false;
            }
            return name.Substring(startId + 1, endId - startId - 1).All(symb => avalibleSymbols.Contains(symb));
        }

        [Localizable(false)]
        public static Boolean IsInfinityTickName(String name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            return name.EndsWith(InfinityNameEnds);
        }

        /// <summary>
        /// string.Replace substitutes every ∞ in the name, not only the one in the suffix.
        /// </summary>
        public static String GetNewNameFromInfinityName(String infinityName, String newEnds)
        {
            return infinityName.Replace(Infinity, newEnds);
        }

        /// <summary>
        /// Заполняет или перезаполняет проинициализированный ранее билдер после сборки канаалов значениями
        /// </summary>
        /// <param name="builder">Проинициализированный ранее билдер</param>
        /// <param name="chromatogram">хроматограмма их риборов</param>
        public static void MergeChannels(this MSDChannelBuilder builder, Chromatogram.Model.Chromatogram chromatogram)
        {
            if (builder == null || chromatogram == null)
            {
                return;
            }

            Channels allChannels = chromatogram.Channels;
            lock (allChannels)
            {
                allChannels.SyncChange = true;
                // Snapshot of the current MSD channels. Every matched entry is removed from it, so
                // what is left at the end are the channels the builder did not produce this time.
                List<Channel> msdChannels = allChannels.Where(a => a.IsMsdChannel()).ToList();
                List<Channel> newChannels = new List<Channel>(10);
                foreach (MSDChannel msdChannel in builder.GetChannels(true))
                {
                    string builderName = MsdWork.GetName(msdChannel);
                    // Only the first channel with a given name is matched. A second channel with
                    // the same name stays in the leftover list.
                    var channel = msdChannels.FirstOrDefault(a => a.Name == builderName);
                    var isNew = false;
                    if (channel == null)
                    {
                        channel = new Channel { Name = builderName };
                        newChannels.Add(channel);
                        isNew = true;
                    }
                    else
                    {
                        // Removing the matched channel keeps it out of the deletion pass and stops
                        // a later builder channel from matching it again.
                        msdChannels.Remove(channel);
                    }
                    // isNew decides whether the component peak replaces the channel's peaks, so
                    // peaks on existing channels survive a rebuild.
                    CopyChannelData(msdChannel, channel, isNew);
                }
                foreach (var removeChannel in msdChannels)
                {
                    // A channel with no peaks at all also passes All and is removed. A channel
                    // with any named peak is kept even though the builder no longer produces it.
                    if (removeChannel.Peaks.All(a => String.IsNullOrEmpty(a.Name)))
                    {
                        allChannels.Remove(removeChannel);
                    }
                }
                // New channels are added after the removals, in builder order.
                foreach (var addChannel in newChannels)
                {
                    allChannels.Add(addChannel);
                }
                allChannels.SyncChange = false;
            }
        }

        /// <summary>
        /// Преобразует MSD канал в хроматографический
        /// </summary>
        /// <param name="msdChannel">MSD канал</param>
        /// <returns>Хроматографический канал</returns>
        public static Channel ToChannel(MSDChannel msdChannel)
        {
            // Builds a standalone channel with the generated name. addPeak is true, so the
            // component peak, if any, becomes its only peak.
            var retVal = new Channel {Name = GetName(msdChannel), };
            CopyChannelData(msdChannel, retVal, true);
            return retVal;
        }

        /// <summary>
        /// Overwrites the target's samples, timing and flags from the MSD channel. Rule type China
        /// turns on custom peak finding. A floating frequency means the samples carry explicit X
        /// positions, and such a channel is marked not integrable.
        /// </summary>
        public static void CopyChannelData(MSDChannel msdChannel, Channel channel, Boolean addPeak)
        {
            channel.IsPermanent = false;
            channel.IsCustomPeakFind = msdChannel.RuleType == RuleTypes.China;
            channel.Samples.StartTime = msdChannel.StartTime;
            // The Y data is assigned as the same reference held by msdChannel.
            channel.Samples.Data = msdChannel.Y;
            channel.DetectorType = "MSD";
            channel.Samples.Frequency = msdChannel.Freq;

            if (msdChannel.IsFreqFloat)
            {
                channel.Samples.DataX = msdChannel.X;
                channel.IsIntegrable = false;
            }
            else
            {
                channel.IsIntegrable = true;
            }
            // ToList gives the channel its own list of scan ids.
            channel.Samples.MSDScanIDs = msdChannel.ScanIds.ToList();
            var component = msdChannel.Component;
            // When addPeak is set and a component exists, all existing peaks are replaced by the
            // single peak built from the component. Without a component, the existing peaks stay
            // untouched.
            if (addPeak && component != null)
            {
                channel.Peaks.SyncChange = true;
                channel.Peaks.Clear();
                channel.Peaks.Add(ToPeak(component));
                channel.Peaks.SyncChange = false;
            }
        }

        /// <summary>
        /// Converts a component into a peak at its retention time. The time window is stored as a
        /// percentage of that time: RetentionTime 10 and WindowWidth 0.5 give Percent = 100*0.5/10
        /// = 5. A zero retention time makes the percentage a non-finite double.
        /// </summary>
        private static Peak ToPeak(ChinaComponent component)
        {
            var retVal = new Peak
                {
                    Name = component.Name,
                    Retention =
                        {
                            Time =
                                {
                                    Value = component.RetentionTime,
                                    Percent = 100*component.WindowWidth/component.RetentionTime,
                                }
                        }
                };
            // The main mass comes first and is followed by the support masses. Tag also holds the
            // main mass on its own.
            var masses = new List<Double>(5) { component.Mass };
            masses.AddRange(component.SupportMass);
            retVal.SetMasses(masses.ToArray());
            retVal.Tag = component.Mass;
            return retVal;
        }

        public static bool IsNeedCorrectMsdChannelTime { get; set; }

        /// <summary>
        /// Default 5. The static field is shared by every caller in the process.
        /// </summary>
        private static double _correctionTime = 5;

        public static double CorrectionTime
        {
            get { return _correctionTime; }
            set { _correctionTime = value; }
        }

        #region Ionograms

        /// <summary>
        /// Minimum number of milliseconds between progress callbacks; it is compared with
        /// Stopwatch.ElapsedMilliseconds. A callback fires only when more than 300 ms have passed
        /// since the last one, so several can fire per second at most.
        /// </summary>
        private static long TimeProgress = 300;

        /// <summary>
        /// Строит ионограммы. Алгоритм основан на методе слепого тыка, поэтому работает долго
        /// </summary>
        /// <param name="msdData">MSD Данные</param>
        /// <param name="cancel">Отмена вычислений</param>
        /// <param name="settings">Настройка параметров анализа качества. Не нужна для правильной работы, 
        /// только показывает по каким фильтрам надо строить</param>
        public static List<IonoChannel> BuildIonograms(IMSData msdData,  Func<Boolean> cancel, QualityAnalyseSettings settings = null)
        {
            // Null settings, or settings with the mass filter off, give a null filter, so every
            // integer mass is traced.
            return BuildIonograms(msdData, cancel, GetMassFilter(settings));
        }

        [Localizable(false)]
        public static List<IonoChannel> BuildIonograms(IMSData msdData, Func<Boolean> cancel, IEnumerable<Filter> massFilter = null)
        {
            var retVal = new List<IonoChannel>();
            var useMassFilter = massFilter != null;

            var minMaxDictionary = new Dictionary<UInt32, IonoPoint[]>();
            foreach (var deviceScan in msdData.DeviceScans)
            {
                // The casts truncate, so MinMass 50.7 and MaxMass 52.2 give the point list 50, 51,
                // 52. This list sets the mass order that the per-scan cursor below relies on.
                var start = (Int32)deviceScan.MinMass;
                var end = (Int32)deviceScan.MaxMass;
                var ionoPointList = new List<IonoPoint>();
                for (int i = start; i <= end; i++)
                {
                    // A mass is kept only when at least one filter's IsFiltered returns true for
                    // it.
                    if (useMassFilter && !massFilter.Any(a => a.IsFiltered(i)))
                    {
                        continue;
                    }
                    ionoPointList.Add(new IonoPoint(i));
                }
                minMaxDictionary[MSDHelper.GetScanId(deviceScan)] = ionoPointList.ToArray();
            }

            // Заполнение хроматограмм
            foreach (var scan in msdData.EnumerateAllScans())
            {
                if (cancel())
                {
                    return new List<IonoChannel>();
                }

                var allX = scan.ArX;
                var allY = scan.ArY;
                var count = Math.Min(allX.Length, allY.Length);
                var scanId = MSDHelper.GetScanId(scan);

                IonoPoint[] ionoPoints;
                if (!minMaxDictionary.TryGetValue(scanId, out ionoPoints))
                {
                    return null;
                }
                // The cursor only moves forward, so a scan's X values must rise for the lookup to
                // work. A rounded mass that is missing from the point list leaves the cursor at
                // the end for the rest of that scan. On a match the cursor is not advanced, so
                // several X values that round to the same mass all add to one point.
                var startPosition = 0;
                for (int i = 0; i < count; i++)
                {
                    var x = allX[i];
                    // Rounds midpoints away from zero, so 50.5 counts toward mass 51 and 50.49
                    // toward mass 50.
                    var mass = (Int32)Math.Round(x, MidpointRounding.AwayFromZero);
                    if (useMassFilter && !massFilter.Any(a => a.IsFiltered(mass)))
                    {
                        continue;
                    }

                    IonoPoint ionoPoint = null;
                    for (; startPosition < ionoPoints.Length; startPosition++)
                    {
                        ionoPoint = ionoPoints[startPosition];
                        if (ionoPoint.Mass == mass)
                        {
                            break;
                        }
                        ionoPoint = null;
                    }

                    if (ionoPoint != null)
                    {
                        ionoPoint.Value += allY[i];
                    }
                }

                startPosition = 0;
                foreach (var ionoPoint in ionoPoints)
                {
                    // The id packs the scan type in the upper bits and the mass in the low 16.
                    // Scan id 3 with mass 100 gives 3*65536 + 100 = 196708. Sorting by id
                    // therefore groups channels by scan type and then by mass.
                    var id = (((Int64)scanId) << 16) | ionoPoint.Mass;
                    IonoChannel ionoChannel = null;
                    // The points come in rising mass order and retVal is kept sorted by id, so the
                    // search for the next point can resume where the previous one stopped.
                    for (; startPosition < retVal.Count; startPosition++)
                    {
                        ionoChannel = retVal[startPosition];
                        if (ionoChannel.Id == id)
                        {
                            break;
                        }
                        ionoChannel = null;
                    }

                    Channel channel;
                    if (ionoChannel == null)
                    {
                        ionoChannel = new IonoChannel { Id = id, Mass = ionoPoint.Mass, ScanId = scanId };
                        // StartTime is stored in minutes (BeginTime / 60). EndTime is kept in the
                        // scan's raw units, which is why the frequency formula multiplies
                        // StartTime back by 60.
                        channel = new Channel
                            {
                                Name = String.Format("{0} ({1})", ionoPoint.Mass, id),
                                Samples =
                                    {
                                        Data = new List<Double>(),
                                        StartTime = scan.BeginTime/60f,
                                    }
                            };
                        ionoChannel.Channel = channel;
                        // Sorted insertion: the new channel goes before the first one with a
                        // larger id, which keeps retVal ordered for the forward searches.
                        int insertPosition = 0;
                        foreach (IonoChannel ionoChannelInChannels in retVal)
                        {
                            if (ionoChannelInChannels.Id > id)
                            {
                                break;
                            }
                            insertPosition++;
                        }
                        retVal.Insert(insertPosition, ionoChannel);
                    }
                    else
                    {
                        channel = ionoChannel.Channel;
                    }
                    channel.Samples.Data.Add(ionoPoint.Value);
                    ionoChannel.EndTime = scan.BeginTime;
                    // The accumulator is reset so that the next scan of the same type starts
                    // summing from zero.
                    ionoPoint.Value = 0;
                }
            }
            // Подсчет частот
            foreach (var ionoChannel in retVal)
            {
                var samples = ionoChannel.Channel.Samples;
                // Samples per time unit between the first and last scan. For example, 11 samples
                // from 120 to 170 give 10/50 = 0.2. A channel with a single sample gives 0/0,
                // which is NaN.
                samples.Frequency = (samples.Data.Count - 1)/(ionoChannel.EndTime - samples.StartTime*60.0);
            }
            return retVal;
        }



        [Localizable(false)]
        public static List<RangeIonoChannel> BuildNoiseIonograms(IMSData msdData, MassRange[] ranges, Func<Boolean> cancel)
        {
            var retVal = new List<RangeIonoChannel>();

            var minMaxDictionary = new Dictionary<UInt32, RangeIonoPoint[]>();
            {
                var rangeId = 0;
                // The outer loop runs over ranges, so each scan type's array keeps range order. A
                // range is added to a scan type only when it intersects that type's
                // MinMass..MaxMass span.
                foreach (var range in ranges)
                {
                    foreach (var deviceScan in msdData.DeviceScans)
                    {
                        var ionoPointList = new List<RangeIonoPoint>();
                        RangeIonoPoint[] previousPoints;
                        if (minMaxDictionary.TryGetValue(MSDHelper.GetScanId(deviceScan), out previousPoints))
                        {
                            ionoPointList.AddRange(previousPoints);
                        }
                        if (RangeUtils.IsIntersect(range, deviceScan.MinMass, deviceScan.MaxMass))
                        {
                            ionoPointList.Add(new RangeIonoPoint(rangeId, range.Start, range.End));
                        }
                        minMaxDictionary[MSDHelper.GetScanId(deviceScan)] = ionoPointList.ToArray();
                    }
                    rangeId++;
                }
            }

            // Заполнение хроматограмм
            foreach (var scan in msdData.EnumerateAllScans())
            {
                if (cancel())
                {
                    return new List<RangeIonoChannel>();
                }

                var allX = scan.ArX;
                var allY = scan.ArY;
                var count = Math.Min(allX.Length, allY.Length);
                var scanId = MSDHelper.GetScanId(scan);

                RangeIonoPoint[] ionoPoints;
                if (!minMaxDictionary.TryGetValue(scanId, out ionoPoints))
                {
                    return null;
                }
                var startPosition = 0;
                for (int i = 0; i < count; i++)
                {
                    var mass = allX[i];
                    var value = allY[i];
                    // Points outside every range are skipped before the per-range search.
                    if (!ranges.Any(a => RangeUtils.InRange(mass, a)))
                    {
                        continue;
                    }


                    var isAccumulate = false;
                    // Adds the value to every consecutive point whose bounds contain the mass, so
                    // overlapping ranges that sit next to each other in the array both receive it.
                    // The loop stops at the first non-matching point after a match. The cursor
                    // moves to the first match, so later masses begin their search there.
                    for (var position = startPosition; position < ionoPoints.Length; position++)
                    {
                        var ionoPoint = ionoPoints[position];
                        if (ionoPoint.MinMass <= mass && mass <= ionoPoint.MaxMass)
                        {
                            ionoPoint.Value += value;
                            if (!isAccumulate)
                            {
                                startPosition = position;
                            }
                            isAccumulate = true;
                        }
                        else if (isAccumulate)
                        {
                            break;
                        }
                    }
                }

                startPosition = 0;
                foreach (var ionoPoint in ionoPoints)
                {
                    // Same packing as in BuildIonograms, with the range index in the low 16 bits
                    // in place of the mass.
                    var id = (((Int64)scanId) << 16) | ionoPoint.Id;
                    RangeIonoChannel ionoChannel = null;
                    for (; startPosition < retVal.Count; startPosition++)
                    {
                        ionoChannel = retVal[startPosition];
                        if (ionoChannel.Id == id)
                        {
                            break;
                        }
                        ionoChannel = null;
                    }

                    Channel channel;
                    if (ionoChannel == null)
                    {
                        ionoChannel = new RangeIonoChannel { Id = id, StartMass = ionoPoint.MinMass, EndMass = ionoPoint.MaxMass, ScanId = scanId };
                        channel = new Channel
                            {
                                Name = String.Format("{0}-{1} ({2})", ionoPoint.MinMass, ionoPoint.MaxMass, id),
                                Samples =
                                    {
                                        Data = new List<Double>(),
                                        StartTime = scan.BeginTime / 60f,
                                    },
                            };
                        ionoChannel.Channel = channel;
                        int insertPosition = 0;
                        foreach (var ionoChannelInChannels in retVal)
                        {
                            if (ionoChannelInChannels.Id > id)
                            {
                                break;
                            }
                            insertPosition++;
                        }
                        retVal.Insert(insertPosition, ionoChannel);
                    }
                    else
                    {
                        channel = ionoChannel.Channel;
                    }
                    channel.Samples.Data.Add(ionoPoint.Value);
                    ionoChannel.EndTime = scan.BeginTime;
                    ionoPoint.Value = 0;
                }
                // Подсчет частот
                foreach (var ionoChannel in retVal)
                {
                    var samples = ionoChannel.Channel.Samples;
                    samples.Frequency = (samples.Data.Count - 1) / (ionoChannel.EndTime - samples.StartTime * 60.0);
                }
            }
            return retVal;
        }


        #endregion

        /// <summary>
        /// Detects peaks on every ionogram in parallel, replacing each channel's Peaks. Each
        /// channel gets a threshold computed from its own samples, and that threshold then drives
        /// detection. The counter and the progress callback run under a lock, so the callback is
        /// never entered by two threads at once, although it may run on any worker thread.
        /// </summary>
        public static void IntegrateIonoChannels(List<IonoChannel> ionoChannels, IntegrationSettings param, Func<bool> cancel, Action<double> progress)
        {
            if (progress != null)
            {
                progress(0);
            }
            var i = 0;
            var max = ionoChannels.Count;
            long lastTime = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var lockObj = new Object();
            Parallel.ForEach(ionoChannels, ionoChannel =>
                {
                    var channel = ionoChannel.Channel;
                    var threshold = Integration.CalcThreshold(channel.Samples, param, cancel);
                    channel.Peaks = Integration.DetectPeaks(channel.Samples, param, threshold, cancel);
                    lock (lockObj)
                    {
                        i++;
                        var nowTime = sw.ElapsedMilliseconds;
                        // Progress goes out only when the shared interval has passed, so a fast
                        // run may report nothing after the initial 0.
                        if (nowTime - lastTime > MsdWork.TimeProgress)
                        {
                            lastTime = nowTime;
                            if (progress != null)
                            {
                                progress(i/(double)max);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Same procedure as the ionogram overload, but over every channel in the chromatogram, not
        /// just MSD channels.
        /// </summary>
        public static void IntegrateIonoChannels(Chromatogram.Model.Chromatogram chromatogram, IntegrationSettings param, Func<bool> cancel, Action<double> progress)
        {
            if (progress != null)
            {
                progress(0);
            }
            var i = 0;
            var channels = chromatogram.Channels;
            var max = channels.Count;
            long lastTime = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var lockObj = new Object();
            Parallel.ForEach(channels, channel =>
            {
                var threshold = Integration.CalcThreshold(channel.Samples, param, cancel);
                channel.Peaks = Integration.DetectPeaks(channel.Samples, param, threshold, cancel);
                lock (lockObj)
                {
                    i++;
                    var nowTime = sw.ElapsedMilliseconds;
                    if (nowTime - lastTime > MsdWork.TimeProgress)
                    {
                        lastTime = nowTime;
                        if (progress != null)
                        {
                            progress(i / (double)max);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns a single range filter over the configured time span when the time filter is
        /// enabled, and null otherwise. Min and max are sorted first, so MinTime 12 with MaxTime 3
        /// still gives the range 3..12. settings.IntegrationSettings must be non-null.
        /// </summary>
        public static IEnumerable<Filter> GetTimeFilter(QualityAnalyseSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            var detectionSettings = settings.IntegrationSettings;
            if (detectionSettings.UseTimeFilter)
            {
                var start = Math.Min(detectionSettings.MinTime, detectionSettings.MaxTime);
                var end = Math.Max(detectionSettings.MinTime, detectionSettings.MaxTime);
                return new RangeFilter[] { new RangeFilter(start, end) };
            }
            return null;
        }

        /// <summary>
        /// Mass counterpart of GetTimeFilter. MinMass 300 with MaxMass 50 becomes the range
        /// 50..300, and a disabled filter or null settings gives null.
        /// </summary>
        public static IEnumerable<Filter> GetMassFilter(QualityAnalyseSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            var detectionSettings = settings.IntegrationSettings;
            if (detectionSettings.UseMassFilter)
            {
                var start = Math.Min(detectionSettings.MinMass, detectionSettings.MaxMass);
                var end = Math.Max(detectionSettings.MinMass, detectionSettings.MaxMass);
                return new RangeFilter[] { new RangeFilter(start, end) };
            }
            return null;
        }

        /// <summary>
        /// Создает список треугольников
        /// </summary>
        /// <param name="ionoChannels">Хроматограммы</param>
        /// <param name="cancel">Отмена построения</param>
        /// <param name="progress">Прогресс построения</param>
        /// <param name="settings">Настройка параметров анализа качества. Не нужна для правильной работы, 
        /// только показывает по каким фильтрам надо строить</param>
        public static List<Triangle> CreateTriangleList(List<IonoChannel> ionoChannels,  Func<Boolean> cancel, Action<double> progress, QualityAnalyseSettings settings = null)
        {
            if (progress != null)
            {
                progress(0);
            }
            var useTimeFilter = GetTimeFilter(settings);
            var peakSortedDictionary = new SortedList<double, PeakChannel>(new DuplicateKeyComparer<double>());
            var useFilter = useTimeFilter != null;
            // Движение по ионам
            foreach (var ionoChannel in ionoChannels)
            {
                if (cancel())
                {
                    return new List<Triangle>();
                }
                // движение по пикам
                foreach (var peak in ionoChannel.Channel.Peaks)
                {
                    var peakTime = peak.Points.Top.Time;
                    if (useFilter && !useTimeFilter.Any(a => a.IsFiltered(peakTime)))
                    {
                        continue;
                    }
                    peakSortedDictionary.Add(peakTime, new PeakChannel(peak, ionoChannel));
                }
            }
            return MsdWork.CreateTriangleListEx(peakSortedDictionary, cancel, progress);
        }

        /// <summary>
        /// Gives each triangle the spectrum of the scan nearest its ReperTime, using one
        /// single-point marker per triangle with the triangle stored in its Tag.
        /// </summary>
        public static void FillTrianglesSpectr(List<Triangle> triangles,  IMSData msdData, Func<Boolean> cancel, Action<double> progress)
        {
            var spectrSingleMarkers = triangles.Select(a => new SpectrSingleMarker(a.ReperTime) {Tag = a}).ToArray();

            CalculateSpectrSinglePoint(spectrSingleMarkers, msdData, cancel, progress);

            foreach (var marker in spectrSingleMarkers)
            {
                // Markers not reached before a cancel keep a null result, and their triangles are
                // left unchanged.
                if (marker.SpectrResult == null)
                {
                    continue;
                }
                var triangle = (Triangle) marker.Tag;
                triangle.SetSpectr(marker.SpectrResult.Points);
                triangle.Info = marker.SpectrResult.Info;
            }
        }

        /// <summary>
        /// Chooses how triangle spectra are filled. The Clear type only records scan number and
        /// time. With improved spectra off, the nearest scan is used. Substraction averages the
        /// spectra of a left and a right side window, subtracts that average from the top-window
        /// spectrum and clamps at zero. An empty list returns before settings is read.
        /// </summary>
        public static void FinalizeTriangleList(List<Triangle> triangles, IMSData msdData, QualityAnalyseSettings settings,
            Func<bool> cancel, Action<double> progress)
        {
            try
            {
                if (!triangles.Any())
                {
                    return;
                }
                if (progress != null)
                {
                    progress(0);
                }
                var triangleSettings = settings.TriangleSettings;
                if (triangleSettings.UseImprovedSpectr && triangleSettings.ImprovedSpectrType == ImprovedSpectrType.Clear)
                {
                    FillInfo(triangles, msdData, cancel, progress);
                    return;
                }

                if (!triangleSettings.UseImprovedSpectr)
                {
                    FillTrianglesSpectr(triangles, msdData, cancel, progress);
                    return;
                }
                // Per triangle there are three windows, all scaled by ReperWidth. With ReperWidth
                // 0.2 and PercentLeft 50, the left window is [Left-0.1, Left]. With PercentHeight
                // 20, the half width is 0.2*20/200 = 0.02, so the top window is [ReperTime-0.02,
                // ReperTime+0.02]. The right window extends PercentRight percent past Right.
                if (triangleSettings.UseImprovedSpectr && triangleSettings.ImprovedSpectrType == ImprovedSpectrType.Substraction)
                {
                    // создаем массив маркеров
                    var rangeMarkers = new List<SpectrRangeMarker>();
                    foreach (var tringle in triangles)
                    {
                        var reperWidth = tringle.ReperWidth;
                        rangeMarkers.Add(new SpectrRangeMarker(
                            tringle.Left - reperWidth * triangleSettings.PercentLeft / 100,
                            tringle.Left)
                            {
                                Tag = new MarkerTuple(tringle, MarkerType.Left)
                            });
                        var tempHalfWidth = reperWidth * triangleSettings.PercentHeight / 200;
                        rangeMarkers.Add(new SpectrRangeMarker(
                            tringle.ReperTime - tempHalfWidth, 
                            tringle.ReperTime + tempHalfWidth)
                            {
                                Tag = new MarkerTuple(tringle, MarkerType.Top)
                            });
                        rangeMarkers.Add(new SpectrRangeMarker(
                            tringle.Right, 
                            tringle.Right + reperWidth * triangleSettings.PercentRight / 100)
                            {
                                Tag = new MarkerTuple(tringle, MarkerType.Right)
                            });
                    }
                    CalculateSpectrRangePoints(rangeMarkers, msdData, cancel, progress);

                    // создаем объект связывающий спектры для одного треугольника
                    var dicTriangle = new Dictionary<Triangle, Spectrs>();
                    foreach (var rangeMarker in rangeMarkers)
                    {
                        var tuple = (MarkerTuple)rangeMarker.Tag;
                        Spectrs spectrs;
                        var triangle = tuple.Triangle;
                        if (!dicTriangle.TryGetValue(triangle, out spectrs))
                        {
                            spectrs = new Spectrs();
                            dicTriangle[triangle] = spectrs;
                        }
                        switch (tuple.Type)
                        {
                            case MarkerType.Top:
                                spectrs.MainResult = rangeMarker.SpectrResult;
                                break;
                            case MarkerType.Left:
                                spectrs.LeftResult = rangeMarker.SpectrResult;
                                break;
                            case MarkerType.Right:
                                spectrs.RightResult = rangeMarker.SpectrResult;
                                break;
                        }

                        // A triangle is filled only after all three windows have results. Markers
                        // left without a result by a cancel keep IsComplited false, and those
                        // triangles are not updated.
                        if (spectrs.IsComplited)
                        {
                            // Weight 1 gives the plain average (left + right)/2 as the noise
                            // estimate.
                            var noiseResult = MiddleSpectrResult(spectrs.LeftResult, spectrs.RightResult, 1);
                            var realResult = SubSpectr(spectrs.MainResult, noiseResult);
                            triangle.SetSpectr(realResult.Points);
                            triangle.Info = spectrs.MainResult.Info;
                            // The signals of both side windows are recorded as the noise entries
                            // of the top window's info.
                            triangle.Info.Noise.Add(spectrs.LeftResult.Info.Signal);
                            triangle.Info.Noise.Add(spectrs.RightResult.Info.Signal);
                            dicTriangle.Remove(triangle);
                        }
                    }
                    return;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and exceptions. It removes
                // triangles whose Abound is null or empty, whichever fill mode ran.
                foreach (var deleteTriagle in triangles.Where(a => a.Abound == null || a.Abound.Length == 0).ToList())
                {
                    triangles.Remove(deleteTriagle);
                }
            }
        }

        /// <summary>
        /// Создает список треугольников
        /// </summary>
        /// <param name="list">Список пиков из ионограмм, упорядоченный по пику</param>
        /// <param name="cancel">Отмена</param>
        /// <param name="progress">Прогресс выполнения</param>
        /// <returns>Список треугольников</returns>
        private static List<Triangle> CreateTriangleListEx(SortedList<Double, PeakChannel> list, Func<Boolean> cancel, Action<double> progress)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var trianglePeakList = new LinkedListEx<PeakChannel>();
            var retVal = new List<Triangle>();
            Pointer<PeakChannel> maxPeak = null;
            var maxHeight = Double.MinValue;
            var oneStepTime = 0.0;
            // Сортируем по пику и заполняем первоначально список пиков
            foreach (var keyValuePair in list.OrderBy(a => a.Key).ThenBy(a => a.Value.IonoChannel.Mass))
            {
                if (cancel())
                {
                    // retVal is still empty at this point, so a cancel here yields an empty list,
                    // while a cancel in the main loop yields null.
                    return retVal;
                }
                var peakChannel = keyValuePair.Value;
                var peakHeight = peakChannel.Peak.Calculation.Height;
                trianglePeakList.Add(peakChannel);
                if (maxPeak == null)
                {
                    maxPeak = trianglePeakList.LastItem;
                    maxHeight = peakHeight;
                }
                else if (peakHeight > maxHeight)
                {
                    maxPeak = trianglePeakList.LastItem;
                    maxHeight = peakHeight;
                }
            }
            const double deltaHalfPeak = 0.5/2;
            var devider = trianglePeakList.Count;
            var all = 0;
            // Each pass removes at least the chosen peak, so the loop ends once the list is empty
            // and no new maximum is found.
            while (maxPeak != null)
            {
                // отдаем прогресс
                if (cancel())
                {
                    return null;
                }
                var nowTime = sw.ElapsedMilliseconds;
                if (nowTime - oneStepTime > TimeProgress)
                {
                    oneStepTime = nowTime;
                    if (progress != null)
                    {
                        progress(all/(double) devider);
                    }
                }

                var peakChannel = maxPeak.Value;
                var peak = peakChannel.Peak;
                var mass = peakChannel.IonoChannel.Mass;

                var halfDistance = peak.Calculation.Width * deltaHalfPeak;
                var peakTime = peak.Points.Top.Time;
                var scanId = peakChannel.IonoChannel.ScanId;
                var triangle = new Triangle(d => peakChannel.IonoChannel.Channel.Samples.ItemByTime(d), mass, peak.Points.ToMSPoints(), peak.Calculation.Height);
                triangle.ReperWidth = Math.Abs(peak.Points.End.Time - peak.Points.Begin.Time);
                trianglePeakList.Remove(maxPeak);
                all++;
                retVal.Add(triangle);
                // вперед
                var nextPeak = maxPeak.Next;
                var newRightBorder = peakTime + halfDistance;
                // Peaks of other scan types inside the window are passed over but stay in the list
                // for later triangles. The walk ends at the first apex past the right border, or
                // at the end of the list.
                while (nextPeak != null)
                {
                    var nextPeakChannel = nextPeak.Value;
                    if (nextPeakChannel.Peak.Points.Top.Time > newRightBorder)
                    {
                        break;
                    }
                    if (scanId == nextPeakChannel.IonoChannel.ScanId)
                    {
                        triangle.AppendFrom(d => nextPeakChannel.IonoChannel.Channel.Samples.ItemByTime(d), nextPeakChannel.IonoChannel.Mass, nextPeakChannel.Peak.Points.ToMSPoints());

                        trianglePeakList.Remove(nextPeak);
                    }
                    all++;
                    nextPeak = nextPeak.Next;
                }
                // назад
                var prevPeak = maxPeak.Prev;
                var newLeftBorder = peakTime - halfDistance;
                // The backward walk stops at the list's Root node, which marks the head, or at the
                // first apex before the left border.
                while (prevPeak != trianglePeakList.Root)
                {
                    var prevPeakChannel = prevPeak.Value;
                    if (prevPeakChannel.Peak.Points.Top.Time < newLeftBorder)
                    {
                        break;
                    }
                    if (scanId == prevPeakChannel.IonoChannel.ScanId)
                    {
                        triangle.AppendFrom(d => prevPeakChannel.IonoChannel.Channel.Samples.ItemByTime(d), prevPeakChannel.IonoChannel.Mass, prevPeakChannel.Peak.Points.ToMSPoints());

                        trianglePeakList.Remove(prevPeak);
                    }
                    all++;
                    prevPeak = prevPeak.Prev;
                }


                // готовимся к следующей итерации
                triangle.Normalize();
                maxPeak = null;
                // Rescans the whole remaining list for the next tallest peak. On equal heights the
                // first one in time order wins.
                foreach (var peak1 in trianglePeakList)
                {
                    var height1 = peak1.Value.Peak.Calculation.Height;

                    if (maxPeak == null)
                    {
                        maxPeak = peak1;
                        maxHeight = height1;
                    }
                    else if (height1 > maxHeight)
                    {
                        maxHeight = height1;
                        maxPeak = peak1;
                    }
                }
            }
            return retVal;
        }

        #region Построения спектров


        /// <summary>
        /// Получает спектр точек из диапазона времени.
        /// Если равны, выдаем только одну точку. Всего одна по любому.
        /// Вызываем в отдельном потоке при большом желании
        /// </summary>
        /// <param name="start">начальная граница</param>
        /// <param name="end">конечная граница</param>
        /// <param name="msdData">Данные</param>
        /// <param name="cancel">Прерывание</param>
        /// <returns>Спектр</returns>
        public static SpectrResult GetSpectrPoints(Double start, Double end, IMSData msdData, Func<Boolean> cancel)
        {
            var spectr = new SpectrResult(msdData.DeviceMethod.IsCentroid, 2);
            if (Utils.IsSame(start, end))
            {
                FillSpectrResult(spectr, msdData.GetScanByTime((float)start * 60));
            }
            else
            {
                var min = (float)Math.Min(start, end) * 60f;
                var max = (float)Math.Max(start, end) * 60f;
                FillSpectrResult(spectr, msdData.GetMidScan(min, max));
            }
            return spectr;
        }

        /// <summary>
        /// Заполняет пиками маркеры. Вызываем в отдельном потоке при большом желании
        /// </summary>
        /// <param name="markers">Маркеры по которым будем заполнять. Тег не трогаем</param>
        /// <param name="msdData">MSD данные</param>
        /// <param name="cancel">Функция прерывания</param>
        /// <param name="progress">Прогресс</param>
        public static void CalculateSpectrRangePoints(IEnumerable<SpectrRangeMarker> markers, IMSData msdData,
                                                      Func<Boolean> cancel, Action<double> progress)
        {
            if (progress != null)
            {
                progress(0);
            }
            var bundles =
                markers.OrderBy(a => a.Value).Select(a => new SpectrBundle(a)).ToArray();
            var centroid = msdData.DeviceMethod.IsCentroid;
            var scans = msdData.EnumerateAllScans();
            // Сразу можно выкинуть все пики не вошедшие в зону выделения
            var scanIndex = -1;
            var bundleIndex = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            double lastTime = 0;
            foreach (var scan in scans)
            {
                scanIndex++;
                // обрабтка прерывания
                if (cancel())
                {
                    return;
                }
                // Подсчет прогресса
                var mass = scan.BeginTime / 60f;

                var bundle = bundles[bundleIndex];
                // Skips the bundles that have already received scans and no longer accept this
                // time. A bundle that has not been used yet is never skipped here.
                while (bundle.IsUsed && !bundle.InRange(mass))
                {
                    bundleIndex++;
                    if (bundleIndex >= bundles.Length)
                    {
                        break;
                    }
                    bundle = bundles[bundleIndex];
                }
                // обрабатываем прогресс
                var nowTime = sw.ElapsedMilliseconds;
                if (nowTime - lastTime > MsdWork.TimeProgress)
                {
                    lastTime = nowTime;
                    if (progress != null)
                    {
                        progress(bundleIndex / (double)bundles.Length);
                    }
                }
                // обработка сканов
                if (bundleIndex >= bundles.Length)
                {

                    break;
                }
                var absBundleIndex = bundleIndex;
                // Starting from the first active bundle, the walk continues while IsBiggerStart
                // accepts the time. The scan is added to every bundle that IsLessEnd also accepts.
                // The index is then restored, so the next scan starts from the same bundle.
                while (bundle.IsBiggerStart(mass))
                {
                    if (bundle.IsLessEnd(mass))
                    {
                        bundle.Count++;
                        bundle.IsUsed = true;
                        var spectr = bundle.Marker.SpectrResult;
                        var isNew = false;
                        if (spectr == null)
                        {
                            spectr = new SpectrResult(centroid, 2);
                            bundle.Marker.SpectrResult = spectr;
                            isNew = true;
                        }
                        var dicEx = bundle.DicEx;
                        // The first scan of a bundle sets the start scan and start time. Every
                        // later scan moves the end values forward.
                        if (isNew)
                        {
                            spectr.Info.Signal.StartScanNumber = scanIndex;
                            spectr.Info.Signal.TimeStart = mass;
                        }
                        spectr.Info.Signal.EndScanNumber = scanIndex;
                        spectr.Info.Signal.TimeEnd = mass;
                        for (var i = 0; i < scan.Count; i++)
                        {
                            var x = scan.X(i);
                            var y = scan.Y(i);
                            // Points are binned by rounded mass, so 56.6 and 57.4 both land in bin
                            // 57 and share one SpectrMidle.
                            var roundMass = (Int32) Math.Round(x, MidpointRounding.AwayFromZero);
                            SpectrMidle middle;
                            if (!dicEx.TryGetValue(roundMass, out middle))
                            {
                                middle = new SpectrMidle(roundMass);
                                dicEx[roundMass] = middle;
                            }
                            middle.AddPoint(x, y);
                        }
                    }

                    bundleIndex++;
                    if (bundleIndex >= bundles.Length)
                    {
                        break;
                    }
                    bundle = bundles[bundleIndex];
                }
                bundleIndex = absBundleIndex;
            }
            foreach (var bundle in bundles)
            {
                if (!bundle.IsUsed)
                {
                    bundle.Marker.SpectrResult = new SpectrResult(centroid, 2);
                }
            }
            // Progress reaches 1 before the averages are built, and a cancel after this point
            // leaves some markers with scan info but no points.
            if (progress != null)
            {
                progress(1);
            }

            // обработка результата
            {
                foreach (var bundle in bundles)
                {
                    if (cancel())
                    {
                        return;
                    }
                    var spectr = bundle.Marker.SpectrResult;
                    var dicEx = bundle.DicEx;
                    var sortedList = dicEx.OrderBy(a => a.Key);
                    foreach (var keyValuePair in sortedList)
                    {
                        var middle = keyValuePair.Value;
                        var mass = middle.X;
                        if (double.IsNaN(mass))
                        {
                            mass = middle.OriginalMass;
                        }
                        // Divides the bin's summed response by the number of scans in the range.
                        // For example, a bin summing to 800 over 4 scans gives 200.
                        var value = middle.SumResponce/bundle.Count;
                        spectr.SetMax(value);
                        spectr.Points.Add(new SpectrPoint(mass, value));
                    }
                }
            }
        }

        /// <summary>
        /// Gives each triangle info pointing to the first scan whose time in minutes is at or after
        /// its ReperTime, without building a spectrum. Triangles are matched in ReperTime order,
        /// and several can share one scan. Triangles past the last scan get blank info.
        /// </summary>
        public static void FillInfo(IEnumerable<Triangle> triangles, IMSData msdData,  Func<Boolean> cancel, Action<double> progress)
        {
            if (progress != null)
            {
                progress(0);
            }
            var scans = msdData.EnumerateAllScans();
            // Сразу можно выкинуть все пики не вошедшие в зону выделения
            var trianglesArray = triangles.OrderBy(a => a.ReperTime).ToArray();
            if (!trianglesArray.Any())
            {
                return;
            }
            var triangleIndex = 0;
            var scanIndex = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            double lastTime = 0;
            var triangle = trianglesArray[0];
            foreach (var scan in scans)
            {
                // обрабтка прерывания
                if (cancel())
                {
                    return;
                }
                // Подсчет прогресса
                var mass = scan.BeginTime / 60f;
                var nowTime = sw.ElapsedMilliseconds;
                if (nowTime - lastTime > MsdWork.TimeProgress)
                {
                    lastTime = nowTime;
                    if (progress != null)
                    {
                        progress(triangleIndex / (double)trianglesArray.Length);
                    }
                }
                // One scan can satisfy several consecutive triangles, so the loop advances through
                // all of them before the next scan is read.
                while (mass >= triangle.ReperTime)
                {
                    triangle.Info = SpectrResultInfo.Create();
                    triangle.Info.Signal.SetNumberTime(scanIndex, mass);
                    triangleIndex++;
                    if (triangleIndex >= trianglesArray.Length)
                    {
                        break;
                    }
                    triangle = trianglesArray[triangleIndex];
                }
                if (triangleIndex >= trianglesArray.Length)
                {
                    break;
                }
                scanIndex++;
            }
            while (triangleIndex < trianglesArray.Length)
            {
                triangle = trianglesArray[triangleIndex++];
                triangle.Info = SpectrResultInfo.Create();
            }
            if (progress != null)
            {
                progress(1);
            }
        }

        /// <summary>
        /// Заполняет пиками маркеры. Вызываем в отдельном потоке при большом желании
        /// </summary>
        /// <param name="markers">Маркеры по которым будем заполнять. Тег не трогаем</param>
        /// <param name="msdData">MSD данные</param>
        /// <param name="cancel">Функция прерывания</param>
        /// <param name="progress">Прогресс</param>
        public static void CalculateSpectrSinglePoint(IEnumerable<SpectrSingleMarker> markers, IMSData msdData,
                                                      Func<Boolean> cancel, Action<double> progress)
        {
            if (progress != null)
            {
                progress(0);
            }
            var bundles =
                markers.OrderBy(a => a.Value).ToArray();
            if (!bundles.Any())
            {
                return;
            }
            // All scans are enumerated, so the scan index counts from the start of the run. A
            // marker after the last scan gets an empty spectrum below.
            var scans = msdData.EnumerateAllScans();
            var centroid = msdData.DeviceMethod.IsCentroid;
            var scanIndex = -1;
            var bundleIndex = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            double lastTime = 0;

            var triangle = bundles[0];
            IScan prevScan = null;
            var prevMass = float.NaN;
            foreach (var scan in scans)
            {
                scanIndex++;
                // обрабтка прерывания
                if (cancel())
                {
                    return;
                }
                // Подсчет прогресса
                var mass = scan.BeginTime / 60f;
                var nowTime = sw.ElapsedMilliseconds;
                if (nowTime - lastTime > MsdWork.TimeProgress)
                {
                    lastTime = nowTime;
                    if (progress != null)
                    {
                        progress(bundleIndex / (double)bundles.Length);
                    }
                }
                // The first scan at or after the marker is compared with the previous scan, and
                // the previous one wins only if it is strictly closer. For a marker at 5.00 with
                // scans at 4.98 and 5.03, 0.03 > 0.02 selects the 4.98 scan. On a tie, the later
                // scan is kept.
                while (mass >= triangle.Value)
                {

                    var realPoints = scan;
                    var realScanIndex = scanIndex;
                    var realMass = mass;
                    if (prevScan != null && mass - triangle.Value > triangle.Value - prevMass)
                    {
                        realPoints = prevScan;
                        realScanIndex = scanIndex - 1;
                        realMass = prevMass;
                    }
                    var spectr = new SpectrResult(centroid, 2);
                    spectr.Info.Signal.SetNumberTime(realScanIndex, realMass);
                    triangle.SpectrResult = spectr;
                    var points = spectr.Points;
                    for (var i = 0; i < realPoints.Count; i++)
                    {
                        // x holds the intensity (Y). It is used both for the spectrum maximum and
                        // as the point's Y value.
                        var x = realPoints.Y(i);
                        spectr.SetMax(x);
                        points.Add(new SpectrPoint(realPoints.X(i), x));
                    }
                    bundleIndex++;
                    if (bundleIndex >= bundles.Length)
                    {
                        break;
                    }
                    triangle = bundles[bundleIndex];
                }
                if (bundleIndex >= bundles.Length)
                {
                    break;
                }
                prevMass = mass;
                prevScan = scan;
            }
            while (bundleIndex < bundles.Length)
            {
                triangle = bundles[bundleIndex++];
                triangle.SpectrResult = new SpectrResult(centroid, 2);
            }
            if (progress != null)
            {
                progress(1);
            }
        }

        /// <summary>
        /// Copies every point of the scan and records the largest intensity, where negative values
        /// leave the maximum at 0. When a scan exists, its info is replaced with start and end both
        /// set to that scan's number and time in minutes. A null scan gives no points, leaves Info
        /// as it was and returns false.
        /// </summary>
        private static bool FillSpectrResult(SpectrResult spectr, IScan scan)
        {
            var scanCount = scan == null ? 0 : scan.Count;
            var points = new List<SpectrPoint>(scanCount);
            var max = 0.0;
            for (var i = 0; i < scanCount; i++)
            {
                var portion = scan.Y(i);
                points.Add(new SpectrPoint(scan.X(i), scan.Y(i)));
                if (portion > max)
                {
                    max = portion;
                }
            }
            spectr.Points = points;
            spectr.SetMax(max);
            if (scan != null)
            {
                spectr.Info = SpectrResultInfo.Create();
                var info = spectr.Info.Signal;
                info.StartScanNumber = scan.Number;
                info.EndScanNumber = scan.Number;
                info.TimeStart = info.TimeEnd = scan.BeginTime/60f;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the merged scan's points, then stretches the end of the info to the last scan and
        /// time covered by the range. This happens only when a scan was actually filled.
        /// </summary>
        private static void FillSpectrResult(SpectrResult spectr, MidScan midScan)
        {
            var scan = midScan == null ? null : midScan.Scan;
            if (midScan != null && FillSpectrResult(spectr, scan))
            {
                var info = spectr.Info.Signal;
                info.EndScanNumber = midScan.EndScanNumber;
                info.TimeEnd = midScan.EndTime/60f;
            }
        }

        #endregion Построения спектров
        #region обработка спектров

        /// <summary>
        /// Weighted running mean, chosen by the accumulator's centroid flag: (w*y1 + y2)/(w+1).
        /// With weight 3, y1 10 and y2 30, the result is (30+30)/4 = 15. Only the accumulator's
        /// masses appear in the result. Its points with no partner keep their own Y, and masses
        /// found only in nextValue are dropped.
        /// </summary>
        public static SpectrResult MiddleSpectrResult(SpectrResult accumulator, SpectrResult nextValue, int accumulatorWeight)
        {
            if (!accumulator.IsCentroid)
            {
                return MiddleProfile(accumulator, nextValue, accumulatorWeight);
            }
            else
            {
                return MiddleCentroid(accumulator, nextValue, accumulatorWeight);
            }
        }

        private static SpectrResult MiddleProfile(SpectrResult accumulator, SpectrResult nextValue, int accumulatorWeight)
        {
            var divider = accumulatorWeight + 1.0;
            return MergeProfile(accumulator, nextValue, (y1, y2) => (accumulatorWeight*y1 + y2)/divider);
        }

        private static SpectrResult MiddleCentroid(SpectrResult accumulator, SpectrResult nextValue, int accumulatorWeight)
        {
            var divider = accumulatorWeight + 1.0;
            return MergeCentroid(accumulator, nextValue, (y1, y2) => (accumulatorWeight*y1 + y2)/divider);
        }

        /// <summary>
        /// A null subtrahend returns the minuend instance itself, not a copy. Otherwise matching
        /// intensities are subtracted and clamped at 0, so 50 - 80 gives 0.
        /// </summary>
        public static SpectrResult SubSpectr(SpectrResult minuend, SpectrResult subtrahend)
        {
            if (subtrahend == null)
            {
                return minuend;
            }
            if (!minuend.IsCentroid)
            {
                return SubProfile(minuend, subtrahend);
            }
            else
            {
                return SubCentroid(minuend, subtrahend);
            }
        }

        private static SpectrResult SubProfile(SpectrResult minuend, SpectrResult subtrahend)
        {
            return MergeProfile(minuend, subtrahend, (y1, y2) => Math.Max(y1 - y2, 0));
        }

        private static SpectrResult MergeProfile(SpectrResult sp1, SpectrResult sp2, Func<Double, Double, Double> mergeFunc)
        {
            // Profile points pair up only when their masses differ by less than 0.01.
            return MergeSpectr(sp1, sp2, x => x, (x1, x2) => Math.Abs(x1 - x2) < 0.01, mergeFunc);
        }

        private static SpectrResult SubCentroid(SpectrResult minuend, SpectrResult subtrahend)
        {
            return MergeCentroid(minuend, subtrahend, (y1, y2) => Math.Max(y1 - y2, 0));
        }

        private static SpectrResult MergeCentroid(SpectrResult sp1, SpectrResult sp2, Func<Double, Double, Double> mergeFunc)
        {
            // Centroid points pair up when their masses round to the same integer, with midpoints
            // rounded away from zero.
            return MergeSpectr(sp1, sp2,
                               x => (int) Math.Round(x, MidpointRounding.AwayFromZero),
                               (x1, x2) => x1 == x2, mergeFunc);
        }

        /// <summary>
        /// Walks both point lists in rising X with a shared cursor into sp2, so both must be sorted
        /// ascending. Each sp2 point is used at most once. A point of sp1 with no partner is copied
        /// unchanged, and the walk for it stops at the first sp2 point with a larger X. Points are
        /// copied, so sp1 itself is not modified.
        /// </summary>
        private static SpectrResult MergeSpectr<T>(SpectrResult sp1, SpectrResult sp2, Func<Double, T> massConverter, Func<T, T, Boolean> isSame, Func<Double, Double, Double> merge)
        {
            var retVal = new SpectrResult(sp1);
            var startPosition = 0;
            for (var i = 0; i < sp1.Points.Count; i++)
            {
                var leftPoint1 = new SpectrPoint(sp1.Points[i].X, sp1.Points[i].Y);
                var mass1 = massConverter(leftPoint1.X);
                for (int j = startPosition; j < sp2.Points.Count; j++)
                {
                    var leftPoint2 = sp2.Points[j];
                    var mass2 = massConverter(leftPoint2.X);
                    if (isSame(mass1, mass2))
                    {
                        leftPoint1.Y = merge(leftPoint1.Y, leftPoint2.Y);
                        startPosition++;
                        break;
                    }
                    if (leftPoint2.X > leftPoint1.X)
                    {
                        break;
                    }
                    startPosition++;
                }
                retVal.Points.Add(leftPoint1);
                retVal.SetMax(leftPoint1.Y);
            }
            return retVal;
        }

        #endregion обработка спектров

        /// <summary>
        /// Ties a range marker back to its triangle and to which of the three windows it
        /// represents, so results can be regrouped after markers are sorted.
        /// </summary>
        internal class MarkerTuple
        {
            public MarkerTuple(Triangle triangle, MarkerType type)
            {
                Triangle = triangle;
                Type = type;
            }

            public Triangle Triangle { get; private set; }

            public MarkerType Type { get; private set; }
        }

        /// <summary>
        /// Holds the top-window and side-window results of one triangle until all three have
        /// arrived.
        /// </summary>
        internal class Spectrs
        {
            public SpectrResult MainResult { get; set; }

            public SpectrResult LeftResult { get; set; }

            public SpectrResult RightResult { get; set; }

            public bool IsComplited
            {
                get { return MainResult != null && LeftResult != null && RightResult != null; }
            }
        }

        /// <summary>
        /// Window kinds used in the background-subtraction mode: the window on the apex and the
        /// windows left and right of the triangle.
        /// </summary>
        internal enum MarkerType
        {
            Top = 0,
            Left = 1,
            Right = 2,
        }
    }
}
