/*
 * Decides once, at type initialization, whether the entry assembly's name lacks the case-sensitive
 * text Analytic, and exposes that flag.
 */
using System.Reflection;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    public static class OwnerHelper
    {
        private static readonly bool _isNotAnalytic;

        static OwnerHelper()
        {
            _isNotAnalytic = !Assembly.GetEntryAssembly().GetName().Name.Contains("Analytic");
        }

        public static bool IsNotAnalytic { get { return _isNotAnalytic; } }
    }
}
