using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    public static class HexStringFormatHelper
    {
        /// <summary>
        /// Trims non-hex characters from both ends, uppercases, and puts one space between hex
        /// pairs: "  0a1b 2c," becomes "0A 1B 2C". value must not be null.
        /// </summary>
        public static string Format(string value)
        {
            // A value of separators only (an unset field read back from a .prg is all zero bytes)
            // comes out empty.
            while (value.Length > 0 && !Regex.IsMatch(value.First().ToString().ToUpper(), "[0-9|A-F]"))
                value = new string(value.Skip(1).ToArray());

            // Last() below needs a non-empty string.
            if (value.Length == 0)
                return value;

            while (!Regex.IsMatch(value.Last().ToString().ToUpper(), "[0-9|A-F]"))
                value = new string(value.Remove(value.Length - 1).ToArray());

            var result = Regex.Replace(value.ToUpper(), "([A-F|0-9]{2})([ ]*)", "$1 ");
            return char.IsWhiteSpace(result.Last()) ? new string(result.Remove(result.Length - 1).ToArray()) : result;
        }
    }
}
