/*
 * Saves and loads ChromatogramPackage objects in one of two forms: a single compressed-XML blob
 * (DataFormat.Proprietary, the "fast save") or an OPC System.IO.Packaging package holding XML
 * parts for each chromatogram, channel, peak list, marker list and the log, plus raw double arrays
 * for samples. On save, the file and stream overloads pick the form through IsFastSave. The
 * Package overload deletes the old parts of each selected section and writes the chromatogram,
 * then its channels, then their data parts, linking each level by relationships. Saving to a file
 * also refreshes the ChromatogramPackageProperties record. On load, compressed XML is tried first,
 * and on failure the data is opened as a package and walked from root relationships to
 * chromatograms, channels and data parts, filtered by ChromatogramPackageDepth flags. FastSave is
 * static, so one setting governs every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Manager
{
    public static class ChromatogramPackageSerializer
    {
        /// <summary>
        /// Process-wide flag read by IsFastSave whenever DataFormat.Auto is requested.
        /// </summary>
        static bool _fastSave;

        public static bool FastSave
        {
            get { return ChromatogramPackageSerializer._fastSave; }
            set { ChromatogramPackageSerializer._fastSave = value; }
        }

        /// <summary>
        /// Reports the format that DataFormat.Auto currently resolves to.
        /// </summary>
        public static DataFormat Format
        {
            get { return ChromatogramPackageSerializer.FastSave ? DataFormat.Proprietary : DataFormat.Xml; }
        }

        /// <summary>
        /// Relationship types attached when writing; reading ignores them and identifies parts by
        /// the file-name suffix of the target URI.
        /// </summary>
        const string ChromatogramRelationshipType = "http://schemas.example/analytic/chromatogram";
        const string SamplesRelationshipType = "http://schemas.example/analytic/chromatogram/channel/samples";

        /// <summary>
        /// Part names double as the keys Deserialize matches with EndsWith, so renaming one makes
        /// parts already saved under the old name unrecognised.
        /// </summary>
        const string ChromatogramFilename = "Chromatogram.xml";
        const string ChannelFilename = "Channel.xml";
        const string SamplesFilename = "Samples.bin";
        const string SamplesXFileName = "SamplesX.bin";
        const string SamplesBackupFilename = "SamplesBackup.bin";
        const string PeaksFilename = "Peaks.xml";
        const string MarkersFilename = "Markers.xml";
        const string LogFilename = "Log.xml";
        /// <summary>
        /// On load, a chromatogram part whose URI contains this prefix is treated as an extra
        /// chromatogram ("/Chromatograms/Chromatogram_1/…"); the main one sits at
        /// "/Chromatogram/Chromatogram.xml", which has none. The prefix also numbers channel
        /// folders ("Channel_1").
        /// </summary>
        const string IndexPrefix = "_";

        /// <summary>
        /// Removes every part whose URI starts with startUri, plus every package-level relationship
        /// targeting one. This is a plain string prefix test: "/Chromatogram" also matches
        /// "/Chromatograms/…". The ToArray calls take a snapshot first, because deleting while
        /// enumerating the live collections would invalidate the enumeration.
        /// </summary>
        static void Delete(Package package, String startUri)
        {
            foreach (Uri uri in package.GetParts().Select(part => part.Uri).Where(uri =>
                uri.OriginalString.StartsWith(startUri)).ToArray())
            {
                package.DeletePart(uri);
            }

            foreach (string id in package.GetRelationships().Where(rel =>
              rel.TargetUri.OriginalString.StartsWith(startUri)).Select(rel => rel.Id).ToArray())
            {
                package.DeleteRelationship(id);
            }
        }

        /// <summary>
        /// Because "/Chromatogram" prefix-matches "/Chromatograms/", this removes the main
        /// chromatogram, all extra chromatograms and the log.
        /// </summary>
        public static void Clear(Package package)
        {
            Delete(package, "/Chromatogram");
            Delete(package, "/Log.xml");
        }

        /// <summary>
        /// Writes one channel as baseUri + channelFileName and links it from the chromatogram part.
        /// Peaks and markers each get a part only when the flag is set and the list is non-empty,
        /// and the three sample arrays are written when Samples is set. If CreatePart returns null,
        /// the method returns at once and skips the remaining parts. Example: baseUri
        /// "/Chromatogram/Channel_1/" gives "/Chromatogram/Channel_1/Channel.xml".
        /// </summary>
        static void Serialize(Channel channel, String baseUri, string channelFileName, PackagePart partChromatogram,
            ChromatogramPackageDepth depth, CompressionOption compression)
        {
            Package package = partChromatogram.Package;

            Uri uriChannel = PackUriHelper.CreatePartUri(new Uri(baseUri + channelFileName, UriKind.Relative));
            PackagePart partChannel = package.CreatePart(uriChannel, System.Net.Mime.MediaTypeNames.Text.Xml, compression);
            if (partChannel == null)
                return;
            Serializer.SerializeToXmlOldPackage(channel, partChannel.GetStream());
            partChromatogram.CreateRelationship(uriChannel, TargetMode.Internal, ChromatogramRelationshipType);

            // An empty peak list produces no part and no relationship, so on load channel.Peaks is
            // not assigned from a part.
            if (depth.HasFlag(ChromatogramPackageDepth.Peaks) && channel.Peaks.Count > 0)
            {
                Uri uriPeaks = PackUriHelper.CreatePartUri(new Uri(baseUri + PeaksFilename, UriKind.Relative));
                PackagePart partPeaks = package.CreatePart(uriPeaks, System.Net.Mime.MediaTypeNames.Text.Xml, compression);
                if (partPeaks == null)
                    return;
                Serializer.SerializeToXmlOldPackage(channel.Peaks, partPeaks.GetStream());
                partChannel.CreateRelationship(uriPeaks, TargetMode.Internal, ChromatogramRelationshipType);
            }

            if (depth.HasFlag(ChromatogramPackageDepth.Markers) && channel.Markers.Count > 0)
            {
                Uri uriMarkers = PackUriHelper.CreatePartUri(new Uri(baseUri + MarkersFilename, UriKind.Relative));
                PackagePart partMarkers = package.CreatePart(uriMarkers, System.Net.Mime.MediaTypeNames.Text.Xml, compression);
                if (partMarkers == null)
                    return;
                Serializer.SerializeToXmlOldPackage(channel.Markers, partMarkers.GetStream());
                partChannel.CreateRelationship(uriMarkers, TargetMode.Internal, ChromatogramRelationshipType);
            }

            if (depth.HasFlag(ChromatogramPackageDepth.Samples))
            {
                SaveData(package, partChannel, channel.Samples.Data, baseUri, SamplesFilename, compression);
                SaveData(package, partChannel, channel.Samples.BackupData, baseUri, SamplesBackupFilename, compression);
                SaveData(package, partChannel, channel.Samples.DataX, baseUri, SamplesXFileName, compression);
            }
        }

        /// <summary>
        /// Writes the values back to back as 8-byte doubles with no count header;
        /// DeserializeDoubles recovers the count from the part length. An empty list creates
        /// neither part nor relationship, so on load that array is not assigned.
        /// </summary>
        static void SaveData(Package package, PackagePart partChannel, IList<Double> data, String baseUri,
            String fileName, CompressionOption compression)
        {
            if (data.Count > 0)
            {
                Uri uri = PackUriHelper.CreatePartUri(new Uri(baseUri + fileName, UriKind.Relative));
                PackagePart part = package.CreatePart(uri, System.Net.Mime.MediaTypeNames.Application.Octet, compression);
                if (part == null)
                    return;
                using (BinaryWriter writer = new BinaryWriter(part.GetStream()))
                    foreach (double value in data)
                    {
                        writer.Write(value);
                    }
                partChannel.CreateRelationship(uri, TargetMode.Internal, SamplesRelationshipType);
            }
        }

        /// <summary>
        /// Increments Revision and raises Version to at least 1 on the caller's object before
        /// writing. Each save therefore stores a Revision one higher than the last, for the main
        /// and every extra chromatogram alike. The chromatogram part is related from the package
        /// root, and channels are written only with the ChanneslProperties flag.
        /// </summary>
        static void Serialize(Model.Chromatogram chromatogram, String baseUri, Package package,
            ChromatogramPackageDepth depth, CompressionOption compression)
        {            
            chromatogram.Revision++;
            if (chromatogram.Version < 1)
                chromatogram.Version = 1;

            Uri uriChromatogram = PackUriHelper.CreatePartUri(new Uri(baseUri + ChromatogramFilename, UriKind.Relative));
            PackagePart partChromatogram = package.CreatePart(uriChromatogram, System.Net.Mime.MediaTypeNames.Text.Xml, compression);
            if (partChromatogram == null)
                return;

            Serializer.SerializeToXmlOldPackage(chromatogram, partChromatogram.GetStream());
            package.CreateRelationship(uriChromatogram, TargetMode.Internal, ChromatogramRelationshipType);

            if (depth.HasFlag(ChromatogramPackageDepth.ChanneslProperties))
                for (int index = 0; index < chromatogram.Channels.Count; index++)
                    Serialize(chromatogram.Channels[index], baseUri + "Channel" + IndexPrefix + (index + 1) + '/', ChannelFilename, partChromatogram, depth, compression);
        }

        /// <summary>
        /// Clones by a compressed-XML round trip through memory, so only state that Serializer
        /// writes survives into the copy.
        /// </summary>
        public static T DeepCloneEx<T>(this T process)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.SerializeToCompressedXml(process, stream);
                // Rewinds the stream so that deserialization starts at the first byte just
                // written.
                stream.Position = 0;
              
                return Serializer.DeserializeFromCompressedXml<T>(stream, false);
            }
        }

        /// <summary>
        /// Wraps the chromatogram in a new package, clones the whole package and returns the
        /// clone's main chromatogram, so the result shares no references with the input.
        /// </summary>
        public static Model.Chromatogram DeepCloneMainChrom(this Model.Chromatogram chrom)
        {
            return new ChromatogramPackage {Chromatogram = chrom}.DeepCloneEx().Chromatogram;

        }

        /// <summary>
        /// Each selected section is deleted before it is written. Parts from a previous save that
        /// are no longer produced, such as a channel that has since been removed, therefore do not
        /// linger, while unselected sections stay untouched. HasFlag is true only when every bit of
        /// the tested value is set in depth.
        /// </summary>
        public static void Serialize(Model.ChromatogramPackage chromatogramPackage, Package package, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage, CompressionOption compression = CompressionOption.Normal)
        {
            if (depth.HasFlag(ChromatogramPackageDepth.MainChromatogram))
            {
                // The trailing slash keeps this from matching "/Chromatograms/…", so extra
                // chromatograms survive a main-only save.
                Delete(package, "/Chromatogram/");
                Serialize(chromatogramPackage.Chromatogram, "/Chromatogram/", package, depth, compression);
            }

            if (depth.HasFlag(ChromatogramPackageDepth.ExtraChromatograms))
            {
                Delete(package, "/Chromatograms/Chromatogram_");
                for (int i = 0; i < chromatogramPackage.Chromatograms.Count; i++)
                    Serialize(chromatogramPackage.Chromatograms[i], "/Chromatograms/Chromatogram_" + (i + 1) + '/', package, depth, compression);
            }

            if (depth.HasFlag(ChromatogramPackageDepth.Log))
            {
                Uri uriLog = PackUriHelper.CreatePartUri(new Uri(LogFilename, UriKind.Relative));
                // Deleting by the log's own URI also removes the root relationship to the old log
                // before a new one is added.
                Delete(package, uriLog.OriginalString);
                PackagePart partLog = package.CreatePart(uriLog, System.Net.Mime.MediaTypeNames.Text.Xml, compression);
                if (partLog == null)
                    return;
                Serializer.SerializeToXmlOldPackage(chromatogramPackage.LogEntries, partLog.GetStream());
                package.CreateRelationship(uriLog, TargetMode.Internal, ChromatogramRelationshipType);
            }
        }

        /// <summary>
        /// Proprietary always selects compressed XML, Auto follows FastSave, and Xml never does;
        /// &amp;&amp; binds tighter than ||.
        /// </summary>
        static bool IsFastSave(DataFormat format)
        {
            return format == DataFormat.Proprietary || format == DataFormat.Auto && FastSave;
        }

        /// <summary>
        /// A full-package save opens with FileMode.Create, which truncates the file, so the package
        /// is built from empty. A partial save uses OpenOrCreate, keeping existing parts so that
        /// only the selected sections are replaced. The file is copied into memory and the package
        /// is edited there. The package is closed, which flushes it, before its bytes are copied
        /// back over the file. Both formats finish by rewriting the properties record.
        /// </summary>
        public static void Serialize(Model.ChromatogramPackage chromatogramPackage, String filename, DataFormat format = DataFormat.Auto, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage, CompressionOption compression = CompressionOption.Normal)
        {
            if (IsFastSave(format))
            {
                chromatogramPackage.Chromatogram.Revision++;
                Serializer.SerializeToCompressedXml(chromatogramPackage, filename);
            }
            else
            {
                FileMode fileMode = depth.HasFlag(ChromatogramPackageDepth.FullPackage) ? FileMode.Create : FileMode.OpenOrCreate;
                using (Stream stream = new FileStream(filename, fileMode, FileAccess.ReadWrite, FileShare.Read))
                using (MemoryStream memoryStream = new MemoryStream((int)stream.Length))
                {
                    stream.CopyTo(memoryStream);
                    using (Package package = Package.Open(memoryStream, fileMode))
                        Serialize(chromatogramPackage, package, depth, compression);

                    // Both positions go back to 0: the memory stream is read from its start and
                    // the file is overwritten from its start.
                    stream.Position = memoryStream.Position = 0L;
                    // Setting the length first trims the file when the rebuilt package is shorter
                    // than the old contents.
                    stream.SetLength(memoryStream.Length);                    
                    memoryStream.CopyTo(stream);
                }
            }

            ChromatogramPackageProperties.Serialize(chromatogramPackage, filename);
        }

        /// <summary>
        /// Same choice of format as the file overload, but no properties record is written because
        /// there is no file name to attach it to.
        /// </summary>
        public static void Serialize(Model.ChromatogramPackage chromatogramPackage, Stream stream, DataFormat format = DataFormat.Auto, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage, CompressionOption compression = CompressionOption.Normal)
        {
            if (IsFastSave(format))
            {
                chromatogramPackage.Chromatogram.Revision++;
                Serializer.SerializeToCompressedXml(chromatogramPackage, stream);
            }
            else
            {
                FileMode fileMode = depth.HasFlag(ChromatogramPackageDepth.FullPackage) ? FileMode.Create : FileMode.OpenOrCreate;

                using (Package package = Package.Open(stream, fileMode))
                    Serialize(chromatogramPackage, package, depth, compression);
            }
        }

        /// <summary>
        /// The count is the stream length divided by 8, and trailing bytes are ignored: a 20-byte
        /// part gives 2 doubles from 16 bytes. Read may return fewer bytes than asked, so it loops
        /// until the buffer is full or the stream ends. Buffer.BlockCopy then reinterprets the raw
        /// bytes as doubles.
        /// </summary>
        static double[] DeserializeDoubles(Stream stream, Func<int, byte[]> getBuffer)
        {
            int count = (int) (stream.Length/8);
            double[] doubles = new double[count];
            int length = count*8;
            byte[] buffer = getBuffer(length);
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            Buffer.BlockCopy(buffer, 0, doubles, 0, length);
            return doubles;
        }

        /// <summary>
        /// Callback handed to DeserializeFromXmlOldPackage for chromatograms. It acts only when the
        /// sender is a Chromatogram and the object being filled is a ProcessQuantitation, and it
        /// maps the elements "Method" and "ProcessUnknowns" onto calibration and quantitation
        /// settings.
        /// </summary>
        private static void OnDeserializeChromatogram(object sender, XmlElementEventArgs args)
        {
            var chromatogram = sender as Model.Chromatogram;
            if (chromatogram == null)
                return;

            var element = args.Element;
            var processQuantitation = args.ObjectBeingDeserialized as ProcessQuantitation;
            if (processQuantitation == null)
                return;

            // The "Method" cases write through chromatogram.ProcessCalibration and
            // chromatogram.ProcessQuantitation. The standard methods set Norm to 0.
            // InternalNormalization leaves Unknowns as it is, while Area and Height normalization
            // pick the matching response. Unlisted text falls through and changes nothing.
            if (element.Name == "Method")
                switch (element.InnerText)
                {
                    case "AbsoluteCalibration":
                    case "ExternalStandard":
                        chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
                        chromatogram.ProcessQuantitation.Norm = 0;
                        return;
                    case "InternalStandard":
                        chromatogram.ProcessCalibration.Type = CalibrationType.InternalStandard;
                        chromatogram.ProcessQuantitation.Norm = 0;
                        return;
                    case "InternalNormalization":
                        chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                        return;                    
                    case "AreaNormalization":
                        chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                        chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.Area;
                        return;                    
                    case "HeightNormalization":
                        chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                        chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.Height;
                        return;
                }

            // This branch writes to the object being deserialized. "true" turns on Area only when
            // Unknowns was None, so an existing Height choice is kept; "false" switches it off;
            // other text is ignored.
            if(element.Name == "ProcessUnknowns")
                switch(element.InnerText)
                {
                    case "true":
                        if (processQuantitation.Unknowns == DefaultResponse.None)
                            processQuantitation.Unknowns = DefaultResponse.Area;
                        return;
                    case "false":
                        processQuantitation.Unknowns = DefaultResponse.None;
                        return;
                }
        }

        /// <summary>
        /// Any exception or null result from the compressed-XML attempt falls through to reading
        /// the data as a package. The Format of the result records which form succeeded.
        /// </summary>
        public static Model.ChromatogramPackage Deserialize(Stream stream, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage)
        {
            try
            {
                Model.ChromatogramPackage chromatogramPackage = Serializer.DeserializeFromCompressedXml<Model.ChromatogramPackage>(stream, !depth.HasFlag(ChromatogramPackageDepth.ExtraChromatograms));
                if (chromatogramPackage != null)
                {
                    chromatogramPackage.Format = DataFormat.Proprietary;
                    return chromatogramPackage;
                }
            }
            catch (Exception)
            {
                
            }

            using (Package package = Package.Open(stream))
            {
                Model.ChromatogramPackage chromatogramPackage = Deserialize(package, depth);
                if (chromatogramPackage != null)
                    chromatogramPackage.Format = DataFormat.Xml;
                return chromatogramPackage;
            }
        }

        /// <summary>
        /// Walks the package-level relationships and recognises the log and chromatogram parts by
        /// name suffix. A URI containing IndexPrefix counts as an extra chromatogram and needs
        /// ExtraChromatograms; any other URI counts as the main chromatogram and needs
        /// MainChromatogram. Extras are appended in the order the relationships are enumerated. The
        /// assembled package passes through VersionSupport.Check, and its result is returned.
        /// </summary>
        public static Model.ChromatogramPackage Deserialize(Package package, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage)
        {
            Model.ChromatogramPackage chromatogramPackage = new Model.ChromatogramPackage();

            foreach (PackageRelationship relationship in package.GetRelationships())
            {
                if (depth.HasFlag(ChromatogramPackageDepth.Log) && relationship.TargetUri.OriginalString.EndsWith(LogFilename))
                {
                    PackagePart partLog = package.GetPart(relationship.TargetUri);
                    chromatogramPackage.LogEntries = Serializer.DeserializeFromXmlOldPackage<LogEntries>(partLog.GetStream());
                }

                if (relationship.TargetUri.OriginalString.EndsWith(ChromatogramFilename) &&
                    (relationship.TargetUri.OriginalString.Contains(IndexPrefix) ? depth.HasFlag(ChromatogramPackageDepth.ExtraChromatograms) : depth.HasFlag(ChromatogramPackageDepth.MainChromatogram)))
                {
                    PackagePart partChromatogram = package.GetPart(relationship.TargetUri);
                    Model.Chromatogram chromatogram = Serializer.DeserializeFromXmlOldPackage<Model.Chromatogram>(partChromatogram.GetStream(), OnDeserializeChromatogram);
                    if (relationship.TargetUri.OriginalString.Contains(IndexPrefix))
                        chromatogramPackage.Chromatograms.Add(chromatogram);
                    else
                        chromatogramPackage.Chromatogram = chromatogram;

                    if (depth.HasFlag(ChromatogramPackageDepth.ChanneslProperties))
                    {
                        // One buffer is shared by all sample parts of this chromatogram and only
                        // grows, so it ends up as large as the biggest part read.
                        byte[] buffer = new byte[0];
                        Func<int, byte[]> getBuffer = length =>
                            {
                                if (buffer.Length < length)
                                    buffer = new byte[length];
                                return buffer;
                            };

                        // BlockCollectionChanged is set while channels are added in bulk and
                        // cleared after the loop.
                        chromatogram.Channels.BlockCollectionChanged = true;
                        foreach (var relationship1 in partChromatogram.GetRelationships())
                        {
                            if (relationship1.TargetUri.OriginalString.EndsWith(ChannelFilename))
                            {
                                PackagePart partChannel = package.GetPart(relationship1.TargetUri);
                                Channel channel = Serializer.DeserializeFromXmlOldPackage<Channel>(partChannel.GetStream());
                                chromatogram.Channels.Add(channel);
                                // The data relationships are visited only when at least one of
                                // Peaks, Markers or Samples is requested.
                                if (depth.HasFlag(ChromatogramPackageDepth.Peaks) || depth.HasFlag(ChromatogramPackageDepth.Markers) || depth.HasFlag(ChromatogramPackageDepth.Samples))
                                    foreach (var relationship2 in partChannel.GetRelationships())
                                    {
                                        // A stream is opened for every related part, and the
                                        // suffix checks below decide which, if any, is read.
                                        Stream stream = package.GetPart(relationship2.TargetUri).GetStream();
                                        if (depth.HasFlag(ChromatogramPackageDepth.Peaks) && relationship2.TargetUri.OriginalString.EndsWith(PeaksFilename))
                                            channel.Peaks = Serializer.DeserializeFromXmlOldPackage<Peaks>(stream);

                                        if (depth.HasFlag(ChromatogramPackageDepth.Markers) && relationship2.TargetUri.OriginalString.EndsWith(MarkersFilename))
                                            channel.Markers = Serializer.DeserializeFromXmlOldPackage<Markers>(stream);

                                        if (depth.HasFlag(ChromatogramPackageDepth.Samples))
                                        {
                                            if (relationship2.TargetUri.OriginalString.EndsWith(SamplesFilename))
                                                channel.Samples.Data = DeserializeDoubles(stream, getBuffer);

                                            if (relationship2.TargetUri.OriginalString.EndsWith(SamplesBackupFilename))
                                                channel.Samples.BackupData = DeserializeDoubles(stream, getBuffer);

                                            if (relationship2.TargetUri.OriginalString.EndsWith(SamplesXFileName))
                                                channel.Samples.DataX = DeserializeDoubles(stream, getBuffer);
                                        }
                                    }
                            }
                        }
                        chromatogram.Channels.BlockCollectionChanged = false;
                    }
                }
            }

            return VersionSupport.Check(chromatogramPackage);
        }

        /// <summary>
        /// Opens the file with FileShare.ReadWrite, so another process may still hold it open for
        /// writing.
        /// </summary>
        public static Model.ChromatogramPackage Deserialize(String filename, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage)
        {
            try
            {
                Model.ChromatogramPackage chromatogramPackage =  Serializer.DeserializeFromCompressedXml<Model.ChromatogramPackage>(filename);
                if (chromatogramPackage != null)
                {
                    chromatogramPackage.Format = DataFormat.Proprietary;
                    return chromatogramPackage;
                }
            }
            catch (Exception)
            {
                
            }

            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Package package = Package.Open(stream))
            {
                Model.ChromatogramPackage chromatogramPackage = Deserialize(package, depth);
                if (chromatogramPackage != null)
                    chromatogramPackage.Format = DataFormat.Xml;
                return chromatogramPackage;
            }
        }

        /// <summary>
        /// First tries the stored record. If that record is absent or unreadable, it loads only the
        /// main chromatogram, builds the record from it and writes it back, so the next call can
        /// take the first path. It returns null when both steps fail.
        /// </summary>
        public static ChromatogramPackageProperties Properties(string filename)
        {
            ChromatogramPackageProperties properties = null;
            try
            {
               properties = ChromatogramPackageProperties.Deserialize(filename);
                if (properties != null)
                    return properties;
            }
            catch
            {
            }

            try
            {
                // If the package has no usable main chromatogram the constructor throws, the catch
                // absorbs it and properties stays null. A compressed-XML file is loaded in full,
                // since that path ignores depth.
                properties = new ChromatogramPackageProperties(Deserialize(filename, ChromatogramPackageDepth.MainChromatogram));
                properties.Serialize(filename);
            }
            catch
            {

            }

            return properties;
        }
    }
}
