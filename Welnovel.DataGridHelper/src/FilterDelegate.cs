namespace Welnovel.DataGridHelper
{
    /// <summary>
    /// 过滤委托
    /// </summary>
    /// <param name="item">每行</param>
    /// <param name="resultType">使用过滤的样式</param>
    /// <returns>是否通过过滤</returns>
    public delegate bool FilterDelegate(object item, DataGridResultType resultType);
}
