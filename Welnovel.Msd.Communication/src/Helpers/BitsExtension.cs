/*
 * Extension methods that treat a Bits value as an integer mask and use it to test, set, clear,
 * toggle or extract those bits in an int.
 */
namespace Welnovel.Msd.Communication.Helpers
{
    public static class BitsExtension
    {
        /// <summary>
        /// With mask 0b0110 and value 0b0100, IsSetAny is true but IsSetAll is false, because
        /// IsSetAll needs every mask bit to be set.
        /// </summary>
        public static bool IsSetAny(this Bits bits, int value)
        {
            return (value & (int)bits) != 0;
        }

        public static bool IsSetAll(this Bits bits, int value)
        {
            return (value & (int)bits) == (int)bits;
        }

        public static int Set(this Bits bits, int value)
        {
            return value | (int)bits;
        }

        public static int Clear(this Bits bits, int value)
        {
            return value & ~(int)bits;
        }

        public static int SetOrClear(this Bits bits, int value, bool condition)
        {
            // Returns a new int and leaves the argument unchanged, so the caller must store the
            // result.
            return condition ? bits.Set(value) : bits.Clear(value);
        }

        public static int Invert(this Bits bits, int value)
        {
            return value ^ (int)bits;
        }

        public static int Mask(this Bits bits, int value)
        {
            return value & (int)bits;
        }
    }
}
