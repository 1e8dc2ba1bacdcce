using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 表头的默认值
    /// </summary>
    public class DefValuesByHeader
    {
        /// <summary>
        /// 表头名称
        /// </summary>
        public string Header;

        /// <summary>
        /// 数字值
        /// </summary>
        private double _value;

        /// <summary>
        /// 字符串形式的值
        /// </summary>
        public string ValueString;

        /// <summary>
        /// 单元样式 用于导出Excel
        /// </summary>
        public CellStyle Style;

        /// <summary>
        /// 数字值
        /// </summary>
        public double Value
        {
            // A non-empty string value hides the stored number, so the getter returns 0; setting
            // Value still keeps the number for when the string is cleared.
            get => string.IsNullOrEmpty(ValueString) ? _value : 0;
            set => _value = value;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="header">表头</param>
        /// <param name="value">数值</param>
        /// <param name="valueString">字符串值</param>
        /// <param name="style">单元格样式</param>
        public DefValuesByHeader(string header, double value, string valueString, CellStyle style)
        {
            Header = header;
            _value = value;
            ValueString = valueString;
            Style = style;
        }
    }
}
