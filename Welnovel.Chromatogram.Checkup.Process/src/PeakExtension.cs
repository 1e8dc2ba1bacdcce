/*
 * Compares two peak wrappers by name and channel name, both case-insensitive under the invariant
 * culture, and treats a pair of empty or null channel names as matching.
 */
using System;

namespace Welnovel.Chromatogram.Checkup.Process
{
    static class PeakExtension
    {
        /// <summary>
        /// thisPeak, its Name and both Channel objects must be non-null. Example: "CH4" on channel
        /// "" and "ch4" on a null-named channel are equal; "CH4" on "FID" and "CH4" with no channel
        /// name are not.
        /// </summary>
        public static bool IsEquals(this PeakWrapperBase thisPeak, PeakWrapperBase otherPeak)
        {
            if (otherPeak == null)
            {
                return false;
            }
            if (!thisPeak.Name.Equals(otherPeak.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (string.IsNullOrEmpty(thisPeak.Channel.Name) && string.IsNullOrEmpty(otherPeak.Channel.Name))
            {
                return true;
            }
            if (string.IsNullOrEmpty(thisPeak.Channel.Name) || string.IsNullOrEmpty(otherPeak.Channel.Name))
            {
                return false;
            }
            if (!thisPeak.Channel.Name.Equals(otherPeak.Channel.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            return true;
        }
    }
}
