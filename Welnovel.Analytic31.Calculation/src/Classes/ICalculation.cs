using System;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;

namespace Welnovel.Analytic31.Calculation.Classes
{
    /// <summary>
    /// A calculation that is run, aborted and tracked through its state, progress and events.
    /// </summary>
    public interface ICalculation: ICalculationBase
    {
        string Id { get; }

        string Icon { get; }

        string Name { get; }

        string Group { get; }

        /// <summary>
        /// Результат вычислений
        /// </summary>
        object Result { get; }

        /// <summary>
        /// Результат вычиселния для отчета.
        /// </summary>
        object ReportResult { get; }

        bool IsCalculated { get; }

        bool IsAborted { get; }

        /// <summary>
        /// Состояние
        /// </summary>
        string State { get; }

        /// <summary>
        /// Read alongside State and IsCalculated while a background run is in progress.
        /// </summary>
        double Progress { get; }

        bool IsPlannerCalc { get; }

        /// <summary>
        /// Создает новые настройки вычислений, в которых уже есть все необходимые поля
        /// </summary>
        /// <returns></returns>
        BaseSettings CreateSettings();

        /// <summary>
        /// Runs with settings and an object passed in by the caller, for use by the planner rather
        /// than the view.
        /// </summary>
        PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param);

        BaseSettings GetSettings();

        // View будет искать в хранилище CalculationObject по Id и запускать асинхронный рассчет
        // или синхронный
        // но после запуска реализующие слои только устанавливают состояния
        void Calculate();

        void Calculate(CalculationObject param);

        /// <summary>
        /// Takes an untyped parameter; completion is signalled through OnBackgroundWorkCompleted.
        /// </summary>
        void AsyncCalculate(object param);

        /// <summary>
        /// After an abort, IsAborted is expected to report the stopped run.
        /// </summary>
        void Abort();

        /// <summary>
        /// Returns the events gathered for this calculation, matching those raised through
        /// OnCalculationEvent.
        /// </summary>
        IEnumerable<CalculationEvent> GetEvents();

        /// <summary>
        /// Hands the calculation the view it reports to before it is run.
        /// </summary>
        void SetHost(IAnalytic31View view);

        /// <summary>
        /// Событие на окончание фоновой работы
        /// </summary>
        event Action<object, object> OnBackgroundWorkCompleted;

        event Action<object, CalculationEventArgs> OnCalculationEvent;

        /// <summary>
        /// Raised with a partial result during a run; an IPartCalcViewer can take it through
        /// SetPartCalc.
        /// </summary>
        event Action<object, object> OnPartCalc;
    }
}
