/*
 * Gives access to an object's owner, typed as object.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IOwned
    {
        object Owner { get; }
    }
}
