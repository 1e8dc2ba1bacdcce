/*
 * Single-item editor contract whose only operation is Clear.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface ISingleEdit
    {
        void Clear();
    }
}
