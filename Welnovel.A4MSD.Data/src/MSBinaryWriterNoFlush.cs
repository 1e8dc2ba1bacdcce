using System.IO;
using Welnovel.A4MSD.Data.StoreUtils;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Запись без сброса данных на диск
    /// </summary>
    internal class MSBinaryWriterNoFlush : MSBinaryWriter
    {
        public MSBinaryWriterNoFlush(Stream stream)
            : base(stream)
        {
        }
        /// <summary>
        /// Flush does nothing, so that the per-scan FinishScan flush does not force a partial GZip
        /// flush for every scan.
        /// </summary>
        public override void Flush() {}
    }
}
