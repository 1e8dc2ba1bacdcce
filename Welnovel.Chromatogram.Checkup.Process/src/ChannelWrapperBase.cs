using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// Wraps one channel for the noise, drift and detection-limit checks. Results are kept in
    /// Channel.Extras (as PeakWrapperBase keeps its results in Peak.Extras), so they go into the report.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Name}")]
    public class ChannelWrapperBase : WrapperBase
    {
        public Channel Channel { get; private set; }

        /// <summary>
        /// The channel is held, not copied, so every property setter writes into that channel's
        /// Extras.
        /// </summary>
        public ChannelWrapperBase(Channel channel)
        {
            Channel = channel;
        }

        public string Name { get { return Channel.Name; } }
        public bool IsIntegrable { get { return Channel.IsIntegrable; } }
        public IList<double> Data { get { return Channel.Samples.Data; } }
        public double StartTime { get { return Channel.Samples.StartTime; } }
        public double EndTime { get { return Channel.Samples.EndTime; } }
        public double Frequency { get { return Channel.Samples.Frequency; } }

        public int TimeToIndex(double time, bool ignoreStartTime = false)
        {
            return Channel.Samples.TimeToIndex(time, ignoreStartTime);
        }

        public double IndexToTime(int index, bool ignoreStartTime = false)
        {
            return Channel.Samples.IndexToTime(index, ignoreStartTime);
        }

        /// <summary>Writes the channel's detector details into its extras, so a copy of the extras holds them.</summary>
        public void Init()
        {
            // Each self-assignment reads the stored value, or the empty-string default when it is
            // absent, and writes it back. This stores the entry even when it was missing.
            Modification = Modification;
            SerialNumber = SerialNumber;
        }

        public string Modification
        {
            // The Extras key comes from the running accessor through reflection. Each get and set
            // call must therefore stay in its own accessor body, because moving it into a shared
            // helper would change the method that is passed.
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, string.Empty); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        public string SerialNumber
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, string.Empty); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        /// <summary>
        /// The attribute's value repeats the getter default: 0 for the interval bounds, NaN for the
        /// measured values and true for the flags.
        /// </summary>
        [NoiseClearable(0d)]
        public double BeginNoiseInterval
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, 0d); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(0d)]
        public double EndNoiseInterval
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, 0d); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        /// <summary>
        /// Measured values default to NaN, unlike the interval bounds, which default to 0.
        /// </summary>
        [NoiseClearable(double.NaN)]
        public double NoiseInVolts
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double NoiseInMillivoltsOriginal
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double NoiseInAmpers
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double GaugeInVolts
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_GaugeInVolts); }
        }

        [NoiseClearable(double.NaN)]
        public double GaugeInAmpers
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_GaugeInAmpers); }
        }

        [NoiseClearable(double.NaN)]
        public double DriftInVolts
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double DriftInAmpers
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double NoiseNormative
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        [NoiseClearable(double.NaN)]
        public double DriftNormative
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, ""); }
        }

        /// <summary>
        /// With the true default, a channel that has no stored result reads as within the norm.
        /// </summary>
        [NoiseClearable(true)]
        public bool IsNoiseNormal
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, true); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_IsNoiseNormal); }
        }

        [NoiseClearable(true)]
        public bool IsDriftNormal
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, true); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_IsDriftNormal); }
        }

        [NoiseClearable(true)]
        public bool IsGaugeNormal
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, true); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_IsGaugeNormal); }
        }

        /// <summary>
        /// The detection limits carry CheckupClearable rather than NoiseClearable, which puts them
        /// in a separate group from the noise and drift results.
        /// </summary>
        [CheckupClearable(double.NaN)]
        public double DetectingLimit
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_DetectingLimit); }
        }

        [CheckupClearable(double.NaN)]
        public double CheckupAverageDetectingLimit
        {
            get { return GetValue(MethodBase.GetCurrentMethod(), Channel.Extras, double.NaN); }
            set { Setvalue(MethodBase.GetCurrentMethod(), Channel.Extras, value, Resources.ChannelWrapperBase_CheckupAverageDetectingLimit); }
        }
    }
}
