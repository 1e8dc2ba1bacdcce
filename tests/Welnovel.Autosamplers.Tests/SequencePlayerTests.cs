using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.Periphery.SequencePlayer;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class SequencePlayerTests
    {
        // Welnovel.Periphery.SequencePlayer: a method compiled into sequence elements is played to the device one element each
        // time the device reports itself free, in order, and the player ends in Done.
        [Fact]
        public void PlayerSendsTheCompiledSequenceInOrderWhenTheDeviceIsFree()
        {
            var compiler = new SequenceCompiler(null);
            compiler.StartSequence();
            compiler.SetStage(2);
            compiler.MoveCassete((ushort)5);
            compiler.MoveCarretBySteps(100, 3);
            compiler.WaitTime(1.5);
            compiler.Finish();
            var program = compiler.FinishProgram();

            Assert.Equal(new[] { ASCommands.MoveCassete, ASCommands.MoveCarret, ASCommands.Wait, ASCommands.MoveCassete },
                program.Select(p => p.Command).ToArray());
            Assert.Equal(1500L, program[2].Options);

            var sent = new List<SeqObject>();
            var free = 0;
            var player = new Player();
            // The device is free only every other poll, as a busy sampler would report.
            player.Init(o => { lock (sent) sent.Add(o); }, () => Interlocked.Increment(ref free) % 2 == 0);
            player.Enqueue(program);
            player.Play();

            Assert.True(SpinWait.SpinUntil(() => player.State == PlayerState.Done, 10000));
            lock (sent)
                Assert.Equal(program, sent.Cast<ProgramElement>().ToArray());
        }

        // Welnovel.Periphery.SequencePlayer: after Stop(false) during playback, the worker's end is reported to WaitTrueFinish.
        [Fact]
        public void StopWithoutWaitReportsTheWorkersFinish()
        {
            var polled = new ManualResetEventSlim();
            var player = new Player();
            player.Init(o => { }, () => { polled.Set(); return false; });
            player.Play();
            Assert.True(polled.Wait(5000));
            player.Stop(false);
            Assert.True(player.WaitTrueFinish());
        }

        // Welnovel.Periphery.SequencePlayer: a new program played right after Stop(false), while the old worker is still in
        // its loop (as AS24Device.Execute does), is played once that worker has ended instead of Play throwing.
        [Fact]
        public void PlayRightAfterStopWithoutWaitPlaysTheNewProgram()
        {
            var polled = new ManualResetEventSlim();
            var released = new ManualResetEventSlim();
            var go = new ManualResetEventSlim();
            var sent = new List<SeqObject>();
            var player = new Player();
            player.Init(o => { }, () => { polled.Set(); released.Wait(5000); return false; });
            player.Play();
            Assert.True(polled.Wait(5000));
            player.Stop(false);
            // The old worker stays in its getFree for a moment after Stop.
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(500); released.Set(); });
            var element = new ResetErrorElement();
            player.Enqueue(element);
            player.Init(o => { lock (sent) sent.Add(o); }, () => go.IsSet);
            player.Play();
            go.Set();

            Assert.True(SpinWait.SpinUntil(() => player.State == PlayerState.Done, 10000));
            lock (sent)
                Assert.Equal(new SeqObject[] { element }, sent.ToArray());
        }

        // Welnovel.Periphery.SequencePlayer: a multi-vial move in a cycle nested in another takes the next vial of its set on
        // every repeat of the outer cycle, not the same vial each time.
        [Fact]
        public void NestedCycleTakesTheNextVialOnEveryOuterRepeat()
        {
            var compiler = new SequenceCompiler(null);
            compiler.StartSequence();
            compiler.BeginCycle(2);
            compiler.BeginCycle(1);
            compiler.MoveCassete(new ushort[] { 3, 4 });
            compiler.EndCycle(1);
            compiler.EndCycle(2);
            var vials = compiler.FinishProgram().Select(p => p.GetCassetePosition()).ToArray();

            Assert.Equal(2, vials.Length);
            Assert.NotEqual(vials[0], vials[1]);
        }
    }
}
