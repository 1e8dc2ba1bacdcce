/*
 * Wraps a DataSegment together with the scan number at which the segment starts and its array of
 * scans, and merges several scans into one. Position, Count, RawCount and the start and end times
 * are read from the wrapped segment on each access, while StartScanNumber and Scans are held here.
 * Merge copies the scans' intensities and masses, in list order, into a single pair of arrays
 * through CopyData.
 */
using System;
using System.Collections.Generic;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    
    public class StoredSegment
    {
        #region Fields

        private readonly DataSegment _dataSegment;

        #endregion Fields

        #region Properties

        public uint Position
        {
            get { return _dataSegment.Position; }
        }


        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int StartScanNumber { get; private set; }

        public uint Count
        {
            get { return _dataSegment.RealCount; }
        }

        internal uint RawCount
        {
            get { return _dataSegment.RawCount; }
        }

        public IScan[] Scans { get; set; }

        public float StartTime
        {
            get { return _dataSegment.StartTime; }
        }

        public float EndTime
        {
            get { return _dataSegment.EndTime; }
        }

        #endregion Properties

        #region C-tor

        public StoredSegment(DataSegment segment, int startScanNumber)
        {
            _dataSegment = segment;
            StartScanNumber = startScanNumber;
        }

        #endregion C-tor

        #region Methods
        /// <summary>
        /// Объединить сканы в один
        /// </summary>
        public static IScan Merge(IList<IScan> scans, int scansCount, int totalArCount, int scanNumber, float beginTime)
        {
            // When scansCount is 1 or less, no new scan is built: the first list item is
            // renumbered and returned as the same object.
            if (scansCount > 1)
            {
                var result = new CentroidScan
                {
                    Number = scanNumber,
                    Count = totalArCount,
                    BeginTime = beginTime
                };

                // totalArCount must be at least the sum of Count over the first scansCount scans,
                // since CopyData writes one element per sample; for two scans with Count 3 and 2
                // and totalArCount 5, the first fills indices 0–2 and the second 3–4.
                var arY = new float[totalArCount];
                var arX = new float[totalArCount];

                var position = 0;

                for (var i = 0; i < scansCount; i++)
                {
                    var scan = scans[i];

                    // Segment, group and classic-mode numbers come from the first scan only, the
                    // classic-mode number as its absolute value.
                    if(i == 0)
                    {
                        result.NumSegment = scan.NumSegment;
                        result.NumScanInGroup = scan.NumScanInGroup;
                        result.NumScanInClassicMode = Math.Abs(scan.NumScanInClassicMode);
                    }
                    
                    CopyData(scan, arY, arX, ref position);
                }

                result.ArY = arY;
                result.ArX = arX;

                result.CalcStartEndMass();
                return result;

            }

            scans[0].Number = scanNumber;

            return scans[0];
        }
        #endregion Methods

        /// <summary>
        /// position is shared across calls, so each source is appended after the previous one; X(i)
        /// gives the mass for sample i.
        /// </summary>
        private static void CopyData(IScan source, float[] arY, float[] arX, ref int position)
        {
            for (var i = 0; i < source.Count; i++)
            {
                arY[position] = source.ArY[i];
                // The post-increment comes after the Y write, so ArY and ArX at one index hold the
                // same sample.
                arX[position++] = source.X(i);
            }
        }
    }
}
