/*
 * Register holds a 32-bit value plus an Undefined marker and reads bit fields and bytes out of it.
 * RegisterArray splits a byte array into 16 registers of 4 little-endian bytes each, and marks
 * registers with no bytes as fully undefined. Named properties map to fixed slots, and ToArray
 * writes the 16 values back in slot order.
 */
using System.IO;
using Welnovel.Periphery.Compilers;

namespace Welnovel.Periphery.ASCommon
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
                // Any write to Value clears the marker; the constructors set Undefined after Value
                // so that the passed marker wins.
                Undefined = Undefined.None;
            }
        }

        public Undefined Undefined { get; set; }

        public Register(int value, Undefined undefined = Undefined.None)
        {
            Value = value;
            Undefined = undefined;
        }

        public Register(uint value, Undefined undefined = Undefined.None)
        {
            Value = (int)value;
            Undefined = undefined;
        }

        public Register()
        {
            // Value stays 0 and the whole register counts as undefined.
            Undefined = Undefined.All;
        }

        public uint SubValue(int startBit, int stopBit)
        {
            // Shifting left by 31-stopBit drops the bits above stopBit; the cast to uint makes the
            // right shifts logical. For example 0x12345678 with bits 16..23 becomes 0x34567800,
            // then 0x00345678, then 0x34.
            return (uint)(Value << (31 - stopBit)) >> (31 - stopBit) >> startBit;
        }

        public uint High
        {
            get { return SubValue(16, 31); }
        }

        public uint HighH
        {
            get { return SubValue(24, 31); }
        }

        public uint HighL
        {
            get { return SubValue(16, 23); }
        }

        public uint Low
        {
            get { return SubValue(0, 15); }
        }

        public uint LowH
        {
            get { return SubValue(8, 15); }
        }

        public uint LowL
        {
            get { return SubValue(0, 7); }
        }

        #region Для отладки
        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            switch (Undefined)
            {
                case Undefined.None:
                    // The number of leading # characters grows with the undefined byte count.
                    return string.Format("{0:x8}", Value);
                case Undefined.OneByte:
                    return string.Format("##{0:x6}", Value);
                case Undefined.TwoByte:
                    return string.Format("####{0:x4}", Value);
                case Undefined.ThreeByte:
                    return string.Format("######{0:x2}", Value);
                default:
                    return @"Не задано";
            }
        }
        #endregion
    }

    public class RegisterArray
    {
        private readonly Register[] _reg;

        public Register Ax { get { return _reg[0]; } }
        public Register Bx { get { return _reg[1]; } }
        /// <summary>
        /// Cx reads slot 3 and Dx reads slot 2, so these two names are not in slot order.
        /// </summary>
        public Register Cx { get { return _reg[3]; } }
        public Register Dx { get { return _reg[2]; } }
        public Register Ex { get { return _reg[4]; } }
        public Register R1 { get { return _reg[5]; } }
        public Register R2 { get { return _reg[6]; } }
        public Register R3 { get { return _reg[7]; } }
        public Register R4 { get { return _reg[8]; } }
        public Register R5 { get { return _reg[9]; } }
        public Register R6 { get { return _reg[10]; } }
        public Register R7 { get { return _reg[11]; } }
        public Register R8 { get { return _reg[12]; } }
        public Register R9 { get { return _reg[13]; } }
        public Register Rx { get { return _reg[14]; } }
        public Register Bp { get { return _reg[15]; } }

        public RegisterArray(byte[] mus)
        {
            _reg = new Register[16];
            const byte bytesCount = 4;

            if (mus == null)
            {
                for (var i = 0; i < _reg.Length; i++)
                {
                    _reg[i] = new Register();
                }
                return;
            }

            var sourceIndex = 0;
            for (var i = 0; i < _reg.Length; i++)
            {
                var code = 0;
                var active = false;
                var undefined = Undefined.All;

                // The loop stops at the end of the array, so the last register may get fewer than
                // four bytes.
                for (var q = sourceIndex; q < (sourceIndex + bytesCount) && q < mus.Length; q++)
                {
                    active = true;
                    // q % 4 shifted left by 3 gives 0, 8, 16 or 24, so bytes 78 56 34 12 build
                    // 0x12345678.
                    code |= mus[q] << ((q % bytesCount) << 3);
                    // Undefined counts down from All by one for each byte read.
                    undefined--;
                }

                // A register past the end of the data gets the parameterless constructor; with 10
                // bytes, slots 0 and 1 are full, slot 2 takes bytes 8 and 9, and the rest are
                // undefined.
                _reg[i] = active ? new Register(code, undefined) : new Register();
                sourceIndex += bytesCount;
            }
        }

        public byte[] ToArray()
        {
            var ser = new MemoryStream();
            foreach (var register in _reg)
            {
                // Undefined registers still write their Value, which is 0 when the register was
                // built without data.
                ser.WriteInt(register.Value);
            }
            return ser.ToArray();
        }
    }
}
