/*
 * Builds the 16 registers from a byte dump, 4 little-endian bytes per register, and can write
 * their values back in the same array order. Dx comes before Cx in that order: the dump runs Ax,
 * Bx, Dx, Cx, Ex, R1 to R9, Rx, Bp.
 */
using System.IO;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class RegisterArray
    {
        readonly Register[] _reg;
        public Register Ax => _reg[0];
        public Register Bx => _reg[1];
        public Register Cx => _reg[3];
        public Register Dx => _reg[2];
        public Register Ex => _reg[4];
        public Register R1 => _reg[5];
        public Register R2 => _reg[6];
        public Register R3 => _reg[7];
        public Register R4 => _reg[8];
        public Register R5 => _reg[9];
        public Register R6 => _reg[10];
        public Register R7 => _reg[11];
        public Register R8 => _reg[12];
        public Register R9 => _reg[13];

        public Register Rx => _reg[14];
        public Register Bp => _reg[15];

        /// <summary>
        /// With a null dump every register is undefined. Otherwise register i reads bytes 4i to
        /// 4i+3, and each byte read steps its Undefined marker one value down from All. For a
        /// 6-byte dump, Ax gets bytes 0-3, Bx gets bytes 4-5 with the marker lowered twice, and all
        /// later registers stay undefined.
        /// </summary>
        public RegisterArray(byte[] mus)
        {
            _reg=new Register[16];
            if (mus == null)
            {
                for (int i = 0; i < _reg.Length; i++)
                {
                    _reg[i]=new Register();
                }
            }
            else
            {
                var j = 0;
                for (var i = 0; i < _reg.Length; i++)
                {
                    var lo = 0;
                    var isSet = false;
                    var unde = Undefined.All;
                    for (var k = j; k < j + 4 && k < mus.Length; k++)
                    {
                        isSet = true;
                        // The shift is the byte's position within its group times 8, because j is
                        // always a multiple of 4. For example, k = 5 shifts by 8.
                        lo = lo | (mus[k] << ((k % 4) << 3));
                        unde = (Undefined)((int)unde-1);
                    }
                    _reg[i] = isSet ? new Register(lo, unde) : new Register();
                    j += 4;
                }
            }
        }

        /// <summary>
        /// Writes only the Value of each register, in array order, so the Undefined markers are
        /// lost. A register that was never set contributes 0.
        /// </summary>
        public byte[] ToArray()
        {
            var ms=new MemoryStream();
            foreach (var r in _reg)
            {
                ms.WriteInt(r.Value);
            }
            return ms.ToArray();
        }
    }
}
