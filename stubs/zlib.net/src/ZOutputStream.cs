// Stand-in for ComponentAce zlib.net (ComponentAce.Compression.Libs.zlib), which is not served:
// ZOutputStream writes and reads the zlib format (RFC 1950) by handing the deflate data on to
// System.IO.Compression.DeflateStream and adding the zlib header and Adler-32 trailer itself.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    public sealed class zlibConst
    {
        public const int Z_DEFAULT_COMPRESSION = -1;
    }

    /// <summary>
    /// Made with a level it deflates what is written to it into the out stream; made without one it
    /// inflates what is written to it. finish() writes what is left.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream _out;
        private readonly bool _compress;
        private readonly CompressionLevel _level;
        private DeflateStream _deflate;
        private MemoryStream _inflateInput;
        private uint _adlerA = 1, _adlerB;
        private bool _finished;

        public ZOutputStream(Stream outStream)
        {
            _out = outStream;
            _inflateInput = new MemoryStream();
        }

        public ZOutputStream(Stream outStream, int level)
        {
            _out = outStream;
            _compress = true;
            _level = level == 0 ? CompressionLevel.NoCompression : level >= 1 && level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!_compress)
            {
                _inflateInput.Write(buffer, offset, count);
                return;
            }
            if (_deflate == null)
            {
                _out.WriteByte(0x78);
                _out.WriteByte(0x9C);
                _deflate = new DeflateStream(_out, _level, true);
            }
            for (var i = offset; i < offset + count; i++)
            {
                _adlerA = (_adlerA + buffer[i]) % 65521;
                _adlerB = (_adlerB + _adlerA) % 65521;
            }
            _deflate.Write(buffer, offset, count);
        }

        public virtual void finish()
        {
            if (_finished)
                return;
            _finished = true;
            if (_compress)
            {
                if (_deflate == null)
                    Write(new byte[0], 0, 0);
                _deflate.Dispose();
                var adler = (_adlerB << 16) | _adlerA;
                _out.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            }
            else
            {
                var data = _inflateInput.ToArray();
                if (data.Length < 2 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
                    throw new IOException("incorrect header check");
                var start = (data[1] & 0x20) != 0 ? 6 : 2;
                // Unlike zlib, this stub never checks the Adler-32 trailer when inflating, and it
                // skips a preset-dictionary id instead of asking for the dictionary.
                using (var inflate = new DeflateStream(new MemoryStream(data, start, data.Length - start), CompressionMode.Decompress))
                    inflate.CopyTo(_out);
            }
            _out.Flush();
        }

        public override void Close()
        {
            finish();
            _out.Close();
            base.Close();
        }

        public override void Flush()
        {
            _out.Flush();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return 0; } }
        public override long Position { get { return 0; } set { } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
