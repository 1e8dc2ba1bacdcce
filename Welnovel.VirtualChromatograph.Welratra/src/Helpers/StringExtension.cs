/*
 * Converts between strings and byte arrays with ASCII encoding; encoding turns characters outside
 * ASCII into '?'.
 */
using System.Text;

namespace Welnovel.VirtualChromatograph.Welratra.Helpers
{
    public static class StringExtension
    {
        public static byte[] GetBytes(this string str)
        {
            return Encoding.ASCII.GetBytes(str);
        }

        public static string GetString(this byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
