/*
 * Holds the paths of a method's current and previous calibration chromatograms.
 */
using System;


namespace Welnovel.Panel.Profile
{
    [Serializable]
    public class MethodsSet
    {

        public string CurrentMethod { get; set; }
        public string PreviousMethod { get; set; }
    }
}
