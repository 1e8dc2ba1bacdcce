using System.ComponentModel;
using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;

namespace Welnovel.Chromatogram.DriftCompensation.Process
{
    /// <summary>
    /// 漂移补偿类型
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum DriftCompensationType
    {
        /// <summary>
        /// 基准色谱图
        /// </summary>
        BaselineChromatogram = 0,

        /// <summary>
        /// 当前色谱图
        /// </summary>
        CurrentChromatogram = 1
    }
}
