/*
 * Stores a flat array of responses as a grid with one row per time point, each row holding
 * CountPerScan values spread from StartScan to EndScan. Row indexes convert to time through
 * Frequency and StartTime, and column indexes convert to scan values through the scan range.
 * TimeToChannel and ScanToChannel copy one row or one column into a Channel so it can be drawn as
 * a line. Simulate builds a sample grid.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart
{
    /// <summary>
    /// After the changed property, SetProperty receives the names of the computed properties that
    /// depend on it, such as EndTime and DurationTime for Data.
    /// </summary>
    public class Scans : Item
    {
        /// <summary>
        /// Unit label written to each channel filled by TimeToChannel or ScanToChannel.
        /// </summary>
        const string ResponseUnit = "мВ";

        private IList<Single> _data;
        /// <summary>
        /// Holds Frequency times 60. A row index divided by it gives time, so with Frequency 2
        /// there are 120 rows per time unit.
        /// </summary>
        private Double _frequency60;
        private Double _startTime;
        private int _countPerScan = 1;
        private Double _startScan;
        private Double _endScan;
        #region Properties

        #region Data
        internal const String DataProp = "Data";

        public IList<Single> Data {
            get { return _data; }
            set {
                // Null is stored as an empty array, so Data is never null; the constructor relies
                // on this path.
                SetProperty(ref _data, value ?? new Single[0], DataProp, EndTimeProp, DurationTimeProp);
            }
        }
        #endregion

        #region Frequency
        internal const String FrequencyProp = "Frequency";

        public Double Frequency {
            get { return _frequency60/60; }
            set {
                SetProperty(ref _frequency60, value*60, FrequencyProp, EndTimeProp, DurationTimeProp);
            }
        }
        #endregion

        #region StartTime
        internal const String StartTimeProp = "StartTime";

        public Double StartTime {
            get { return _startTime; }
            set { SetProperty(ref _startTime, value, StartTimeProp); }
        }
        #endregion

        #region EndTime
        internal const String EndTimeProp = "EndTime";

        public Double EndTime {
            // Integer division counts only complete rows. For example, 30,000,000 values with
            // CountPerScan 1000 give 30,000 rows, which at Frequency 2 end 250 units after
            // StartTime.
            get { return IndexXToTime(Data.Count/CountPerScan); }
        }
        #endregion

        #region DurationTime
        internal const String DurationTimeProp = "DurationTime";

        public Double DurationTime {
            get { return EndTime - StartTime; }
        }
        #endregion

        #region StartScan
        internal const String StartScanProp = "StartScan";

        public Double StartScan {
            get { return _startScan; }
            set { SetProperty(ref _startScan, value, StartScanProp, RangeScanProp); }
        }
        #endregion

        #region EndScan
        internal const String EndScanProp = "EndScan";

        public Double EndScan {
            get { return _endScan; }
            set { SetProperty(ref _endScan, value, EndScanProp, RangeScanProp); }
        }
        #endregion

        #region RangeScan
        internal const String RangeScanProp = "RangeScan";

        public Double RangeScan {
            get { return EndScan - StartScan; }
        }
        #endregion

        #region CountPerScan
        internal const String CountPerScanProp = "CountPerScan";

        public int CountPerScan {
            get { return _countPerScan; }
            // Zero or negative values become 1, which keeps EndTime's integer division from
            // throwing.
            set { SetProperty(ref _countPerScan, value > 0 ? value : 1, CountPerScanProp); }
        }
        #endregion
        #endregion

        public Scans()
        {
            Data = null;
        }

        #region Methods

        public Double IndexXToTime(int index, Boolean ignoreStartTime = false) {
            var startTime = ignoreStartTime ? 0 : StartTime;
            // A non-positive rate maps every index to the start time instead of dividing by zero.
            if (_frequency60 <= 0) {
                return startTime;
            }
            return index/_frequency60 + startTime;
        }

        /// <summary>
        /// startTime and the rate check are fixed when the delegate is made, but _frequency60 is
        /// read again on each call.
        /// </summary>
        public Func<int, double> IndexXToTimeDelegate(Boolean ignoreStartTime = false) {
            var startTime = ignoreStartTime ? 0 : StartTime;
            if (_frequency60 <= 0) {
                return index => startTime;
            }
            return index => index / _frequency60 + startTime;
        }

        public int TimeToIndexX(Double time, Boolean ignoreStartTime = false) {
            var startTime = ignoreStartTime ? 0 : StartTime;
            // Rounds half away from zero: at Frequency 2, a time 0.0125 after StartTime gives 1.5,
            // which becomes index 2. A zero rate maps every time to 0.
            return (int) Math.Round((time - startTime)*_frequency60, MidpointRounding.AwayFromZero);
        }

        public Double IndexYToScan(int index) {
            return Line.X2Y(0, StartScan, CountPerScan, EndScan, index);
        }

        public Func<int, Double> IndexYToScanDelegate()
        {
            // Built once, so later changes to StartScan, EndScan or CountPerScan do not reach the
            // delegate.
            var line = new Line(0, StartScan, CountPerScan, EndScan);
            return index => line.X2Y(index);
        }

        public int ScanToIndexY(Double scan) {
            // StartScan maps to 0 and EndScan to CountPerScan. With a range of 200 to 900 and 1000
            // values per scan, scan 550 gives 350/700*1000 = 500.
            return (int) Math.Round((scan - StartScan)/RangeScan*CountPerScan, MidpointRounding.AwayFromZero);
        }

        public void TimeToChannel(Double time, Channel channel) {
            var index = TimeToIndexX(time);
            var list2D = Data.AsList2D(CountPerScan);
            // An empty grid leaves the channel untouched.
            if (list2D.Count1 <= 0) {
                return;
            }
            // Times outside the data clamp to the first or last row.
            if (index < 0) {
                index = 0;
            } else if (index >= list2D.Count1) {
                index = list2D.Count1 - 1;
            }
            channel.IsIntegrable = false;
            channel.ResponseUnit = ResponseUnit;
            channel.Samples.StartTime = StartScan;
            // This is the reciprocal of one column's share of the scan range, times 60. Under the
            // index/(Frequency*60) rule of IndexXToTime, sample i then sits at StartScan +
            // i*RangeScan/CountPerScan, so sample 500 of 1000 over 200 to 900 sits at 550.
            channel.Samples.Frequency = CountPerScan/(RangeScan*60);
            channel.Name = IndexXToTime(index).ToString("g5");
            var data = channel.Samples.Data;
            // A writable array of the right length is reused. Otherwise a new one replaces it and
            // is read back, so the loop writes into the stored array.
            if (data.IsReadOnly || data.Count != list2D.Size2) {
                channel.Samples.Data = new Double[list2D.Size2];
                data = channel.Samples.Data;
            }
            for (var vindex = 0; vindex < data.Count; vindex++) {
                data[vindex] = list2D[index, vindex];
            }
        }

        public void ScanToChannel(Double scan, Channel channel) {
            var index = ScanToIndexY(scan);
            var list2D = Data.AsList2D(CountPerScan);
            if (list2D.Count1 <= 0) {
                return;
            }
            if (index < 0) {
                index = 0;
            } else if (index >= list2D.Size2) {
                // Scans outside the range clamp to the first or last column.
                index = list2D.Size2 - 1;
            }
            channel.IsIntegrable = false;
            channel.ResponseUnit = ResponseUnit;
            // This slice runs over time, so the channel takes this grid's StartTime and Frequency
            // directly.
            channel.Samples.StartTime = StartTime;
            channel.Samples.Frequency = Frequency;
            channel.Name = IndexYToScan(index).ToString("g5");
            var data = channel.Samples.Data;
            if (data.IsReadOnly || data.Count != list2D.Count1) {
                channel.Samples.Data = new Double[list2D.Count1];
                data = channel.Samples.Data;
            }
            for (var vindex = 0; vindex < data.Count; vindex++) {
                data[vindex] = list2D[vindex, index];
            }
        }
        #endregion

        #region Helper methods

        #region Simulate
        /// <summary>
        /// Builds 30,000 rows of 1000 values. timeCounter rises to 15,000 over the first half of
        /// the rows and falls back to 0, and each value is the smaller of it and scanCounter, so
        /// the surface rises from zero at the edges toward the middle column and the middle rows.
        /// </summary>
        public static Scans Simulate() {
            var scans = new Scans{
                                     Frequency = 2,
                                     CountPerScan = 1000,
                                     StartScan = 200,
                                     EndScan = 900
                                 };

            scans.Data = new Single[30000*scans.CountPerScan];
            var data = scans.Data.AsList2D(scans.CountPerScan);
            int timeCounter = 0;
            // scanCounter carries over between rows rather than resetting. Each row adds 500 and then
            // subtracts 500, so it returns to 0 by the end of the row.
            int scanCounter = 0;
            for (var index = 0; index < data.Count1; index++) {
                if (index < data.Count1 / 2) {
                    timeCounter++;
                }
                else {
                    timeCounter--;
                }
                for (var scan = 0; scan < data.Size2; scan++) {
                    if (scan < data.Size2/2) {
                        scanCounter++;
                    }else {
                        scanCounter--;
                    }
                    data[index, scan] = (Single) Math.Min(timeCounter, scanCounter);
                }
            }
            return scans;
        }
        #endregion
        #endregion
    }
}
