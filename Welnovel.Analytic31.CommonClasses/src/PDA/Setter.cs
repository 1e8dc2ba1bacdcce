/*
 * Assigns a value to an object, and both type parameters are contravariant.
 */
namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public delegate void Setter<in TObject, in TValue>(TObject obj, TValue value);
}
