/*
 * Extension that fetches an entry from an Extras collection by a key Extra, copies the key's
 * non-empty Name and Group onto it, and takes the key's Value only where the entry's value is
 * null.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.FReport.Process
{
    internal static class ExtraHelper
    {
        public static Extra GetExtra(this Extras extras, Extra key)
        {
            var extra = extras.Item(key);
            if (!string.IsNullOrEmpty(key.Name))
            {
                extra.Name = string.Format("{0}", key.Name);
            }

            if (!string.IsNullOrEmpty(key.Group))
            {
                extra.Group = key.Group;
            }

            if (extra.Value == null)
            {
                extra.Value = key.Value;
            }

            return extra;
        }
    }
}
