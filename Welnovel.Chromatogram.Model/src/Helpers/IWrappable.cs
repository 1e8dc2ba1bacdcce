/*
 * Covariant access to a wrapped object, usable as IWrappable of a base type.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
    public interface IWrappable<out T>
    {
        T Wrapped { get; }
    }
}
