using System;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    /// <summary>
    /// 单元格式，可以合并
    /// </summary>
    [Flags]
    public enum CellStyle
    {
        /// <summary>
        /// 根据表格体系自行判定，非ExcelBased Table不可使用
        /// </summary>
        Auto = 0,
        /// <summary>
        /// 左对齐
        /// </summary>
        Left =1,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right =2,
        /// <summary>
        /// 居中
        /// </summary>
        Center =4,
        /// <summary>
        /// 错误颜色
        /// </summary>
        Error =8,
        /// <summary>
        /// 警告颜色
        /// </summary>
        Warn = 0x10,
        /// <summary>
        /// 求和
        /// </summary>
        Sum =0x20,
        /// <summary>
        /// 上边框
        /// </summary>
        BorderTop =0x40,
        /// <summary>
        /// 右边框
        /// </summary>
        BorderRight =0x80,
        /// <summary>
        /// 下边框
        /// </summary>
        BorderBottom=0x100,
    }
}
