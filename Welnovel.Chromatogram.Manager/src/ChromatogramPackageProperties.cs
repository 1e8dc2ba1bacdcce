/*
 * Keeps a summary of a package's main chromatogram in a named NTFS stream attached to the package
 * file (the file path plus PropertiesStream), so the summary can be read without loading the
 * package. The internal constructor copies the fields from a ChromatogramPackage, and Serialize
 * writes them as a versioned binary record. Deserialize reads the record back in the same field
 * order and stops early for older versions. ChromatogramPackageSerializer.Properties calls
 * Deserialize first and, if that yields nothing, builds and writes a fresh record.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Manager
{
    public class ChromatogramPackageProperties
    {
        /// <summary>
        /// A colon suffix on a file path addresses a named stream inside that file rather than a
        /// separate file, so the record moves with the package file on NTFS.
        /// </summary>
        public const string PropertiesStream = ":properties0";

        public DateTime AnalyseDate { get; private set; }
        public bool IsMethod { get; private set; }
        public ChromatogramPurpose Purpose { get; private set; }
        public int Number { get; private set; }
        public int Revision { get; private set; }
        public string Name { get; private set; }
        public string Comment { get; private set; }
        public string Sample { get; private set; }
        public string SamplingPlace { get; private set; }
        public DateTime SamplingDate { get; private set; }
        public double Volume { get; private set; }
        public string User { get; private set; }
        public string Parent { get; private set; }
        public bool IsReject { get; private set; }
        public string CalcTypeId { get; private set; }


        /// <summary>
        /// Takes a snapshot of the package's main chromatogram and writes it in one step;
        /// ChromatogramPackageSerializer calls this after every save to a file.
        /// </summary>
        public static void Serialize(ChromatogramPackage chromatogramPackage, string filename)
        {
            new ChromatogramPackageProperties(chromatogramPackage).Serialize(filename);
        }
  
        /// <summary>
        /// Fields are written in a fixed order with fixed types, and Deserialize must read them
        /// back in exactly that order. Any exception is caught and discarded, so a caller cannot
        /// tell whether the record was written; Properties copes by rebuilding it from the package
        /// when the stream is missing.
        /// </summary>
        internal void Serialize(string filename)
        {
            try
            {
                // FileMode.Create replaces any earlier record, and FileShare.Read still lets
                // readers open the stream while it is being written.
                using (FileStream fileStream = Helpers.Ntfs.CreateFileStream(filename + PropertiesStream, FileMode.Create, FileAccess.Write, FileShare.Read))
                    using (BinaryWriter writer = new BinaryWriter(fileStream))
                    {
                        // The version counts the trailing fields added after Volume: Parent (1),
                        // IsReject (2) and CalcTypeId (3). A new field must go after CalcTypeId,
                        // with the version raised and a matching check added in Deserialize.
                        const int version = 3;
                        writer.Write(version);
                        // Only Ticks are stored, so DateTime.Kind is lost and the value reads back
                        // as Unspecified.
                        writer.Write(AnalyseDate.Ticks);
                        writer.Write(IsMethod);
                        writer.Write((int)Purpose);
                        writer.Write(Number);
                        writer.Write(Revision);
                        // BinaryWriter.Write(string) throws on null, so null strings are written
                        // as empty strings and come back as "" rather than null.
                        writer.Write(Name ?? String.Empty);
                        writer.Write(User ?? String.Empty);
                        writer.Write(Comment ?? String.Empty);
                        writer.Write(Sample ?? String.Empty);
                        writer.Write(SamplingPlace ?? String.Empty);
                        writer.Write(SamplingDate.Ticks);
                        writer.Write(Volume);
                        writer.Write(Parent ?? String.Empty);
                        writer.Write(IsReject);
                        writer.Write(CalcTypeId ?? String.Empty);
                    }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when the stream cannot be opened. Otherwise it reads the fields in write
        /// order. Fields that an older version lacks keep their defaults (null or false). A
        /// truncated record throws EndOfStreamException, which Properties catches.
        /// </summary>
        internal static ChromatogramPackageProperties Deserialize(string filename)
        {
            if (!Helpers.Ntfs.TryCreateFileStream(filename + PropertiesStream, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, out FileStream fileStream))
                return null;
            
            var properties = new ChromatogramPackageProperties();

            // Disposing the reader also closes the file stream, including on the early returns
            // below.
            using (BinaryReader reader = new BinaryReader(fileStream))
            {
                var version = reader.ReadInt32();
                properties.AnalyseDate = new DateTime(reader.ReadInt64());
                properties.IsMethod = reader.ReadBoolean();
                properties.Purpose = (ChromatogramPurpose)reader.ReadInt32();
                properties.Number = reader.ReadInt32();
                properties.Revision = reader.ReadInt32();
                properties.Name = reader.ReadString();
                properties.User = reader.ReadString();
                properties.Comment = reader.ReadString();
                properties.Sample = reader.ReadString();
                properties.SamplingPlace = reader.ReadString();
                properties.SamplingDate = new DateTime(reader.ReadInt64());
                properties.Volume = reader.ReadDouble();

                // Version gates. For example, a version-2 record reads Parent and IsReject, then
                // returns before CalcTypeId, which stays null. A version-0 record ends after
                // Volume.
                if (version < 1)
                    return properties;

                properties.Parent = reader.ReadString();

                if (version < 2)
                    return properties;

                properties.IsReject = reader.ReadBoolean();

                if (version < 3)
                    return properties;

                properties.CalcTypeId = reader.ReadString();
            }
            return properties;
        }

        /// <summary>
        /// Reads through Chromatogram, Chromatogram.Sample and Chromatogram.CalcType, so all of
        /// these must be set and Sample.Volume must yield a Value. If one is missing the
        /// constructor throws, and Properties catches that.
        /// </summary>
        internal ChromatogramPackageProperties (ChromatogramPackage chromatogramPackage)
        {
            Model.Chromatogram chromatogram = chromatogramPackage.Chromatogram;
            AnalyseDate = chromatogram.AnalyseDate;
            IsMethod = chromatogram.IsMethod;
            Purpose = chromatogram.Purpose;
            Number = chromatogram.Number;
            Revision = chromatogram.Revision;
            Name = chromatogram.Name;
            User = chromatogram.User;
            Comment = chromatogram.Comment;
            Sample = chromatogram.Sample.Name;
            SamplingPlace = chromatogram.Sample.SamplingPlace;
            SamplingDate = chromatogram.Sample.SamplingDate;
            Volume = chromatogram.Sample.Volume.Value;
            Parent = chromatogram.Parent;
            IsReject = chromatogram.IsReject;
            CalcTypeId = chromatogram.CalcType.Id;
        }

        /// <summary>
        /// Used only by Deserialize, which fills the private setters field by field.
        /// </summary>
        protected ChromatogramPackageProperties(){}
    }
}
