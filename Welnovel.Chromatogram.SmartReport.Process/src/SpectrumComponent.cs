/*
 * A named holder for a spectrum of any object type.
 */
namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class SpectrumComponent
    {
        public string Name { get; set; }

        public object Spectrum { get; set; }
    }
}
