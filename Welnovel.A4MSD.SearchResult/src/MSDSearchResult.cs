/*
 * Stores one search result (analyser settings, a start and end mass, and a list of triangles) and
 * saves it to and loads it from a compact binary format. The format starts with an eight-byte
 * header written uncompressed. A GZip stream follows, holding integration settings, triangle
 * settings, both masses, a triangle count and then each triangle with its peaks, reference values,
 * signal and noise info, mass-spectrum pairs and library components. Each Save method has a Load
 * twin that must read the same fields in the same order and types. Loaders report failed range
 * checks by returning false, and LoadFromStream then returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.A4MSD.SearchResult
{
    /// <summary>
    /// The short DataMember names apply only to DataContract serialization; the binary format below
    /// writes fields by position and ignores them.
    /// </summary>
    [DataContract(Name = "MSDSearchResult")]
    public class MSDSearchResult: BasePropertyChanged
    {
        public const string TrianglesStr = "Triangles";

        /// <summary>
        /// Настройки анализатора
        /// </summary>
        [DataMember(Name="S")]
        public QualityAnalyseSettings Settings { get; set; }

        private List<Triangle> _triangles;
        [DataMember(Name = "T")]
        public List<Triangle> Triangles
        {
            get { return _triangles; }
            // Replacing the list raises PropertyChanged under TrianglesStr, but adding to or
            // removing from the list raises nothing, and TrianglesChanged is not raised here.
            set
            {
                _triangles = value;
                OnPropertyChanged(TrianglesStr);
            }
        }

        /// <summary>
        /// Fires only when CallTrianglesChanged is called. NonSerialized on the backing field keeps
        /// subscribers out of field-based serialization.
        /// </summary>
        [field: NonSerialized]
        public event Action<object> TrianglesChanged;
        public void CallTrianglesChanged()
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            var handler = TrianglesChanged;
            if (handler != null) handler(this);
        }

        [DataMember(Name="SM")]
        public double StartMass { get; set; }

        [DataMember(Name = "EM")]
        public double EndMass { get; set; }

        /// <summary>
        /// FileMode.Create truncates an existing file, and FileShare.Read lets other readers open
        /// it while it is being written.
        /// </summary>
        public static void SaveToFile(MSDSearchResult msdSearchResult, string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                SaveToStream(msdSearchResult, fs);
            }
        }

        /// <summary>
        /// Written raw ahead of the compressed data and compared byte by byte by CheckHeader.
        /// </summary>
        private static readonly byte[] Header = { 109, 115, 114, 32, 118, 49, 46, 48 };

        /// <summary>
        /// Not a DataMember and not written by SaveToStream, so it survives neither format; a
        /// loaded result has it null.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string MSDDataProvider { get; set; }

        /// <summary>
        /// The stream must support Length and be positioned at the header. Disposing the GZipStream
        /// also closes the passed stream. A bad header or a failed range check returns null.
        /// Exceptions such as truncated or non-GZip data go to action, and null is returned.
        /// </summary>
        public static MSDSearchResult LoadFromStream(Stream stream, Action<Exception> action)
        {
            try
            {
                if (!CheckHeader(stream))
                    return null;

                // A fresh QualityAnalyseSettings is needed because LoadSettings writes into its
                // existing IntegrationSettings and TriangleSettings objects rather than creating
                // them.
                var result = new MSDSearchResult
                    {
                        Settings = new QualityAnalyseSettings()
                    };
                using (var gs = new GZipStream(stream, CompressionMode.Decompress))
                {
                    using (var br = new BinaryReader(gs))
                    {
                        LoadSettings(result.Settings, br);

                        //Загружаем
                        result.StartMass = br.ReadDouble();
                        result.EndMass = br.ReadDouble();

                        // Only negative counts are rejected here; the nested lists inside each
                        // triangle are also capped at 10000.
                        var trianglesCount = br.ReadInt32();
                        if (trianglesCount < 0)
                            return null;
                        var triangles = new List<Triangle>();
                        for (int i = 0; i < trianglesCount; i++)
                        {
                            var triangle = new Triangle();
                            if (!LoadTriangle(triangle, br))
                                return null;
                            triangles.Add(triangle);
                        }
                        // The list is assigned only after every triangle loads, so PropertyChanged
                        // fires once; a failure part-way returns null and assigns nothing.
                        result.Triangles = triangles;
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                action(exception);
                return null;
            }
        }

        /// <summary>
        /// The header goes straight to the stream before it is wrapped, so it stays uncompressed.
        /// Settings must be non-null. Disposing the GZipStream closes the caller's stream as well.
        /// </summary>
        public static void SaveToStream(MSDSearchResult msdSearchResult, Stream stream)
        {
            var msd = msdSearchResult;
            stream.Write(Header, 0, Header.Length);
            using (var gs = new GZipStream(stream, CompressionMode.Compress))
            {
                // A 64 KiB buffer batches the many small BinaryWriter writes before they reach the
                // compressor.
                using (var bs = new BufferedStream(gs, 0x10000))
                {
                    using (var bw = new BinaryWriter(bs))
                    {
                        SaveSettings(msd.Settings, bw);
                        //Запись
                        bw.Write(msd.StartMass);
                        bw.Write(msd.EndMass);

                        // A null list is saved as count 0 and loads back as an empty list, not
                        // null.
                        int triangleCount = msd.Triangles == null ? 0 : msd.Triangles.Count;
                        bw.Write(triangleCount);
                        if (triangleCount > 0)
                            foreach (var triangle in msd.Triangles)
                            {
                                SaveTriangle(triangle, bw);
                            }

                        // Flush pushes buffered bytes into the GZip stream; the final compressed
                        // block is written only when the GZipStream is disposed, at the end of the
                        // using blocks.
                        bw.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Integration settings come before triangle settings, matching the order in LoadSettings.
        /// </summary>
        public static void SaveSettings(QualityAnalyseSettings a, BinaryWriter bw)
        {
            SaveIntegrationSettings(a.IntegrationSettings, bw);
            SaveTriangleSettings(a.TriangleSettings, bw);
        }

        public static void LoadSettings(QualityAnalyseSettings a, BinaryReader br)
        {
            LoadIntegrationSettings(a.IntegrationSettings, br);
            LoadTriangleSettigns(a.TriangleSettings, br);
        }

        public static void SaveTriangleSettings(TriangleSettings a, BinaryWriter bw)
        {
            bw.Write((int) a.ImprovedSpectrType);
            bw.Write(a.PercentHeight);
            bw.Write(a.PercentLeft);
            bw.Write(a.PercentRight);
            bw.Write(a.UseImprovedSpectr);
        }

        public static void LoadTriangleSettigns(TriangleSettings a, BinaryReader br)
        {
            a.ImprovedSpectrType = (ImprovedSpectrType) br.ReadInt32();
            a.PercentHeight = br.ReadDouble();
            a.PercentLeft = br.ReadDouble();
            a.PercentRight = br.ReadDouble();
            a.UseImprovedSpectr = br.ReadBoolean();
        }

        /// <summary>
        /// MinHeight is not part of this layout, so a loaded result keeps the initial 12000 of a
        /// new IntegrationSettings.
        /// </summary>
        public static void SaveIntegrationSettings(IntegrationSettings a, BinaryWriter bw)
        {
            bw.Write(a.Asymmetry);
            bw.Write(a.Base);
            bw.Write(a.MaxMass);
            bw.Write(a.MaxTime);
            bw.Write(a.MinMass);
            bw.Write(a.MinTime);
            bw.Write(a.Plateau);
            bw.Write(a.Threshold);
            bw.Write(a.UseMassFilter);
            bw.Write(a.UseTimeFilter);
            bw.Write(a.Width);
        }

        public static void LoadIntegrationSettings(IntegrationSettings a, BinaryReader br)
        {
            a.Asymmetry = br.ReadDouble();
            a.Base = br.ReadDouble();
            a.MaxMass = br.ReadDouble();
            a.MaxTime = br.ReadDouble();
            a.MinMass = br.ReadDouble();
            a.MinTime = br.ReadDouble();
            a.Plateau = br.ReadDouble();
            a.Threshold = br.ReadDouble();
            a.UseMassFilter = br.ReadBoolean();
            a.UseTimeFilter = br.ReadBoolean();
            a.Width = br.ReadDouble();
        }

        /// <summary>
        /// Reads one triangle in SaveTriangle's order and returns false at the first failed check,
        /// leaving the triangle partly filled; LoadFromStream then returns null. The peak,
        /// mass-spectrum pair and component counts must each be in 0..10000.
        /// </summary>
        private static bool LoadTriangle(Triangle triangle, BinaryReader br)
        {
            var a = triangle;
            int x = br.ReadInt32();
            if (x < 0)
                return false;
            a.CandidateNumber = x;
            a.MinTime = br.ReadDouble();
            a.MaxTime = br.ReadDouble();

            uint[] masses;
            uint[] abound;

            x = br.ReadInt32();
            if (x < 0 || x > 10000)
                return false;
            for (int i = 0; i < x; i++)
            {
                // Each peak gets its own MSPoints, so LoadIonoPeak can fill Top, Begin and End in
                // place.
                IonoPeak ionoPeak = new IonoPeak {Points = new MSPoints()};
                if (!LoadIonoPeak(ionoPeak, br))
                    return false;
                a.IonoPeaks.Add(ionoPeak);
            }

            double dbl = br.ReadDouble();
            if (dbl < 0d)
                return false;
            a.ReperHeight = dbl;
            x = br.ReadInt32();
            if (x < 0)
                return false;
            a.ReperMass = x;
            a.ReperTime = br.ReadDouble();
            a.Left = br.ReadDouble();
            a.Right = br.ReadDouble();
            dbl = br.ReadDouble();
            if (dbl < 0d)
                return false;
            a.ReperWidth = dbl;
            a.Max = br.ReadDouble();
            a.Info = new SpectrResultInfo();
            if (!LoadInfo(a.Info, br))
                return false;

            x = br.ReadInt32();
            if (x < 0 || x > 10000)
                return false;
            masses = new uint[x];
            abound = new uint[x];

            // SaveTriangle writes each pair as Masses[i] then Abound[i]. The first value goes into
            // the local abound, which is then assigned to Masses, so each array returns to its own
            // property despite the crossed local names.
            for (int i = 0; i < x; i++)
            {
                abound[i] = br.ReadUInt16();
                masses[i] = br.ReadUInt16();
            }
            a.Masses = abound;
            a.Abound = masses;

            x = br.ReadInt32();
            if (x < 0 || x > 10000)
                return false;
            var components = new List<NISTComponent>(x);
            for (int i = 0; i < x; i++)
            {
                NISTComponent nistComponent = new NISTComponent();
                if (!LoadNISTComponent(nistComponent, br))
                    return false;
                components.Add(nistComponent);
            }

            a.Components = components;
            // Runs last, after Components and every other field have been filled.
            a.SetupCandidate();
            return true;
        }

        /// <summary>
        /// IonoPeaks, Info, Components, Masses and Abound must be non-null. Lists must stay within
        /// the limits the load side checks (10000 entries each, peak masses 0..100000) for the file
        /// to load back.
        /// </summary>
        private static void SaveTriangle(Triangle triangle, BinaryWriter bw)
        {
            var a = triangle;
            bw.Write(a.CandidateNumber);
            bw.Write(a.MinTime);
            bw.Write(a.MaxTime);

            //Пички
            bw.Write(a.IonoPeaks.Count);
            foreach (var ionoPeak in a.IonoPeaks)
            {
                SaveIonoPeak(ionoPeak, bw);
            }

            //Репер
            bw.Write(a.ReperHeight);
            bw.Write(a.ReperMass);
            bw.Write(a.ReperTime);
            bw.Write(a.Left);
            bw.Write(a.Right);
            bw.Write(a.ReperWidth);
            bw.Write(a.Max);
            SaveInfo(a.Info, bw);

            //Масс-Спектр
            var massSpecCount = a.Abound.Length;
            bw.Write(massSpecCount);
            for (int i = 0; i < massSpecCount; i++)
            {
                bw.Write((ushort) a.Masses[i]);
                bw.Write((ushort) a.Abound[i]);
            }

            //Компоненты
            var componentCount = a.Components.Count;
            bw.Write(componentCount);
            foreach (var nistComponent in a.Components)
            {
                SaveNISTComponent(nistComponent, bw);
            }
        }

        /// <summary>
        /// Reads the signal span, then a noise count capped at 10000, then that many noise spans.
        /// </summary>
        private static bool LoadInfo(SpectrResultInfo a, BinaryReader br)
        {
            SpectrInfo spectrInfo = new SpectrInfo();
            if (!LoadSpectrInfo(spectrInfo, br))
                return false;
            a.Signal = spectrInfo;
            int x = br.ReadInt32();
            if (x < 0 || x > 10000)
                return false;
            List<SpectrInfo> noise = new List<SpectrInfo>();
            for (int i = 0; i < x; i++)
            {
                SpectrInfo noiseInfo = new SpectrInfo();
                if (!LoadSpectrInfo(noiseInfo, br))
                    return false;
               
                noise.Add(noiseInfo);
            }
            a.Noise = noise;
            return true;
        }

        private static void SaveInfo(SpectrResultInfo a, BinaryWriter bw)
        {
            SaveSpectrInfo(a.Signal, bw);
            bw.Write(a.Noise.Count);
            foreach (var info in a.Noise)
            {
                SaveSpectrInfo(info, bw);
            }
        }

        /// <summary>
        /// Accepts equal start and end values. A NaN time fails the final comparison and is
        /// rejected; a scan check that fails returns before the times are read.
        /// </summary>
        private static bool LoadSpectrInfo(SpectrInfo a, BinaryReader br)
        {
            a.StartScanNumber = br.ReadInt32();
            a.EndScanNumber = br.ReadInt32();
            if (a.EndScanNumber < a.StartScanNumber)
                return false;
            a.TimeStart = br.ReadDouble();
            a.TimeEnd = br.ReadDouble();
            return a.TimeStart <= a.TimeEnd;
        }

        private static void SaveSpectrInfo(SpectrInfo a, BinaryWriter bw)
        {
            bw.Write(a.StartScanNumber);
            bw.Write(a.EndScanNumber);
            bw.Write(a.TimeStart);
            bw.Write(a.TimeEnd);
        }

        private static void SaveIonoPeak(IonoPeak a, BinaryWriter bw)
        {
            var msPoints = a.Points;
            bw.Write(a.Mass);
            SaveTimeResponce(msPoints.Top, bw);
            SaveTimeResponce(msPoints.Begin, bw);
            SaveTimeResponce(msPoints.End, bw);
        }

        /// <summary>
        /// Peak mass must be in 0..100000 inclusive; times and responses are not checked.
        /// </summary>
        private static bool LoadIonoPeak(IonoPeak a, BinaryReader br)
        {
            var msPoints = a.Points;
            int x = br.ReadInt32();
            if (x < 0 || x > 100000)
                return false;
            a.Mass = x;
            LoadTimeResponce(msPoints.Top, br);
            LoadTimeResponce(msPoints.Begin, br);
            LoadTimeResponce(msPoints.End, br);
            return true;
        }

        private static void SaveTimeResponce(MSTimeResponse a, BinaryWriter bw)
        {
            bw.Write(a.Time);
            bw.Write(a.Response);
        }

        private static void LoadTimeResponce(MSTimeResponse a, BinaryReader br)
        {
            a.Time = br.ReadDouble();
            a.Response = br.ReadDouble();
        }

        /// <summary>
        /// An empty SearchName becomes null, mirroring Save's null-to-empty, so a null SearchName
        /// round-trips. Name and Library stay as empty strings. SimNum and Probability must be
        /// non-negative; ID and RevSimNum are not checked.
        /// </summary>
        private static bool LoadNISTComponent(NISTComponent nistComponent, BinaryReader br)
        {
            var a = nistComponent;
            NISTName name = new NISTName();
            a.Name = name;
            name.Name = br.ReadString();
            var searchName = br.ReadString();
            name.SearchName = String.IsNullOrEmpty(searchName) ? null : searchName;
            a.ID = br.ReadInt32();
            int x = br.ReadInt32();
            if (x < 0)
                return false;
            a.SimNum = x;
            x = br.ReadInt32();
            a.RevSimNum = x;
            double dbl = br.ReadDouble();
            if (dbl < 0d)
                return false;
            a.Probability = dbl;
            a.Library = br.ReadString();
            return true;
        }

        /// <summary>
        /// Strings go through BinaryWriter's length-prefixed encoding with nulls written as empty;
        /// Name itself must be non-null.
        /// </summary>
        private static void SaveNISTComponent(NISTComponent nistComponent, BinaryWriter bw)
        {
            var a = nistComponent;
            var name = a.Name;
            bw.Write(name.Name ?? String.Empty);
            bw.Write(name.SearchName ?? String.Empty);
            bw.Write(a.ID);
            bw.Write(a.SimNum);
            bw.Write(a.RevSimNum);
            bw.Write(a.Probability);
            bw.Write(a.Library ?? String.Empty);
        }

        /// <summary>
        /// Needs a seekable stream for Length, and a stream no longer than the header fails. All
        /// stops at the first mismatching byte, leaving the stream partly read.
        /// </summary>
        private static bool CheckHeader(Stream stream)
        {
            if (Header.Length >= stream.Length)
                return false;
            return Header.All(b => stream.ReadByte() == b);
        }

        /// <summary>
        /// If the header passes, the GZipStream has already closed the file stream by the time this
        /// using disposes it again, which is harmless.
        /// </summary>
        public static MSDSearchResult LoadFromFile(string fileName, Action<Exception> action)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return LoadFromStream(fs, action);
            }
        }
    }
}
