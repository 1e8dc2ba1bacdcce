/*
 * Gives static access to analytic file paths. The two path methods delegate to a converter
 * supplied through Init, and Analytic3Path reads an install path from the machine registry and
 * caches it once it has been found.
 */
using Microsoft.Win32;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class AnalyticPathHelper
    {
        private static IAnalyticPathConverter _converter;

        /// <summary>
        /// Must run before ChromatogramPath or MethodPath. Until then _converter is null and those
        /// calls throw NullReferenceException.
        /// </summary>
        public static void Init(IAnalyticPathConverter converter)
        {
            _converter = converter;
        }

        public static string ChromatogramPath(string projectPath, string chromatogramFileName)
        {
            return _converter.ChromatogramPath(projectPath, chromatogramFileName);
        }
        public static string MethodPath(string projectPath, string chromatogramFileName)
        {
            return _converter.MethodPath(projectPath, chromatogramFileName);
        }

        private static string _analytic3Path;

        public static string Analytic3Path
        {
            get
            {
                // Only a non-empty result is cached. A missing key or value returns null, and the
                // registry is read again on the next access.
                if (string.IsNullOrEmpty(_analytic3Path))
                    using (var r = Registry.LocalMachine)
                        using (var sub = r.OpenSubKey("Software\\Welnovel\\Analytic30"))
                        {
                            if (sub == null) return null;
                            return _analytic3Path = sub.GetValue("Path") as string;
                        }

                return _analytic3Path;
            }

        }
    }
}
