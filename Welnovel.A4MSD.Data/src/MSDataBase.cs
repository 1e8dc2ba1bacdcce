/*
 * Reads scan records from a data file and serves them by time, by index or as averaged spectra
 * over a time range. A subclass calls InitTable with a table of segments; only segments with scans
 * are kept, and they supply the file's time range and total scan count. Each segment's scans are
 * read from the file on first access, using the subclass's reader and a profile or centroid record
 * reader. The loaded segment is then handed to a size-limited cache whose eviction clears its
 * scans so that they are read again later. Enumerations hold the shared lock and enter long-work
 * mode, so that every read on that thread reuses one open stream until the enumeration ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Welnovel.A4MSD.Model;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Subclasses supply the binary reader, device method and settings, call InitTable, and must
    /// call SetCacheSize before any scan lookup, because every load adds its segment to the cache.
    /// </summary>
    public abstract class MSDataBase : IMSData
    {
        /// <summary>
        /// Guards the rebuild in InitTable and is held for the whole of each enumeration.
        /// </summary>
        private readonly object _lockObject = new object();
        protected MSTable Table;
        private string _fileName;
        /// <summary>
        /// The single stream shared by the long-work thread; it is closed and cleared by
        /// EndLongWork.
        /// </summary>
        private Stream _tmpStream;
        private bool _isLongWork;
        private int _longWorkThreadId;
        /// <summary>
        /// Only the segments whose RealCount is above zero, in table order; lookups by time expect
        /// them ordered by time.
        /// </summary>
        private IList<StoredSegment> _storedSegments;
        private CacheQueue<StoredSegment> _cache;
        private DeviceScan[] _deviceScans;

        protected abstract BinaryReader GetBinaryReader(Stream stream);
        public abstract DeviceMethod DeviceMethod { get; }
        public abstract A4MSDSettings Settings { get; }

        protected MSDataBase(string fileName)
        {
            _fileName = fileName;
        }

        protected object LockObject
        {
            get { return _lockObject; }
        }

        #region IMSData Members

        /// <summary>
        /// StartTime and EndTime come from the first and last non-empty segments, and both are 0
        /// when there are none.
        /// </summary>
        public float StartTime { get; private set; }
        public float EndTime { get; private set; }
        public bool OldVersion { get { return false; } }

        /// <summary>
        /// Общее количество сканов (в том числе суррогатных)
        /// </summary>
        public virtual uint TotalRealCount { get; private set; }

        public string Provider
        {
            get { return _fileName; }
        }

        #endregion

        protected IList<StoredSegment> StoredSegments
        {
            get { return _storedSegments; }
        }

        /// <summary>
        /// The cache is created once; later calls only pass the new size to Init. Its eviction
        /// callback sets the segment's Scans to null, so GetScans reads that segment from the file
        /// again on its next use.
        /// </summary>
        public void SetCacheSize(int cacheSize)
        {
            if (_cache == null)
            {
                _cache = new CacheQueue<StoredSegment>(a => a.Scans = null);
            }
            _cache.Init(cacheSize);
        }

        /// <summary>
        /// Rebuilds the segment list, time range and count together under the lock. Segments with
        /// zero RealCount are dropped entirely and shift neither position nor times. For example,
        /// RealCounts 5, 0 and 3 give two stored segments at positions 0 and 5, with a total of 8.
        /// </summary>
        protected void InitTable(MSTable table)
        {
            Table = table;
            var segments = table.Segments;
            lock (_lockObject)
            {
                var isFirst = true;
                StartTime = EndTime = 0;
                var storedSegments = new List<StoredSegment>(segments.Length);
                uint count = 0;
                float endTime = 0;
                int position = 0;
                foreach (DataSegment segment in segments)
                {
                    if (segment.RealCount == 0) continue;
                    storedSegments.Add(new StoredSegment(segment, position));
                    position += (int) segment.RealCount;
                    if (isFirst)
                    {
                        isFirst = false;
                        StartTime = segment.StartTime;
                    }
                    endTime = segment.EndTime;
                    count += segment.RealCount;
                }
                TotalRealCount = count;
                EndTime = endTime;
                _storedSegments = storedSegments;
            }
        }

        /// <summary>
        /// Walks the segments in order and keeps the one whose start or end is closest to time,
        /// stopping at the first segment that is no closer. With segments 0–10, 10–20 and 20–30 and
        /// a time of 17, the distances are 7, 3 and then 3 again, so the loop stops and returns
        /// index 1. On a tie the earlier segment wins.
        /// </summary>
        private StoredSegment GetSegmentByTime(float time, out int segmentIndex)
        {
            segmentIndex = -1;
            var minDistance = double.MaxValue;
            for (var i = 0; i < _storedSegments.Count; i++)
            {
                var segment = _storedSegments[i];
                var distance = Math.Abs(time - segment.StartTime);
                distance = Math.Min(distance, Math.Abs(time - segment.EndTime));
                if (distance < minDistance)
                {
                    segmentIndex = i;
                    minDistance = distance;
                }
                else
                {
                    break;
                }
            }
            // With no stored segments, segmentIndex stays -1 and the indexer throws.
            return _storedSegments[segmentIndex];
        }

        /// <summary>
        /// Returns null for an index outside the list, which lets callers probe neighbouring
        /// segments without checking bounds.
        /// </summary>
        private IScan[] GetScansBySegmentIndex(int index)
        {
            return (index.InArrayRange(_storedSegments.Count)) ? GetScans(_storedSegments[index]) : null;
        }

        /// <summary>
        /// Records the calling thread, so that GetStream hands the shared stream only to that
        /// thread and gives other threads their own streams.
        /// </summary>
        protected void BeginLongWork()
        {
            _longWorkThreadId = Thread.CurrentThread.ManagedThreadId;
            _isLongWork = true;
        }

        protected void EndLongWork()
        {
            _isLongWork = false;
            if (_tmpStream != null)
            {
                _tmpStream.Close();
                _tmpStream = null;
            }
        }

        /// <summary>
        /// The method's IsCentroid flag chooses which record layout is read for every scan in the
        /// file.
        /// </summary>
        protected Func<BinaryReader, IScan> GetScanReader(bool isCentroid)
        {
            return isCentroid ? (Func<BinaryReader,IScan>)MSRecordUtils.ReadCentroid : MSRecordUtils.ReadProfile;
        }

        /// <summary>
        /// Closes a stream that GetStream opened for a single call, but leaves the shared long-work
        /// stream open for the next read.
        /// </summary>
        protected void FreeStream(Stream stream)
        {
            if (!ReferenceEquals(_tmpStream, stream) && stream != null) stream.Close();
        }

        protected Stream GetStream()
        {
            // During long work every call from the thread that began it gets the same stream,
            // and FreeStream leaves that stream open. Otherwise each call opens a new file stream,
            // which the caller must pass back to FreeStream.
            return !_isLongWork || _longWorkThreadId != Thread.CurrentThread.ManagedThreadId
                ? CreateFileStream()
                : (_tmpStream ?? (_tmpStream = CreateFileStream()));
        }

        /// <summary>
        /// Opens the file read-only, with FileShare.ReadWrite so that other handles to it may read
        /// or write at the same time. Subclasses may open a different stream.
        /// </summary>
        protected virtual Stream CreateFileStream()
        {
            return new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Only streams opened after this call use the new name; Provider reports it at once.
        /// </summary>
        protected void SetNewFileName(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Returns the scan with the nearest BeginTime, stopping at the first scan that is no
        /// closer, so the scans must be in ascending time order. With times 1, 2 and 3 and a target
        /// of 2.4, the distances are 1.4, 0.4 and 0.6, giving num 1. An empty array leaves num at
        /// -1 and the indexer throws.
        /// </summary>
        public static IScan GetScanByTime(IScan[] scans, float time, out int num)
        {
            num = -1;
            var minDistance = float.MaxValue;
            for (var i = 0; i < scans.Length; i++)
            {
                var distance = Math.Abs(time - scans[i].BeginTime);
                if (distance < minDistance)
                {
                    num = i;
                    minDistance = distance;
                }
                else
                {
                    break;
                }
            }
            return scans[num];
        }

        /// <summary>
        /// Treats a neighbouring segment that does not exist, and so yields a null array, as having
        /// no match.
        /// </summary>
        private static IScan GetScanByTimeSafe(IScan[] scans, float time, IList<uint> scanIds)
        {
            if (scans == null) return null;
            int i;
            return GetScanByTime(scans, time, scanIds, out i);
        }

        /// <summary>
        /// Like the search above, but scans whose id is not in scanIds are skipped and do not end
        /// the search; the early stop applies only among matching scans. The result is null when
        /// none match.
        /// </summary>
        public static IScan GetScanByTime(IScan[] scans, float time, IList<uint> scanIds, out int num)
        {
            num = -1;
            var minDistance = float.MaxValue;
            for (var i = 0; i < scans.Length; i++)
            {
                if (scanIds.Contains(scans[i].GetScanId()))
                {
                    var distance = Math.Abs(time - scans[i].BeginTime);
                    if (distance < minDistance)
                    {
                        num = i;
                        minDistance = distance;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return (num > -1) ? scans[num] : null;
        }

        /// <summary>
        /// Locking the segment itself stops two threads from loading the same segment at once,
        /// while other segments can still load in parallel. A stream is taken and freed even when
        /// the scans are already loaded.
        /// </summary>
        private IScan[] GetScans(StoredSegment storedSegment)
        {
            lock (storedSegment)
            {
                var stream = GetStream();
                var scans = storedSegment.Scans ??
                            (storedSegment.Scans = LoadScans(storedSegment, stream, GetScanReader(DeviceMethod.IsCentroid)));
                // Every access registers the segment with the cache, whether it was just loaded or
                // was already in memory.
                _cache.Add(storedSegment);
                FreeStream(stream);
                return scans;
            }
        }

        /// <summary>
        /// Reads RawCount raw records from the segment's file position and groups them. A group
        /// ends at a record whose NumScanInClassicMode is above zero, and each group is merged into
        /// one scan. Raw flags 0,0,1,0,1 give two scans, built from three raws and two raws.
        /// </summary>
        private IScan[] LoadScans(StoredSegment segment, Stream stream, Func<BinaryReader, IScan> readScan)
        {
            stream.Position = segment.Position;
            using (var br = GetBinaryReader(stream))
            {
                var sorted = new IScan[segment.Count];
                var raws = new IScan[segment.RawCount];
                var iSorted = 0;
                var pointCount = 0;
                var rawCount = 0;
                for (var irRaw = 0; irRaw < segment.RawCount; irRaw++)
                {
                    var raw = readScan(br);
                    raws[rawCount++] = raw;
                    pointCount += raw.Count;
                    if (raw.NumScanInClassicMode > 0)
                    {
                        // The merged scan is numbered from the segment's StartScanNumber plus its
                        // index in the segment, and takes the BeginTime of the group's first raw.
                        // The raws buffer is then reused from index 0.
                        sorted[iSorted] = StoredSegment.Merge(raws, rawCount, pointCount, segment.StartScanNumber + iSorted, raws[0].BeginTime);
                        iSorted++;
                        pointCount = 0;
                        rawCount = 0;
                    }
                }
                return sorted;
            }
        }

        /// <summary>
        /// Перебор всех сканов 
        /// </summary>
        public virtual IEnumerable<IScan> EnumerateAllScans()
        {
            // Because this is an iterator, the lock and long-work mode stay in force between
            // yields, until the caller finishes iterating or disposes the enumerator.
            lock (_lockObject)
            {
                BeginLongWork();
                foreach (var storedSegment in _storedSegments)
                {
                    var scans = GetScans(storedSegment);
                    foreach (var scan in scans)
                        yield return scan;
                }
                EndLongWork();
            }
        }

        /// <summary>
        /// Перебор сканов заданного диапазона времени
        /// </summary>
        public virtual IEnumerable<IScan> EnumerateScansByTime(float startTime, float endTime)
        {
            // A range that does not overlap the file's range yields nothing and neither takes the
            // lock nor opens a stream.
            if (!Validation.IsIntersect(StartTime, EndTime, startTime, endTime)) yield break;
            
            lock (_lockObject)
            {
                int segmentIndex;
                BeginLongWork();
                // Only the index matters here. The walk starts in the segment nearest startTime,
                // and later segments are read from their first scan.
                GetSegmentByTime(startTime, out segmentIndex);
                // Because prev starts at MaxValue, the first scan is always yielded. The walk then
                // continues while the distance to endTime does not grow.
                var prev = float.MaxValue;
                for (var i = segmentIndex; i < _storedSegments.Count; i++)
                {
                    var segment = _storedSegments[i];
                    var scans = GetScans(segment);
                    var first = (i == segmentIndex);
                    int n;
                    if (first)
                    {
                        GetScanByTime(scans, startTime, out n);
                    }
                    else
                    {
                        n = 0;
                    }
                    for (var i1 = n; i1 < scans.Length; i1++)
                    {
                        var distance = Math.Abs(endTime - scans[i1].BeginTime);
                        // With scans at 1 to 10 and a range of 3 to 6, the distances to 6 are 3,
                        // 2, 1 and 0, then 1 at scan 7, so scans 3 to 6 are returned. With an end
                        // time of 6.5, scans 6 and 7 are both 0.5 away; because only a strictly
                        // larger distance stops the walk, scan 7 is included as well.
                        if (distance > prev)
                        {
                            // Long work is ended here too, so the shared stream is closed.
                            EndLongWork();
                            yield break;
                        }
                        prev = distance;
                        yield return scans[i1];
                    }
                }
                EndLongWork();
            }
        }

        /// <summary>
        /// Получает скан по его времени. Если скан не найден, возвращает null
        /// </summary>
        public virtual IScan GetScanByTime(float time)
        {
            // Times outside the file's range return null without reading anything. Inside it, the
            // nearest segment is found first and then the nearest scan in that segment.
            if (!time.InRange(StartTime, EndTime)) return null;
            int num;
            var scans = GetScans(GetSegmentByTime(time, out num));
            return GetScanByTime(scans, time, out num);
        }

        /// <summary>
        /// Получает скан по его индексу. Если скан не найден, возвращает null
        /// </summary>
        /// <param name="index">Индекс искомого скана</param>
        public virtual IScan GetScanByIndex(int index)
        {
            // The index counts across all stored segments. It is reduced by each segment's Count
            // until it falls inside one; for counts 5 and 4, index 7 becomes scan 2 of the second
            // segment.
            if (!index.InArrayRange((int) TotalRealCount)) return null;
            foreach (var segment in StoredSegments)
            {
                if (index.InArrayRange((int) segment.Count))
                    return GetScans(segment)[index];
                index -= (int) segment.Count;
            }
            return null;
        }

        /// <summary>
        /// Получает скан по его времени для заданных скан-идентификаторов
        /// </summary>
        /// <param name="time">время</param>
        /// <param name="scanIds">скан-идентификаторы</param>
        public virtual IScan GetScanByTime(float time, IList<uint> scanIds)
        {
            // Unlike the time lookup without ids, there is no range check, so a time outside the
            // file's range falls to the nearest segment at either end.
            int segmentIndex;
            var scans = GetScans(GetSegmentByTime(time, out segmentIndex));

            int scanIndex;
            var scan = GetScanByTime(scans, time, scanIds, out scanIndex);
            if (scan == null)
            {
                // When no scan in the nearest segment has a matching id, the closer match from the
                // two adjacent segments is used, and the result is null if neither has one.
                var prevSegment = GetScansBySegmentIndex(segmentIndex - 1);
                var nextSegment = GetScansBySegmentIndex(segmentIndex + 1);
                return SelectMin(time, GetScanByTimeSafe(prevSegment, time, scanIds), GetScanByTimeSafe(nextSegment, time, scanIds));
            }
            // A match at either edge of the segment may have a closer match across the boundary,
            // so it is compared with the nearest match in the adjacent segment.
            if (scanIndex == 0)
            {
                return SelectMin(time, scan, GetScanByTimeSafe(GetScansBySegmentIndex(segmentIndex - 1), time, scanIds));
            }
            return scanIndex == scans.Length - 1 ? 
                SelectMin(time, scan, GetScanByTimeSafe(GetScansBySegmentIndex(segmentIndex + 1), time, scanIds)) : 
                scan;
        }

        /// <summary>
        /// Null candidates are ignored. On equal distance the earlier argument is kept, and null is
        /// returned when all candidates are null.
        /// </summary>
        private IScan SelectMin(float time, params IScan[] scans)
        {
            var distance = float.MaxValue;
            IScan result = null;
            foreach (var scan in scans.Where(a => a != null))
            {
                var t = Math.Abs(scan.BeginTime - time);
                if (t < distance)
                {
                    distance = t;
                    result = scan;
                }
            }
            return result;
        }

        public virtual MidScan GetMidScan(float startTime, float endTime)
        {
            if (!Validation.IsIntersect(StartTime, EndTime, startTime, endTime)) return null;
            
            // Centroid data is binned by mass rounded to a whole number, and profile data by mass
            // rounded to three decimals. Only the chosen branch enumerates the scans.
            return DeviceMethod.IsCentroid ?
                        GetMidCentroidScan(EnumerateScansByTime(startTime, endTime)) :
                        GetMidProfileScan(EnumerateScansByTime(startTime, endTime));
        }

        /// <summary>
        /// Uses the first scan's masses as a fixed grid and adds to each grid point the response of
        /// a later scan's point that lies within 0.001 of it. Each sum is divided by the total
        /// number of scans, so for responses 6, none and 3 the average is 9/3 = 3. The result takes
        /// its number and start time from the first scan and its end number and time from the last,
        /// and it is null for an empty sequence.
        /// </summary>
        public static MidScan GetMidProfileScanHomogen(IEnumerable<IScan> scans)
        {
#pragma warning disable 1591
            IScan scan = null;
            float[] masses = null;
            double[] responses = null;
            bool isFirst = true;
            int count = 0;
            var number = 0;
            var endTime = 0f;
            foreach (var s in scans)
            {
                number = s.Number;
                endTime = s.BeginTime;
                if (isFirst)
                {
                    scan = s;
                    masses = s.ArX.ToArray();
                    responses = Array.ConvertAll(s.ArY, p => (double)p);
                    isFirst = false;
                }
                else
                {
                    var lastIndexMass = 0;
                    for (var i = 0; i < masses.Length; i++)
                    {
                        var mass = masses[i];
                        var prev = double.NaN;
                        float val = float.NaN;
                        var firstScanStep = true;
                        // The search resumes just after the last matched point and stops once the
                        // distance stops shrinking, so both mass lists are expected in ascending
                        // order.
                        for (var i1 = lastIndexMass; i1 < s.Count; i1++)
                        {
                            var m = s.X(i1);
                            var distance = Math.Abs(m - mass);
                            if (firstScanStep)
                            {
                                prev = distance;
                                firstScanStep = false;
                            }
                            else if (distance < prev)
                            {
                                prev = distance;
                            }
                            else
                            {
                                break;
                            }
                            // A point counts only when it is within 0.001 of the grid mass. Grid
                            // masses without a match in this scan add nothing, but they are still
                            // divided by the full scan count.
                            if (Math.Abs(mass - m) < 0.001) 
                            {
                                val = s.ArY[i1];
                                lastIndexMass = i1 + 1;
                                break;
                            }
                        }
                        if (!float.IsNaN(val)) 
                        {
                            responses[i] += val;
                        }
                    }
                }
                count++;
            }
            if (responses == null) return null;
            var centroid = new CentroidScan
                               {
                                   ArX = masses,
                                   ArY = Array.ConvertAll(responses, a => (float)(a / count)),
                                   BeginTime = scan.BeginTime,
                                   Number = scan.Number,
                                   Count = masses.Length,
                                   NumSegment = scan.NumSegment,
                                   NumScanInGroup = scan.NumScanInGroup
                               };
            var midScan = new MidScan
                              {
                                  EndScanNumber = number,
                                  EndTime = endTime,
                                  Scan = centroid
                              };
            centroid.CalcStartEndMass();
            return midScan;

#pragma warning restore 1591
        }

        /// <summary>
        /// For example, masses 100.0004 and 100.0012 fall into the bins 100.000 and 100.001.
        /// </summary>
        public static MidScan GetMidProfileScan(IEnumerable<IScan> scans)
        {
            return GetMidCentroid(scans, 
                mass => Math.Round(mass, 3, MidpointRounding.AwayFromZero), 
                val => (float)val);
        }

        /// <summary>
        /// For example, masses 99.6 and 100.4 both round to 100 and share one bin.
        /// </summary>
        public static MidScan GetMidCentroidScan(IEnumerable<IScan> scans)
        {
            return GetMidCentroid(scans,
                                  mass => (int)Math.Round(mass, MidpointRounding.AwayFromZero),
                                  a => a);
        }

        /// <summary>
        /// Collects every point of every scan into bins keyed by the converted mass, then writes
        /// the bins in ascending key order. The first scan supplies the number, time and group
        /// fields, and the last scan supplies the end number and time. The result is null when
        /// there are no scans.
        /// </summary>
        private static MidScan GetMidCentroid<T>(IEnumerable<IScan> scans, Func<float, T> massConverter, Func<T, float> reverseConverter)
        {
            var dict = new Dictionary<T, SpectrMidle>();
            var scanCount = 0;
            IScan templateScan = null;
            var endScan = 0;
            var endTime = 0f;

            foreach (var scan in scans)
            {
                if (scanCount == 0) templateScan = scan;
                endScan = scan.Number;
                endTime = scan.BeginTime;
                scanCount++;
                for (var i = 0; i < scan.Count; i++)
                {
                    var scanmass = scan.X(i);
                    var mass = massConverter(scanmass);
                    SpectrMidle calc;
                    if (!dict.TryGetValue(mass, out calc))
                    {
                        dict[mass] = calc = new SpectrMidle();
                    }
                    calc.AddPoint(scanmass, scan.Y(i));
                }
            }

            if (templateScan != null)
            {
                var arrMass = new float[dict.Values.Count];
                var arrResp = new float[dict.Values.Count];
                var binIndex = 0;
                foreach (var pair in dict.OrderBy(a => a.Key))
                {
                    // When a bin reports its mass as NaN, the bin key converted back to float is
                    // used in its place.
                    arrMass[binIndex] = double.IsNaN(pair.Value.X) ? reverseConverter(pair.Key) : (float)pair.Value.X;
                    arrResp[binIndex] = (float)pair.Value.SumResponce(scanCount);
                    binIndex++;
                }
                var centroid = new CentroidScan
                                   {
                                       ArX = arrMass, ArY = arrResp,
                                       BeginTime = templateScan.BeginTime,
                                       Count = arrResp.Length,
                                       Number = templateScan.Number,
                                       NumSegment = templateScan.NumSegment,
                                       NumScanInGroup = templateScan.NumScanInGroup
                                   };
                var midScan = new MidScan
                                  {
                                      EndScanNumber = endScan,
                                      EndTime = endTime,
                                      Scan = centroid
                                  };
                centroid.CalcStartEndMass();
                return midScan;
            }
            return null;
        }
        #region IMSData Members

        /// <summary>
        /// Устройство-сканы
        /// </summary>
        public DeviceScan[] DeviceScans
        {
            get
            {
                // Built on first use by flattening the scans of every segment of the device
                // method, and then kept for later calls.
                return _deviceScans ?? (_deviceScans = DeviceMethod.Segments.SelectMany(a => a.Scans).ToArray());
            }
        }

        #endregion
    }
}
