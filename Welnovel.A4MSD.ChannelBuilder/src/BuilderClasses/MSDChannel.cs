/*
 * A mutable channel record carrying its time window, sampled X and Y series, and the rule data it
 * came from. CorrectFreq recomputes the sampling frequency from the Y count and the time span,
 * then flags the channel when any X sample strays from the evenly spaced time grid.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;

namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public class MSDChannel
    {
        public const double FreqFloatThreshold = 1.0d;
        public int Id {get; set;}
        public int RuleType { get; set; }
        public string Name { get; set; }
        public double Freq { get; set; }
        public bool IsFreqFloat { get; set; }
        public double StartTime { get; set; }
        public double EndTime { get; set; }
        public IList<double> Y { get; set; }
        public IList<double> X { get; set; }
		public ChinaComponent Component { get; set; }
        public Range[] Ranges { get; set; }
        public HashSet<uint> ScanIds { get; set; }
        public double[] SupportMasses { get; set; }
        /// <summary>
        /// Y must be set; for example, 61 points from StartTime 0 to EndTime 1 give Freq 60 / 60 =
        /// 1, so point i is expected at i / 60 + StartTime.
        /// </summary>
        public void CorrectFreq()
        {
            // Y.Count - 1 is the number of intervals between samples.
            Freq = (Y.Count - 1) / ((EndTime - StartTime) * 60);

            var freqInMin = Freq * 60;
            Func<int, double> GetRetentionTime = index => index / freqInMin + StartTime;
            // With the threshold at 1, the tolerance is 1/60; the first X further than that from
            // its grid time sets IsFreqFloat and ends the check, and the flag is never cleared
            // here.
            var timeStep = 1/(60*FreqFloatThreshold); 
            if (X != null)
            for (var i = 0; i < X.Count; i++)
            {
                var ft = GetRetentionTime(i);
                var delta = Math.Abs(ft - X[i]);
                if (delta > timeStep)
                {
                    IsFreqFloat = true;
                    return;
                }
            }
        }
    }
}
