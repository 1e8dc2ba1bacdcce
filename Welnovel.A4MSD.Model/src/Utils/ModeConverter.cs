/*
 * Converts acquisition settings into a flat, time-ordered array of Segment objects, each holding
 * its own copies of SetupScan and ElementaryScan data. The extension entry point picks a path from
 * ModeType. The classic path copies the given segments and numbers their scans across the whole
 * mode. The TSim China path cuts the timeline at every scan range boundary and builds one combined
 * SIM scan per slice, optionally with tick scans and fixed masses, then fits scan lengths with a
 * golden-ratio search. In old-version mode, neighbouring identical segments are merged and their
 * original scan indexes are unioned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;

namespace Welnovel.A4MSD.Model.Utils {
    /// <summary>
    /// Преобразователь режима
    /// </summary>
    public static class ModeConverter {
        /// <summary>
        /// Ошибка определения длины сканирования
        /// </summary>
        public const double ScanLengthError = 1e-6;

        /// <summary>
        /// Преобразовать к нормальному виду классических сегментов
        /// Основной метод
        /// </summary>
        public static Segment[] GetClassicSegments(this A4MSDSettings settings, double analysisTime = double.MaxValue, Func<ScanConvertParam, double> scanLengthConverter = null) {
            // ModeType 1 and 2 take the same classic path and 3 takes the TSim China path; the
            // TSim-only overload is not reachable from this switch, and any other value throws
            // MSDException.
            switch (settings.ModeType) {
                case 1:
                    return GetClassicSegments(settings.ClassicMode);                    
                case 2:
                    return GetClassicSegments(settings.ClassicMode);
                case 3:
                    return GetClassicSegments(settings.OldVersion, settings.TSimChinaMode, settings.IonizationType, settings.IsFastScan, analysisTime, scanLengthConverter);
                default:
                    throw new MSDException("Неизвестный тип режима");
            }
        }

        /// <summary>
        /// Returns a SetupScanEx that records the scan's position in the source settings, so later
        /// merging can report which original scans a result scan came from.
        /// </summary>
        private static SetupScan Clone(SetupScan scan, int originalScanIndex) {
            return new SetupScanEx {
                Type = scan.Type,
                ElementaryScans = Clone(scan.ElementaryScans),
                Name = scan.Name,
                PolarityType = scan.PolarityType,
                SettingsId = scan.SettingsId,
                OriginalScanIndexes = new List<int> {originalScanIndex}
            };
        }

        /// <summary>
        /// Builds new ElementaryScan objects, so that later changes to ScanLength on the result
        /// leave the input settings unchanged.
        /// </summary>
        private static ElementaryScan[] Clone(IEnumerable<ElementaryScan> elScans) {
            return elScans.Select(
                elScan => new ElementaryScan {
                    Mass = elScan.Mass,
                    MassOrSimWidth = elScan.MassOrSimWidth,
                    ScanLength = elScan.ScanLength
                }
            ).ToArray();
        }

        /// <summary>
        /// Преобразовать к нормальному виду классических сегментов - только классический
        /// </summary>
        public static Segment[] GetClassicSegments(ClassicMode classicMode) {
            var result = new List<Segment>();
            // When the first segment starts after time 0, a leading segment is inserted at 0. It
            // copies the first segment's parameters but has the cathode off and no scans, so it
            // covers the gap.
            if (classicMode.Segments.Any() && classicMode.Segments[0].BeginTime > 0)
                result.Add(CreateSegment(classicMode.Segments[0], 0, false));
            // The counter runs across all segments, so indexes are global: segments with 2 and 3
            // scans get 0,1 and then 2,3,4. ToArray forces the Select at once, which keeps the
            // numbering in loop order.
            var scanIndex=0;
            foreach (var segment in classicMode.Segments) {
                var seg = CreateSegment(segment, segment.BeginTime, segment.IsCatodeOn);
                seg.Scans = segment.Scans.Select(a => Clone(a, scanIndex++)).ToArray();
                result.Add(seg);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Преобразовать к нормальному виду классических сегментов - только TSim
        /// </summary>
        public static Segment[] GetClassicSegments(TSimMode simMode, int ionizationType, double analysisTime = double.MaxValue) {
            var result = new List<Segment>();
            var temp = new List<RangeSim<TSimScan>>();

            // Ranges are visited in order of Min. A range that intersects an already collected
            // group is combined into the first such group; otherwise it starts a new group.
            foreach (var rangeSim in simMode.Scans.Select(a => new RangeSim<TSimScan>(a)).OrderBy(a => a.Min)) {
                var e = temp.FirstOrDefault(a => a.IsIntersect(rangeSim));
                if (e == null) 
                    temp.Add(rangeSim);
                else
                    e.Combine(rangeSim);
            }

            var beginTime = 0.0;

            foreach (var range in temp) {
                // Each group becomes one segment that starts at the group's Min and takes its
                // cathode state from simMode.
                var segment = CreateSegment(simMode, range.Min, null);

                var sss = new List<SetupScan>();
                for (int i = 0; i < range.Scans.Count; i++) {
                    var scan = range.Scans[i];
                    var scanItem = new SetupScan {
                        Type = 1
                    };
                    // Polarity comes from both the global ionization type and the scan's own
                    // polarity, through MSDHelper.
                    scanItem.PolarityType = MSDHelper.GetPolarityType(ionizationType, scan.PolarityType);
                    scanItem.Name = scan.Name;
                    scanItem.SettingsId = scan.SettingsId;
                    scanItem.ElementaryScans = ConvertFromTSim(scan.ElementaryScans);
                    sss.Add(scanItem);
                }
                // Any gap between the previous group's Max and this group's start gets a filler
                // segment with the cathode off and no scans. For example, with beginTime 0 and a
                // group starting at 2, a filler at 0 is added first.
                if (beginTime < segment.BeginTime) {
                    result.Add(CreateSegment(simMode, beginTime, false));
                }

                segment.Scans = sss.ToArray();
                result.Add(segment);

                beginTime = range.Max;
            }
            // A trailing scanless segment from the last Max is added unless analysisTime has
            // already been reached; with the default analysisTime it is added.
            if(beginTime<analysisTime)
                result.Add(CreateSegment(simMode, beginTime, false));

            // Sorting is needed because the filler segments are appended next to the segments they
            // precede, not in strict time order.
            return result.OrderBy(a => a.BeginTime).ToArray();
        }

        private static ElementaryScan[] ConvertFromTSim(ElementaryScan[] scans) {
            // Null input gives an empty array; the width is forced to 1.0 whatever the source
            // holds.
            if (scans == null) return new ElementaryScan[0];
            return scans.Select(
                    a => new ElementaryScan {
                        Mass = a.Mass,
                        MassOrSimWidth = 1.0,
                        ScanLength = a.ScanLength
                    }
                )
                .ToArray();
        }

        /// <summary>
        /// Преобразовать к нормальному виду классических сегментов - только TSim China
        /// </summary>
        public static Segment[] GetClassicSegments(bool oldVersion, TSimChinaMode simChina, int ionizationType, bool isFastScan, double analysisTime = double.MaxValue, Func<ScanConvertParam, double> scanLengthConverter = null) {
            var boundaries = new List<double>();

            var maxTime = 0.0;
            var minTime = double.MaxValue;

            // Each scan is wrapped with its position i before sorting, so its original index
            // survives the reordering.
            var ranges = simChina.Scans.Select((a, i) => new RangeSim<TSimChinaScanEx>(new TSimChinaScanEx(a, i)))
                .OrderBy(a => a.Min)
                .ToArray();

            // Every range start and end becomes a candidate boundary; AddToList skips values that
            // are exactly equal.
            foreach (var range in ranges) {
                AddToList(boundaries, range.Min);
                AddToList(boundaries, range.Max);
                maxTime = Math.Max(range.Max, maxTime);
                minTime = Math.Min(range.Min, minTime);
            }

            // Tick scans are numbered after all SIM scans: with 4 SIM scans, ticks get 4, 5 and so
            // on.
            var startTickIndex = simChina.Scans.Length;
            // определим время начала Тик/Тик
            var tickTime = simChina.TikTime == null ? minTime : Math.Min(minTime, simChina.TikTime.Value);
            AddToList(boundaries, 0.0);
            // A boundary at analysisTime is added only when the scans end before it; otherwise the
            // last boundary is maxTime.
            if (maxTime < analysisTime) {
                AddToList(boundaries, analysisTime);
            }

            if (simChina.UseTik && simChina.TikTime != null) {
                AddToList(boundaries, tickTime);
            }

            // Упорядоченный массив со всеми границами
            var bounds = boundaries.OrderBy(a => a).ToArray();            
            { // Обрезка малых значений
                // Keeps the first bound, then each bound that lies more than MinSegmentLength
                // beyond the last kept one. Bounds 0, 0.5, 3, 3.2, 10 with MinSegmentLength 1
                // become 0, 3, 10.
                boundaries.Clear();
                var i0 = 0;
                for (int i = 0; i < bounds.Length; i++) {
                    if (i == 0)
                        boundaries.Add(bounds[i]);
                    else if (bounds[i] - bounds[i0] > simChina.MinSegmentLength) {
                        boundaries.Add(bounds[i]);
                        i0 = i;
                    }
                }
            }

            var result = new List<Segment>();

            // Each pair of consecutive boundaries forms one segment [min, max]; with fewer than
            // two boundaries no segment is produced.
            for (int i = 0; i < boundaries.Count - 1; i++) {
                var min = boundaries[i];
                var max = boundaries[i + 1];
                var segment = CreateSegment(simChina, min, null);
                result.Add(segment);
                var setupScans = new List<SetupScan>();
                // Tick scans are prepended to every slice that ends after the tick start.
                if (simChina.UseTik && tickTime < max) {
                    // определим какие тики используются
                    setupScans.AddRange(simChina.Tik.Select((a, index) => Clone(a, index + startTickIndex)));
                }
                SetupScan setupScan = null;

                // This list is captured by reference in the SetupScanEx that create builds, so
                // indexes added after creation still appear on that scan. Because of the null
                // checks, create runs at most once per slice.
                var originalScanIndexes = new List<int>();
                var masses = new List<ElementaryScan>();
                Func<SetupScanEx> create = () =>
                   new SetupScanEx {
                       Type = 1,
                       PolarityType = MSDHelper.GetPolarityType(ionizationType, simChina.PolarityType),
                       SettingsId = simChina.SettingsId,
                       OriginalScanIndexes = originalScanIndexes
                   };

                // All ranges that overlap the slice feed one combined scan. Their masses are
                // merged by AddUnique, and their original indexes are all recorded.
                foreach (var range in ranges) {
                    if (!IsIntersect(min, max, range.Min, range.Max)) continue;
                    if (setupScan == null) {
                        setupScans.Add(setupScan = create());
                    }
                    foreach (var scan in range.Scans) {
                        AddUnique(masses, scan.Masses, simChina.SimLength);
                        originalScanIndexes.Add(scan.ScanIndex);
                    }
                }

                // Outside old-version mode, a slice that has tick scans but no overlapping SIM
                // range still gets a SIM scan with this fixed set of masses.
                if (!oldVersion && simChina.UseTik && setupScans.Any() && setupScan == null) {
                    setupScans.Add(setupScan = create());
                    AddUnique(masses, new[] {121.0, 104.0, 127.0}, simChina.SimLength);
                }

                // Masses are sorted ascending. Lengths are refitted only when a converter is
                // given; otherwise each mass keeps SimLength.
                if (setupScan != null) {
                    setupScan.ElementaryScans = masses.OrderBy(a => a.Mass).ToArray();
                    if (scanLengthConverter != null)
                        SetupScanLength(setupScan, simChina.SimLength, isFastScan, scanLengthConverter);
                }

                segment.Scans = setupScans.ToArray();
            }
            if (oldVersion) {
                // Old-version mode collapses runs of identical consecutive segments into their
                // first one.
                result = MergeSegments(result).ToList();
            }
            if(result.Any())
            { // Проверка на включение Тик/Тик у первого и последнего сегмента
                // Only the outermost segments are checked; a scanless first or last segment has
                // its cathode turned off.
                CheckSegment(result.First());
                CheckSegment(result.Last());
            };

            return result.ToArray();
        }

        /// <summary>
        /// Установить длину
        /// </summary>
        private static void SetupScanLength(SetupScan scan, double scanLength, bool isFastScan, Func<ScanConvertParam, double> scanLengthConverter) {
            // SetLength is handed to MSDHelper.GoldenRatio as the function to evaluate, over
            // candidate totals from 0 to scanLength, with tolerance ScanLengthError. Each
            // evaluation rewrites the scan's elementary lengths, so the scan keeps the lengths set
            // by the last evaluation.
            Func<SetupScan, double> setupScanLengthConverter = setScan => GetSetupScanLength(setScan, isFastScan, scanLengthConverter);

            MSDHelper.GoldenRatio(
                a => SetLength(scan, setupScanLengthConverter, a, scanLength),
                0,
                scanLength,
                ScanLengthError,
                false
            );
        }

        /// <summary>
        /// Вычислить длину скана
        /// </summary>
        public static double GetSetupScanLength(SetupScan setScan, bool isFastScan, Func<ScanConvertParam, double> scanLengthConverter) {
            // The total is the sum of the converter over the parameters that
            // MSDHelper.ToScanConvertParam produces for the scan.
            return MSDHelper.ToScanConvertParam(setScan, isFastScan).Select(scanLengthConverter).Sum();
        }

        private static double SetLength(SetupScan scan, Func<SetupScan, double> scanLengthConverter, double setLength, double destLength) {
            // The candidate total is split evenly: 0.9 across 3 masses gives 0.3 each. The
            // returned value is the distance between the converted length and the target.
            var ll = setLength / scan.ElementaryScans.Length;
            foreach (var t in scan.ElementaryScans)
                t.ScanLength = ll;
            var length = scanLengthConverter(scan);
            return Math.Abs(length - destLength);
        }

        /// <summary>
        /// Runs lazily. Each segment equal to the currently held one is folded into it, so the
        /// first segment's BeginTime and parameters are kept for the whole run.
        /// </summary>
        private static IEnumerable<Segment> MergeSegments(IEnumerable<Segment> segments) {
            Segment seg = null;
            foreach (var segment in segments) {
                // On the first pass seg is null, and SameSegment returns false for null.
                if (SameSegment(segment, seg)) {
                    MergeSegment(segment, seg);
                } else {
                    if (seg != null) yield return seg;
                    seg = segment;
                }
            }
            if (seg != null) yield return seg;
        }

        private static bool SameSegment(Segment segment1, Segment segment2) {
            if (segment1 == null) { return false; }
            if (segment2 == null) { return false; }
            // Scans are compared by position, so the same scans in a different order count as
            // different segments.
            var len1 = segment1.Scans.Length;
            var len2 = segment2.Scans.Length;
            if (len1 != len2) { return false; }
            for (int i = 0; i < len1; i++) {
                if (!SameScan(segment1.Scans[i], segment2.Scans[i])) {
                    return false;
                }
            }
            return true;
        }

        private static bool SameScan(SetupScan scan1, SetupScan scan2) {
            // Equality checks only Type and each mass, width and length; Name, polarity and
            // SettingsId are ignored.
            if (scan1.Type!=scan2.Type) { return false; }
            var len1 = scan1.ElementaryScans.Length;
            var len2 = scan2.ElementaryScans.Length;
            if (len1 != len2) { return false; }
            for (int i = 0; i < len1; i++) {
                var mass1 = scan1.ElementaryScans[i];
                var mass2 = scan2.ElementaryScans[i];
                if (!Same(mass1.Mass, mass2.Mass) || !Same(mass1.MassOrSimWidth, mass2.MassOrSimWidth) || !Same(mass1.ScanLength, mass2.ScanLength)) return false;
            }
            return true;
        }

        private static bool Same(double value1, double value2, int digits = 5) {
            // Both values are rounded to 5 digits and then compared almost exactly: 1.000001 and
            // 1.000004 both become 1.00000 and match.
            return Math.Abs(Math.Round(value1, digits) - Math.Round(value2, digits))<double.Epsilon;
        }

        private static void MergeSegment(Segment source, Segment dest) {
            var len = dest.Scans.Length;
            for (int i = 0; i < len; i++) {
                // The casts expect SetupScanEx, which is what every scan built on the TSim China
                // path is.
                CopyOriginalIndex((SetupScanEx)source.Scans[i], (SetupScanEx)dest.Scans[i]);
            }
        }

        /// <summary>
        /// Appends the source indexes missing from dest, keeping dest's order. For example, [0,1]
        /// merged with [1,2] gives [0,1,2].
        /// </summary>
        private static void CopyOriginalIndex(SetupScanEx source, SetupScanEx dest) {
            var ind1 = source.OriginalScanIndexes;
            var ind2 = dest.OriginalScanIndexes;
            foreach (var index in ind1) {
                if (ind2.Contains(index)) continue;
                ind2.Add(index);
            }
            dest.OriginalScanIndexes = ind2;
        }

        private static void CheckSegment(Segment segment) {
            // A segment that has any scans keeps its cathode state.
            if(segment.Scans.Any()) return;
            segment.IsCatodeOn = false;
        }

        private static void AddUnique(List<ElementaryScan> list, IEnumerable<double> masses, double scanLength) {
            foreach (var mass in masses) {
                // Masses closer than 0.01 count as the same, so 104.005 matches an existing 104
                // and the first entry keeps its ScanLength.
                var elScan = list.FirstOrDefault(a => Math.Abs(mass-a.Mass)<0.01);
                if (elScan == null) {
                    elScan = new ElementaryScan {
                        Mass = mass,
                        MassOrSimWidth = 1.0,
                        ScanLength = scanLength
                    };
                    list.Add(elScan);
                }
            }
        }

        private static void AddToList<T>(List<T> list, T value) where T : IComparable<T> {
            // Duplicates are detected by exact equality only.
            if(list.Contains(value)) return;
            list.Add(value);
        }

        private static bool IsIntersect(double segMin, double segMax, double scanMin, double scanMax) {
            // Touching or near-touching ranges do not count. The overlap must exceed 0.01 on both
            // sides: slice [3,10] and range [0,3.005] give 0.005 and are rejected.
            if (segMin > scanMax) return false;
            if (segMax < scanMin) return false;
            return scanMax - segMin > 0.01 && segMax - scanMin>0.01;
        }

        /// <summary>
        /// A null isCatodeOn falls back to the base segment's value; Scans starts empty, so callers
        /// must assign their own scans.
        /// </summary>
        private static Segment CreateSegment(BaseSegment baseSegment, double beginTime, bool? isCatodeOn = null) {
            return new Segment {
                BeginTime = beginTime,
                IsCustomEmissionCurrent = baseSegment.IsCustomEmissionCurrent,
                EmissionCurrent = baseSegment.EmissionCurrent,
                IsCustomGain = baseSegment.IsCustomGain,
                Gain = baseSegment.Gain,
                IsCatodeOn = isCatodeOn ?? baseSegment.IsCatodeOn,
                Scans = new SetupScan[0]
            };
        }
    }
}
