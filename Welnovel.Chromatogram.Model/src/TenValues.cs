using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Десять пользовательских значений Value0..Value9, доступных и по номеру</summary>
    [Serializable]
    [DataContract]
    public class TenValues<T> : Item
    {
        /// <summary>
        /// Until set, each value holds default(T): null for reference types, 0 for numbers.
        /// </summary>
        internal const string Value0Prop = "Value0";
        /// <summary>
        /// All ten fields are serialized under their field names _value0.._value9, so renaming one
        /// changes how stored data is read.
        /// </summary>
        [DataMember]
        private T _value0;

        public T Value0
        {
            get { return _value0; }
            set { SetProperty(ref _value0, value, Value0Prop); }
        }

        internal const string Value1Prop = "Value1";
        [DataMember]
        private T _value1;

        public T Value1
        {
            get { return _value1; }
            set { SetProperty(ref _value1, value, Value1Prop); }
        }

        internal const string Value2Prop = "Value2";
        [DataMember]
        private T _value2;

        public T Value2
        {
            get { return _value2; }
            set { SetProperty(ref _value2, value, Value2Prop); }
        }

        internal const string Value3Prop = "Value3";
        [DataMember]
        private T _value3;

        public T Value3
        {
            get { return _value3; }
            set { SetProperty(ref _value3, value, Value3Prop); }
        }

        internal const string Value4Prop = "Value4";
        [DataMember]
        private T _value4;

        public T Value4
        {
            get { return _value4; }
            set { SetProperty(ref _value4, value, Value4Prop); }
        }

        internal const string Value5Prop = "Value5";
        [DataMember]
        private T _value5;

        public T Value5
        {
            get { return _value5; }
            set { SetProperty(ref _value5, value, Value5Prop); }
        }

        internal const string Value6Prop = "Value6";
        [DataMember]
        private T _value6;

        public T Value6
        {
            get { return _value6; }
            set { SetProperty(ref _value6, value, Value6Prop); }
        }

        internal const string Value7Prop = "Value7";
        [DataMember]
        private T _value7;

        public T Value7
        {
            get { return _value7; }
            set { SetProperty(ref _value7, value, Value7Prop); }
        }

        internal const string Value8Prop = "Value8";
        [DataMember]
        private T _value8;

        public T Value8
        {
            get { return _value8; }
            set { SetProperty(ref _value8, value, Value8Prop); }
        }

        internal const string Value9Prop = "Value9";
        [DataMember]
        private T _value9;

        public T Value9
        {
            get { return _value9; }
            set { SetProperty(ref _value9, value, Value9Prop); }
        }

        /// <summary>Значение по номеру 0..9</summary>
        public T this[int index]
        {
            // Index reads and writes go through the named properties, so a write at index 3 takes
            // the same SetProperty path as setting Value3.
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    case 2: return Value2;
                    case 3: return Value3;
                    case 4: return Value4;
                    case 5: return Value5;
                    case 6: return Value6;
                    case 7: return Value7;
                    case 8: return Value8;
                    case 9: return Value9;
                    // Any other index, negative included, throws ArgumentOutOfRangeException
                    // naming index.
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    case 2: Value2 = value; break;
                    case 3: Value3 = value; break;
                    case 4: Value4 = value; break;
                    case 5: Value5 = value; break;
                    case 6: Value6 = value; break;
                    case 7: Value7 = value; break;
                    case 8: Value8 = value; break;
                    case 9: Value9 = value; break;
                    // An out-of-range write throws before any value changes.
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
        }
    }
}
