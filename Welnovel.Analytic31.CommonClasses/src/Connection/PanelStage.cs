/*
 * Lists the operating stages a device panel reports through IConnection.Stage, such as
 * preparation, analysis, cooling and errors.
 */
namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Стадии работы панели
    /// </summary>
    public enum PanelStage
    {
        Null,
        Preparation,
        Waiting,
        Firing,
        Ready,
        BlowingPreparation,
        Blowing,
        Economy,
        Cooling,
        Analysis,
        FatalError,
        Sleeping,
        InternalStandby,
        InternalStandbyDiagnostics,
        Diagnostics,
        WaitAnalysPreparation,
        NotAvailable,
        /// <summary>
        /// Null through NotAvailable take 0 to 16 in order, while UnknownNull stands apart with an
        /// explicit value.
        /// </summary>
        UnknownNull = 123456
    }
}
