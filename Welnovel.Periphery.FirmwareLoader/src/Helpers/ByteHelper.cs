/*
 * Converts hex text to bytes, one byte per array item, from that item's first two characters: high
 * digit times 16 plus low digit, so "3F" gives 3 * 16 + 15 = 63.
 */
namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    public static class ByteHelper
    {
        private const byte NumbersFrom = 48;
        private const byte NumbersTo = 57;
        private const byte OffsetForNumbers = 48;
        private const byte OffsetForChars = 55;

        /// <summary>
        /// Items shorter than two characters are skipped without shrinking the result, so its tail
        /// stays zero.
        /// </summary>
        public static byte[] HexStringArrToBytes(string[] arr)
        {
            var res = new byte[arr.Length];

            var i = 0;
            foreach (var item in arr)
            {
                if (item.Length < 2)
                    continue;
                res[i] = CharToByte(item[0], item[1]);
                i++;
            }

            return res;
        }

        public static byte CharToByte(char ch1, char ch2)
        {
            var first = (byte)(CharToDigit((ch1)) * 16);
            var second = CharToDigit(ch2);
            return (byte)(first + second);
        }

        /// <summary>
        /// '0' to '9' subtract 48, and any other character subtracts 55, so 'A' gives 10 and 'F'
        /// gives 15.
        /// </summary>
        public static byte CharToDigit(char ch)
        {
            var code = (byte)ch;
            return code >= NumbersFrom && code <= NumbersTo ? (byte)(code - OffsetForNumbers) : (byte) (code - OffsetForChars);
        }
    }
}
