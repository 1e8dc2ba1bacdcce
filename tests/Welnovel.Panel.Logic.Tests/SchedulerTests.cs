using System.Linq;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Blowing;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    [Collection("ProfileManager")]
    public class SchedulerTests
    {
        private readonly ConnectedProfile _connected;

        public SchedulerTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void SchedulerRunsABlowingTaskWithItsMethodOnTheProfilesInstrument()
        {
            var sent = _connected.Device.Received.Count;
            var task = new BlowingTask { Project = _connected.Project, Method = _connected.SaveMethod("Blowing", 55), Time = 0.01 };
            var scheduler = _connected.Profile.SchedulerManager.Scheduler;
            scheduler.Events[0].Tasks.Add(task);
            try
            {
                scheduler.Engine.Start();

                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 55.0)), "method sent");
                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "H" && c.Param.Id == "RunMethod"), "method run");
                Pm3.WaitFor(() => task.Status == SchedulerTaskStatus.Finished && !scheduler.IsBusy, "scheduler finished", 30000);
            }
            finally
            {
                scheduler.Events[0].Tasks.Remove(task);
            }
        }
    }
}
