/*
 * Writes scans without compression. BeginSave writes the header and wraps the same stream in a
 * writer. Each Append call then checks the scan type against the method and lets CheckData insert
 * any filler scan. It then writes the scan info and data straight to the stream. FinishSave from
 * the base class ends the record.
 */
using System.Linq;
using System.IO;
using Welnovel.A4MSD.Data.MassCalculation;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Запись данных.
    /// </summary>
    public class MSRecord : MSRecordBase, IMSRecord
    {
        public MSRecord(A4MSDSettings settings, DeviceMethod deviceMethod) : base(settings, deviceMethod) { }

        /// <summary>
        /// Makes every discard flag positive, so CheckData never again sees a negative previous
        /// number and writes no filler scans. The array copy lets values be replaced while the
        /// dictionary is iterated.
        /// </summary>
        public void WorkWithOldScans()
        {
            foreach (var pair in _dicNumScanInClassicMode.ToArray())
                _dicNumScanInClassicMode[pair.Key] = (short)System.Math.Abs(pair.Value);
        }

        public void BeginSave(Stream stream)
        {
            WriteHeaderTo(stream);
            SetBinWriter(stream.GetWriter());
        }

        // Добавление скана центроидной записи.
        public void AppendCentroidScan(float time, ushort numSegment, ushort numScanInGroup, float[] values, float[] masses)
        {
            if (!IsCentroid) throw WrongTypeRegistartion();
            // This must run before the scan is written, because it can emit a filler scan for the
            // previous one first.
            var numClassic = CheckData(time, numSegment, numScanInGroup);
            
            MSRecordUtils.WriteScanInfo(BinWriter, time, numSegment, numScanInGroup, numClassic);
            MSRecordUtils.WriteCentroidData(BinWriter, values, masses);

            FinishScan();
        }

        // Добавление скана профильной записи.
        public void AppendProfileScan(float time, float samplesPerMass, float startMass, ushort numSegment, ushort numScanInGroup, float[] values)
        {
            if (IsCentroid) throw WrongTypeRegistartion();
            var numClassic = CheckData(time, numSegment, numScanInGroup);

            MSRecordUtils.WriteScanInfo(BinWriter, time, numSegment, numScanInGroup, numClassic);
            MSRecordUtils.WriteProfileData(BinWriter, samplesPerMass, startMass, values);

            FinishScan();
        }
    }
}
