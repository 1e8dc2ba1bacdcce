/*
 * Serializable scan record with segment and group indices, mass range, SIM and negative-ion flags,
 * length, settings id and original scan indexes, readable through IScanDescription and
 * IMinMaxMass.
 */
#region

using System;
using Welnovel.A4MSD.Model.Utils;

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    [Serializable]
    public class DeviceScan : IScanDescription, IMinMaxMass
    {
        public ushort NumSegment { get; set; }

        public ushort NumScanInGroup { get; set; }

        public ushort NumScanInClassicMode { get; set; }

        public double MinMass { get; set; }

        public double MaxMass { get; set; }

        public bool IsSim { get; set; }

        public double ScanLength { get; set; }

        public bool IsNegativeIons { get; set; }

        public string SettingsId { get; set; }

        public int[] OriginalScanIndexes { get; set; }
    }
}
