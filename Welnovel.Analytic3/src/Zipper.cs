/*
 * Compresses and decompresses whole streams with zlib or gzip into new MemoryStreams positioned at
 * 0. The zlib pair pushes input through a ZOutputStream using CopyStream, and the gzip pair uses
 * GZipStream. Each of these four methods catches any exception and returns an empty MemoryStream
 * instead.
 */
using System;
using System.IO;
using System.IO.Compression;
using ComponentAce.Compression.Libs.zlib;

namespace Welnovel.Analytic3
{
    public static class Zipper
    {
        /// <summary>
        /// Copies from input's current position in 2000-byte blocks until Read returns 0, writing
        /// output from position 0 and rewinding it afterwards.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            output.Position = 0;
            var size = 0;
            var data = new byte[2000];
            while ((size = input.Read(data, 0, 2000)) > 0)
            {
                output.Write(data, 0, size);
            }
            output.Flush();
            // ReSharper disable once RedundantAssignment ( можно не сделать установку в конец стрима)
            output.Position = 0;
        }

        /// <summary>
        /// The source stream is closed only on success; on failure an empty stream is returned.
        /// </summary>
        public static Stream DecompressStream(Stream sourceStream)
        {
            try
            {
                var resStream = new MemoryStream();
                var stream = new ZOutputStream(resStream);

                CopyStream(sourceStream, stream);
                
                // finish pushes the remaining data into resStream, which is rewound only
                // afterwards so the caller reads from the start.
                stream.finish();
                resStream.Position = 0;
                sourceStream.Close();
                return resStream;
            }
            catch (Exception)
            {
            }

            return new MemoryStream();
        }

        public static Stream CompressStream(Stream source)
        {
            try
            {
                var resStream = new MemoryStream();
                var stream = new ZOutputStream(resStream, zlibConst.Z_DEFAULT_COMPRESSION);

                CopyStream(source, stream);
                
                stream.finish();
                resStream.Position = 0;
                return resStream;
            }
            catch (Exception)
            {
            }

            return new MemoryStream();
        }

        public static Stream GzipDecompressStream( Stream source)
        {
            try
            {
                // The using disposes the source whether or not decompression succeeds, and reading
                // always starts at position 0.
                using (source)
                {
                    source.Position = 0;
                    using (var aes = new GZipStream(source, CompressionMode.Decompress))
                    {
                        Stream destination = new MemoryStream();
                        aes.CopyTo(destination);
                        destination.Position = 0;
                        
                        return destination;
                    }
                }

            }
            catch (Exception)
            {
            }

            return new MemoryStream();
        }

        public static Stream GzipCompressStream(Stream stream)
        {
            try
            {
                using (stream)
                {
                    using (Stream memoryStream = new MemoryStream())
                    {
                        using (GZipStream gStream = new GZipStream(memoryStream, CompressionMode.Compress) )
                        {
                            stream.Position = 0;
                            stream.CopyTo(gStream);
                            // The gzip stream is disposed before ToArray so its final block
                            // reaches memoryStream; ToArray still works on that MemoryStream after
                            // it is closed.
                            gStream.Dispose();
                            var bytes = ((MemoryStream)memoryStream).ToArray();
                            // A fresh stream is returned because memoryStream is disposed when its
                            // using block ends.
                            var resstream = new MemoryStream();
                            resstream.Write(bytes, 0, bytes.Length);
                            resstream.Position = 0;
                            return resstream;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return new MemoryStream();

        }

    }

}
