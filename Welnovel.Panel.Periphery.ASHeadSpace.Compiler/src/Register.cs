/*
 * A 32-bit register value plus a marker of how much of it is undefined. ToString replaces each
 * undefined byte with two '#' characters in the hex output. Any assignment to Value resets the
 * marker to None.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Register
    {
        private int _value;

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Undefined = Undefined.None;
            }
        }

        public Undefined Undefined { get; set;}

        public Register(int value, Undefined undefined = Undefined.None)
        {
            // Undefined is assigned after Value because the Value setter resets it to None.
            Value = value;
            Undefined = undefined;
        }

        public Register(uint value, Undefined undefined = Undefined.None)
        {
            Value = (int)value;
            Undefined = undefined;
        }

        /// <summary>
        /// Value stays 0 and the whole register is marked undefined.
        /// </summary>
        public Register()
        {
            Undefined = Undefined.All;
        }

        public uint SubValue(int startBit,int stopBit)
        {
           // Shifting left by 31 - stopBit drops the bits above stopBit, and the unsigned shifts
           // then return bits startBit to stopBit, inclusive. For 0x12345678, SubValue(8, 15)
           // shifts left by 16 to give 0x56780000, right by 16 to give 0x5678, and right by 8 to
           // give 0x56.
           return (uint)(Value<<(31-stopBit))>>(31-stopBit)>>startBit;
        }

        public uint High => SubValue(16,31);

        public uint HighH => SubValue(24 ,31);
        public uint HighL => SubValue(16, 23);

        public uint Low => SubValue(0, 15);

        public uint LowH => SubValue(8, 15);
        public uint LowL => SubValue(0, 7);

        [Localizable(false)]
        public override string ToString()
        {
            switch (Undefined)
            {
                case Undefined.None:
                    return $"{Value:x8}";
                case Undefined.OneByte:
                    return $"##{Value:x6}";
                case Undefined.TwoByte:
                    return $"####{Value:x4}";
                case Undefined.ThreeByte:
                    return $"######{Value:x2}";
                default:
                    return @"Не задано";
            }
        }
    }
}
