using System.ComponentModel;
using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;

namespace Welnovel.Chromatogram.DriftCompensation.Process
{
    /// <summary>
    /// 补偿方式
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum DriftCompensationMethod
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,

        /// <summary>
        /// 模拟蒸馏用的降噪处理
        /// </summary>
        SimDist = 1
    }
}
