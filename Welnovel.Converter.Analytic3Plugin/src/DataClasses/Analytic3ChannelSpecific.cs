/*
 * Carries channel-specific values between this object and a Channel's Extras collection.
 * SelfToNative copies the ten nullable extra doubles and the extra string inherited from the base
 * class into Extras entries keyed "ExtraDouble0" to "ExtraDouble9" and "ExtraString".
 * SelfFromNative reads the same entries back and also sets IntervalBegin. Both methods cast
 * parentResult to Channel and return it unchanged.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3ChannelSpecific : SpecificBase
    {
        /// <summary>
        /// Each Writable attribute pairs a property with a name and a type string: "r8" on the
        /// nullable doubles and "boolean" on this flag.
        /// </summary>
        [Writable("is_hand_peaks", "boolean")]
        public bool IsHandPeaks { get; set; }

        [Writable("interval_begin", "r8")]
        public double? IntervalBegin { get; set; }

        [Writable("interval_end", "r8")]
        public double? IntervalEnd { get; set; }

        [Writable("noise", "r8")]
        public double? Noise { get; set; }

        [Writable("drift", "r8")]
        public double? Drift { get; set; }

        [Writable("dc", "r8")]
        public double? Dc { get; set; }

        [Writable("length_by_time", "r8")]
        public double? LengthByTime { get; set; }

        /// <summary>
        /// parentResult must be a Channel, or the cast throws InvalidCastException before any entry
        /// is written.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            Extras ce = ((Channel)parentResult).Extras;
            // A new Extra holding the key name and a 0.0 default is passed to ce.Item, and the
            // Value of the entry it returns is overwritten.
            var key = new Extra {Key = "ExtraDouble0", Value = 0.0};
            // A null base value is stored as 0.0, so after a round trip it cannot be told apart
            // from an explicit zero.
            ce.Item(key).Value = base.Extradouble0 ?? 0.0;
            key = new Extra {Key = "ExtraDouble1", Value = 0.0};
            ce.Item(key).Value = base.Extradouble1 ?? 0.0;
            key = new Extra {Key = "ExtraDouble2", Value = 0.0};
            ce.Item(key).Value = base.Extradouble2 ?? 0.0;
            key = new Extra {Key = "ExtraDouble3", Value = 0.0};
            ce.Item(key).Value = base.Extradouble3 ?? 0.0;
            key = new Extra {Key = "ExtraDouble4", Value = 0.0};
            ce.Item(key).Value = base.Extradouble4 ?? 0.0;
            key = new Extra {Key = "ExtraDouble5", Value = 0.0};
            ce.Item(key).Value = base.Extradouble5 ?? 0.0;
            key = new Extra {Key = "ExtraDouble6", Value = 0.0};
            ce.Item(key).Value = base.Extradouble6 ?? 0.0;
            key = new Extra {Key = "ExtraDouble7", Value = 0.0};
            ce.Item(key).Value = base.Extradouble7 ?? 0.0;
            key = new Extra {Key = "ExtraDouble8", Value = 0.0};
            ce.Item(key).Value = base.Extradouble8 ?? 0.0;
            key = new Extra {Key = "ExtraDouble9", Value = 0.0};
            ce.Item(key).Value = base.Extradouble9 ?? 0.0;
            key = new Extra {Key = "ExtraString", Value = ""};
            // ExtraString has no fallback, so a null string is stored as null.
            ce.Item(key).Value = base.ExtraString;
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            // IntervalBegin is the only property declared in this class that is filled here, and
            // it comes from the start time of the channel's samples.
            Channel cha = (Channel)parentResult;
            this.IntervalBegin = cha.Samples.StartTime;
            Extras ce = cha.Extras;
            var key = new Extra {Key = "ExtraDouble0", Value = 0.0};
            // The unboxing cast needs a boxed double. A boxed int throws InvalidCastException and
            // a null Value throws NullReferenceException.
            base.Extradouble0 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble1", Value = 0.0 };
            base.Extradouble1 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble2", Value = 0.0 };
            base.Extradouble2 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble3", Value = 0.0 };
            base.Extradouble3 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble4", Value = 0.0 };
            base.Extradouble4 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble5", Value = 0.0 };
            base.Extradouble5 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble6", Value = 0.0 };
            base.Extradouble6 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble7", Value = 0.0 };
            base.Extradouble7 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble8", Value = 0.0 };
            base.Extradouble8 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraDouble9", Value = 0.0 };
            base.Extradouble9 = (double)ce.Item(key).Value;
            key = new Extra { Key = "ExtraString", Value = "" };
            // A null Value yields a null ExtraString, while a non-string value throws
            // InvalidCastException.
            base.ExtraString = (string)ce.Item(key).Value;
            return parentResult;
        }

        protected override string GetId()
        {
            return "Analytic 3.x";
        }
    }
}
