/*
 * Loads stored data files and converts loaded data to the compressed record format. LoadFromFile
 * always swaps the extension to .msdx, tries the current reader, and falls back to the older
 * reader only on MSDMarkException. Other failures go to an optional callback and give null.
 * ConvertToNew replays every scan into an in-memory stream, using the centroid or profile append
 * call chosen by the device method.
 */
using System;
using System.IO;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    public static class MSDataUtils
    {
        public const string MSDExtension = ".msdx";

        public static string GetMsdFileName(string fileName)
        {
            return Path.ChangeExtension(fileName, MSDExtension);
        }

        public static IMSData LoadFromFile(string fileName, Action<Exception> exAction = null)
        {
            string msdFileName = GetMsdFileName(fileName);
            if (File.Exists(msdFileName))
            {
                // With no callback given, exceptions are swallowed silently and the method returns
                // null.
                exAction = exAction ?? (e => { });
                try
                {
                    return new MSData(msdFileName, 40);
                }
                catch (MSDMarkException)
                {
                    try
                    {
                        return new MSDataOld(msdFileName);
                    }
                    catch (Exception ex)
                    {
                        exAction(ex);
                    }
                }
                catch (Exception ex)
                {
                    exAction(ex);
                }
            }
            return null;
        }
        public static Stream ConvertToNew(IMSData data)
        {
            // DisableDispose stays set during saving, so any dispose of the stream before
            // FinishSave returns leaves its contents readable.
            var s = new MemoryStreamEx { DisableDispose = true };
            var mr = new MSRecordCompressed(data.Settings, data.DeviceMethod);
            mr.BeginSave(s);
            if (data.DeviceMethod.IsCentroid)
            {
                foreach (var scan in data.EnumerateAllScans())
                {
                    mr.AppendCentroidScan(scan.BeginTime, scan.NumSegment, scan.NumScanInGroup, scan.ArY, scan.ArX);
                }

            }
            else
            {
                foreach (var scan in data.EnumerateAllScans())
                {
                    mr.AppendProfileScan(scan.BeginTime, scan.SamplesPerMass, scan.StartMass, scan.NumSegment, scan.NumScanInGroup, scan.ArY);
                }
            }
            mr.FinishSave();
            // Cleared so that the caller's own Dispose frees the stream normally.
            s.DisableDispose = false;
            // Rewound so that the caller reads from the first byte written.
            s.Position = 0;
            return s;
        }

    }

    class MemoryStreamEx : MemoryStream
    {
        public bool DisableDispose { get; set; }

        /// <summary>
        /// Skips disposal entirely while DisableDispose is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (DisableDispose)
                return;
            base.Dispose(disposing);
        }
    }


}
