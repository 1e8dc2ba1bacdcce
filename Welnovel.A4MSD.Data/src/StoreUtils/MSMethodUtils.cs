/*
 * Serializes a DeviceMethod to and from a GZip-compressed binary stream. The save side wraps the
 * caller's stream in a compressing GZipStream left open, then a 64 KB buffer, then a UTF-8
 * BinaryWriter. It writes a mark, a one-byte version and then every field in a fixed order. The
 * load side builds the same chain in reverse and reads the same fields in the same order. A field
 * added to one method must be added at the same place in the other, because the format carries no
 * field names or offsets.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Text;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    public static class MSMethodUtils
    {
        public static void SaveToBinStream(DeviceMethod method, Stream stream)
        {
            // leaveOpen is true, so the caller's stream stays open. The using blocks dispose the
            // writer, then the buffer, then the GZip stream, so buffered bytes are flushed before
            // the compressed data is finished.
            using (var gzStream = new GZipStream(stream, CompressionMode.Compress, true))
            using (var buffer = gzStream.GetBuffer())
            using (var binWriter = new BinaryWriter(buffer, Encoding.UTF8))
            {
                binWriter.WriteMark(Header);
                binWriter.WriteEnum(Version);
                binWriter.Write(method.AnalysisTime);
                binWriter.Write(method.IsCentroid);
                binWriter.Write(method.SamplesPerMass);
                binWriter.Write(method.IonSourceTemperature);
                binWriter.Write(method.TransitionLineTemperature);
                binWriter.WriteEnum(method.CalibrationGas);
                // A presence flag is written first, so a null ionization costs one byte and loads
                // back as null.
                SaveChemicalIonization(binWriter, method.ChemicalIonization);
                // A null array is written with a zero count and therefore loads back as an empty
                // array, not null.
                binWriter.WriteArray(
                    method.DirectInputIsoterms,
                    isoterm =>
                    {
                        binWriter.Write(isoterm.Speed);
                        binWriter.Write(isoterm.Value);
                        binWriter.Write(isoterm.Time);
                    });
                binWriter.WriteArray(
                    method.Segments,
                    segment =>
                    {
                        binWriter.Write(segment.BeginTime);
                        binWriter.Write(segment.IsCatodeOn);
                        // A null nullable double is stored as NaN.
                        binWriter.WriteDoubleQ(segment.EmissionCurrent);
                        binWriter.WriteDoubleQ(segment.Gain);
                        binWriter.WriteArray(
                            segment.Scans,
                            scan =>
                            {
                                binWriter.Write(scan.NumSegment);
                                binWriter.Write(scan.NumScanInGroup);
                                binWriter.Write(scan.NumScanInClassicMode);
                                binWriter.Write(scan.MinMass);
                                binWriter.Write(scan.MaxMass);
                                binWriter.Write(scan.IsSim);
                                binWriter.Write(scan.ScanLength);
                                binWriter.Write(scan.IsNegativeIons);
                                binWriter.WriteString(scan.SettingsId);
                            });
                    });
                // A jagged array: an outer count, then for each inner array its own count followed
                // by its uint values.
                binWriter.WriteArray(method.MatchingIds, values => binWriter.WriteArray(values, binWriter.Write));
            }
        }

        private static void SaveChemicalIonization(BinaryWriter binWriter, DeviceChemicalIonization ionization)
        {
            if (ionization == null)
            {
                binWriter.Write(false);
            }
            else
            {
                binWriter.Write(true);
                // The field order here must match LoadChemicalIonization: reagent, inlet, flow.
                binWriter.WriteEnum(ionization.GasReagent);
                binWriter.WriteEnum(ionization.GasReagentInlet);
                binWriter.Write(ionization.GasReagentFlow);
            }
        }

        private static DeviceChemicalIonization LoadChemicalIonization(BinaryReader binReader)
        {
            if (binReader.ReadBoolean())
            {
                var ionization = new DeviceChemicalIonization();
                ionization.GasReagent = binReader.ReadEnum();
                ionization.GasReagentInlet = binReader.ReadEnum();
                ionization.GasReagentFlow = binReader.ReadDouble();
                return ionization;
            }
            else
                return null;
        }

        public static DeviceMethod LoadFromBinStream(Stream stream)
        {
            // GetReader gives an MSBinaryReader whose disposal leaves the buffer open; the buffer
            // and GZip stream are disposed next, and leaveOpen keeps the caller's stream open.
            using (var gzStream = new GZipStream(stream, CompressionMode.Decompress, true))
            using (var buffer = gzStream.GetBuffer())
            using (var binReader = buffer.GetReader())
            {
                // A wrong mark throws MSDMarkException before any other field is read.
                binReader.CheckMark(Header);
                var version = binReader.ReadEnum();
                // Only stored versions up to Version are accepted; every accepted version is read
                // with the layout below.
                if (version > Version)
                    throw new MSDataException(string.Format("Версия сохранённого метода = {0} максимальная поддерживаемая версия = {1}", version, Version));
                // C# evaluates object initializer members in the order they are written. Each
                // reader call therefore consumes the stream in the order SaveToBinStream wrote the
                // fields, and reordering these lines breaks loading.
                return new DeviceMethod
                {
                    AnalysisTime = binReader.ReadDouble(),
                    IsCentroid = binReader.ReadBoolean(),
                    SamplesPerMass = binReader.ReadDouble(),
                    IonSourceTemperature = binReader.ReadDouble(),
                    TransitionLineTemperature = binReader.ReadDouble(),
                    CalibrationGas = binReader.ReadEnum(),
                    ChemicalIonization = LoadChemicalIonization(binReader),
                    DirectInputIsoterms = binReader.ReadArray(() => new Isoterm
                    {
                        Speed = binReader.ReadDouble(),
                        Value = binReader.ReadDouble(),
                        Time = binReader.ReadDouble(),
                    }),
                    Segments = binReader.ReadArray(() => new DeviceSegment
                    {
                        BeginTime = binReader.ReadDouble(),
                        IsCatodeOn = binReader.ReadBoolean(),
                        EmissionCurrent = binReader.ReadDoubleQ(),
                        Gain = binReader.ReadDoubleQ(),
                        Scans = binReader.ReadArray(() => new DeviceScan
                        {
                            NumSegment = binReader.ReadUInt16(),
                            NumScanInGroup = binReader.ReadUInt16(),
                            NumScanInClassicMode = binReader.ReadUInt16(),
                            MinMass = binReader.ReadDouble(),
                            MaxMass = binReader.ReadDouble(),
                            IsSim = binReader.ReadBoolean(),
                            ScanLength = binReader.ReadDouble(),
                            IsNegativeIons = binReader.ReadBoolean(),
                            SettingsId = binReader.ReadString()
                        })
                    }),
                    MatchingIds = binReader.ReadArray(() => binReader.ReadArray(binReader.ReadUInt32))
                };
            }
        }

        /// <summary>
        /// Written first and checked on load to recognize a method stream.
        /// </summary>
        public const int Header = 27012021;
        /// <summary>
        /// Stored as one byte; LoadFromBinStream rejects any stored version greater than this.
        /// </summary>
        public const int Version = 1;
    }
}
