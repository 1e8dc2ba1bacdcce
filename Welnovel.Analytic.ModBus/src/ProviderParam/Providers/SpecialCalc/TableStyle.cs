namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    /// <summary>
    /// 定义表格风格
    /// </summary>
    public enum TableStyle
    {
        /// <summary>
        /// 键值对表格：适合一系列1――>n的键值对表格，这种键值对在Excel中的使用状况为  |a|aa|b|bb|c|cc| 构成，左侧为全局Title，如已有则自动忽略
        /// </summary>
        KeyValueTable,
        /// <summary>
        /// 标准方法表格：一般在方法Method中为了显示方便使用，在Excel中的表现形式为左侧为键，键有标题；一行为一个组，
        /// 如<para>一次进样</para><para>时间起</para><para>0</para><para>毫秒</para><para>0</para><para>设置</para>组数量任意，一般不会超过7列
        /// </summary>
        MethodTable,
        /// <summary>
        /// 表格套表，表格可以作为其它表格的子表，该表格子元素应为<see cref="KeyValueTable"/>
        /// 或者<see cref="MethodTable"/>
        /// </summary>
        BaseTable,
        /// <summary>
        /// 无边框表格，表格可以作为临时用，导出将忽略所有格式
        /// </summary>
        NoBorderTable
    }
}
