/*
 * One reference peak: its name, retention time, begin, top and end points, instrument text, and
 * spectrum as paired Y and X values. Save writes Id, two header ints, and a fixed part of
 * retention time and three points. Then come three strings, a count, and interleaved Y/X pairs,
 * after which the header is filled in. Load reads the same order back and returns null on an Id
 * mismatch or a negative count.
 */
using System;
using System.IO;
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class DMDPeak
    {
        public const long Id = 5394552384562045628L;

        public string Name { get; set; }

        public double[] SpectrY { get; set; }

        public double[] SpectrX { get; set; }

        public double RetentionTime { get; set; }

        public Point Begin { get; set; }

        public Point Top { get; set; }

        public Point End { get; set; }

        public string Instrument { get; set; }

        public string InstrumentXML { get; set; }

        public DMDPeak()
        {
            SpectrY = new double[0];
            SpectrX = new double[0];
        }

        public int Save(Stream stream)
        {
            // Bytes of the Id are kept apart because the stored size, like Load's streamStart,
            // counts from just after the Id.
            var result = stream.WriteLong(Id);
            var position = stream.Position;

            var size = stream.WriteInt(0);
            size += stream.WriteInt(0);

            size += stream.WriteDouble(RetentionTime);
            size += stream.WritePoint(Begin);
            size += stream.WritePoint(Top);
            size += stream.WritePoint(End);

            var fixedSize = size;

            size += stream.WriteString(Name);
            size += stream.WriteString(Instrument);
            size += stream.WriteString(InstrumentXML);

            // Only as many pairs as the shorter array holds are written.
            var c = Math.Min(SpectrY.Length, SpectrX.Length);
            size += stream.WriteCount(c);
            for (var i = 0; i < c; i++)
            {
                size += stream.WriteDouble(SpectrY[i]);
                size += stream.WriteDouble(SpectrX[i]);
            }

            stream.WriteMetadata(position, size, fixedSize);
            // Total bytes written, Id included, which DMDLibrary.Save adds to its own size.
            return size + result;
        }

        public static DMDPeak Load(Stream stream)
        {
            // Exceptions are not caught here; DMDLibrary.Load catches them.
            if (stream.ReadLong() != Id) return null;
            var streamStart = stream.Position;
            var size = stream.ReadInt();
            var fixedSize = stream.ReadInt();

            var peak = new DMDPeak();
            peak.RetentionTime = stream.ReadDouble();
            peak.Begin = stream.ReadPoint();
            peak.Top = stream.ReadPoint();
            peak.End = stream.ReadPoint();

            // Jumps to the end of the fixed part given by the stored fixed size.
            if (stream.Position != streamStart + fixedSize) stream.Position = streamStart + fixedSize;
            peak.Name = stream.ReadString();
            peak.Instrument = stream.ReadString();
            peak.InstrumentXML = stream.ReadString();

            var count = stream.ReadCount();
            if (count < 0) return null;

            peak.SpectrY = new double[count];
            peak.SpectrX = new double[count];

            for (var i = 0; i < count; i++)
            {
                peak.SpectrY[i] = stream.ReadDouble();
                peak.SpectrX[i] = stream.ReadDouble();
            }

            // Jumps to the record end given by the stored size.
            if (stream.Position != streamStart + size) stream.Position = streamStart + size;
            return peak;
        }
    }
}
