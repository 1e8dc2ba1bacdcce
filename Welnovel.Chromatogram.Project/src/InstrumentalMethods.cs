/*
 * Holds one shared Methods list of type Instrumental, created by the static constructor when the
 * class is first used.
 */
namespace Welnovel.Chromatogram.Project
{
    /// <summary>
    /// Методики
    /// </summary>
    public static class InstrumentalMethods
    {
        public static Methods Methods { get; private set; }

        static InstrumentalMethods()
        {
            Methods = new Methods(MethodsType.Instrumental);
        }
    }
}
