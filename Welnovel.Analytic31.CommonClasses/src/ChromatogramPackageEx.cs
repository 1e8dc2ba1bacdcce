using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// A loaded chromatogram package together with the provider string it was loaded from and
    /// its MSD data (null when it has none).
    /// </summary>
    public class ChromatogramPackageEx
    {
        public ChromatogramPackageEx(string providerString, ChromatogramPackage package, object msdData)
        {
            ProviderString = providerString;
            Package = package;
            MSDData = msdData;
        }

        public string ProviderString { get; private set; }

        public ChromatogramPackage Package { get; private set; }

        public object MSDData { get; private set; }

        /// <summary>
        /// True for the last chromatogram of a group being processed.
        /// </summary>
        public bool IsLastInGroup { get; set; }
    }
}
