/*
 * A StringWriter whose Encoding property returns the encoding given to its constructor instead of
 * the base default.
 */
using System.IO;
using System.Text;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public sealed class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding _encoding;

        public override Encoding Encoding
        {
            get
            {
                return _encoding;
            }
        }

        public StringWriterWithEncoding(Encoding encoding)
        {
            _encoding = encoding;
        }
    }
}
