using System.IO;
using System.IO.Compression;
//
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
  /// <summary>
  /// Unpacks text resources that are stored gzip-compressed.
  /// </summary>
  public static class ResourceUnpacker
  {
    /// <param name="textArchive">Gzip-компрессированной буфер, прочитанный программой из ресурса</param>
    /// <returns>StreamReader, позволяющий чтение текстового файла по строкам</returns> 
    public static StreamReader TextArchiveReader(byte[] textArchive)
    {
      // The MemoryStream is read-only. Disposing the returned reader also disposes the gzip stream
      // and the buffer stream beneath it.
      return new StreamReader(new GZipStream(new MemoryStream(textArchive, false), CompressionMode.Decompress, false));
    }
  }
}
