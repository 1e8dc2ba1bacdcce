namespace Welnovel.DataGridHelper
{
    /// <summary>
    /// DataGrid求值类型
    /// </summary>
    public enum DataGridResultType
    {
        /// <summary>
        /// 不求值
        /// </summary>
        None,
        /// <summary>
        /// 求统计个数
        /// </summary>
        Count,
        /// <summary>
        /// 求和
        /// </summary>
        Sum,
        /// <summary>
        /// 求最小值
        /// </summary>
        Min,
        /// <summary>
        /// 求最大值
        /// </summary>
        Max,
        /// <summary>
        /// 求平均值
        /// </summary>
        Avg,
        /// <summary>
        /// 计算浓度
        /// </summary>
        CalculatedConcentration
    }

    /// <summary>
    /// DataGridResultType求值扩展类
    /// </summary>
    public static class DataGridResultTypeExtension
    {
        /// <summary>
        /// 简单求值类型
        /// </summary>
        /// <param name="resultType">求值类型</param>
        /// <returns></returns>
        public static bool IsSimpleResultType(this DataGridResultType resultType)
        {
            // None and Count need no numeric cell values, so columns with these types can skip the
            // number reading.
            return resultType == DataGridResultType.None || resultType == DataGridResultType.Count;
        }
    }
}
