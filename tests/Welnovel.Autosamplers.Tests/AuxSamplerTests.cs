using System.Linq;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS3D;
using Welnovel.PeripheryPlugin.Common;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class AuxSamplerTests
    {
        private static string Hex(byte[] bytes) => string.Join(" ", bytes.Select(a => a.ToString("X2")));

        // Welnovel.Periphery.AS2M: the GC reports the sampler's identification [1, 1] (ДАЖ-14) and the method is
        // confirmed by [3, 0]; a vial's method compiles into the classic machine's byte code:
        // the cassette goes to the sample vial, the GC is started on the start channel, and the
        // program ends with the finish command.
        [Fact]
        public void AS2MIsRecognisedAndItsMethodCompilesForTheVialAndStartChannel()
        {
            Assert.True(new Welnovel.Periphery.AS2M.Plugin().CheckSupport(new byte[] { 1, 1 }));
            Assert.Equal(ASAnswer.None, AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(new byte[] { 1, 5 }, 1));
            Assert.Equal(ASAnswer.ConfirmMethod, AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(new byte[] { 3, 0 }));

            var config = new AS2Config(null);
            var stages = new Stage[] { new AS2M14CommonParameters(), new Sampling(), new Injection() };
            var bytes = new AS2Compiler<IASCompiler>().Compile(stages, config, new ASLowCompiler(config, null), 2, 7);

            var hex = Hex(bytes);
            Assert.StartsWith("00", hex);
            Assert.Contains("01 07", hex);
            Assert.Contains("09 02", hex);
            Assert.EndsWith("0D FF", hex);
        }

        // Welnovel.Periphery.AS2M: a sample preparation holds washes only and is compiled with no volume given, as
        // the device compiles one; the program is built with no sampling stage to take it from.
        [Fact]
        public void AS2MPreparationOfWashesOnlyCompilesWithoutASamplingStage()
        {
            var config = new AS2Config(null);
            var washing = new SolventWashing { WashVials = new[] { SpecialVials.A }, Volume = 5, Count = 1, IsChecked = true };
            var stages = new Stage[] { new AS2M14CommonParameters(), washing };
            var hex = Hex(new AS2Compiler<IASCompiler>().Compile(stages, config, new ASLowCompiler(config, null), 0, 0));

            Assert.Contains("01 FD", hex);
            Assert.EndsWith("0D FF", hex);
        }
    
        // Welnovel.Periphery.AS2M18: ДАЖ-18 answers as device 5; its wash vials A and M compile to cassette positions
        // 253 and 252, each drained into its own waste vial (251 for A).
        [Fact]
        public void AS2M18WashesFromItsOwnVialsIntoTheirWasteVials()
        {
            Assert.True(new Welnovel.Periphery.AS2M18.Plugin().CheckSupport(new byte[] { 1, 5, 18, 30 }));

            var config = new AS18Config(null);
            var washing = new SolventWashing { WashVials = new[] { SpecialVials.WashA, SpecialVials.WashM }, Volume = 5, Count = 1, IsChecked = true };
            var stages = new Stage[] { new AS18CommonParameters { TypeWashing = TypeWashing.FromVials }, washing, new Sampling(), new Injection() };
            var hex = Hex(new AS18Compiler().Compile(stages, config, new ASLowCompiler(config, null), 1, 4));

            Assert.Contains("01 FD", hex);
            Assert.Contains("01 FC", hex);
            Assert.Contains("01 FB", hex);
            Assert.Contains("01 04", hex);
        }

        // Welnovel.Periphery.AS3D: ДАЖ-3Д answers as device 4; its double-wash vial is cassette position 250 and every
        // stage tells the device its state (command 0E) so the Panel can show it.
        [Fact]
        public void AS3DCompilesItsDoubleWashVialAndStateCommands()
        {
            Assert.True(new Welnovel.Periphery.AS3D.Plugin().CheckSupport(new byte[] { 1, 4, 78, 40 }));

            var config = new AS3DConfig(null);
            var washing = new SolventWashing { WashVials = new[] { SpecialVials.VialDouble }, Volume = 5, Count = 1, IsChecked = true };
            var stages = new Stage[] { new AS3DCommonParameters { TypeWashing = TypeWashing.FromVials }, washing, new Sampling(), new AS3DInjection() };
            var hex = Hex(new AS3DCompiler().Compile(stages, config, new ASLowCompiler(config, null), 1, 9));

            Assert.Contains("01 FA", hex);
            Assert.Contains("0E 02", hex);
            Assert.Contains("01 09", hex);
        }

        // ASCommon: the old-generation compiler repeats a loop body with its Cycle command (jump back to
        // the body, count - 1 more times) and ends the series with the wait and finish commands.
        [Fact]
        public void OldCompilerLoopsWithTheCycleCommand()
        {
            var compiler = new Welnovel.Panel.Periphery.ASCommon.ASCompiler();
            compiler.StartSequence();
            compiler.Loop(3);
            compiler.MoveCassete(5);
            compiler.EndLoop();
            compiler.Finish();
            var hex = Hex(((System.IO.MemoryStream)compiler.CompiledStream).ToArray());

            Assert.Equal("00 01 05 08 01 00 02 06 80 00 0D FF", hex);
        }
    }
}
