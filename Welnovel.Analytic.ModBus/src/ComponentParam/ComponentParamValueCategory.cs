using Welnovel.Analytic.ModBus.Helpers;
using System.ComponentModel;
namespace Welnovel.Analytic.ModBus.ModBusParams.ComponentParam
{
    /// <summary>
    /// Display names come from resources keyed "ComponentParamValueCategory_&lt;member&gt;";
    /// renaming a member needs a matching resource entry.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ComponentParamValueCategory
    {
        /// <summary>
        /// 浓度
        /// </summary>
        Concentration,
        /// <summary>
        /// 面积
        /// </summary>
        Area,
        /// <summary>
        /// 峰高
        /// </summary>
        Height,
        /// <summary>
        /// 保留时间
        /// </summary>
        Time,
        /// <summary>
        /// 数字0
        /// </summary>
        Number0,
        /// <summary>
        /// 数字1
        /// </summary>
        Number1,
        /// <summary>
        /// 数字2
        /// </summary>
        Number2,
        /// <summary>
        /// 数字3
        /// </summary>
        Number3,
        /// <summary>
        /// 数字4
        /// </summary>
        Number4,
        /// <summary>
        /// 数字5
        /// </summary>
        Number5,
        /// <summary>
        /// 数字6
        /// </summary>
        Number6,
        /// <summary>
        /// 数字7
        /// </summary>
        Number7,
        /// <summary>
        /// 数字8
        /// </summary>
        Number8,
        /// <summary>
        /// 数字9
        /// </summary>
        Number9,
        /// <summary>
        /// 用户公式计算结果0
        /// </summary>
        UserFunctionResult0,
        /// <summary>
        /// 用户公式计算结果1
        /// </summary>
        UserFunctionResult1,
        /// <summary>
        /// 用户公式计算结果2
        /// </summary>
        UserFunctionResult2,
        /// <summary>
        /// 用户公式计算结果3
        /// </summary>
        UserFunctionResult3,
        /// <summary>
        /// 用户公式计算结果4
        /// </summary>
        UserFunctionResult4,
        /// <summary>
        /// 用户公式计算结果5
        /// </summary>
        UserFunctionResult5,
        /// <summary>
        /// 用户公式计算结果6
        /// </summary>
        UserFunctionResult6,
        /// <summary>
        /// 用户公式计算结果7
        /// </summary>
        UserFunctionResult7,
        /// <summary>
        /// 用户公式计算结果8
        /// </summary>
        UserFunctionResult8,
        /// <summary>
        /// 用户公式计算结果9
        /// </summary>
        UserFunctionResult9,
    }
}
