/*
 * Holds one mass scan: its raw ADC integers, the converted double intensities, its segment and
 * scan indices, its time and its mass range. The mass range and the number of Values give
 * SamplesPerMass and the index-to-mass mapping. Tic, Profile and Centroids are computed from these
 * on each read. Instances are reused: Clear resets one, and Clone makes a copy with its own lists.
 */
using System;
using System.Linq;
 
namespace Welnovel.Msd.Communication.Scanning
{
    [Serializable]
    public class ScanBuilded
    {
        /// <summary>
        /// Both lists are created once with room for 0x1000 items and are only cleared and
        /// refilled, so AdcValues and Values always return the same list objects.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _adcValues = new System.Collections.Generic.List<int>(0x1000);
        private readonly System.Collections.Generic.List<double> _values = new System.Collections.Generic.List<double>(0x1000);

        public ScanBuilded(double minMass = 0, double maxMass = 0, bool isSim = false)
        {
            Clear();
            this.MinMass = minMass;
            this.MaxMass = maxMass;
            this.IsSim = isSim;
        }

        public ScanBuilded Clone()
        {
            ScanBuilded scan = new ScanBuilded(0.0, 0.0, false)
            {
                IsSim = this.IsSim,
                MaxMass = this.MaxMass,
                MinMass = this.MinMass,
                ScanIndex = this.ScanIndex,
                SegmentIndex = this.SegmentIndex,
                Time = this.Time
            };
            scan.Values.AddRange(this.Values);
            scan.AdcValues.AddRange(this.AdcValues);
            return scan;
        }

        internal void Clear()
        {
            TimeSpan zero = new TimeSpan(0);
            this.Time = zero;
            // -1 marks indices that no frame has set yet; the range checks in GetMethodScan reject
            // it.
            int notReceived = -1;
            this.ScanIndex = notReceived;
            this.SegmentIndex = notReceived;
            this.MaxMass = 0.0;
            this.MinMass = 0.0;
            this.IsSim = false;
            this.AdcValues.Clear();
            this.Values.Clear();
        }

        public System.Collections.Generic.List<int> AdcValues =>
            this._adcValues;

        public bool IsSim { get; internal set; }

        public double MaxMass { get; internal set; }

        public double MinMass { get; internal set; }

        public int ScanIndex { get; internal set; }

        public int SegmentIndex { get; internal set; }

        public System.TimeSpan Time { get; internal set; }

        public System.Collections.Generic.List<double> Values =>
            this._values;

        /// <summary>
        /// Example: 1000 values over masses 50 to 550 give 1000 / 500 = 2. When MaxMass equals
        /// MinMass, the double division gives infinity or NaN instead of throwing.
        /// </summary>
        public double SamplesPerMass =>
            this.Values.Count / (this.MaxMass - this.MinMass);

        /// <summary>
        /// A new Line is built on each read from the current MinMass, MaxMass and Values.Count, so
        /// a Func taken earlier keeps the ends it was built with.
        /// </summary>
        public System.Func<double, double> ValuesIndexToMass =>
            new System.Func<double, double>(this.ValuesIndexToMassInternal.X2Y);

        /// <summary>
        /// The Line is given the points (0, MinMass) and (Count, MaxMass), and X2Y is evaluated at
        /// a value index.
        /// </summary>
        private Welnovel.Msd.Communication.Helpers.Line ValuesIndexToMassInternal =>
            new Welnovel.Msd.Communication.Helpers.Line(0.0, this.MinMass, (double) this.Values.Count, this.MaxMass);

        /// <summary>
        /// Example: values that sum to 200, at 2 samples per mass, give 200 / 2 = 100.
        /// </summary>
        public double Tic =>
            (this.Values.Sum() / this.SamplesPerMass);

        [Obsolete]
        public System.Collections.Generic.IEnumerable<float> Profile =>
            from value in this.Values select ((float) (value / this.SamplesPerMass));

        public System.Collections.Generic.IEnumerable<Centroid> Centroids
        {
            get
            {
                // Zero or negative mass bounds, or fewer than two values, yield no centroids.
                // Because the getter is lazy, this is checked only when enumeration starts.
                if ((this.MinMass <= 0.0) || (this.MaxMass <= 0.0) || (this.Values.Count <= 1))
                {
                    yield break;
                }
                Func<double, double> valuesIndexToMass = this.ValuesIndexToMass;
                if (this.IsSim)
                {
                    // A SIM scan is treated as a single peak over all of its values.
                    Centroid c = Centroid.Calc(this.Values, 0, this.Values.Count, valuesIndexToMass, this.SamplesPerMass);
                    if (c.IsValid)
                    {
                        yield return c;
                    }
                }
                else
                {
                    foreach (CentroidInterval interval in CentroidInterval.Split(this.Values))
                    {
                        // Index2 + 1 is passed as the bound, in the same way the SIM branch passes
                        // Values.Count with start 0, so each interval's last index is included.
                        Centroid c1 = Centroid.Calc(this.Values, interval.Index1, interval.Index2 + 1, valuesIndexToMass, this.SamplesPerMass);
                        if (c1.IsValid)
                        {
                            yield return c1;
                        }
                    }
                }
            }
        }
    }
}
