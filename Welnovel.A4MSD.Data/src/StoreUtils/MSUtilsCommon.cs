/*
 * Shared building blocks for the binary serializers: a writer and a reader whose disposal leaves
 * the underlying stream open, a 64 KB buffering wrapper, and extensions for the format's
 * conventions. An array is a two-byte count followed by elements written by an action the caller
 * supplies. Enums and versions are single bytes, nullable doubles use NaN for null, and streams
 * start with an int mark that is checked on load. MSDataException and MSDMarkException report bad
 * content and bad marks.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    public class MSBinaryWriter : BinaryWriter
    {
        public MSBinaryWriter(Stream stream)
            : base(stream, Encoding.UTF8)
        {
        }

        /// <summary>
        /// Flushes without calling the base Dispose, so the underlying stream is neither closed nor
        /// disposed; disposing with false does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            OutStream.Flush();
        }
    }
    public class MSBinaryReader : BinaryReader
    {
        public MSBinaryReader(Stream stream)
            : base(stream, Encoding.UTF8)
        {
        }

        /// <summary>
        /// Passing false to the base skips closing the stream, so the stream stays usable after the
        /// reader is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(false);
        }
    }

    public static class MSUtilsCommon
    {
        public static MSBinaryWriter GetWriter(this Stream stream)
        {
            return new MSBinaryWriter(stream);
        }
        public static MSBinaryReader GetReader(this Stream stream)
        {
            return new MSBinaryReader(stream);
        }

        public static Stream GetBuffer(this Stream stream)
        {
            return new BufferedStream(stream, 1 << 16 /*64 КБ*/);
        }

        public static void WriteMark(this BinaryWriter binWriter, int value)
        {
            binWriter.Write(value);
        }
        public static void CheckMark(this BinaryReader binReader, int value)
        {
            if (binReader.ReadInt32() != value)
                throw new MSDMarkException("Некорректная метка методики");
        }

        public static T[] WriteArray<T>(this BinaryWriter binWriter, T[] values, Action<T> actionSave)
        {
            // Null is written as an empty array, and the array actually written is returned.
            var array = values ?? new T[0];
            binWriter.WriteCount(array.Length);
            foreach (var value in array)
                actionSave(value);
            return array;
        }
        /// <summary>
        /// funcLoad is called count times in order and must read exactly what the writer's action
        /// wrote for each element.
        /// </summary>
        public static T[] ReadArray<T>(this BinaryReader binReader, Func<T> funcLoad)
        {
            var count = binReader.ReadCount();
            var array = new T[count];
            for (var i = 0; i < count; i++)
                array[i] = funcLoad();
            return array;
        }

        /// <summary>
        /// Null becomes an empty string, and BinaryWriter length-prefixes it, so reading gives back
        /// "" rather than null.
        /// </summary>
        public static void WriteString(this BinaryWriter binWriter, string value)
        {
            binWriter.Write(value ?? "");
        }

        /// <summary>
        /// Only the low byte is kept: 257 is stored as 1.
        /// </summary>
        public static void WriteEnum(this BinaryWriter binWriter, int value)
        {
            binWriter.Write((byte)value);
        }
        public static byte ReadEnum(this BinaryReader binReader)
        {
            return binReader.ReadByte();
        }

        /// <summary>
        /// Запись значения типа <see cref="double"/> допускающего значение <code>null</code>
        /// </summary>
        public static void WriteDoubleQ(this BinaryWriter binWriter, double? value)
        {
            binWriter.Write(value ?? double.NaN);
        }
        /// <summary>
        /// Чтение значения типа <see cref="double"/> допускающего значение <code>null</code>
        /// </summary>
        public static double? ReadDoubleQ(this BinaryReader binReader)
        {
            var value = binReader.ReadDouble();
            // Any stored NaN reads back as null, including one written as an ordinary value.
            return double.IsNaN(value) ? null as double? : value;
        }

        /// <summary>
        /// Counts take two bytes, so a reader sees a count from 0 to 65535.
        /// </summary>
        public static void WriteCount(this BinaryWriter binWriter, int value)
        {
            binWriter.Write((ushort)value);
        }
        public static ushort ReadCount(this BinaryReader binReader)
        {
            return binReader.ReadUInt16();
        }
    }

    public class MSDataException : Exception
    {
        public MSDataException(string text)
            : base(text)
        {
        }
    }
    public class MSDMarkException : Exception
    {
        public MSDMarkException(string text)
            : base(text)
        {
        }
    }
}
