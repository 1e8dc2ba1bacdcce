using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Periphery.AS2M24.Device;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Connection;
using Welnovel.PeripheryPlugin.Common;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class DirectSamplerTests
    {
        // Welnovel.Periphery.AS2M24: ДАЖ-28 behind a Moxa answers the probe with a framed configuration [1, 8, ...]; its
        // state frames [4, busy bit + state, pause/ready/error, config] give the busy flag, the
        // state number the device echoes and the error number.
        [Fact]
        public void AS2M24IsFoundByItsConfigFrameAndFollowsItsStateFrames()
        {
            Assert.True(new Welnovel.Periphery.AS2M24.Plugin().CheckSupport(Utils.BuildFinalCadr(new byte[] { 1, 8, 1, 2, 3 })));
            Assert.False(new Welnovel.Periphery.AS2M24.Plugin().CheckSupport(Utils.BuildFinalCadr(new byte[] { 1, 9, 1, 2, 3 })));

            var state = new AS24StateCadr();
            state.GetDataFrom(new byte[] { 4, 0x85, 0x01, 7 });
            Assert.True(state.IsBusy);
            Assert.Equal(5, state.State);
            Assert.Equal(AS24StateError.EmptyVial, state.Error);
        }

        // Welnovel.Periphery.AS2M24 behind its Moxa, as AS24Device.Execute plays a stage: the connection resets the
        // sampler's program state (Reset, then SetState), then the player sends each element of the
        // vials' sequence once the sampler reports the state of the element before done.
        [Fact]
        public void AS2M24PlaysTheSequenceOfTwoVialsStepByStep()
        {
            using (var sampler = new As24Sampler())
            {
                sampler.Start(IPAddress.Loopback, 0);
                using (var client = new TcpClient("127.0.0.1", sampler.Port))
                {
                    var stream = client.GetStream();
                    var wrapper = new PanelConnectionWrapper(data => stream.Write(data, 0, data.Length));
                    var connection = new AS24Connection(wrapper.Send, null);
                    wrapper.OnData += connection.ConnectionCheckCadr;
                    new Thread(() =>
                    {
                        var buffer = new byte[4096];
                        int read;
                        try { while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) wrapper.Recive(buffer, read); }
                        catch (System.Exception) { }
                    }) { IsBackground = true }.Start();

                    var compiler = new SequenceCompiler(null);
                    compiler.StartSequence();
                    compiler.MoveCassete((ushort)1);
                    compiler.MoveCassete((ushort)2);
                    compiler.Finish();
                    var player = new Player();
                    player.Enqueue(compiler.FinishProgram().Cast<SeqObject>().ToArray(), true);
                    player.Init(connection.Send, connection.IsFree);
                    connection.Start(player);
                    player.Play();

                    Assert.True(SpinWait.SpinUntil(() => player.State == PlayerState.Done, 30000), "played");
                    // The reset and each element once, each with the next state.
                    lock (sampler.States) Assert.Equal(Enumerable.Range(sampler.States[0], 4), sampler.States);
                    connection.Dispose();
                }
            }
        }

        // Welnovel.Periphery.AS3DU: ДАЖ-3ДУ answers as device 11; its long wash vials sit right after the last sample
        // vial (150 vials: wash vial 1 is cassette position 152).
        [Fact]
        public void AS3DUWashesFromTheWashVialsAfterTheSampleVials()
        {
            Assert.True(new Welnovel.Periphery.AS3DU.Plugin().CheckSupport(new byte[] { 1, 11, 150, 40 }));

            var config = new AS3DUConfig(null);
            var washing = new AS3DUSolventWashing { WashVials = new[] { SpecialVials.LongVial1 }, Volume = 5, Count = 1, IsChecked = true };
            var stages = new Stage[] { new AS3DCommonParameters { TypeWashing = TypeWashing.FromVials }, washing, new AS3DUSampling(), new AS3DUInjection() };
            var bytes = new AS3DUCompiler().Compile(stages, config, new ASLowCompiler(config, null), 1, 9);
            var hex = string.Join(" ", bytes.Select(a => a.ToString("X2")));

            Assert.Contains("01 98", hex);
            Assert.Contains("01 09", hex);
        }

        // Welnovel.Periphery.AS3DU and Welnovel.Periphery.AS2M24: a sandwich with a standard draws sample, three sample layers and the
        // standard, so the syringe total counts the standard once and follows its changes.
        [Fact]
        public void SandwichWithStandardCountsTheStandardOnceInTheSyringeTotal()
        {
            foreach (var stage in new SamplingSandwichWithStandart[] { new AS3DUSamplingSandwichWithStandart(), new AS24SamplingSandwichWithStandart() })
            {
                var raised = false;
                stage.PropertyChanged += (s, e) => raised |= e.PropertyName == SamplingSandwich.SumVolumeStr;
                stage.StandartVolume = 3;
                Assert.True(raised);
                Assert.Equal(stage.Volume + stage.VolumeUp + stage.VolumeMid + stage.VolumeDown + 3, stage.SumVolume);
            }
        }
    }
}
