/*
 * Reduces a run of sampled intensities to one peak. The peak's mass is the intensity-weighted mean
 * of the sample masses, and its value is the summed intensity divided by samples per mass unit.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Scanning
{
    public struct Centroid
    {
        public readonly float Mass;
        public readonly float Value;

        /// <summary>
        /// An empty range or all-zero values give 0/0, which makes Mass NaN, and NaN fails this
        /// check.
        /// </summary>
        internal bool IsValid
        {
            get { return Mass > 0; }
        }

        /// <summary>
        /// Sums from index1 up to but not including index2. Example: values 1 and 3 at masses 10
        /// and 11 give weight 43 and sum 4, so Mass is 10.75; with samplesPerMass 2, Value is 2.
        /// </summary>
        internal static Centroid Calc(IList<double> values, int index1, int index2, Func<double, double> indexToMass,
                                      double samplesPerMass)
        {
            var weight = 0.0;
            var sum = 0.0;
            for (var i = index1; i < index2; i++)
            {
                weight += values[i]*indexToMass(i);
                sum += values[i];
            }
            return new Centroid((float) (weight/sum), (float) (sum/samplesPerMass));
        }

        private Centroid(float mass, float value)
        {
            Mass = mass;
            Value = value;
        }
    }
}
