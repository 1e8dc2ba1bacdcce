/*
 * Plain data holder pairing a permanent peak with a new peak, plus a distance and a window.
 */
using Welnovel.Chromatogram.Model;
namespace Welnovel.Chromatogram.Recognition.Process {
    class IdentificationVariant {
        public Peak PermanentPeak;
        public Peak NewPeak;
        public double Distance;
        public double Window;
    }
}
