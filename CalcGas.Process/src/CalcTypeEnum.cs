/*
 * Calculation types offered in settings. Their display names come from resources.
 */
using System.ComponentModel;

namespace CalcGas
{
  /// <summary>
  /// Тип расчета
  /// </summary>
  [TypeConverter(typeof(ResourceEnumConverter))]
  public enum CalcTypeEnum
  {
    C31369,
    C31371P1,
    C31371P7,
    C31371P7A,
    C31371P7Gr,
    C31371P7St
  }
}
