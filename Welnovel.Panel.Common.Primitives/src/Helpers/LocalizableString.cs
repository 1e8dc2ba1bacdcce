/*
 * Keeps a format string and its string parameters apart until ToString combines them.
 */
namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public class LocalizableString
    {
        public LocalizableString()
        {
        }

        public LocalizableString(string str, string[] @params)
        {
            Str = str;
            Params = @params;
        }

        public string Str { get; set; }
        public string[] Params { get; set; }

        public override string ToString()
        {
            // Returns an empty string if either part is null. A placeholder index beyond the
            // length of Params makes string.Format throw FormatException.
            if (Str == null || Params == null) return string.Empty;
            return string.Format(Str, Params);
        }
    }
}
