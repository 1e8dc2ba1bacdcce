/*
 * Passes raw bytes through in both directions under ID 160. ProxyWritable writes its array
 * verbatim, and ProxyReadable takes every remaining byte of the frame.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 透传指令
    /// </summary>
    public class ProxyReadable : IReadableFrame
    {
        public const byte Id = 160;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            var stream = reader.BaseStream;
            // The remaining length is Length minus Position, so the stream must be seekable. An
            // empty remainder yields an empty array.
            Bytes = new byte[stream.Length - stream.Position];
            var size = reader.Read(Bytes, 0, Bytes.Length);
            // A short read of fewer bytes than remain is reported as an ApplicationException that
            // includes the count actually read.
            if (size != Bytes.Length) throw new ApplicationException("Proxy read error (Length = " + size + ")");
        }

        /// <summary>
        /// 透传的数据
        /// </summary>
        public byte[] Bytes { get; private set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Bytes = ").Append(BitConverter.ToString(Bytes)).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 透传指令
    /// </summary>
    internal class ProxyWritable : IWritableFrame
    {
        public const byte Id = 160;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // Writes the array with no length prefix.
            writer.Write(Bytes);
        }

        /// <summary>
        /// 透传的数据
        /// </summary>
        public byte[] Bytes { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Bytes = ").Append(BitConverter.ToString(Bytes)).AppendLine();
            return builder.ToString();
        }
    }
}
