using System.Linq;
using Welnovel.Periphery.ASAN;
using Welnovel.Periphery.Compilers;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class AsanTests
    {
        // Welnovel.Periphery.ASAN: the ASAN sampler's temperature program selects the heater in Bx (0 syringe,
        // 1 thermostat, 10 needle) and gives its temperature in Ax, in tenths of a degree, as the
        // firmware's SetTemp reads them (the same code ModernCompiler.SetTemperature writes).
        [Fact]
        public void TemperatureProgramSelectsEachHeaterAndItsTemperatureAsTheFirmwareReadsThem()
        {
            var program = new ANCompiler(2.5).CompileTempMethod(120, 90.5, 60, false, true);

            var expected = new ModernCompiler();
            expected.StartSequence(true);
            expected.SetTemperature(1200, 905, 600);
            var setTemperature = expected.Finish();
            var body = setTemperature.Take(setTemperature.Length - 1).ToArray();

            Assert.Equal(body, program.Take(body.Length).ToArray());
        }
    }
}
