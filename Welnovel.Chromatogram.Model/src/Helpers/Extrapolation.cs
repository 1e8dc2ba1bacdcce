/*
 * Names two extrapolation modes, Line and Const, as a plain enum.
 */
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public enum Extrapolation
    {
        Line, Const    
    }
}
