/*
 * Copies, compresses and decompresses streams in memory, with zlib through the ComponentAce
 * library and gzip through GZipStream. Each method returns a new MemoryStream positioned at 0. On
 * any exception it logs the error and returns an empty MemoryStream, so an empty result can mean
 * either failure or empty data.
 */
using System;
using System.IO;
using System.IO.Compression;

using ComponentAce.Compression.Libs.zlib;

using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes.Utils
{
    public static class Zipper
    {
        #region Static methods
        /// <summary>
        /// Reads input from its current position in 2000-byte blocks until Read returns 0, writing
        /// each block to output. Output must allow setting Position, which is reset to 0 both
        /// before and after the copy.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            output.Position = 0;
            var buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
            output.Position = 0;
        }

        public static Stream DecompressStream(Stream sourceStream)
        {
            try
            {
                var dataStream = new MemoryStream();
                // A ZOutputStream made without a compression level inflates whatever is written to
                // it, so the compressed bytes of the source come out decompressed in dataStream.
                var stream = new ZOutputStream(dataStream);
                CopyStream(sourceStream, stream);
                // finish flushes the remaining output; without it the tail of the data can stay
                // inside the zlib stream.
                stream.finish();
                dataStream.Position = 0;
                // The source is closed only on success; after an exception it is left open.
                sourceStream.Close();
                return dataStream;
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage("Zipper", e, "{EA6FB282-D820-48AE-A1D9-5D1B3082927A}");
            }
            return new MemoryStream();
        }

        public static Stream CompressStream(Stream source)
        {
            try
            {
                var dataStream = new MemoryStream();
                // Giving a level makes the ZOutputStream deflate. The source is left open here,
                // unlike in DecompressStream.
                var stream = new ZOutputStream(dataStream, zlibConst.Z_DEFAULT_COMPRESSION);
                CopyStream(source, stream);
                stream.finish();
                dataStream.Position = 0;
                return dataStream;
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage("Zipper", e, "{398982C5-A7D4-45A4-B1BC-2964EA3AD14F}");
            }
            return new MemoryStream();
        }

        public static Stream GzipDecompressStream(Stream source)
        {
            try
            {
                // The using block disposes the caller's stream on every path. The seek to 0
                // requires that stream to be seekable.
                using (source)
                {
                    source.Position = 0;
                    using (var compressedStream = new GZipStream(source, CompressionMode.Decompress))
                    {
                        Stream dataStream = new MemoryStream();
                        // The whole gzip stream is inflated into memory before the method returns.
                        compressedStream.CopyTo(dataStream);
                        dataStream.Position = 0;
                        return dataStream;
                    }
                }
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage("Zipper", e, "{082531F0-B56C-461E-8AFF-748478CAEEF3}");
            }
            return new MemoryStream();
        }

        public static Stream GzipCompressStream(Stream stream)
        {
            try
            {
                using (stream)
                {
                    using (Stream result = new MemoryStream())
                    {
                        using (var compressionStream = new GZipStream(result, CompressionMode.Compress))
                        {
                            stream.Position = 0;
                            stream.CopyTo(compressionStream);
                            // Disposing the GZipStream writes the gzip trailer and also closes
                            // result. ToArray still works on a closed MemoryStream, so the bytes
                            // read next are complete.
                            compressionStream.Dispose();
                            var resultData = ((MemoryStream)result).ToArray();
                            // The bytes go into a fresh stream because result is disposed when its
                            // using block ends.
                            var outStream = new MemoryStream();
                            outStream.Write(resultData, 0, resultData.Length);
                            outStream.Position = 0;
                            return outStream;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage("Zipper", e, "{11A2D6E2-172C-44DE-8900-C8280ADE3B22}");
            }

            return new MemoryStream();
        }

        #endregion
    }
}
