/*
 * Carries the per-peak values that Analytic3Component leaves out: identification, concentration
 * limits, effective volume, ten extra doubles and one extra string. SelfToNative expects the
 * chromatogram-and-peak array returned by Analytic3Component.SelfToNative and writes these values
 * into the peak. SelfFromNative expects the peak itself and reads them back. Both catch any
 * exception, log it and return parentResult, so a failure can leave the peak or the fields partly
 * written rather than propagating.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3ComponentSpecific : ComponentSpecificBase
    {
        #region Realization

        /// <summary>
        /// A parentResult that is not an array of at least two items is returned untouched, and
        /// nothing is written.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var parentResultArray = parentResult as object[];
                if (parentResultArray == null) return parentResult;
                if (parentResultArray.Length < 2) return parentResult;

                Peak parentPeak = (Peak)parentResultArray[1];

                // Codes not listed leave Identification as it was. Main also names this peak as
                // the chromatogram's basic quantitation peak, using the name the component has
                // already set on the peak.
                switch (IdentifyType)
                {
                    // Native Unidentified is written to the model as Usual.
                    case (int) Value.Unidentified: parentPeak.Identification = PeakIdentification.Usual; break;
                    case (int) Value.NotFount : parentPeak.Identification = PeakIdentification.Undetected; break;
                    case (int) Value.Undef : parentPeak.Identification = PeakIdentification.Usual; break;
                    case (int) Value.Main:
                        parentPeak.Identification = PeakIdentification.Usual;
                        ((Chromatogram.Model.Chromatogram)parentResultArray[0]).ProcessQuantitation.Basic = parentPeak.Name;
                        break;
                    case (int)Value.ByStandard: parentPeak.Identification = PeakIdentification.Reper; break;
                }
                
                // A missing limit becomes an infinity, with a positive maximum and a negative
                // minimum.
                parentPeak.Concentration.MaxLimit = MaxConcentration ?? Double.PositiveInfinity;
                parentPeak.Concentration.MinLimit = MinConcentration ?? Double.NegativeInfinity;
                parentPeak.Calculation.Volume.Value = EffVolume ?? 0;

                // A zero volume, including a missing EffVolume, falls back to the passport volume
                // of the nearest ChromatogramBase parent when it has one; the 1e-7 tolerance
                // counts tiny values as zero too. A null EffVolume with a passport volume of 1.5
                // gives 1.5.
                if (Math.Abs(parentPeak.Calculation.Volume.Value - 0) < 1e-7)
                {
                    var parentDuplex = GetParent<ChromatogramBase>();
                    if (parentDuplex != null)
                    {
                        if (parentDuplex.Passport.Volume != null)
                            parentPeak.Calculation.Volume.Value = (double) parentDuplex.Passport.Volume;
                    }
                }

                // Missing extra doubles become 0, while ExtraString is copied even when null.
                parentPeak.Doubles.Value0 = Extradouble0 ?? 0;
                parentPeak.Doubles.Value1 = Extradouble1 ?? 0;
                parentPeak.Doubles.Value2 = Extradouble2 ?? 0;
                parentPeak.Doubles.Value3 = Extradouble3 ?? 0;
                parentPeak.Doubles.Value4 = Extradouble4 ?? 0;
                parentPeak.Doubles.Value5 = Extradouble5 ?? 0;
                parentPeak.Doubles.Value6 = Extradouble6 ?? 0;
                parentPeak.Doubles.Value7 = Extradouble7 ?? 0;
                parentPeak.Doubles.Value8 = Extradouble8 ?? 0;
                parentPeak.Doubles.Value9 = Extradouble9 ?? 0;
                parentPeak.Strings.Value0 = ExtraString;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{C35ED6A8-5946-43D6-83C3-9D8A6EB7657F}");
            }
            return parentResult;
        }

        /// <summary>
        /// parentResult must be the model peak itself; a failing cast is caught and logged like any
        /// other exception.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                Peak parentPeak = (Peak)parentResult;

                // The model values that the switch above writes (Usual, Reper, Undetected) have
                // the numbers of the native codes Unidentified, ByStandard and NotFount, so the
                // value is stored as-is; Undef and Main, read as Usual, come back as Unidentified.
                IdentifyType = (int) parentPeak.Identification;
                // Limits left infinite by SelfToNative come back as infinities here, not as
                // missing values.
                MaxConcentration = parentPeak.Concentration.MaxLimit;
                MinConcentration = parentPeak.Concentration.MinLimit;
                // The volume read back is the one on the peak, which may be the passport fallback
                // rather than a value the component gave.
                EffVolume = parentPeak.Calculation.Volume.Value;

                Extradouble0 = parentPeak.Doubles.Value0;
                Extradouble1 = parentPeak.Doubles.Value1;
                Extradouble2 = parentPeak.Doubles.Value2;
                Extradouble3 = parentPeak.Doubles.Value3;
                Extradouble4 = parentPeak.Doubles.Value4;
                Extradouble5 = parentPeak.Doubles.Value5;
                Extradouble6 = parentPeak.Doubles.Value6;
                Extradouble7 = parentPeak.Doubles.Value7;
                Extradouble8 = parentPeak.Doubles.Value8;
                Extradouble9 = parentPeak.Doubles.Value9;

                ExtraString = parentPeak.Strings.Value0;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{D7BCA428-AF0C-4D10-8F31-3AED776BF84E}");
            }
            return parentResult;
        }

        /// <summary>
        /// A fixed identifier for this specific element.
        /// </summary>
        protected override string GetId()
        {
            return "Analytic 3.x";
        }

        #endregion Realization
    }
}
