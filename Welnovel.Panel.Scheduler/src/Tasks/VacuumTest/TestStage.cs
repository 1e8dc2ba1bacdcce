/*
 * Vacuum test stages in declared order, from Null through valves, delays and two measurements to
 * Finished.
 */
namespace Welnovel.Panel.Scheduler.Tasks.VacuumTest
{
    public enum TestStage
    {
        Null,
        Crane,
        Delay1,
        Valve1,
        Delay2,
        Measurement1,
        Valve2,
        Delay3,
        Measurement2,
        ResultCheck,
        FinishParams,
        Finished
    }
}
