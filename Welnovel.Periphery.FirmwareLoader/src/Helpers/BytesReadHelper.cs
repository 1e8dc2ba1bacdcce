/*
 * Reads a given number of bytes, or a 4-byte integer, from a stream; ReadInt decodes it in the
 * machine's byte order through BitConverter.
 */
using System;
using System.IO;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    public static class BytesReadHelper
    {
        public static int ReadInt(Stream stream)
        {
            var data = ReadBytes(stream, 4);
            return BitConverter.ToInt32(data, 0);
        }

        public static byte[] ReadBytes(Stream stream, int count)
        {
            var data = new byte[count];
            stream.Read(data, 0, data.Length);
            return data;
        }
    }
}
