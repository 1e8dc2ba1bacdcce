/*
 * Extends IOwned so the owner can also be assigned through SetOwner.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IOwned2 : IOwned
    {
        void SetOwner(object value);
    }
}
