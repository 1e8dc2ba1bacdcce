/*
 * Serialises channel descriptions into a binary layout and reads them back in the same field
 * order. The layout is a count, then for each channel: capacity, frequency, start time, the
 * integrable flag, the 16 Guid bytes, and file name, name and units as counted strings. Ints,
 * doubles, bools and chars go through BitConverter, so they take the machine's byte order. Nothing
 * in the layout marks field boundaries, so the writer and the reader only agree while both keep
 * this exact sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public static class PanelPipeChannelsSaver
    {
        public static Stream SaveToStream(PanelPipeChannelInfo[] channels)
        {
            // The returned stream is left positioned after the last byte written, so a reader has
            // to seek back to 0 before LoadFromStream can use it.
            MemoryStream result = new MemoryStream();
            WriteCount(result, channels.Count());
            foreach (PanelPipeChannelInfo channel in channels)
            {
                WriteInt(result, channel.Capacity);
                WriteDouble(result, channel.Frequency);
                WriteDouble(result, channel.StartTime);
                WriteBool(result, channel.IsIntegrable);
                result.Write(channel.Guid.ToByteArray(), 0, 16);
                WriteString(result, channel.FileName);
                WriteString(result, channel.Name);
                WriteString(result, channel.Units);
            }
            return result;
        }
        public static List<PanelPipeChannelInfo> LoadFromStream(Stream stream)
        {
            byte[] bytes = new byte[16];
            List <PanelPipeChannelInfo> result = new List<PanelPipeChannelInfo>();
            int count = stream.ReadCount();
            for (int i = 0; i < count; i++)
            {
                PanelPipeChannelInfo ch = new PanelPipeChannelInfo();
                ch.Capacity = stream.ReadInt();
                ch.Frequency = stream.ReadDouble();
                ch.StartTime = stream.ReadDouble();
                ch.IsIntegrable = stream.ReadBool();
                stream.Read(bytes, 0, bytes.Length);
                ch.Guid = new Guid(bytes);
                // Id is not part of the stored data; it is the braced "B" text form of the Guid
                // just read.
                ch.Id = ch.Guid.ToString("B");
                ch.FileName = stream.ReadString(false);
                ch.Name = stream.ReadString(false);
                ch.Units = stream.ReadString(false);
                result.Add(ch);
            }
            return result;
        }
        /// <summary>
        /// Writes value, then value XOR the stream position reached after the first int. For
        /// example, a count of 3 written at position 0 gives 3 and then 3 ^ 4 = 7. Returns the sum
        /// of the two WriteInt results.
        /// </summary>
        public static int WriteCount(Stream stream, int value)
        {
            return
                WriteInt(stream, value) +
                WriteInt(stream, value ^ (int)stream.Position);
        }
        public static int WriteInt(Stream stream, int value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static int WriteDouble(Stream stream, double value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static int WriteBool(this Stream stream, bool value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        /// <summary>
        /// Null and empty strings both write a count of 0. Otherwise the count is the number of
        /// chars, followed by two bytes per char, so "ab" takes the 8-byte count pair plus 4 bytes.
        /// </summary>
        public static int WriteString(Stream stream, string value)
        {
            if (!string.IsNullOrEmpty(value))
                return WriteCount(stream, value.Length) + value.Sum(chr => WriteChar(stream, chr));
            return WriteCount(stream, 0);
        }
                                     
        public static int WriteChar(Stream stream, char value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
    }
}
