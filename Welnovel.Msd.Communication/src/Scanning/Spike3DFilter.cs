/*
 * Removes isolated nonzero ADC samples by checking each scan against its own neighbouring samples
 * and against the previous and next scans that share its segment and scan index. Run copies each
 * incoming scan into a pooled object and queues it. Run1 releases the head of the queue once a
 * related later scan is queued or a related earlier one is kept. It writes the filtered result
 * into the caller's scan, and Run calls onRan for each release. A change of segment or the end of
 * data drains the queue without waiting and returns all held scans to the pool.
 */
using Welnovel.Msd.Communication.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Scanning
{
    internal class Spike3DFilter
    {
        private const int Zero = 0;
        /// <summary>
        /// Scans waiting to be filtered, in arrival order.
        /// </summary>
        private readonly Queue<ScanBuilded> _newScans = new Queue<ScanBuilded>(0x40);
        /// <summary>
        /// The last released scan for each segment and scan index pair, kept as the previous
        /// neighbour; Run1 leaves at most one per pair.
        /// </summary>
        private readonly List<ScanBuilded> _oldScans = new List<ScanBuilded>(0x40);
        private readonly ObjectPool<ScanBuilded> _poolScans = new ObjectPool<ScanBuilded>(() => new ScanBuilded(), scan => scan.Clear());

        private static int GetItem(IList<int> items, int index)
        {
            if ((items != null) && ((index >= 0) && (index < items.Count)))
            {
                return items[index];
            }
            // Missing lists and out-of-range indices count as zero, so the edges of a scan and
            // absent neighbour scans look empty.
            return 0;
        }

        private static IEnumerable<int> Filter(IList<int> prevItems, IList<int> currItems, IList<int> nextItems, Spike3DFilterOp operation)
        {
            for (int index = 0; index < currItems.Count; index++)
            {
                // Zero samples pass through unchanged.
                if (currItems[index] == 0)
                {
                    yield return 0;
                    continue;
                }
                // c is true when a neighbouring sample in the same scan is nonzero. Example:
                // current [0, 5, 0] with no neighbour scans becomes [0, 0, 0], while [4, 5, 0] is
                // kept as it is.
                bool c = (Spike3DFilter.GetItem(currItems, index - 1) != 0) || (Spike3DFilter.GetItem(currItems, index + 1) != 0);
                // When a neighbour scan exists, And also requires a nonzero sample at the same
                // index in the previous or next scan, and Or accepts either condition. Any other
                // operation keeps c alone.
                if ((prevItems != null) || (nextItems != null))
                {
                    bool b = (Spike3DFilter.GetItem(prevItems, index) != 0) || (Spike3DFilter.GetItem(nextItems, index) != 0);
                    switch (operation)
                    {
                        case Spike3DFilterOp.And:
                            c &= b;
                            break;

                        case Spike3DFilterOp.Or:
                            c |= b;
                            break;
                    }
                }
                yield return c ? currItems[index] : 0;
            }
        }

        private static bool IsRelated(ScanBuilded scan1, ScanBuilded scan2) => 
            (scan1.SegmentIndex == scan2.SegmentIndex) && (scan1.ScanIndex == scan2.ScanIndex);

        private static void Copy(ScanBuilded fromScan, ScanBuilded toScan)
        {
            toScan.Time = fromScan.Time;
            toScan.SegmentIndex = fromScan.SegmentIndex;
            toScan.ScanIndex = fromScan.ScanIndex;
            toScan.MinMass = fromScan.MinMass;
            toScan.MaxMass = fromScan.MaxMass;
            toScan.IsSim = fromScan.IsSim;
            toScan.AdcValues.Clear();
            toScan.AdcValues.AddRange(fromScan.AdcValues);
            toScan.Values.Clear();
            toScan.Values.AddRange(fromScan.Values);
        }

        public void Clear()
        {
            foreach (ScanBuilded scan in this._newScans)
            {
                this._poolScans.PutObject(scan);
            }
            this._newScans.Clear();
            foreach (ScanBuilded scan2 in this._oldScans)
            {
                this._poolScans.PutObject(scan2);
            }
            this._oldScans.Clear();
        }

        private bool Run1(ScanBuilded result, bool canWait, Spike3DFilterOp operation)
        {
            if (this._newScans.Count <= 0)
            {
                return false;
            }
            ScanBuilded currScan = this._newScans.Peek();
            Func<ScanBuilded, bool> predicate = scan => Spike3DFilter.IsRelated(scan, currScan);
            // The next related scan is searched for anywhere later in the queue, because scans
            // with other scan indices can be interleaved.
            ScanBuilded nextScan = this._newScans.Skip(1).Where<ScanBuilded>(predicate).FirstOrDefault<ScanBuilded>();
            ScanBuilded prevScan = this._oldScans.Where<ScanBuilded>(predicate).SingleOrDefault<ScanBuilded>();
            // When waiting is allowed, a scan with no related neighbour on either side stays
            // queued. The first scan of each pair waits for its successor; later ones are released
            // using only the previous scan.
            if (canWait && ((nextScan == null) && (prevScan == null)))
            {
                return false;
            }
            // result is the scan passed to Run, the builder's _scan, so its data is overwritten by
            // the released scan before onRan processes it.
            Copy(currScan, result);
            IEnumerable<int> values = Filter((prevScan != null) ? prevScan.AdcValues : null, (currScan != null) ? currScan.AdcValues : null, (nextScan != null) ? nextScan.AdcValues : null, operation);
            result.AdcValues.Clear();
            result.AdcValues.AddRange(values);
            this._newScans.Dequeue();
            // The loop runs backward so that RemoveAt skips no items; the released scan then takes
            // its related predecessor's place.
            for (int i = this._oldScans.Count - 1; i >= 0; i--)
            {
                ScanBuilded item = this._oldScans[i];
                if (Spike3DFilter.IsRelated(item, currScan))
                {
                    this._oldScans.RemoveAt(i);
                    this._poolScans.PutObject(item);
                }
            }
            this._oldScans.Add(currScan);
            return true;
        }

        public void Run(ScanBuilded scan, bool add, Spike3DFilterOp operation, Action onRan)
        {
            ScanBuilded item = null;
            if (add)
            {
                // The incoming scan is copied first, because Run1 below writes released scans into
                // that same object.
                item = this._poolScans.GetObject();
                Copy(scan, item);
            }
            if (this._newScans.Count > 0)
            {
                // A new segment or the end of data flushes every queued scan without waiting.
                // Clear then returns all held scans to the pool, so neighbours never cross
                // segments. When add is false, the segment comparison is skipped.
                if (!add || (this._newScans.Peek().SegmentIndex != scan.SegmentIndex))
                {
                    while (this.Run1(scan, false, operation))
                    {
                        onRan();
                    }
                    this.Clear();
                }
            }
            if (!add)
            {
                return;
            }
            this._newScans.Enqueue(item);
            while (this.Run1(scan, true, operation))
            {
                onRan();
            }
        }
    }
}
