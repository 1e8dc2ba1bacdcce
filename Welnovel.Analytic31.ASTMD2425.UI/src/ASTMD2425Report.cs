using System.Windows.Controls;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.ASTMD2425.UI;

namespace Welnovel.Analytic31.ASTMD2425.UI
{
  /// <summary>
  /// Отчет для ASTM D2425.
  /// </summary>
  public class ASTMD2425Report : BaseReportTemplate
  {
    /// <summary>
    /// Идентификатор.
    /// </summary>
    public override string IdCalculation
    {
      get { return @"Welnovel.Analytic31.ASTMD2425"; }
    }

    /// <summary>
    /// Static, so one control is shared by every report instance and every calculation of this
    /// type.
    /// </summary>
    private static IReportControl _reportControl;

    /// <summary>
    /// Возвращает значения свойства целиком.
    /// </summary>
    /// <param name="calculation">Экземпляр конечного объекта.</param>
    /// <returns>Результат.</returns>
    public override IReportControl GetReportControl(ICalculation calculation)
    {
      // Built only on the first call; later calls return the same control, whose Extension still
      // holds the first calculation passed in. A calculation that is not an ASTMD2425Extension
      // leaves Extension null.
      return _reportControl ??
             (_reportControl =
                 new DefaultReportControl
                 {
                   Control = new ASTMD2425ResultViewControl
                   {
                     Extension = calculation as ASTMD2425Extension
                   }
                 });
    }
  }
}
