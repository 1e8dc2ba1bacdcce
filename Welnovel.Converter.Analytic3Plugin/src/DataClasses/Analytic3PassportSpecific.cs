/*
 * Carries the Analytic 3.x-specific passport fields to and from a Chromatogram. Plain fields map
 * onto chromatogram and Sample properties. CalGroup, the ten numbered doubles and ExtraString live
 * in the chromatogram's Extras under fixed keys, which both directions must spell identically. On
 * export, unset nullable values become their defaults. On import, the stored extra values are cast
 * back to string or double.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3PassportSpecific : PassportSpecificBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            Chromatogram.Model.Chromatogram chr = (Chromatogram.Model.Chromatogram)parentResult;
            chr.IsMethod = IsMethod;
            chr.Sample.SamplingPlace = SamplingPlace;
            // Analytic3Passport.SelfToNative also writes SamplingDate from its Date, so the value
            // that remains depends on which of the two runs last.
            chr.Sample.SamplingDate = SamplingDate;
            // Unset pressure and temperature are written as 0.
            chr.AmbientPressure = AmbientPressure.GetValueOrDefault();
            chr.AmbientTemperature = AmbientTemperature.GetValueOrDefault();
            // Each Extra pairs a key with a default value whose type matches the cast that
            // SelfFromNative later applies to that key.
            var extra = new Extra {Key = "Calgroup", Value = string.Empty};
            chr.Extras.Item(extra).Value = CalGroup;
            // IsDisabled is stored in the chromatogram's IsReject flag, which Analytic3Passport
            // also reads back into its own IsReject.
            chr.IsReject = IsDisabled;
            var ex = chr.Extras;
            extra = new Extra { Key = "ExtraDouble0", Value = 0.0 };
            // A null ExtradoubleN is stored as 0.0. For example, a null Extradouble3 is written as
            // 0.0 and reads back as 0.0, so an unset value cannot be told apart from zero after a
            // round trip.
            ex.Item(extra).Value = Extradouble0.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble1", Value = 0.0 };
            ex.Item(extra).Value = Extradouble1.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble2", Value = 0.0 };
            ex.Item(extra).Value = Extradouble2.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble3", Value = 0.0 };
            ex.Item(extra).Value = Extradouble3.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble4", Value = 0.0 };
            ex.Item(extra).Value = Extradouble4.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble5", Value = 0.0 };
            ex.Item(extra).Value = Extradouble5.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble6", Value = 0.0 };
            ex.Item(extra).Value = Extradouble6.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble7", Value = 0.0 };
            ex.Item(extra).Value = Extradouble7.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble8", Value = 0.0 };
            ex.Item(extra).Value = Extradouble8.GetValueOrDefault();
            extra = new Extra { Key = "ExtraDouble9", Value = 0.0 };
            ex.Item(extra).Value = Extradouble9.GetValueOrDefault();
            extra = new Extra { Key = "ExtraString", Value = "" };
            // ExtraString is stored as is, including null.
            ex.Item(extra).Value = ExtraString;
            return parentResult;
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            Chromatogram.Model.Chromatogram chr = (Chromatogram.Model.Chromatogram)parentResult;
            IsMethod = chr.IsMethod;
            SamplingPlace = chr.Sample.SamplingPlace;
            SamplingDate = chr.Sample.SamplingDate;
            AmbientPressure = chr.AmbientPressure;
            AmbientTemperature = chr.AmbientTemperature;
            var extra = new Extra { Key = "Calgroup", Value = string.Empty };
            // A null value casts to a null string, but a stored value of any other type throws
            // InvalidCastException.
            CalGroup = (string) chr.Extras.Item(extra).Value;
            IsDisabled = chr.IsReject;
            var ex = chr.Extras;
            extra = new Extra { Key = "ExtraDouble0", Value = 0.0 };
            // The (double) cast unboxes, so it works only for a boxed double. A boxed int or float
            // throws InvalidCastException, and null throws NullReferenceException.
            Extradouble0 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble1", Value = 0.0 };
            Extradouble1 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble2", Value = 0.0 };
            Extradouble2 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble3", Value = 0.0 };
            Extradouble3 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble4", Value = 0.0 };
            Extradouble4 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble5", Value = 0.0 };
            Extradouble5 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble6", Value = 0.0 };
            Extradouble6 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble7", Value = 0.0 };
            Extradouble7 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble8", Value = 0.0 };
            Extradouble8 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraDouble9", Value = 0.0 };
            Extradouble9 = (double)ex.Item(extra).Value;
            extra = new Extra { Key = "ExtraString", Value = "" };
            ExtraString = (string)ex.Item(extra).Value;
            return parentResult;
        }
        /// <summary>
        /// Returns the same identifier as Analytic3PeakSpecific.GetId.
        /// </summary>
        protected override string GetId()
        {
            return "Analytic 3.x";
        }

    }
}
