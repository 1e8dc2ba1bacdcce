/*
 * Lazily created shared instance whose IsTest reports whether CommandLine.TestMode is set, so
 * callers check test mode through this one object.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class Analytic31Config
    {
        private static Analytic31Config _instance;

        public static Analytic31Config Instance => _instance ?? (_instance = new Analytic31Config());

        public bool IsTest
        {
            get
            {
                if (CommandLine.TestMode) return true;
                return false;
            }
        }
    }
}
