/*
 * Holds constants for range operations and the ignore-segment definition, which extends the
 * classic definition with a scan number.
 */
using System.Xml.Serialization;

namespace Welnovel.A4MSD.ChannelBuilder.RuleDefs
{
    // ReSharper disable InconsistentNaming

    public static class RangeOperations
    {
        public const int None = 0;
        public const int Add = 1;
        public const int Sub = 2;
    }

    public class IgnoreSegmentRuleDef : ClassicRuleDef
    {
		

        /// <summary>
        /// Stays 1 until it is assigned.
        /// </summary>
        public int ScanNumber
        {
            get { return _scanNumber; }
            set { _scanNumber = value; }
        }
		private int _scanNumber = 1;

    }
}
