#region Using

using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Calculation;

#endregion

namespace Welnovel.Analytic31.ExportMiddleToEnergy.UI
{
    /// <summary>
    /// Default template registered for the ExportMiddleToEnergy calculation; its control comes from
    /// CalculationMiddleReportBuilder rather than being built here.
    /// </summary>
    public class ExportMiddleToEnergyDefaultReport : IReportTemplate
    {
        #region Implementation of IReportTemplate
        /// <summary>
        /// Id комплекса
        /// </summary>
        public string IdCalculation {
            // Must match the calculation's id so this template is offered for that calculation
            // only.
            get { return "Welnovel.Analytic31.ExportMiddleToEnergy"; }
        }

        /// <summary>
        /// Код формы
        /// </summary>
        public string Id {
            get { return "EnergyDefaultId"; }
        }

        /// <summary>
        /// Имя формы
        /// </summary>
        public string Name {
            get { return "По умолчанию"; }
        }

        /// <summary>
        /// Порядок сортировки
        /// </summary>
        public int Order {
            // Sorts after the tabular template, which uses 10.
            get { return 100; }
        }

        /// <summary>
        /// Delegates to the shared builder, so whatever BuildReport returns is passed back
        /// unchanged.
        /// </summary>
        public IReportControl GetReportControl(ICalculation calculation) {
            return CalculationMiddleReportBuilder.Instance.BuildReport(calculation, this);
        }

        #endregion
    }

    /// <summary>
    /// Tabular template that wraps the result view control in a DefaultReportControl.
    /// </summary>
    public class CalculationMiddleUserControlReport : IReportTemplate
    {
        /// <summary>
        /// Cached after the first call and returned for every later calculation.
        /// </summary>
        private IReportControl _tableReport;

        #region Implementation of IReportTemplate

        /// <summary>
        /// Id комплекса
        /// </summary>
        public string IdCalculation {
            get { return "Welnovel.Analytic31.ExportMiddleToEnergy"; }
        }

        /// <summary>
        /// Код формы
        /// </summary>
        public string Id {
            // Distinct from EnergyDefaultId so both templates can coexist for the same
            // calculation.
            get { return "EnergyReportId"; }
        }

        /// <summary>
        /// Имя формы
        /// </summary>
        public string Name {
            get { return "Табличный"; }
        }

        /// <summary>
        /// Порядок сортировки
        /// </summary>
        public int Order {
            // Lower than the default template's 100, so it sorts first.
            get { return 10; }
        }

        /// <summary>
        /// The calculation is bound only when the control is first created. A calculation that is
        /// not an ICalculationMiddle leaves CalculationMiddle null, and Refresh then does nothing.
        /// </summary>
        public IReportControl GetReportControl(ICalculation calculation) {
            return _tableReport ?? (_tableReport = new DefaultReportControl
            {
                Control = new ExportMiddleToEnergyResultViewControl
                {
                    CalculationMiddle = calculation as ICalculationMiddle
                }
            });
        }

        #endregion
    }

    /// <summary>
    /// Представляет класс для создания отчета по умолчанию.
    /// </summary>
    public class CalculationMiddleReportBuilder : BaseReportBuilder
    {
        #region Static members

        /// <summary>
        /// Экземпляр <see cref="CalculationMiddleReportBuilder"/>.
        /// </summary>
        private static CalculationMiddleReportBuilder _instance;

        /// <summary>
        /// Получает экземпляр <see cref="CalculationMiddleReportBuilder"/>.
        /// </summary>
        /// <returns>Экземпляр <see cref="CalculationMiddleReportBuilder"/>.</returns>
        public static CalculationMiddleReportBuilder Instance => _instance ?? (_instance = new CalculationMiddleReportBuilder());

        #endregion // Static members

        #region Overrides of ReportBuilder

        /// <summary>
        /// Возвращает отчетный контрол для заданных расчета и шаблона.
        /// </summary>
        /// <param name="calculation">Расчет.</param>
        /// <param name="reportTemplate">Шаблон отчета.</param>
        /// <returns>Всегда <c>null</c>.</returns>
        public override IReportControl BuildReport(ICalculation calculation, IReportTemplate reportTemplate) {
            return null;
        }

        #endregion // Overrides of ReportBuilder

        #region Building methods

        /// <summary>
        /// Отчетный контрол.
        /// </summary>
        private readonly DefaultReportControl _reportControl = new DefaultReportControl();
        
        #endregion // Building methods
    }
}
