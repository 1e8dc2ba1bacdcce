using System.ComponentModel;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M
{
  /// <summary>
  /// Способ подачи жидкости на промывку
  /// </summary>
  [TypeConverter(typeof(ResourceEnumConverter))] 
  public enum TypeWashing
  {
    /// <summary>
    /// Не промывать
    /// </summary>
    None,
    /// <summary>
    /// Откачка из пузырьков
    /// </summary>
    FromVials,
    /// <summary>
    /// Из верха капиляра
    /// </summary>
    Top,
  }
}
