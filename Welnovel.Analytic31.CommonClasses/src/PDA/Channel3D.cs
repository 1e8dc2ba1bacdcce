/*
 * Holds the flat sample list of a channel that records one full wavelength scan after another,
 * each scan CountPerScan points long, so a flat index is scanNumber * CountPerScan + pointInScan.
 * Wavelengths run from StartScan to EndScan across one scan. Time advances one scan every 1 /
 * (Frequency * 60) units from StartTime. TimeToIndex, IndexToWave and GetStartEndIndex turn times
 * and wavelength bands into flat indices. The spectrum, fill and minimum methods use those indices
 * to cut scans or per-scan band means out of Data. EndTime and StepScan are cached on read.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public abstract class Channel3D
    {
        protected Channel3D()
        {
            Data = new List<float>();
        }

        public IList<float> Data { get; set; }

        public double Frequency { get; set; }

        public double StartTime { get; set; }

        /// <summary>
        /// EndTime is recomputed only when Data.Count differs from the count stored here; the
        /// initial -1 forces a computation on the first read.
        /// </summary>
        private int _lastDataCountForEndTime = -1;

        private double _endTime;

        public double EndTime
        {
            get
            {
                if (_lastDataCountForEndTime != Data.Count)
                {
                    _lastDataCountForEndTime = Data.Count;
                    // The division is in double. For example, 12000 points with CountPerScan 100
                    // and Frequency 2 give 12000 / 12000 = 1, so EndTime is StartTime + 1.
                    _endTime = StartTime + (Data.Count / (CountPerScan * Frequency * 60.0));
                }

                return _endTime;
            }
        }

        public double StartScan { get; set; }

        public double EndScan { get; set; }

        public int CountPerScan { get; set; }

        /// <summary>
        /// NaN means "not computed yet". After the first read the value is kept, so StartScan,
        /// EndScan and CountPerScan must be set before anything reads StepScan.
        /// </summary>
        private double _stepScan = double.NaN;

        public double StepScan
        {
            get
            {
                if (double.IsNaN(_stepScan))
                {
                    // For example, StartScan 200, EndScan 400 and CountPerScan 101 give a step of
                    // 200 / 100 = 2 between neighbouring points of a scan.
                    _stepScan = (EndScan - StartScan) / (CountPerScan - 1);
                }

                return _stepScan;
            }
        }

        public string Name { get; set; }

        public bool IsValidIndex(double index)
        {
            // The upper bound is exclusive. Index CountPerScan is the first point of the next scan.
            return index < CountPerScan && index >= 0;
        }

        public bool IsValidDataIndex(double index)
        {
            return index >= 0 && index < Data.Count;
        }

        /// <summary>
        /// Appends the mean of the band's points for each whole scan. It starts at scan number
        /// outData.Count, so calling again with the same list continues from the first scan not yet
        /// filled. If the band falls outside a scan, nothing is added.
        /// </summary>
        public void FillScanData(double value, double width, IList<double> outData)
        {
            int index1, index2;
            if (!GetStartEndIndex(value, width, out index1, out index2))
                return;

            var diff = (index2 - index1 + 1);
            // For example, with outData.Count 3, CountPerScan 100 and band indices 10..12, it
            // averages Data[310..312], then moves to 410..412. It stops at the first scan whose
            // band would reach past Data.Count.
            for (int i = outData.Count * CountPerScan + index1, j = outData.Count * CountPerScan + index2;
                 i < Data.Count && j < Data.Count;
                 i += CountPerScan, j += CountPerScan)
            {
                double mean = 0;
                for (int k = i; k <= j; k++)
                {
                    mean += Data[k];
                }
                mean = mean / diff;
                outData.Add(mean);
            }
        }

        /// <summary>
        /// Like FillScanData, but each appended value is the band mean minus the mean of the
        /// suppression band from the same scan. Both bands must map to valid in-scan indices, or
        /// nothing is appended.
        /// </summary>
        public void FillScanDataEx(double value, double width, double suppresionValue, double suppresionWidth, IList<double> outData)
        {
            int index1, index2, index3, index4;
            if (!GetStartEndIndex(value, width, out index1, out index2))
                return;

            if (!GetStartEndIndex(suppresionValue, suppresionWidth, out index3, out index4))
                return;

            var diff1 = (index2 - index1 + 1);
            var diff2 = (index4 - index3 + 1);

            for (int i = outData.Count * CountPerScan + index1,
                     j = outData.Count * CountPerScan + index2,
                     k = outData.Count * CountPerScan + index3,
                     l = outData.Count * CountPerScan + index4;
                 i < Data.Count && j < Data.Count && k < Data.Count && l < Data.Count;
                 i += CountPerScan, j += CountPerScan, k += CountPerScan, l += CountPerScan)
            {
                double mean1 = 0;
                double mean2 = 0;

                for (int k1 = i; k1 <= j; k1++)
                {
                    mean1 += Data[k1];
                }

                for (int k1 = k; k1 <= l; k1++)
                {
                    mean2 += Data[k1];
                }

                outData.Add(mean1 / diff1 - mean2 / diff2);
            }
        }

        /// <summary>
        /// Returns one scan as (wavelength, value) points, beginning at the scan nearest to time.
        /// The first index of the following scan must also be inside Data, so otherwise an empty
        /// list is returned.
        /// </summary>
        public List<Point> GetSpectr(double time)
        {
            var lineData = new List<Point>();
            var dataIndex1 = TimeToIndex(time);
            var dataIndex2 = CountPerScan + dataIndex1;
            if (IsValidDataIndex(dataIndex1) && IsValidDataIndex(dataIndex2))
            {
                for (int i = dataIndex1; i < dataIndex2; i++)
                {
                    var x = IndexToWave(i);
                    var y = Data[i];
                    lineData.Add(new Point(x, y));
                }
            }
            return lineData;
        }

        public List<double> GetSpectrY(double time)
        {
            var lineData = new List<double>();
            var dataIndex1 = TimeToIndex(time);
            var dataIndex2 = CountPerScan + dataIndex1;
            if (IsValidDataIndex(dataIndex1) && IsValidDataIndex(dataIndex2))
            {
                for (int i = dataIndex1; i < dataIndex2; i++)
                {
                    var y = Data[i];
                    lineData.Add(y);
                }
            }
            return lineData;
        }

        /// <summary>
        /// The wavelength axis of a single scan, the same for every time.
        /// </summary>
        public List<double> GetSpectrX()
        {
            var lineData = new List<double>(CountPerScan);
            for (int i = 0; i < CountPerScan; i++)
            {
                lineData.Add(IndexToWave(i));
            }
            return lineData;
        }

        /// <summary>
        /// Scans the flat range from the first point of the scan at time min to the first point of
        /// the scan at time max, across all wavelengths in between. It stays NaN if either end is
        /// outside Data or min lies after max.
        /// </summary>
        public double GetMinValue(double min, double max)
        {
            var dataIndex1 = TimeToIndex(min);
            var dataIndex2 = TimeToIndex(max);

            double mValue = double.NaN;
            if (IsValidDataIndex(dataIndex1) && IsValidDataIndex(dataIndex2))
            {
                for (int i = dataIndex1; i <= dataIndex2; i++)
                {
                    var y = Data[i];
                    if (double.IsNaN(mValue)) mValue = y;
                    else if (y < mValue) mValue = y;
                }
            }
            return mValue;
        }

        public bool GetStartEndIndex(double value, double width, out int index1, out int index2)
        {
            // A NaN width gives a one-point band, and a negative width counts as positive.
            var widthHalf = double.IsNaN(width) ? 0.0 : Math.Abs(width) / 2;
            // The band is given in wavelength units and mapped to a point index. The scale here
            // matches StepScan and IndexToWave.
            index1 = (int)Math.Round((value - StartScan - widthHalf) * (CountPerScan - 1) / (EndScan - StartScan), MidpointRounding.AwayFromZero);
            // For example, StartScan 200, EndScan 400, CountPerScan 101, value 250 and width 4
            // give round(48 * 100 / 200) = 24 and round(52 * 100 / 200) = 26. Both indices are
            // assigned even when false is returned.
            index2 = (int)Math.Round((value - StartScan + widthHalf) * (CountPerScan - 1) / (EndScan - StartScan), MidpointRounding.AwayFromZero);
            return IsValidIndex(index1) && IsValidIndex(index2);
        }

        public double IndexToWave(int index)
        {
            // Wraps a flat index to its place within a scan. With CountPerScan 101 and step 2 from
            // 200, index 125 becomes 24, which gives 248.
            var trueIndex = (index % CountPerScan);
            var wave = trueIndex * StepScan + StartScan;
            return wave;
        }

        /// <summary>
        /// No wrapping, so indices outside 0..CountPerScan-1 give wavelengths outside
        /// StartScan..EndScan.
        /// </summary>
        public double IndexToWaveUnlock(int index)
        {
            var wave = index * StepScan + StartScan;
            return wave;
        }

        public int WaveToIndex(double wave)
        {
            // Inverse of IndexToWaveUnlock with no range check; wavelengths below StartScan give
            // negative indices.
            var index = (int)Math.Round((wave - StartScan) / StepScan, MidpointRounding.AwayFromZero);
            return index;
        }

        /// <summary>
        /// Ближайшее значение
        /// </summary>
        public double NearestWave(double wave)
        {
            // Snaps to the wavelength grid. With StartScan 200 and step 2, 249.3 gives
            // round(24.65) = 25, which becomes 250.
            var index = WaveToIndex(wave);
            return IndexToWaveUnlock(index);
        }

        /// <summary>
        /// Ближайшее значение
        /// </summary>
        public double NearestTime(double time)
        {
            // TimeToIndex rounds to a whole scan and IndexToTime divides by CountPerScan again, so
            // the result is the start time of the nearest scan.
            var index = TimeToIndex(time);
            return IndexToTime(index);
        }

        public double IndexToTime(int index)
        {
            var time1 = StartTime;
            var freq = Frequency * 60;
            // A zero or negative Frequency maps every index to StartTime.
            if (freq <= 0) return time1;
            var time = index / (freq * CountPerScan) + time1;
            return time;
        }

        public int TimeToIndex(double time)
        {
            var time1 = StartTime;
            var freq = Frequency * 60;
            int countPerScan = CountPerScan;
            var index =
                (int)Math.Round((time - time1) * freq, MidpointRounding.AwayFromZero) * countPerScan;
            return index;
        }
    }
}
