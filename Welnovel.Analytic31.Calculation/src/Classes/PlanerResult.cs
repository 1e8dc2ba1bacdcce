namespace Welnovel.Analytic31.Calculation.Classes
{
    /// <summary>
    /// What ICalculation.PlannerCalc hands back: the result, the report result and the code the
    /// planner (console) returns (a ConsoleResult or an int).
    /// </summary>
    public class PlanerResult
    {
        public object Result { get; set; }

        public object ReportResult { get; set; }

        public object PlanResult { get; set; }
    }
}
