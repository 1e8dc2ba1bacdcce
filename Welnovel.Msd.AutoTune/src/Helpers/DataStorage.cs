using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// Where test reports are kept and the name they are written under.
    /// </summary>
    internal static class DataStorage
    {
        public static string Path => Analytic3DataPath.Reports;

        public static string TestName => ReportStorage.Test;
    }
}
