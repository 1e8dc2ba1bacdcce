/*
 * Holds a mass spectrum as mass and abundance arrays, along with the inherited success flag.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Данные масс-спектра
    /// </summary>
    public class NISTFoundSpectr : NISTBaseResult
    {
        public uint[] mass;
        public uint[] abund;
    }
}
