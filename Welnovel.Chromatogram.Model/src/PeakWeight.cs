using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Display names come from resource keys such as PeakWeight_NC. None is 0, the default, and the
    /// other values follow declaration order.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakWeight
    {
        None,
        /// <summary>
        /// Погрешность раствора
        /// </summary>
        X,
        /// <summary>
        /// Относительная погрешность раствора
        /// </summary>
        XX,
        /// <summary>
        /// Погрешность
        /// </summary>
        Y,
        /// <summary>
        /// Относительная погрешность
        /// </summary>
        YY,
        /// <summary>
        /// 1/Концентрация
        /// </summary>
        NC,
        /// <summary>
        /// 1/Концентрация^2
        /// </summary>
        NCC,
        /// <summary>
        /// 1/Погрешность^2
        /// </summary>
        DD,
        /// <summary>
        /// 1/Корень концентрации
        /// </summary>
        SqrtConc
    }
}
