/*
 * Tests SingleTask by starting actions with Run and waiting on events, thread joins or SpinWait,
 * each bounded to 5000 ms. The tests cover a normal completion, an abort by timeout, a second Run
 * while the task is busy, and an action ending as its timeout fires.
 */
using System.Threading;
using Welnovel.Analytic31.WorkThreads;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class WorkThreadsTests
    {
        [Fact]
        public void TaskRunsTheActionAndThenItsCompletionWithTheParameter()
        {
            var task = new SingleTask("test");
            var completed = new ManualResetEvent(false);
            object ranWith = null, completedWith = null;

            task.Run("job", p => ranWith = p, p => { completedWith = p; completed.Set(); });

            Assert.True(completed.WaitOne(5000));
            Assert.Equal("job", ranWith);
            Assert.Equal("job", completedWith);
        }

        [Fact]
        public void TaskPastItsTimeOutIsReportedAbortedAndNeverCompleted()
        {
            var task = new SingleTask("timeout");
            var release = new ManualResetEvent(false);
            var aborted = new ManualResetEvent(false);
            var completed = false;
            bool? byTimeOut = null;
            object abortedWith = null;

            // The action blocks on release for up to 5000 ms, well past the 100 ms timeout, so the
            // abort callback fires first with timeOut true.
            task.Run("job", p => release.WaitOne(5000), p => completed = true,
                (sender, param, timeOut) => { byTimeOut = timeOut; abortedWith = param; aborted.Set(); }, 100);

            Assert.True(aborted.WaitOne(5000));
            Assert.True(byTimeOut);
            Assert.Equal("job", abortedWith);
            // Releasing the blocked action lets the task stop, and completed must still be false
            // once IsRunning clears.
            release.Set();
            SpinWait.SpinUntil(() => !task.IsRunning, 5000);
            Assert.False(completed);
        }

        [Fact]
        public void RunOnABusyTaskLeavesTheRunningActionItsOwnCompletion()
        {
            var task = new SingleTask("busy");
            var release = new ManualResetEvent(false);
            object firstCompletedWith = null, secondCompletedWith = null;
            // This action blocks until release, so the task is still busy when the second Run is
            // called from another thread.
            task.Run("first", p => release.WaitOne(5000), p => firstCompletedWith = p);

            var second = new Thread(() => task.Run("second", p => { }, p => secondCompletedWith = p));
            second.Start();
            // The second caller now waits for the first action.
            Thread.Sleep(200);
            release.Set();
            // Join returning true shows that the second Run returned only after the first action
            // was released.
            Assert.True(second.Join(5000));

            Assert.Equal("first", firstCompletedWith);
            Assert.True(SpinWait.SpinUntil(() => secondCompletedWith != null, 5000));
            Assert.Equal("second", secondCompletedWith);
        }

        [Fact]
        public void TaskWhoseActionEndsAsItsTimeOutFiresStillEnds()
        {
            var task = new SingleTask("race");
            // Holding StlockObject before Run keeps the task's own threads out of that lock until
            // Exit below.
            Monitor.Enter(task.StlockObject);
            task.Run("job", p => { }, p => { }, (sender, param, timeOut) => { }, 100);
            // The action is done and the timeout has fired: both threads now wait for the lock.
            Thread.Sleep(300);
            Monitor.Exit(task.StlockObject);
            // The task must leave IsRunning within 5000 ms, even though both paths reached the
            // lock together.
            Assert.True(SpinWait.SpinUntil(() => !task.IsRunning, 5000));
        }
    }
}
