using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Compilers;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class CompilerTests
    {
        // Welnovel.Periphery.ASCommon: a method's stages are compiled through IASCompiler into the byte code of the
        // device's machine (Welnovel.Periphery.Compilers); depths and volumes become carriage and piston steps.
        [Fact]
        public void StagesCompileIntoTheMachinesByteCodeWithDepthsAndVolumesAsSteps()
        {
            var modern = new ASModernCompiler();
            modern.Init(50, 40, depth => (ushort)(depth * 10), volume => (short)(volume * 100), null);
            IASCompiler compiler = modern;
            compiler.StartSequence(false);
            compiler.MoveCassete(7);
            compiler.MoveCarretByDepth(5, 3);
            compiler.MovePistonByVolume(1.5, 200);
            compiler.Valve(ValveState.On);
            var bytes = compiler.Finish();

            var expected = new ModernCompiler();
            expected.StartSequence();
            expected.MoveCassete((ushort)7);
            expected.MoveCarretBySteps(50, 3);
            expected.MovePistonHz(150, 200);
            expected.Valve((byte)ValveState.On);
            Assert.Equal(expected.Finish(), bytes);
        }

        // Welnovel.Periphery.Compilers: the vial load-position and position-check commands have a size and interpreter code.
        [Fact]
        public void VialLoadAndCheckCommandsHaveSizeAndCode()
        {
            foreach (var command in new[] { CommandBuilder._MovVialLoadPos, CommandBuilder._CheckVialPos })
            {
                Assert.Equal(1, CommandBuilder.CommandTo(command, CommandToStringType.Size));
                Assert.Contains(CommandBuilder.PCPattern(1), (string)CommandBuilder.CommandTo(command, CommandToStringType.Code));
            }
        }
    }
}
