/*
 * Binary write and versioned read contract for items of large collections.
 */
using System.IO;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public interface ILargeCollectionItem
    {
        void Serialize(BinaryWriter writer);
        void Deserialize(BinaryReader reader, int version);
    }
}
