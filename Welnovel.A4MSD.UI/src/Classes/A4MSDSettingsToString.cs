using System.Linq;
using System.Text;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.UI.Properties;

namespace Welnovel.A4MSD.UI.Classes
{
    /// <summary>
    /// Text of an MSD method for the instrument's mode text: ionization and temperatures, then the
    /// classic segments the method runs as over the session's analysis time, each with its scans.
    /// </summary>
    public static class A4MSDSettingsToString
    {
        /// <summary>
        /// Writes one "name: value" line each, in order: ionization, ion source and transfer line
        /// temperatures, segment count, then every segment with its scans.
        /// </summary>
        public static string Convert(A4MSDSettings settings, MSConfig config)
        {
            var builder = new StringBuilder();
            // Any type other than CI is written as EI.
            WriteValue(builder, Resources.MSDConfigView_Тип_ионизации, settings.IonizationType == IonizationType.CI ? Resources.IonizationType_CI : Resources.IonizationType_EI);
            WriteValue(builder, Resources.MSDConfigView_IonSourceTemp, settings.IonSourceTemp);
            WriteValue(builder, Resources.MSDConfigView_TransferLineTemp, settings.TransferLineTemp);
            // Segments depend on the analysis time derived from the session time, so the same
            // settings can print differently under another config.
            WriteClassicMode(builder, settings.GetClassicSegments(MSDSettingsHelper.GetAnalysisTime(settings, config.SessionTime)));
            return builder.ToString();
        }

        private static void WriteClassicMode(StringBuilder builder, Segment[] segments)
        {
            WriteValue(builder, Resources.A4MSDSettingsToString_WriteClassicMode_Количество_сегментов, segments.Length);
            for (var i = 0; i < segments.Length; i++)
                WriteSegment(builder, segments[i], i + 1);
        }

        private static void WriteSegment(StringBuilder builder, Segment segment, int number)
        {
            WriteValue(builder, Resources.A4MSDSettingsToString_WriteSegment_Номер_сегмента, number);
            WriteValue(builder, Resources.SegmentsView_Время_начала__мин, segment.BeginTime);
            WriteValue(builder, Resources.SegmentsView_Катод, segment.IsCatodeOn ? Resources.SegmentsView_CatodeOn : Resources.SegmentsView_CatodeOff);
            // Trim removes whitespace around the resource text before the ": ".
            WriteValue(builder, Resources.A4MSDSettingsToString_WriteSegment_Количество_сканов__в_сегменте_.Trim(), segment.Scans.Length);
            for (var i = 0; i < segment.Scans.Length; i++)
                WriteScan(builder, segment.Scans[i], i + 1);
        }

        private static void WriteScan(StringBuilder builder, SetupScan scan, int number)
        {
            WriteValue(builder, Resources.A4MSDSettingsToString_WriteScan_Номер_скана, number);
            // Anything that is not Sim prints as Range, and anything not Positive prints as
            // Negative.
            WriteValue(builder, Resources.ScansView_Тип_сканирования, scan.Type == ScanType.Sim ? Resources.ScanType_Sim : Resources.ScanType_Range);
            WriteValue(builder, Resources.ScansView_Полярность, scan.PolarityType == PolarityType.Positive ? Resources.PolarityType_Positive : Resources.PolarityType_Negative);
            // Each entry is "mass (width, length)", joined by "; ", e.g. "69 (0.5, 100); 219 (0.5,
            // 100)". No elementary scans gives an empty value.
            WriteValue(builder, Resources.ScansView_Массы, string.Join("; ", scan.ElementaryScans.Select(e => e.Mass + " (" + e.MassOrSimWidth + ", " + e.ScanLength + ")")));
        }

        private static void WriteValue(StringBuilder builder, string name, object value)
        {
            // Append(object) writes value.ToString() in the current culture. A null value leaves
            // only "name: ".
            builder.Append(name).Append(": ").Append(value).AppendLine();
        }
    }
}
