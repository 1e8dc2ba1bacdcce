/*
 * Holds a finished task event together with flags for stopping the sequence and for restarting.
 */
namespace Welnovel.Panel.TaskManager
{
    public class EventFinishedEventArgs
    {
        public TaskEvent Event { get; set; }
        public bool StopSequence { get; set; }
        public bool IsRestarting { get; set; }
    }


}
