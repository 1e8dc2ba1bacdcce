using System;
using System.Collections.Generic;
using System.IO;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет операция над потоками
    /// </summary>
    internal static class DataSplitter
    {
        /// <summary>
        /// Деление потока на блоки по заданной длине
        /// </summary>
        /// <param name="stream">Делимый поток</param>
        /// <param name="blockLength">Длина поблочного деления</param>
        /// <returns>Коллекция из блоков потока</returns>
        public static IEnumerable<byte[]> Split(this Stream stream, int blockLength)
        {
            // Always rewinds, so the stream must be seekable and any prior position is ignored.
            stream.Position = 0;
            var data = new byte[blockLength];
            var dataStream = new List<byte[]>();
            ushort current = 0;
            while (stream.Position < stream.Length)
            {
                // Two bytes of each block are reserved for the block number. For example,
                // blockLength 258 with a 600-byte stream gives blocks carrying 256, 256 and 88
                // data bytes.
                int length = stream.Read(data, 0, blockLength - 2);
                var dataWithNumber = new byte[length + 2];
                // The block number is a ushort in machine byte order (little-endian on x86). It
                // wraps to 0 after 65535 blocks.
                Array.Copy(BitConverter.GetBytes(current++), dataWithNumber, 2);
                Array.Copy(data, 0, dataWithNumber, 2, length);
                dataStream.Add(dataWithNumber);
            }
            return dataStream;
        }
    }
}
