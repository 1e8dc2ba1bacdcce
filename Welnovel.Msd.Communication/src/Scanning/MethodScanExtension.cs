/*
 * Turns a tune, a mass and, where needed, a scan rate into raw device words for RF, the DC
 * vernier, the rod offset and the prefilter. Rate-dependent offsets come from Line.X2Y over the
 * tune's slow and fast (rate, intercept) points. Mass-dependent terms use either (mass −
 * 1)/(MaxMass − 1) or Line.X2Y from IonOffsetMin to IonOffsetMax.
 */
using System;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    public static class MethodScanExtension
    {
        /// <summary>
        /// Mass 1 gives only the offset. Example: MassSlope 1, MaxMass 1001 and mass 501 give
        /// 0.5·65535 = 32767.5 plus the offset.
        /// </summary>
        public static ushort Rf(this Tune tune, double scanRate, double mass)
        {
            var rfOffset = Line.X2Y(tune.SlowScanRate, tune.SlowMassIntercept, tune.FastScanRate, tune.FastMassIntercept,
                                    scanRate);
            var result = (mass - 1)/
                         (tune.MaxMass - 1)*tune.MassSlope*ushort.MaxValue + rfOffset;
            return IntConverter.ToUInt16(result);
        }

        internal static ushort Vernier_Old(this Tune tune, double scanRate, double mass)
        {
            var vernierOffset = Line.X2Y(tune.SlowScanRate, tune.SlowResolutionIntercept, tune.FastScanRate,
                                         tune.FastResolutionIntercept, scanRate);
            // ushort.MaxValue/4 is integer division, so the base is 16383. The absolute value
            // keeps the result non-negative.
            var result = Math.Abs(ushort.MaxValue/4 - (mass - 1)/
                                  (tune.MaxMass - 1)*tune.ResolutionSlope*(ushort.MaxValue/4) - vernierOffset);
            return IntConverter.ToUInt16(result);
        }

        internal static ushort Vernier_New(this Tune tune, double scanRate, double mass, double rf)
        {
            var vernierOffset = Line.X2Y(tune.SlowScanRate, tune.SlowResolutionIntercept, tune.FastScanRate,
                                         tune.FastResolutionIntercept, scanRate);
            // Adds the RF word scaled by DcRfGain. Subtracting short.MinValue adds 32768, moving
            // the signed-centred value into the unsigned range.
            var result = rf*tune.DcRfGain + (mass - 1)/
                         (tune.MaxMass - 1)*tune.ResolutionSlope*ushort.MaxValue + vernierOffset - short.MinValue;
            return IntConverter.ToUInt16(result);
        }

        internal static short Rod_Old(this Tune tune, bool isNegativeIons, double mass)
        {
            var polarityOffset = isNegativeIons ? +3.18 : -3.18;
            // The mass axis here runs from 0 to MaxMass − 1, not from 1 as in Rf.
            var massOffset = Line.X2Y(0, tune.IonOffsetMin, tune.MaxMass - 1, tune.IonOffsetMax, mass);
            return IntConverter.ToInt16((polarityOffset + massOffset)*short.MaxValue/100.0);
        }

        internal static short Rod_New(this Tune tune, bool isNegativeIons, double mass)
        {
            var polarityOffset = isNegativeIons ? +3.18 : -3.18;
            var massOffset = Line.X2Y(0, tune.IonOffsetMin, tune.MaxMass - 1, tune.IonOffsetMax, mass);
            // Same offset as Rod_Old with a different scale: a total of 1.0 gives 327.67 in
            // Rod_Old but about 412.1 here.
            return IntConverter.ToInt16((polarityOffset + massOffset)*(int)(short.MaxValue + 1)/79.51);
        }

        internal static short Prefilter_Vx(this Tune tune, bool isNegativeIons, double mass)
        {
            var polarityOffset = isNegativeIons ? 2.98 : -2.98;
            var massOffset = Line.X2Y(0, tune.IonOffsetMin, tune.MaxMass - 1, tune.IonOffsetMax, mass);
            // The offset is scaled by −32768/130, so this and Prefilter_V3 produce words of
            // opposite sign for the same tune.
            return IntConverter.ToInt16((polarityOffset + massOffset + tune.PrefilterOffset)/130.0*
                                        (-(int)(short.MaxValue + 1)));
        }

        internal static short Prefilter_V3(this Tune tune, bool isNegativeIons, double mass)
        {
            var polarityOffset = isNegativeIons ? 2.98 : -2.98;
            var massOffset = Line.X2Y(0, tune.IonOffsetMin, tune.MaxMass - 1, tune.IonOffsetMax, mass);
            return IntConverter.ToInt16((polarityOffset + massOffset + tune.PrefilterOffset)/130.0*
                                        (int)(short.MaxValue + 1));
        }
    }
}
