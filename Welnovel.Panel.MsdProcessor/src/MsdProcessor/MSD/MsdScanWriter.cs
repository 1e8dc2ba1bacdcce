/*
 * Adapts built scans to an MSRecord that saves into the given stream. The save starts in the
 * constructor, each WriteScan appends one centroid or profile scan depending on the record's mode,
 * and FinishSave or Dispose ends the save.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.Converter.Logger;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    public class MsdScanWriter : IDisposable
    {
        private readonly MSRecord _msRecord;

        public MsdScanWriter(Stream stream, A4MSDSettings settings, DeviceMethod method)
        {
            _msRecord = new MSRecord(settings, method);
            _msRecord.BeginSave(stream);
            this.Debug("ScanWriter created");
        }

        public int MsdScanCount
        {
            get { return _msRecord.Count; }
        }

        public void WriteScan(ScanBuilded scan)
        {
            if (_msRecord.IsCentroid)
            {
                // Masses and values come from the same Centroids sequence, so their arrays line up
                // index by index. Note that values go before masses in the call.
                var massList = scan.Centroids.Select(c => c.Mass);
                var valueList = scan.Centroids.Select(c => c.Value);
                // Time is passed as float seconds. The ushort casts wrap values above 65535, for
                // example 65536 becomes 0.
                _msRecord.AppendCentroidScan(Convert.ToSingle(scan.Time.TotalSeconds), (ushort)scan.SegmentIndex, (ushort)scan.ScanIndex, valueList.ToArray(), massList.ToArray());
            }
            else
            {
                // The profile scan is described by SamplesPerMass and MinMass plus the values
                // array, with each value narrowed to float.
                _msRecord.AppendProfileScan(Convert.ToSingle(scan.Time.TotalSeconds), (float) scan.SamplesPerMass, (float) scan.MinMass, (ushort) scan.SegmentIndex, (ushort) scan.ScanIndex, scan.Values.Select(d => (float) d).ToArray());
            }
        }

        public void Dispose()
        {
            // Dispose ends the save through the same FinishSave call that is exposed publicly.
            _msRecord.FinishSave();
            this.Debug("ScanWritrer disposed");
        }

        public void FinishSave()
        {
            _msRecord.FinishSave();
        }
    }
}
