namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Compression;
  using System.Linq;

  #endregion

  /// <summary>
  /// Reads items sequentially from a stream written by LargeCollectionWriter; the reader is its own
  /// enumerator, so only one enumeration at a time.
  /// </summary>
  public class LargeCollectionReader<T> : IEnumerator<T>, IEnumerable<T>, IDisposable
    where T : ILargeCollectionItem, new()
  {
    #region Fields

    private readonly bool compress;
    private readonly long position;
    private readonly byte[] signature;
    private readonly string filename;
    private Stream stream;

    private BinaryReader reader;
    private int version;
    private T current;

    #endregion

    #region Interface implementations

    bool IEnumerator.MoveNext()
    {
      try
      {
        // Scans byte by byte until a full signature is read, resyncing after damaged data.
        if (signature != null)
          do
          {
          }
          while (!signature.All(b => b == reader.ReadByte()));
        // End of stream or read failure surfaces as IOException and ends the enumeration.
        current = new T();
        current.Deserialize(reader, version);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
    }

    void IEnumerator.Reset()
    {
      // Rewinds to the position recorded at construction and reads the version header written
      // there.
      if (stream == null)
        stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      stream.Position = position;
      reader = new BinaryReader(compress ? new GZipStream(stream, CompressionMode.Decompress, true) : stream);
      try
      {
        version = reader.ReadInt32();
      }
      catch (IOException)
      {
        // A missing header gives version -1.
        version = -1;
      }
      current = default(T);
    }

    /// <summary>
    ///   Последний прочитанный элемент.
    /// </summary>
    T IEnumerator<T>.Current
    {
      get { return current; }
    }

    object IEnumerator.Current
    {
      get { return current; }
    }

    public IEnumerator<T> GetEnumerator()
    {
      ((IEnumerator)this).Reset();
      return this;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    void IDisposable.Dispose()
    {
      if (compress && reader != null)
        reader.BaseStream.Dispose();
      if (filename != null && stream != null)
      {
        stream.Dispose();
        stream = null;
      }
    }

    #endregion

    #region .ctor

    /// <summary>
    ///   Чтение последовательности элеменов из выходного потока в произвольный момент времени.
    /// </summary>
    /// <param name="stream">Выходной поток.</param>
    /// <param name="signature">Сигнатура элемента последовательности.</param>
    /// <param name="compress">Использовать сжатие.</param>
    public LargeCollectionReader(Stream stream, byte[] signature = null, bool compress = false)
    {
      this.stream = stream;
      this.signature = signature;
      this.compress = compress;
      // Remembers where the sequence starts so Reset can return here.
      position = stream.Position;
    }

    /// <summary>
    ///   Чтение последовательности элеменов из файла произвольный момент времени.
    /// </summary>
    /// <param name="filename">Имя файла.</param>
    /// <param name="signature">Сигнатура элемента последовательности.</param>
    /// <param name="compress">Использовать сжатие.</param>
    public LargeCollectionReader(string filename, byte[] signature = null, bool compress = false)
      : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), signature, compress)
    {
      this.filename = filename;
    }

    #endregion
  }

  public class LargeCollectionWriter : IDisposable
  {
    #region Fields

    private readonly BinaryWriter writer;
    private readonly byte[] signature;

    #endregion

    #region Methods

    /// <summary>
    ///   Запись последовательности элемнетов в поток.
    /// </summary>
    /// <param name="stream">Поток.</param>
    /// <param name="version">Версия схемы элеменов.</param>
    /// <param name="signature">Сигнатура элемента последовательности.</param>
    /// <param name="compress">Использовать сжатие.</param>
    /// <param name="bufferSize">Размер буфера.</param>
    public LargeCollectionWriter(Stream stream, int version = 0, byte[] signature = null, bool compress = false,
                                 int bufferSize = 8192)
    {
      // Layers are gzip under buffer under writer, so Dispose flushes the buffer before closing
      // gzip.
      if (compress)
        stream = new GZipStream(stream, CompressionMode.Compress);

      if (bufferSize > 0)
        stream = new BufferedStream(stream, bufferSize);

      writer = new BinaryWriter(stream);
      // A negative version writes no header, but the reader always expects one.
      if (version >= 0)
        writer.Write(version);

      this.signature = signature;
    }

    /// <summary>
    ///   Запись последовательности элеменов в файл.
    /// </summary>
    /// <param name="filename">Имя файла.</param>
    /// <param name="version">Версия схемы элеменов.</param>
    /// <param name="signature">Сигнатура элемента последовательности.</param>
    /// <param name="compress">Использовать сжатие.</param>
    /// <param name="bufferSize">Размер буфера.</param>
    public LargeCollectionWriter(string filename, int version = 0, byte[] signature = null, bool compress = false,
                                 int bufferSize = 8192)
      : this(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read), version, signature, compress,
             bufferSize)
    {
    }

    /// <summary>
    ///   Запись элемента последовательности в поток.
    /// </summary>
    /// <param name="item">Эелемент последовательности.</param>
    public void Append(ILargeCollectionItem item)
    {
      // The signature before each item lets the reader find item boundaries.
      if (signature != null)
        writer.Write(signature);
      item.Serialize(writer);
    }

    public void Dispose()
    {
      writer.Dispose();
    }

    #endregion
  }
}
