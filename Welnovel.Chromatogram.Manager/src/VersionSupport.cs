using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Manager
{
    /// <summary>Приведение прочитанного пакета к текущей версии данных</summary>
    internal static class VersionSupport
    {
        /// <summary>Хроматограммы прежних версий получают текущий номер версии данных</summary>
        public static ChromatogramPackage Check(ChromatogramPackage package)
        {
            foreach (var chromatogram in package.AllChromatograms.Where(c => c != null && c.Version < Model.Chromatogram.ActualVersion))
                chromatogram.Version = Model.Chromatogram.ActualVersion;
            return package;
        }
    }
}
