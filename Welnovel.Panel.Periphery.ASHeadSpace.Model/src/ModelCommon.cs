/*
 * Converts method values such as minutes, seconds, volumes, speeds and temperatures into the
 * whole-number units the autosampler uses. Each conversion scales by one of the Multiplier
 * constants and rounds half away from zero. The same class formats bytes as hex text. PreCompile
 * flattens a vial sequence into PreCompiledVial records, carrying each main vial's channel and
 * delay onto the follow-on vials after it. The static constructor converts the default timings
 * once, so the AS defaults are set before any scheduling code reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public static class ModelCommon
    {
        /// <summary>
        /// The To* and *2ASTime methods multiply by these factors and the ASTime2* methods divide
        /// by them, so AS time counts seconds: 1.5 minutes becomes 90.
        /// </summary>
        public const double MultiplierSec = 1.0;
        public const double MultiplierMin = 60.0;
        public const double MultiplierSpeed = 13.333333333333334;
        public const double MultiplierSteps = 13.333333333333334;
        public const double MultiplierVolume = 800.0;
        public const double MultiplierTemp = 10.0;

        /// <summary>
        /// These defaults are treated as seconds: the static constructor divides them by 60 and
        /// Minutes2ASTime multiplies by 60 again, so ASDefaultDeviceTime ends as 27.
        /// </summary>
        public const double DefaultDeviceTime = 27;
        public const double DefaultSyringeMoveTime = 5;
        public const double DefaultMoveTime = 13;

        /// <summary>
        /// Left-pads with '0' to two characters per byte of count, and returns a longer string
        /// unchanged: "a" with count 2 becomes "000a".
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private static string AppendZero(string value, int count)
        {
            string result = value;
            count *= 2;
            for (; result.Length < count; result = "0" + result) ;
            return result;
        }

        /// <summary>
        /// Padding happens before upper-casing, so byte 10 gives 0x0A and ushort 255 gives 0x00FF.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private static string ReturnHexRezult(string value, int size)
        {
            return "0x" + AppendZero(value, size).ToUpper();
        }

        public static string ToHex(this byte value)
        {
            return ReturnHexRezult(Convert.ToString(value, 16), 1);
        }

        public static string ToHex(this ushort value)
        {
            return ReturnHexRezult(Convert.ToString(value, 16), 2);
        }

        public static string ToHex(this int value)
        {
            return ReturnHexRezult(Convert.ToString(value, 16), 4);
        }

        /// <summary>
        /// Returns true if any item lies within shift of value, bounds included: {10, 20} with
        /// value 23 and shift 3 matches 20. An empty list gives false.
        /// </summary>
        public static bool ContainsEx(this IEnumerable<int> list, int value, int shift)
        {
            foreach (int item in list)
            {
                if (Math.Abs(value - item) <= shift)
                    return true;
            }
            return false;
        }

        public static bool NewCompile { get; set; }

        public static int ASDefaultMoveTime { get; set; }

        public static int ASDefaultSyringeMoveTime { get; set; }

        public static int ASDefaultDeviceTime { get; set; }

        /// <summary>
        /// Runs once before the class is first used, filling the AS default times (27, 5 and 13)
        /// that ModelHelper reads when it builds a vial's ranges.
        /// </summary>
        static ModelCommon()
        {
            ASDefaultDeviceTime = Minutes2ASTime(DefaultDeviceTime / 60);
            ASDefaultSyringeMoveTime = Minutes2ASTime(DefaultSyringeMoveTime / 60);
            ASDefaultMoveTime = Minutes2ASTime(DefaultMoveTime / 60);
            NewCompile = true;
        }

        public static int Minutes2ASTime(this Parameter<double> value)
        {
            return Minutes2ASTime(value.Value);
        }

        /// <summary>
        /// Computes value * 60, rounded half away from zero: 1.5 minutes gives 90, and 0.0125
        /// minutes (0.75) gives 1.
        /// </summary>
        public static int Minutes2ASTime(this double value)
        {
            return (int)Math.Round(value * MultiplierMin, MidpointRounding.AwayFromZero);
        }

        public static int Sec2ASTime(this Parameter<double> value)
        {
            return Sec2ASTime(value.Value);
        }

        /// <summary>
        /// The multiplier is 1, so this only rounds: 2.5 gives 3 and -2.5 gives -3.
        /// </summary>
        public static int Sec2ASTime(this double value)
        {
            return (int)Math.Round(value * MultiplierSec, MidpointRounding.AwayFromZero);
        }

        #region PreCompiled

        /// <summary>
        /// Walks the vials in order. A vial with ChannelStart above 0 opens a group: its channel
        /// and DelayTime become current, and it is not IsDokol. A vial with ChannelStart 0 inherits
        /// the current channel and is marked IsDokol. Until the first main vial arrives, the
        /// channel and delay stay 0.
        /// </summary>
        public static IList<PreCompiledVial> PreCompile(this IEnumerable<ASVial> vials)
        {
            List<PreCompiledVial> compiledVials = new List<PreCompiledVial>();
            PreCompiledVial currentParent = null;
            byte currentChannel = 0;
            int delay = 0;
            foreach (ASVial vial in vials)
            {
                PreCompiledVial compiled = new PreCompiledVial()
                {
                    DeviceChannelStart = (byte)vial.ChannelStart,
                    RealAnalyseTime = vial.AnalyseTime,
                };
                if (vial.ChannelStart > 0)
                {
                    compiled.ChannelStart = (byte)vial.ChannelStart;
                    currentChannel = compiled.ChannelStart;
                    delay = vial.DelayTime;
                    compiled.IsDokol = false;
                }
                else
                {
                    compiled.ChannelStart = currentChannel;
                    compiled.IsDokol = true;
                }
                compiled.IncubationTime = vial.IncubationTime;
                compiled.EvaporatorNumber = (byte)vial.EvaporatorNumber;
                compiled.VialNumber = (byte)vial.VialNumber;
                compiled.AnalyseTime = vial.AnalyseTime + delay;
                // A follow-on vial overwrites the AnalyseTime of the entry just before it. For
                // example, a main vial on channel 2 with delay 10 and analyse 100 gets 110. A
                // following vial with delay 15 and analyse 80 gets channel 2 and 80 + 10 = 90, and
                // the main entry's AnalyseTime becomes 15.
                if (currentParent != null && compiled.IsDokol)
                    currentParent.AnalyseTime = vial.DelayTime;
                compiledVials.Add(compiled);
                currentParent = compiled;
            }
            return compiledVials;
        }
        #endregion

        /// <summary>
        /// MultiplierMin is a double, so fractions are kept: 90 gives 1.5.
        /// </summary>
        public static double ASTime2Minutes(this int value)
        {
            return value / MultiplierMin;
        }

        public static double ASTime2Sec(this int value)
        {
            return value / MultiplierSec;
        }

        /// <summary>
        /// Divides the scaled value by the syringe volume: 30 with volume 100 gives 4.
        /// </summary>
        public static int ToAsSpeed(this double value, double syringeVolume)
        {
            return (int)Math.Round(value * MultiplierSpeed / syringeVolume, MidpointRounding.AwayFromZero);
        }

        public static int ToAsSpeed(this double value, SyringeParam syringeParam)
        {
            return ToAsSpeed(value, syringeParam.SyringeVolume.Value);
        }

        public static int ToAsSpeed(this Parameter<double> value, SyringeParam syringeParam)
        {
            return ToAsSpeed(value.Value, syringeParam.SyringeVolume.Value);
        }

        public static int ToAsSteps(this int value)
        {
            return (int)Math.Round(value * MultiplierSteps, MidpointRounding.AwayFromZero);
        }

        public static int ToAsSteps(this Parameter<int> value)
        {
            return ToAsSteps(value.Value);
        }

        public static int ToAsTemperature(this Parameter<double> value)
        {
            return ToAsTemperature(value.Value);
        }

        public static int ToAsTemperature(this double value)
        {
            return (int)Math.Round(value * MultiplierTemp, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 2.5 with syringe volume 100 gives 2.5 * 800 / 100 = 20 steps.
        /// </summary>
        public static int ToSteps(this double value, double syringeVolume)
        {
            return (int)Math.Round(value * MultiplierVolume / syringeVolume, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Snaps a volume to the nearest amount that a whole number of steps delivers: 1.07 with
        /// volume 100 gives 8.56, which rounds to 9 steps and converts back to 1.125.
        /// </summary>
        public static double Discrete(this double value, double syringeVolume)
        {
            return ToSteps(value, syringeVolume) * syringeVolume / MultiplierVolume;
        }

        public static int ToSteps(this Parameter<double> value, SyringeParam syringeParam)
        {
            return ToSteps(value.Value, syringeParam.SyringeVolume.Value);
        }

        /// <summary>
        /// Joins the bytes as hex with commas and cuts the trailing comma: {10, 255} gives
        /// "0x0A,0xFF". Both null and an empty array give an empty string.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public static string ToStringEx(this byte[] ar)
        {
            if (ar == null)
                return String.Empty;
            var result = new System.Text.StringBuilder();
            foreach (var b in ar)
            {
                result.Append(b.ToHex() + ",");
            }
            return result.Length <= 2 ? result.ToString() : result.ToString(0, result.Length - 1);
        }

        /// <summary>
        /// Reading past the end of mus throws IndexOutOfRangeException.
        /// </summary>
        public static T[] SubArray<T>(this T[] mus, int startIndex, int length)
        {
            T[] result = new T[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = mus[i + startIndex];
            }
            return result;
        }
    }

    /// <summary>
    /// One flattened vial from PreCompile. DeviceChannelStart and RealAnalyseTime keep the vial's
    /// raw values, while ChannelStart and AnalyseTime hold the inherited channel and the
    /// delay-adjusted time. PreCompile leaves StartTime unset.
    /// </summary>
    public class PreCompiledVial
    {
        public byte VialNumber { get; set; }

        public int IncubationTime { get; set; }

        public byte EvaporatorNumber { get; set; }

        public byte DeviceChannelStart { get; set; }

        public int AnalyseTime { get; set; }

        public int RealAnalyseTime { get; set; }

        public int StartTime { get; set; }

        public byte ChannelStart { get; set; }

        public bool IsDokol { get; set; }
    }
}
