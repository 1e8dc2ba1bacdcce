namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 表格输出的单元
    /// </summary>
    public class DistillationCell
    {
        /// <summary>
        /// 表头
        /// </summary>
        public string Header;

        /// <summary>
        /// 字符串值
        /// </summary>
        public string ValueString;

        /// <summary>
        /// 未知值
        /// </summary>
        public string UnknownValue;

        /// <summary>
        /// 数值
        /// </summary>
        public double Value;

        /// <summary>
        /// 是否报警
        /// </summary>
        public bool IsWarn { get; private set; }

        /// <summary>
        /// 是否是未知数值
        /// </summary>
        public bool IsUnknown { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="header">表头</param>
        public DistillationCell(string header)
        {
            // A new cell starts with the number 0 and empty strings, so GetReportTable exports it
            // as a number unless it is marked unknown or given a string value.
            Header = header;
            Value = 0;
            ValueString = "";
            UnknownValue = "";
            IsWarn = false;
            IsUnknown = false;
        }

        /// <summary>
        /// 设置未知值
        /// </summary>
        /// <param name="value"></param>
        public void Unknown(string value)
        {
            // There is no way to clear the flag; once marked, the cell exports the marker in place
            // of its value.
            IsUnknown = true;
            UnknownValue = value;
        }

        /// <summary>
        /// 设置报警
        /// </summary>
        public void Warn()
        {
            // One-way: a warned cell always renders with the Warn style.
            IsWarn = true;
        }
    }
}
