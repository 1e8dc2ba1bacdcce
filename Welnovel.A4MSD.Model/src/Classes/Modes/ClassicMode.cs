/*
 * Data shapes for the measurement modes. ClassicMode holds segments of setup scans. TSimMode and
 * TSimChinaMode inherit cathode, emission-current and gain settings from BaseSegment through
 * BaseTikMode, which adds an optional array of setup scans and a time. Each TSimScan carries its
 * own settings id and polarity. TSimChinaMode keeps one settings id and one polarity for all of
 * its scans, and MSConfig.GetDefValues reads them from there.
 */
#region

#endregion

namespace Welnovel.A4MSD.Model.Classes.Modes
{
    public class ClassicMode
    {
        public int RegistrationType { get; set; }

        public Segment[] Segments { get; set; }
    }

    public class BaseSegment
    {
        public bool IsCatodeOn { get; set; }

        public bool IsCustomEmissionCurrent { get; set; }
        public double EmissionCurrent { get; set; }

        public bool IsCustomGain { get; set; }
        public double Gain { get; set; }
    }

    /// <summary>
    /// MSConfig.GetDefValues reads Scans, uses only the first element, and throws if the array is
    /// null.
    /// </summary>
    public class Segment : BaseSegment
    {
        public string Name { get; set; }

        public double BeginTime { get; set; }

        public SetupScan[] Scans { get; set; }
    }

    public class BaseSetupScan
    {
        public string Name { get; set; }

        public int PolarityType { get; set; }

        public string SettingsId { get; set; }

        public ElementaryScan[] ElementaryScans { get; set; }
    }

    public class SetupScan : BaseSetupScan
    {
        public int Type { get; set; }
    }

    /// <summary>
    /// Keeps original scan indexes in a List, where DeviceScan keeps them in an int array.
    /// </summary>
    public class SetupScanEx : SetupScan
    {
        public System.Collections.Generic.List<int> OriginalScanIndexes { get; set; }
    }

    public class ElementaryScan
    {
        public double Mass { get; set; }

        public double MassOrSimWidth { get; set; }
        public double ScanLength { get; set; }
    }

    public class TSimChinaMode : BaseTikMode
    {
        public double MinSegmentLength { get; set; }

        public double SimLength { get; set; }

        //общие настроки сканов
        public string SettingsId { get; set; }

        public int PolarityType { get; set; }

        //сканы
        public TSimChinaScan[] Scans { get; set; }
    }

    public class TSimChinaScan : ISimScan
    {
        public string Name { get; set; }

        public double RetentionTime { get; set; }

        public double WindowWidth { get; set; }

        //sim
        public double[] Masses { get; set; }
    }

    public class BaseTikMode : BaseSegment
    {
        public bool UseTik { get; set; }

        /// <summary>
        /// Nullable, so an unset time is distinct from zero.
        /// </summary>
        public double? TikTime { get; set; }

        public SetupScan[] Tik { get; set; }
    }

    public class TSimMode : BaseTikMode
    {
        public double WishScanLength { get; set; }

        public TSimScan[] Scans { get; set; }
    }

    public class TSimScan : BaseSetupScan, ISimScan
    {
        public double RetentionTime { get; set; }

        public double WindowWidth { get; set; }
    }
}
