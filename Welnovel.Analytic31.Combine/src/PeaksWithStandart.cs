using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
  /// <summary>
  /// 表示与标准关联的组分
  /// </summary>
  public class PeaksWithStandart
  {
    /// <summary>
    /// 获取或设置组分名称
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 获取或设置关联标准值列表
    /// </summary>
    public List<PeaksWithStandartValues> Values { get; set; }
  }

  /// <summary>
  /// 表示组分与标准关联的值
  /// </summary>
  public class PeaksWithStandartValues
  {
    /// <summary>
    /// 获取或设置标准名称
    /// </summary>
    public string Standard { get; set; }

    /// <summary>
    /// 获取或设置关联系数
    /// </summary>
    public double Coefficient { get; set; }
  }
}
