/*
 * Checks that a chromatogram package survives being written to disk, signed and read back.
 * SaveSigned serializes a package built by CreatePackage as XML, then reopens it as a packaging
 * file to sign it. The tests then verify the signature, read the data back, or alter one part and
 * expect verification to fail. Each test instance gets its own temporary folder, created in the
 * constructor and deleted with its contents in Dispose.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class ChromatogramFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, because xUnit creates the class
        /// afresh for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "chromfile-" + Guid.NewGuid().ToString("N"));

        public ChromatogramFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Holds one channel of five samples and one peak with a concentration and one extra
        /// double. These are the values the round-trip test compares after loading.
        /// </summary>
        internal static ChromatogramPackage CreatePackage(bool isMethod)
        {
            var chromatogram = new Model.Chromatogram { Name = "Gas", Number = 7, IsMethod = isMethod };
            var channel = new Channel { Name = "FID" };
            channel.Samples.Data = new[] { 0.0, 1.5, 4.0, 1.5, 0.0 };
            var peak = new Peak { Name = "CH4" };
            peak.Concentration.Value = 2.5;
            // Set through Value5 but read back through the Doubles[5] indexer, so both must
            // address the same slot.
            peak.Doubles.Value5 = 0.25;
            channel.Peaks.Add(peak);
            chromatogram.Channels.Add(channel);
            return new ChromatogramPackage { Chromatogram = chromatogram };
        }

        /// <summary>
        /// The using closes the package before returning, so the signature is committed before the
        /// file is reopened for verifying or loading.
        /// </summary>
        private string SaveSigned(string fileName, bool isMethod)
        {
            var path = Path.Combine(_folder, fileName);
            ChromatogramPackageSerializer.Serialize(CreatePackage(isMethod), path, DataFormat.Xml);
            using (var package = Package.Open(path, FileMode.Open, FileAccess.ReadWrite))
                Assert.True(package.Sign());
            return path;
        }

        [Fact]
        public void ChromatogramAndMethodLoadBackWithValidSignature()
        {
            foreach (var file in new[] { "run" + Project.Project.ChromatogramFileExtension, "method" + Project.Project.MethodFileExtension })
            {
                // IsMethod comes from the extension, so the method file must load back with
                // IsMethod true and the run file with false.
                var isMethod = file.EndsWith(Project.Project.MethodFileExtension);
                var path = SaveSigned(file, isMethod);

                using (var package = Package.Open(path, FileMode.Open, FileAccess.Read))
                    Assert.True(package.Verify());

                var loaded = ChromatogramPackageSerializer.Deserialize(path);
                // Deserialize gets only the path, so the format it reports must be Xml, as
                // SaveSigned wrote it.
                Assert.Equal(DataFormat.Xml, loaded.Format);
                Assert.Equal("Gas", loaded.Chromatogram.Name);
                Assert.Equal(isMethod, loaded.Chromatogram.IsMethod);
                var channel = loaded.Chromatogram.Channels.Single();
                Assert.Equal(new[] { 0.0, 1.5, 4.0, 1.5, 0.0 }, channel.Samples.Data.ToArray());
                var peak = channel.Peaks.Single();
                Assert.Equal(2.5, peak.Concentration.Value);
                Assert.Equal(0.25, peak.Doubles[5]);
            }
        }

        [Fact]
        public void ChangedPackageFailsSignatureCheck()
        {
            var path = SaveSigned("run.chrx", false);
            using (var package = Package.Open(path, FileMode.Open, FileAccess.ReadWrite))
            {
                // First throws if the serializer wrote no part whose URI ends in Samples.bin. The
                // byte goes over position 0 of that part after signing, and closing the package
                // commits the change.
                var part = package.GetParts().First(p => p.Uri.OriginalString.EndsWith("Samples.bin"));
                using (var stream = part.GetStream())
                    stream.WriteByte(0x55);
            }

            using (var package = Package.Open(path, FileMode.Open, FileAccess.Read))
                Assert.False(package.Verify());
        }

        [Fact]
        public void RawDataReadsBackOnlyTheTypeAskedFor()
        {
            using (var collection = new GlobalCollection("Tests" + Guid.NewGuid().ToString("N")))
            {
                collection["State"] = "Run";
                Assert.Equal("Run", collection["State"]);
            }
            using (var stream = new MemoryStream())
            {
                Serializer.SerializeToRaw(new Version(1, 2), stream);
                stream.Position = 0;
                // Data written from a Version must not read back as object; the reader throws
                // rather than accept a base type.
                Assert.Throws<SerializationException>(() => Serializer.DeserializeFromRaw<object>(stream));
            }
        }
    }
}
